/*
 * Stores and reads score-interval rows in the tab_scoreinterval table, for either a single subject
 * (keyed by subid) or a composite subject (keyed by compositesubname). The two AddOrUpdate methods
 * replace a set of rows inside one transaction: they run one delete, then one insert per item, and
 * either commit everything or roll everything back. Delete and DeleteComsub remove rows in a
 * single statement with no transaction. The two GetList overloads append the matching rows,
 * ordered by seq, to a list the caller passes in. Every method reports failure by returning false
 * rather than throwing, except where opening the connection or reader fails before the try block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBUtility;
using System.Data.SqlClient;
using System.Data;
using Entity;
using IDAL;

namespace SQLServerDAL
{
    /// <summary>
    /// 得分排名数据存取类
    /// </summary>
    public class SiDAL : ISiDAL
    {
        /// <summary>
        /// 排名得分段（单科目）批量添加或编辑记录
        /// </summary>
        /// <param name="list">集合</param>
        /// <param name="errorcode">返回错误代码</param>
        /// <returns></returns>
        public bool AddOrUpdate(IList<SiInfo> list, out int errorcode)
        {
            // Stays 0 on success; it is set to 1 only when a command inside the transaction
            // throws.
            errorcode = 0;
            //先删除相同记录项，之后在添加
            string deleteCmdText = @"delete from tab_scoreinterval where fullscore=@fullscore and intype=@intype and subid=@subid and exid=@exid";
            string insertCmdText = @"insert into tab_scoreinterval 
                                (inname, insvalue, inevalue, fullscore, intype, seq, exid, subid)
                                 values 
                                (@inname, @insvalue, @inevalue, @fullscore, @intype, @seq, @exid, @subid)";
            // The connection is opened and the transaction begun before the try block, so a
            // failure here propagates to the caller as an exception rather than returning false
            // with errorcode set.
            SqlConnection conn = new SqlConnection(DBUtility.SQLHelper.connectionStringToExamAnalysis);
            conn.Open();
            SqlTransaction tran = conn.BeginTransaction(IsolationLevel.ReadCommitted);
            // One parameter array is shared by the delete and the insert, and its values are
            // overwritten for each item. The delete text uses only @fullscore, @intype, @subid and
            // @exid from it.
            SqlParameter[] parameters = new SqlParameter[]{
                    new SqlParameter("@inname",SqlDbType.VarChar,100), 
                    new SqlParameter("@insvalue",SqlDbType.Decimal), 
                    new SqlParameter("@inevalue",SqlDbType.Decimal), 
                    new SqlParameter("@fullscore",SqlDbType.Decimal), 
                    new SqlParameter("@intype",SqlDbType.Int),
                    new SqlParameter("@seq",SqlDbType.Int),
                    new SqlParameter("@exid",SqlDbType.UniqueIdentifier),
                    new SqlParameter("@subid",SqlDbType.UniqueIdentifier)
                };
            try
            {
                int i = 0;
                foreach (SiInfo model in list)
                {
                    parameters[0].Value = model.Inname;
                    parameters[1].Value = model.Insvalue;
                    parameters[2].Value = model.Inevalue;
                    parameters[3].Value = model.Fullscore;
                    parameters[4].Value = model.Intype;
                    // A missing Seq is stored as SQL NULL, which GetList later reads back as a
                    // null Seq.
                    parameters[5].Value = model.Seq.HasValue ? model.Seq : Convert.DBNull;
                    // A fixed GUID is bound instead of DBNull, so the column is never NULL and the
                    // equality filters in the delete and in GetList can still match these rows.
                    parameters[6].Value = model.Exid.HasValue ? model.Exid : Guid.Parse("00000000-0000-0000-0000-000000000000");//考试主表记录标识
                    parameters[7].Value = model.Subid.HasValue ? model.Subid : Guid.Parse("00000000-0000-0000-0000-000000000000");//科目ID

                    // The delete runs only once, with the first item's values, so the replaced
                    // scope is whatever that item names. For example, with three items sharing
                    // exid E, subid S, intype 1 and fullscore 150, one delete clears the existing
                    // (150, 1, S, E) rows and three inserts follow. Later items are inserted
                    // without any delete of their own.
                    if (i == 0)
                    {
                        i++;
                        SQLHelper.ExecuteNonQuery(tran, CommandType.Text, deleteCmdText, parameters);
                    }
                    SQLHelper.ExecuteNonQuery(tran, CommandType.Text, insertCmdText, parameters);
                }
                // Reached only after every insert succeeds. With an empty list, no command runs,
                // the commit is empty, and the method still returns true.
                tran.Commit();
                return true;
            }
            catch (Exception)
            {
                errorcode = 1;//添加异常
                // Rolls back the delete together with any inserts already made, so the old rows
                // survive a failed batch.
                tran.Rollback();
                return false;
            }
            finally
            {
                // Runs after the commit or rollback and closes the connection on every path
                // through the try.
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Works like AddOrUpdate, but the rows are keyed by the composite subject name instead of
        /// subid. Here the delete filters on fullscore, intype, compositesubname and exid, and the
        /// insert leaves subid out.
        /// </summary>
        public bool AddOrUpdateComsub(IList<SiInfo> list, out int errorcode)
        {
            errorcode = 0;
            // The delete's scope again comes only from the first item in the list, as in
            // AddOrUpdate.
            string deleteCmdText = @"delete from tab_scoreinterval where fullscore=@fullscore and intype=@intype and compositesubname=@compositesubname and exid=@exid";
            string insertCmdText = @"insert into tab_scoreinterval 
                                (inname, insvalue, inevalue, fullscore, intype, seq, exid, compositesubname)
                                 values 
                                (@inname, @insvalue, @inevalue, @fullscore, @intype, @seq, @exid, @compositesubname)";
            SqlConnection conn = new SqlConnection(DBUtility.SQLHelper.connectionStringToExamAnalysis);
            conn.Open();
            SqlTransaction tran = conn.BeginTransaction(IsolationLevel.ReadCommitted);
            SqlParameter[] parameters = new SqlParameter[]{
                    new SqlParameter("@inname",SqlDbType.VarChar,100), 
                    new SqlParameter("@insvalue",SqlDbType.Decimal), 
                    new SqlParameter("@inevalue",SqlDbType.Decimal), 
                    new SqlParameter("@fullscore",SqlDbType.Decimal), 
                    new SqlParameter("@intype",SqlDbType.Int),
                    new SqlParameter("@seq",SqlDbType.Int),
                    new SqlParameter("@exid",SqlDbType.UniqueIdentifier),
                    new SqlParameter("@compositesubname",SqlDbType.VarChar,250)
                };
            try
            {
                int i = 0;
                foreach (SiInfo model in list)
                {
                    parameters[0].Value = model.Inname;
                    parameters[1].Value = model.Insvalue;
                    parameters[2].Value = model.Inevalue;
                    parameters[3].Value = model.Fullscore;
                    parameters[4].Value = model.Intype;
                    parameters[5].Value = model.Seq.HasValue ? model.Seq : Convert.DBNull;
                    parameters[6].Value = model.Exid.HasValue ? model.Exid : Guid.Parse("00000000-0000-0000-0000-000000000000");//考试主表记录标识
                    // Bound as given, with no fallback. A null name reaches the delete's equality
                    // filter unchanged.
                    parameters[7].Value = model.Compositesubname;

                    if (i == 0)
                    {
                        i++;
                        SQLHelper.ExecuteNonQuery(tran, CommandType.Text, deleteCmdText, parameters);
                    }
                    SQLHelper.ExecuteNonQuery(tran, CommandType.Text, insertCmdText, parameters);
                }
                tran.Commit();
                return true;
            }
            catch (Exception)
            {
                errorcode = 1;//添加异常
                tran.Rollback();
                return false;
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// 删除得分段设置
        /// </summary>
        /// <param name="exid">考试Id</param>
        /// <param name="subid">科目Id</param>
        /// <param name="intype">类型</param>
        /// <returns></returns>
        public bool Delete(Guid exid, Guid subid, int intype)
        {
            // Deletes every interval row for the exam, subject and type. There is no transaction
            // here, because it is a single statement.
            string cmdText = @"delete from tab_scoreinterval where exid=@exid and subid=@subid and intype=@intype";
            SqlParameter[] parameters = new SqlParameter[]{
                    new SqlParameter("@exid",SqlDbType.UniqueIdentifier), //考试表记录标识 exid
                    new SqlParameter("@subid",SqlDbType.UniqueIdentifier), //科目标识
                    new SqlParameter("@intype",SqlDbType.Int)//类型
                };
            parameters[0].Value = exid;
            parameters[1].Value = subid;
            parameters[2].Value = intype;

            try
            {
                // Returns true even when no row matched. False means only that the command threw.
                SQLHelper.ExecuteNonQuery(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, cmdText, parameters);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Appends to the list the caller passes in without clearing it first, so calling this
        /// twice with the same list gives duplicate entries.
        /// </summary>
        public bool GetList(ref IList<SiInfo> list, Guid exid, Guid subid, int intype)
        {
            string cmdText = @"select inid, inname, insvalue, inevalue, intype, 
                                    exid, subid, fullscore, seq from tab_scoreinterval
                                    where subid=@subid and exid=@exid and intype=@intype
                                    order by seq";
            SqlParameter[] parameters = new SqlParameter[]{
                    new SqlParameter("@subid",SqlDbType.UniqueIdentifier),
                    new SqlParameter("@exid",SqlDbType.UniqueIdentifier),
                    new SqlParameter("@intype",SqlDbType.Int)
                };
            parameters[0].Value = subid;
            parameters[1].Value = exid;
            parameters[2].Value = intype;
            // The reader is opened before the try block, so a failure to connect or run the query
            // propagates as an exception instead of returning false.
            SqlDataReader sdr = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, cmdText, parameters);
            try
            {
                while (sdr.Read())
                {
                    SiInfo model = new SiInfo();
                    // Each column is read by position, so indexes 0 to 8 must stay in step with
                    // the select list above.
                    model.Inid = Guid.Parse(sdr[0].ToString());
                    model.Inname = sdr[1].ToString();
                    model.Insvalue = Convert.ToDecimal(sdr[2]);
                    model.Inevalue = Convert.ToDecimal(sdr[3]);
                    model.Intype = Convert.ToInt32(sdr[4]);
                    model.Exid = Guid.Parse(sdr[5].ToString());
                    // A NULL subid turns into an empty string here, which Guid.Parse rejects. The
                    // catch then returns false, and any rows already added stay in the caller's
                    // list.
                    model.Subid = Guid.Parse(sdr[6].ToString());
                    // DBNull is checked before the conversion because Convert.ToInt32 would throw
                    // on it.
                    model.Seq = DBNull.Value.Equals(sdr[8]) ? (int?)null : Convert.ToInt32(sdr[8]);
                    decimal dec;
                    // Fullscore is assigned only when the column is non-NULL and its text parses
                    // as a decimal. Otherwise the property keeps whatever SiInfo gives it by
                    // default, and no error is raised.
                    if (!DBNull.Value.Equals(sdr[7]) && decimal.TryParse(Convert.ToString(sdr[7]), out dec))
                    {
                        model.Fullscore = dec;
                    }
                    list.Add(model);
                }
                return true;
            }
            catch (Exception)
            {
                // A failed conversion on any row, for example Convert.ToDecimal on a NULL
                // insvalue, ends the read. The method then returns false, and the rows added
                // before the failure remain in the list.
                return false;
            }
            finally
            {
                // Closes the reader on success and on failure alike.
                if (sdr != null)
                {
                    sdr.Close();
                }
            }
        }

        /// <summary>
        /// Overload for composite subjects. It filters by compositesubname and maps column 6 to
        /// Compositesubname instead of Subid, and otherwise follows the same rules as the subid
        /// version.
        /// </summary>
        public bool GetList(ref IList<SiInfo> list, Guid exid, string comsubname, int intype)
        {
            string cmdText = @"select inid, inname, insvalue, inevalue, intype, 
                                    exid, compositesubname, fullscore, seq from tab_scoreinterval
                                    where compositesubname=@compositesubname and exid=@exid and intype=@intype
                                    order by seq";
            SqlParameter[] parameters = new SqlParameter[]{
                    new SqlParameter("@compositesubname",SqlDbType.VarChar,250),
                    new SqlParameter("@exid",SqlDbType.UniqueIdentifier),
                    new SqlParameter("@intype",SqlDbType.Int)
                };
            parameters[0].Value = comsubname;
            parameters[1].Value = exid;
            parameters[2].Value = intype;
            SqlDataReader sdr = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, cmdText, parameters);
            try
            {
                while (sdr.Read())
                {
                    SiInfo model = new SiInfo();
                    model.Inid = Guid.Parse(sdr[0].ToString());
                    model.Inname = sdr[1].ToString();
                    model.Insvalue = Convert.ToDecimal(sdr[2]);
                    model.Inevalue = Convert.ToDecimal(sdr[3]);
                    model.Intype = Convert.ToInt32(sdr[4]);
                    model.Exid = Guid.Parse(sdr[5].ToString());
                    // A NULL name comes back as an empty string here, not as null.
                    model.Compositesubname = sdr[6].ToString();
                    model.Seq = DBNull.Value.Equals(sdr[8]) ? (int?)null : Convert.ToInt32(sdr[8]);
                    decimal dec;
                    if (!DBNull.Value.Equals(sdr[7]) && decimal.TryParse(Convert.ToString(sdr[7]), out dec))
                    {
                        model.Fullscore = dec;
                    }
                    list.Add(model);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (sdr != null)
                {
                    sdr.Close();
                }
            }
        }

        /// <summary>
        /// Composite-subject form of Delete. It removes every row for the exam, name and type, and
        /// returns true even when nothing matched.
        /// </summary>
        public bool DeleteComsub(Guid exid, string compositesubname, int intype)
        {
            string cmdText = @"delete from tab_scoreinterval where exid=@exid and compositesubname=@compositesubname and intype=@intype";
            SqlParameter[] parameters = new SqlParameter[]{
                    new SqlParameter("@exid",SqlDbType.UniqueIdentifier), //考试表记录标识 exid
                    new SqlParameter("@compositesubname",SqlDbType.VarChar,250), //组合科目名称
                    new SqlParameter("@intype",SqlDbType.Int)//类型
                };
            parameters[0].Value = exid;
            parameters[1].Value = compositesubname;
            parameters[2].Value = intype;

            try
            {
                // Runs as a standalone command with no transaction. Any exception is turned into
                // false, so the caller cannot tell a connection failure from a SQL error.
                SQLHelper.ExecuteNonQuery(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, cmdText, parameters);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
