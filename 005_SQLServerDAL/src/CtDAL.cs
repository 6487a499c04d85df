/*
 * Stores and reads class types, which are rows of tab_classtype holding ctid and ctname, through
 * SQLHelper. Add and Edit first count rows with the same name and refuse a duplicate, then write.
 * Both report through errorcode: 0 for success, 1 for a duplicate name, and 2 for a write that
 * changed no row or threw. The two list methods append to the caller's list without clearing it.
 * Delete removes several types in one transaction and stops at the first type that a tab_class row
 * still refers to.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using IDAL;
using DBUtility;
using Entity;

namespace SQLServerDAL
{
    /// <summary>
    /// 数据访问类:CtDAL
    /// </summary>
    public class CtDAL : ICtDAL
    {
        #region ICtDAL 成员

        /// <summary>
        /// 增加一名考生类型
        /// </summary>
        /// <param name="ctInfo"></param>
        /// <returns></returns>
        public bool Add(CtInfo ctInfo, out int errorcode)
        {
            errorcode = 0;
            // The name check and the insert share one parameter, so both statements see the same
            // ctname.
            string find = "select count(ctid) from tab_classtype where ctname=@ctname";
            string strSql = "insert into tab_classtype (ctname) values (@ctname)";

            SqlParameter parm = new SqlParameter("@ctname", SqlDbType.VarChar, 250);
            parm.Value = ctInfo.Ctname;

            try
            {
                //考生类型
                object objCt = SQLHelper.ExecuteScalar(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, find, parm);
                // A count above zero means the name already exists; nothing is inserted, and
                // errorcode 1 tells the caller why.
                if (Convert.ToInt32(objCt) > 0)
                {
                    errorcode = 1;
                    return false;
                }

                int res = SQLHelper.ExecuteNonQuery(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql, parm);
                if (res > 0)
                {
                    return true;
                }
                else
                {
                    // Zero affected rows counts as a failed write and is reported the same way as
                    // an exception.
                    errorcode = 2;
                    return false;
                }
            }
            catch (Exception ex)
            {
                errorcode = 2;
                return false;
            }
        }


        /// <summary>
        /// 更新考生类型
        /// </summary>
        /// <param name="ctInfo"></param>
        /// <returns></returns>
        public bool Edit(CtInfo ctInfo, out int errorcode)
        {
            errorcode = 0;
            // Rows with the edited ctid are excluded, so saving a type under its own unchanged
            // name is not a duplicate; only another type with that name blocks the update.
            string find = "select count(ctid) from tab_classtype where ctid<>@ctid and ctname=@ctname";
            string strSql = "update tab_classtype set ctname=@ctname where ctid=@ctid";
            SqlParameter[] parameters = {
                                            new SqlParameter("@ctid", SqlDbType.UniqueIdentifier),
                                            new SqlParameter("@ctname", SqlDbType.VarChar, 250)
                                        };
            parameters[0].Value = ctInfo.Ctid;
            parameters[1].Value = ctInfo.Ctname;

            try
            {
                //考生类型
                object objCt = SQLHelper.ExecuteScalar(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, find, parameters);
                // Same codes as Add: 1 for a name held by another type, and 2 when the update
                // touches no row (for example an unknown ctid) or throws.
                if (Convert.ToInt32(objCt) > 0)
                {
                    errorcode = 1;
                    return false;
                }

                int res = SQLHelper.ExecuteNonQuery(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql, parameters);
                if (res > 0)
                {
                    return true;
                }
                else
                {
                    errorcode = 2;
                    return false;
                }
            }
            catch (Exception ex)
            {
                errorcode = 2;
                return false;
            }  
        }


        /// <summary>
        /// 获取考生类型列表
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public bool GetCtList(ref IList<CtInfo> list)
        {
            string strSql = "select ctid, ctname from tab_classtype";
            // The reader is opened outside the try, so if the query itself fails the exception
            // reaches the caller instead of producing false.
            SqlDataReader dr = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql, null);
            try
            {
                while(dr.Read())
                {
                    CtInfo ctInfo = new CtInfo();
                    // The column value is turned into a string and parsed back into a Guid; a row
                    // that fails to parse ends the loop and returns false, leaving the rows
                    // already added in the list.
                    ctInfo.Ctid = Guid.Parse(Convert.ToString(dr[0]));
                    ctInfo.Ctname = Convert.ToString(dr[1]);
                    list.Add(ctInfo);
                }
                return true;
            }
            catch(Exception ex)
            {
                return false;
            }
            finally
            {
                if (dr != null) { dr.Close(); }
            }
        }


        /// <summary>
        /// 获取考生类型列表分页
        /// </summary>
        /// <param name="list"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="recordCount"></param>
        /// <returns></returns>
        public bool GetPagedCtList(ref IList<CtInfo> list, int pageIndex, int pageSize, out int recordCount)
        {
            #region 计算分页参数
            // Converts a 1-based page into an inclusive row range: pageIndex 3 with pageSize 10
            // gives firstResult 21 and endResult 30.
            int firstResult = (pageIndex - 1) * pageSize + 1;
            int endResult = firstResult + pageSize - 1;
            #endregion

            string strCount = "select count(ctid) from tab_classtype";
            // recordCount is the total number of types, independent of the page, and is set before
            // the page query runs.
            recordCount = Convert.ToInt32(SQLHelper.ExecuteScalar(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strCount, null));
            // Numbers every row by ctid descending; the outer query keeps the rows whose number
            // falls in the range and sorts them in the same order.
            string strSqlPage = "select ctid, ctname, row_number() over(order by ctid desc) as rownumber from tab_classtype";

            #region 拼接SQL语句
            // A page past the end matches no rows, leaves the list unchanged and still returns
            // true.
            string strSql = "select ctid, ctname from (" + strSqlPage + ") t where rownumber between " + firstResult + " and " +
                            endResult + " order by ctid desc";
            #endregion

            SqlDataReader dr = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, strSql, null);
            try
            {
                while (dr.Read())
                {
                    CtInfo ctInfo = new CtInfo();
                    ctInfo.Ctid = Guid.Parse(Convert.ToString(dr[0]));
                    ctInfo.Ctname = Convert.ToString(dr[1]);
                    list.Add(ctInfo);
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }  
            finally
            {
                if (dr != null) { dr.Close(); }
            }
        }




        /// <summary>
        /// 删除考生类型
        /// </summary>
        /// <param name="ctidArr"></param>
        /// <param name="errorcode"></param>
        /// <returns></returns>
        public bool Delete(Guid[] ctidArr, out int errorcode)
        {
            // A type that any tab_class row still refers to cannot be deleted.
            string find = "select count(*) from [tab_class] where ctid=@ctid";
            string strSql = "delete from [tab_classtype] where ctid=@ctid";
            SqlParameter[] parameters = { new SqlParameter("@ctid", SqlDbType.UniqueIdentifier) };

            SqlConnection conn = new SqlConnection(SQLHelper.connectionStringToExamAnalysis);
            SqlTransaction trans = null;
            try
            {
                conn.Open();
                // All deletes run in one transaction on this connection and are committed together
                // only after every ctid has passed the check.
                trans = conn.BeginTransaction();
               foreach (Guid ctid in ctidArr)
                {
                    parameters[0].Value = ctid;
                    object obj = SQLHelper.ExecuteScalar(trans, CommandType.Text, find, parameters);
                    if (Convert.ToInt32(obj) > 0)
                    {
                        // Returning here skips Commit, so deletes done for earlier ctids in this
                        // call are not committed; errorcode 1 marks a type that is still
                        // referenced.
                        errorcode = 1;
                        return false;
                    }
                    SQLHelper.ExecuteNonQuery(trans, CommandType.Text, strSql, parameters);                    
                }
               errorcode = 0;
               // An empty ctidArr skips the loop, commits an empty transaction and returns true.
               trans.Commit();   
               return true;
            }
            catch (Exception ex)
            {
                // Any exception, including one from opening the connection, gives errorcode 2.
                errorcode = 2;
                return false;
            } 
            finally 
            { 
                // The connection is closed on every path, including the early return inside the
                // loop.
                if (conn != null && conn.State == ConnectionState.Open) { conn.Close(); }
            }
        }

       
        #endregion
    }
}
