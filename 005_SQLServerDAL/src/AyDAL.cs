/*
 * Reads and writes the academic year rows in tab_academicyear, and calls the stored procedures
 * that upgrade or delete a year. Only one row is meant to carry iscurrent=1. SetCurrentAyinfo
 * enforces that inside a transaction, and Edit, DeleteAy and UpgradeAy call it or
 * GetCurrentAyinfo. Failures come back as false or null plus an integer errorcode, not as
 * exceptions. The exception is that a few connection and reader setups sit outside their try
 * blocks and can still throw to the caller. Each method builds its own parameters, so calls can
 * come in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Data.SqlClient;

using Entity;

using DBUtility;

namespace SQLServerDAL
{
    /// <summary>
    /// Holds no fields, and every method uses SQLHelper.connectionStringToExamAnalysis, so
    /// instances share no state beyond the database.
    /// </summary>
    public class AyDAL : IDAL.IAyDAL
    {
        /// <summary>
        /// 添加年级
        /// </summary>
        /// <param name="ayInfo">年级实体</param>
        /// <param name="isUpgrade">是否升级</param>
        /// <param name="errorcode">错误状态码</param>
        /// <returns>操作状态</returns>
        public bool Add(Entity.AyInfo ayInfo, bool isUpgrade, out int errorcode)
        {
            // Add errorcodes: 0 means inserted, 1 means the same year and term already exist, and
            // 2 means the insert affected no rows or any step threw.
            errorcode = 0;
            // The lookup always asks for the row of the same year whose term is the literal '上学期',
            // whatever term was just inserted; its id becomes the upgrade reference.
            string selectIdSql = "select ayid from tab_academicyear where ayyear=@ayyear and ayterm='上学期'";
            string selectCountSql = "select count(ayid) from tab_academicyear where ayyear=@ayyear and ayterm=@ayterm";
            string insertSql = @"insert into tab_academicyear (ayyear, ayname, ayterm) 
                                values (@ayyear, @ayname, @ayterm)";
            // This array is passed to the count, the insert and the id lookup; each SQL text reads
            // only the names it contains.
            SqlParameter[] paras = new SqlParameter[]{
                       new SqlParameter("@ayyear", System.Data.SqlDbType.Int),
                       new SqlParameter("@ayname", System.Data.SqlDbType.VarChar, 250),
                       new SqlParameter("@ayterm", System.Data.SqlDbType.VarChar, 50)
            };
            paras[0].Value = ayInfo.Ayyear;
            paras[1].Value = ayInfo.Ayname;
            paras[2].Value = ayInfo.Ayterm;

            // Holds the inputs for cp_upgradeacademicyear: the reference year id and an output
            // status. Add never reads the status back.
            SqlParameter[] paras2 = new SqlParameter[]{
                       new SqlParameter("@referenceAyid", System.Data.SqlDbType.UniqueIdentifier),
                       new SqlParameter("@status", System.Data.SqlDbType.Int)
            };
            paras2[0].Value = DBNull.Value;
            paras2[1].Value = DBNull.Value;
            try
            {
                // Duplicate check on the year and term pair. For example, adding 2023 with a term
                // that already exists for 2023 returns false with code 1 and inserts nothing.
                object oCount = SQLHelper.ExecuteScalar(SQLHelper.connectionStringToExamAnalysis, System.Data.CommandType.Text, selectCountSql, paras);
                if (Convert.ToInt32(oCount) > 0)
                {
                    errorcode = 1;
                    return false;
                }
                int i = SQLHelper.ExecuteNonQuery(SQLHelper.connectionStringToExamAnalysis, System.Data.CommandType.Text, insertSql, paras);
                if (i > 0)
                {
                    // The upgrade runs only after a successful insert. If the lookup returns null
                    // or a value that is not a Guid, the upgrade is skipped silently and the
                    // method still returns true.
                    if (isUpgrade)
                    {
                        object o = SQLHelper.ExecuteScalar(SQLHelper.connectionStringToExamAnalysis, System.Data.CommandType.Text, selectIdSql, paras);

                        if (o != null)
                        {
                            Guid ayid;
                            if (Guid.TryParse(Convert.ToString(o), out ayid))
                            {
                                paras2[0].Value = ayid;
                                paras2[1].Direction = System.Data.ParameterDirection.Output;
                                SQLHelper.ExecuteNonQuery(SQLHelper.connectionStringToExamAnalysis, System.Data.CommandType.StoredProcedure,
                                    "cp_upgradeacademicyear", paras2);
                            }
                        }

                    }
                    errorcode = 0;
                    return true;
                }
                else
                {
                    errorcode = 2;
                    return false;
                }
            }
            catch (Exception)
            {
                // An exception in any step, including the upgrade after the insert has run, lands
                // here, so false with code 2 does not prove that no row was inserted.
                errorcode = 2;
                return false;
            }
        }

        /// <summary>
        /// 编辑年级
        /// </summary>
        /// <param name="ayInfo">年级实体</param>
        /// <param name="errorcode">错误状态码</param>
        /// <returns>操作状态</returns>
        public bool Edit(Entity.AyInfo ayInfo, out int errorcode)
        {
            // Edit errorcodes: 0, then whatever SetCurrentAyinfo sets when Iscurrent is 1, or 1
            // when the name update throws.
            errorcode = 0;
            // Only the name changes; the year, term and current flag are not touched by this
            // statement.
            string updateSql = "update tab_academicyear set ayname=@ayname where ayid=@ayid";
            SqlParameter[] paras = { 
                                       new SqlParameter("@ayid", System.Data.SqlDbType.UniqueIdentifier),
                                       new SqlParameter("@ayname", System.Data.SqlDbType.VarChar, 250)
                                   };
            paras[0].Value = ayInfo.Ayid;
            paras[1].Value = ayInfo.Ayname;
            try
            {
                int i = SQLHelper.ExecuteNonQuery(SQLHelper.connectionStringToExamAnalysis, System.Data.CommandType.Text, updateSql, paras);
                // The promotion runs in its own transaction after the update, even when the update
                // matched no row. Its errorcode is kept, but the return value reflects only i, so
                // true together with code 1 is possible.
                if (ayInfo.Iscurrent == 1)
                {
                    this.SetCurrentAyinfo(ayInfo.Ayid, out errorcode);
                }
                return i > 0 ? true : false;
            }
            catch (Exception)
            {
                errorcode = 1;
                return false;
            }
        }

        /// <summary>
        /// 获取年级列表
        /// </summary>
        /// <param name="pageIndex">页数</param>
        /// <param name="pageSize">每页纪录数</param>
        /// <param name="recordCount">记录总数</param>
        /// <returns>实体列表</returns>
        public bool GetPagedAyList(ref IList<AyInfo> list, int pageIndex, int pageSize, out int recordCount)
        {
            // Converts a 1-based page into an inclusive row-number range. For example, pageIndex 2
            // with pageSize 10 gives rows 11 to 20.
            int startIndex = (pageIndex - 1) * pageSize + 1;
            int endIndex = startIndex + pageSize - 1;
            string countSql = @"select count(ayyear) from tab_Academicyear";
            // recordCount counts every row regardless of page. This call and the ExecuteReader
            // call below sit outside the try, so their exceptions reach the caller.
            recordCount = Convert.ToInt32(SQLHelper.ExecuteScalar(SQLHelper.connectionStringToExamAnalysis, System.Data.CommandType.Text,
                countSql, null));

            // Rows are numbered newest year first. The outer select reorders the columns to
            // ayyear, ayterm, ayname, which is why the reads below take ayterm from index 2 and
            // ayname from index 3.
            string innerSql = @"select ayid, ayyear, ayname, ayterm, iscurrent, row_number() over(order by ayyear desc) as rownumber from tab_Academicyear";
            string selectSql = "select ayid, ayyear, ayterm, ayname, iscurrent from (" + innerSql + ") t where rownumber between "
                + "@startIndex and @endIndex order by ayyear desc";
            SqlParameter[] paras = new SqlParameter[]{
                       new SqlParameter("@startIndex", System.Data.SqlDbType.Int),
                       new SqlParameter("@endIndex", System.Data.SqlDbType.Int)
            };
            paras[0].Value = startIndex;
            paras[1].Value = endIndex;
            SqlDataReader reader = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis,
                System.Data.CommandType.Text, selectSql, paras);
            try
            {
                // Appends to the caller's list without clearing it. A page past the end adds
                // nothing and still returns true.
                while (reader.Read())
                {
                    AyInfo ay = new AyInfo();
                    // GetInt32 and GetString throw on NULL or on a different column type; the
                    // catch then returns false, and rows added earlier stay in the list.
                    ay.Ayid = Guid.Parse(Convert.ToString(reader[0]));
                    ay.Ayyear = reader.GetInt32(1);
                    ay.Ayname = reader.GetString(3);
                    ay.Ayterm = reader.GetString(2);
                    ay.Iscurrent = reader.GetInt32(4);
                    list.Add(ay);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// 获取当前年级
        /// </summary>
        /// <returns>年级实体</returns>
        public AyInfo GetCurrentAyinfo()
        {
            // If several rows carry iscurrent=1, only the first one the reader returns is used.
            string selectSql = @"select ayid, ayname, ayyear, ayterm, iscurrent from tab_academicyear where iscurrent=1";
            SqlDataReader reader = null;
            try
            {
                reader = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis,
                            System.Data.CommandType.Text, selectSql, null);
                if (reader.Read())
                {
                    AyInfo ayinfo = new AyInfo();
                    ayinfo.Ayid = Guid.Parse(Convert.ToString(reader[0]));
                    ayinfo.Ayname = Convert.ToString(reader[1]);
                    ayinfo.Ayyear = Convert.ToInt32(reader[2]);
                    ayinfo.Ayterm = Convert.ToString(reader[3]);
                    ayinfo.Iscurrent = Convert.ToInt32(reader[4]);
                    return ayinfo;
                }
                // null stands both for "no current year" and for any error, so callers cannot tell
                // the two apart.
                return null;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// 设置当前年级
        /// </summary>
        /// <param name="ayid">年级ID</param>
        /// <param name="errorcode">错误状态</param>
        /// <returns>操作状态</returns>
        public bool SetCurrentAyinfo(Guid ayid, out int errorcode)
        {
            errorcode = 0;
            // The flag is cleared on every row, then set on one row, inside one transaction, so
            // the two updates commit or roll back together. If ayid matches no row, the commit
            // still succeeds, no year is left current, and the method returns true.
            string updateSql = "update tab_academicyear set iscurrent=0";
            string updateSql2 = "update tab_academicyear set iscurrent=1 where ayid=@ayid";
            SqlParameter para = new SqlParameter("@ayid", System.Data.SqlDbType.UniqueIdentifier);
            para.Value = ayid;
            SqlConnection dbCon = new SqlConnection(SQLHelper.connectionStringToExamAnalysis);
            // Open and BeginTransaction are outside the try, so a failure here throws instead of
            // returning false.
            dbCon.Open();
            SqlTransaction dbTran = dbCon.BeginTransaction(System.Data.IsolationLevel.ReadCommitted);
            try
            {
                SQLHelper.ExecuteNonQuery(dbTran, System.Data.CommandType.Text, updateSql, null);
                SQLHelper.ExecuteNonQuery(dbTran, System.Data.CommandType.Text, updateSql2, new SqlParameter[] { para });
                dbTran.Commit();
                return true;
            }
            catch (Exception)
            {
                errorcode = 1;
                dbTran.Rollback();
                return false;
            }
            finally
            {
                if (dbCon != null && dbCon.State == System.Data.ConnectionState.Open)
                {
                    dbCon.Close();
                }
            }
        }

        /// <summary>
        /// 删除所选年级
        /// </summary>
        /// <param name="ayidArr">年级id数组</param>
        /// <param name="errorcode">错误状态码</param>
        /// <returns>操作状态</returns>
        public bool DeleteAy(Guid[] ayidArr, out int errorcode)
        {
            // DeleteAy errorcodes: 1 means some selected year still has exams, 2 means an
            // exception, otherwise the sum of the procedure statuses.
            string isExistSql = "select count(*) from [tab_exam] where ayid=@ayid";
            errorcode = 0;
            SqlParameter[] paras = new SqlParameter[]
            {
                      new SqlParameter("@ayid",System.Data.SqlDbType.UniqueIdentifier),
                      new SqlParameter("@status", System.Data.SqlDbType.Int)
            };
            // The array is reused for every id: index 0 is rewritten per year, and index 1 is the
            // procedure's output status.
            paras[1].Value = DBNull.Value;
            SqlConnection dbCon = new SqlConnection(SQLHelper.connectionStringToExamAnalysis);
            try
            {
                // This connection serves only the procedure calls; the exam checks and
                // GetCurrentAyinfo go through SQLHelper on their own connections.
                dbCon.Open();

                AyInfo ayInfo = GetCurrentAyinfo();
                int isExist = 0;
                foreach (Guid ayid in ayidArr)
                {
                    paras[0].Value = ayid;
                    // Exam counts are summed across all ids. A single referenced year blocks the
                    // whole batch before anything is deleted.
                    isExist += Convert.ToInt32(SQLHelper.ExecuteScalar(SQLHelper.connectionStringToExamAnalysis,
                        System.Data.CommandType.Text, isExistSql, paras));
                }
                if (isExist > 0)
                {
                    errorcode = 1;
                    return false;
                }
                foreach (Guid ayid in ayidArr)
                {
                    //如果为当前年级为不可删除
                    if (ayInfo != null && ayid.Equals(ayInfo.Ayid))
                    {
                        // Skipped ids add nothing to errorcode, so a batch that contains the
                        // current year can still return true while that year remains.
                        continue;
                    }
                    // A new command is built for each id. Clearing its Parameters after execution
                    // detaches the shared SqlParameter objects, which cannot belong to two
                    // collections, so the next command can add them again.
                    SqlCommand cmdProc = new SqlCommand("cp_deleteacademicyear", dbCon);
                    cmdProc.CommandType = System.Data.CommandType.StoredProcedure;
                    paras[0].Value = ayid;
                    paras[1].Direction = System.Data.ParameterDirection.Output;
                    cmdProc.Parameters.AddRange(paras);
                    cmdProc.ExecuteNonQuery();
                    cmdProc.Parameters.Clear();
                    // Statuses are added together, for example 0 and 3 give 3 and a false result.
                    // The calls are not in one transaction, so years deleted earlier in the loop
                    // stay deleted.
                    errorcode += Convert.ToInt32(paras[1].Value);
                }
                dbCon.Close();
                return errorcode == 0;
            }
            catch (Exception)
            {
                // Replaces any status gathered so far with 2.
                errorcode = 2;
                return false;
            }
            finally
            {
                if (dbCon != null && dbCon.State == System.Data.ConnectionState.Open)
                {
                    dbCon.Close();
                }
            }
        }

        /// <summary>
        /// 年级升级
        /// </summary>
        /// <param name="referenceAyid">参照年级的Id</param>
        /// <param name="errorcode">升级过程中的错误状态码</param>
        /// <returns>操作状态</returns>
        public bool UpgradeAy(Guid referenceAyid, out int errorcode)
        {
            // UpgradeAy errorcodes: 2 means the reference is the current year, 3 means an
            // exception, otherwise the procedure's status, where 0 means success.
            errorcode = 0;
            AyInfo ayInfo = this.GetCurrentAyinfo();
            // With no current year, ayid becomes Guid.Empty, so only a Guid.Empty reference is
            // rejected by the check below.
            Guid ayid = ayInfo != null ? ayInfo.Ayid : Guid.Empty;
            if (ayid == referenceAyid)
            {
                errorcode = 2;
                return false;
            }
            SqlParameter[] paras = new SqlParameter[]{
                       new SqlParameter("@referenceAyid", System.Data.SqlDbType.UniqueIdentifier),
                       new SqlParameter("@status", System.Data.SqlDbType.Int)
            };
            paras[1].Value = DBNull.Value;
            try
            {
                paras[0].Value = referenceAyid;
                paras[1].Direction = System.Data.ParameterDirection.Output;
                SQLHelper.ExecuteNonQuery(SQLHelper.connectionStringToExamAnalysis, System.Data.CommandType.StoredProcedure,
                    "cp_upgradeacademicyear", paras);
                // The output status is read only after the procedure has finished; a DBNull status
                // fails the conversion and is caught as code 3.
                errorcode = Convert.ToInt32(paras[1].Value);
                return errorcode == 0;
            }
            catch (Exception)
            {
                errorcode = 3;
                return false;
            }
        }

        /// <summary>
        /// 获取历史年级列表
        /// </summary>
        /// <param name="list">年级列表</param>
        /// <returns>操作状态</returns>
        public bool GetNotCurrentAyList(ref IList<AyInfo> list)
        {
            // Returns every year whose iscurrent is 0, with no ORDER BY. Here ayname is at index 2
            // and ayterm at index 3, unlike the paged query.
            string selectSql = @"select ayid, ayyear, ayname, ayterm, iscurrent from tab_Academicyear where iscurrent=0";
            SqlDataReader reader = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis,
                System.Data.CommandType.Text, selectSql, null);
            try
            {
                while (reader.Read())
                {
                    AyInfo ay = new AyInfo();
                    ay.Ayid = Guid.Parse(Convert.ToString(reader[0]));
                    ay.Ayyear = reader.GetInt32(1);
                    ay.Ayname = reader.GetString(2);
                    ay.Ayterm = reader.GetString(3);
                    ay.Iscurrent = reader.GetInt32(4);
                    list.Add(ay);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }
    }
}
