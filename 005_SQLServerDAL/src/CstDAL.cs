/*
 * Maintains the class–subject–teacher assignments in the [tab_class.subject.teacher] table of the
 * exam-analysis database. Each write call uses one connection and one transaction, so a batch
 * either commits fully or is rolled back and reported as a false result with errorcode 1. The read
 * returns the assignments of one academic year and class, joined with their year, class, subject
 * and teacher names. A teacher id of Guid.Empty is stored as NULL and read back as Guid.Empty, so
 * the value survives a save and reload unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Entity;
using System.Data;
using System.Data.SqlClient;
using DBUtility;

namespace SQLServerDAL
{
    public class CstDAL : IDAL.ICstDAL
    {
        /// <summary>
        /// Upserts each item keyed on (ayid, clid, subid). A count query decides whether to update
        /// the teacher of an existing row or insert a new one, and all items run in the same
        /// transaction.
        /// </summary>
        public bool AddOrUpdate(IList<CstInfo> list, out int errorcode)
        {
            list.Distinct().ToList();
            errorcode = 0;
            // The count query gets the same four-parameter array as the other statements; @tcid is
            // passed to it but not referenced.
            string strSqlSeek = @"select count(*) from [tab_class.subject.teacher] 
                                        where ayid=@ayid
                                        and clid=@clid
                                        and subid=@subid
                                        ";
            string strSqlAdd = @"insert into [tab_class.subject.teacher] 
                                (ayid, clid, subid, tcid)
                                 values 
                                (@ayid, @clid, @subid, @tcid)";
            string strSqlUpdate = @"update [tab_class.subject.teacher] set tcid=@tcid 
                                    where ayid=@ayid and clid=@clid and subid=@subid";
            // Open and BeginTransaction run before the try, so a failure there reaches the caller
            // as an exception instead of a false result.
            SqlConnection conn = new SqlConnection(SQLHelper.connectionStringToExamAnalysis);
            conn.Open();
            SqlTransaction sqlTrans = conn.BeginTransaction();

            // One parameter array is reused for every item and every statement; only the values
            // are reassigned on each iteration.
            SqlParameter[] cmds = {
                                  new SqlParameter("@ayid",SqlDbType.UniqueIdentifier),
                                  new SqlParameter("@clid",SqlDbType.UniqueIdentifier),
                                  new SqlParameter("@subid",SqlDbType.UniqueIdentifier),
                                  new SqlParameter("@tcid",SqlDbType.UniqueIdentifier)
                                  };
            try
            {
                foreach (CstInfo m in list)
                {
                    cmds[0].Value = m.Ayinfo.Ayid;
                    cmds[1].Value = m.Clinfo.Clid;
                    cmds[2].Value = m.Subinfo.Subid;
                    // An empty teacher id is written as NULL. For example, Tcid = Guid.Empty
                    // stores tcid as NULL, which leaves that class–subject pair with no teacher.
                    cmds[3].Value = Guid.Empty.Equals(m.Tcinfo.Tcid) ? Convert.DBNull : m.Tcinfo.Tcid;

                    //判断是否存在此项绑定
                    if (Convert.ToInt32(SQLHelper.ExecuteScalar(sqlTrans, CommandType.Text, strSqlSeek, cmds)) > 0)
                    {
                        SQLHelper.ExecuteNonQuery(sqlTrans, CommandType.Text, strSqlUpdate, cmds);
                    }
                    else
                    {
                        SQLHelper.ExecuteNonQuery(sqlTrans, CommandType.Text, strSqlAdd, cmds);
                    }

                }
                sqlTrans.Commit();
                return true;
            }
            catch (Exception)
            {
                // An exception on any item rolls back every row already written or updated in this
                // call, not just the failing item.
                errorcode = 1;
                sqlTrans.Rollback();
                return false;
            }
            finally
            {
                if (conn != null && conn.State == ConnectionState.Open)
                    conn.Close();
            }
        }

        /// <summary>
        /// Appends to the caller's list rather than replacing it. On failure the list keeps
        /// whatever rows were added before the exception.
        /// </summary>
        public bool GetAllList(ref IList<CstInfo> list, Guid ayid, Guid clid)
        {
            // The left joins keep an assignment even when its year, class, subject or teacher row
            // is missing. The missing names come back as DBNull, which Convert.ToString turns into
            // empty strings.
            string strSql = @"select a.cstid, a.ayid, a.clid, a.subid, a.tcid, b.ayname, c.clname, d.subname, e.tcname, e.tccode from [tab_class.subject.teacher] a
                                    left join tab_academicyear b on a.ayid=b.ayid
                                    left join tab_class c on c.clid=a.clid
                                    left join tab_subject d on a.subid=d.subid
                                    left join tab_teacher e on e.tcid=a.tcid
                                    where a.ayid=@ayid and a.clid=@clid 
                                    and a.subid<>@subid";

            SqlParameter[] coms =
            {
                new SqlParameter("@ayid",SqlDbType.UniqueIdentifier),
                new SqlParameter("@clid",SqlDbType.UniqueIdentifier),
                new SqlParameter("@subid",SqlDbType.UniqueIdentifier)
            };

            coms[0].Value = ayid;
            coms[1].Value = clid;
            // Comparing subid with Guid.Empty drops rows whose subject is the empty guid. A NULL
            // subid also fails the <> test in SQL, so those rows are dropped too.
            coms[2].Value = Guid.Empty;

            SqlDataReader rows = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql, coms);

            try
            {
                while (rows.Read())
                {
                    CstInfo m = new CstInfo();
                    // Ids are read through their string form. A NULL cstid, ayid, clid or subid
                    // gives an empty string, so Guid.Parse throws and the method returns false.
                    m.Cstid = Guid.Parse(Convert.ToString(rows[0]));
                    m.Ayinfo.Ayid = Guid.Parse(Convert.ToString(rows[1]));
                    m.Ayinfo.Ayname = Convert.ToString(rows[5]);
                    m.Clinfo.Clid = Guid.Parse(Convert.ToString(rows[2]));
                    m.Clinfo.Clname = Convert.ToString(rows[6]);
                    m.Subinfo.Subid = Guid.Parse(Convert.ToString(rows[3]));
                    m.Subinfo.Subname = Convert.ToString(rows[7]);
                    // A NULL tcid maps back to Guid.Empty, the reverse of how AddOrUpdate stores
                    // an empty teacher id.
                    m.Tcinfo.Tcid = DBNull.Value.Equals(rows[4]) ? Guid.Empty : Guid.Parse(Convert.ToString(rows[4]));
                    m.Tcinfo.Tcname = Convert.ToString(rows[8]);
                    m.Tcinfo.Tccode = Convert.ToString(rows[9]);
                    list.Add(m);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (rows != null)
                    rows.Close();
            }
        }

        /// <summary>
        /// Deletes the assignment rows whose cstid is in ids, one statement per id, inside a single
        /// read-committed transaction. An id that matches no row deletes nothing and does not fail
        /// the batch. An empty array commits an empty transaction and returns true.
        /// </summary>
        public bool DeleteCst(Guid[] ids, out int errorcode)
        {
            errorcode = 0;
            string strSqlDel = "delete from [tab_class.subject.teacher] where cstid=@cstid";

            SqlConnection conn = new SqlConnection(SQLHelper.connectionStringToExamAnalysis);
            conn.Open();
            SqlTransaction sqlTrans = conn.BeginTransaction(IsolationLevel.ReadCommitted);

            SqlParameter[] cmds = {
                                  new SqlParameter("@cstid",SqlDbType.UniqueIdentifier)
                                  };
            try
            {
                foreach (Guid guid in ids)
                {
                    cmds[0].Value = guid;
                    SQLHelper.ExecuteScalar(sqlTrans, CommandType.Text, strSqlDel, cmds);
                }
                sqlTrans.Commit();
                return true;
            }
            catch (Exception)
            {
                errorcode = 1;
                sqlTrans.Rollback();
                return false;
            }
            finally
            {
                if (conn != null && conn.State == ConnectionState.Open)
                    conn.Close();
            }
        }
    }
}
