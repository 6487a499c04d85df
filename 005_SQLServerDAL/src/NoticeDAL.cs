/*
 * Stores and reads notices in the tab_notice table through SQLHelper, always with the
 * connectionStringToExamAnalysis connection string. Add inserts one row stamped with the database
 * server's time, and Delete removes a batch of rows by id inside one transaction.
 * GetPagedNoticeList first counts every row, then fills a caller-supplied list with one page,
 * newest first. Each method turns errors inside its try block into a false return, but the paged
 * query runs its count and opens its reader before that block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IDAL;
using System.Data.SqlClient;
using System.Data;
using Entity;
using System.Data.Common;
using System.Collections;
using DBUtility;

namespace SQLServerDAL
{
    /// <summary>
    /// 通知公告
    /// </summary>
    public class NoticeDAL : INoticeDAL
    {
        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="noticeInfo">实体</param>
        /// <param name="errorcode">错误代码</param>
        /// <returns>1 是成功，0 是失败</returns>
        public bool Add(NoticeInfo noticeInfo, out int errorcode)
        {
            // errorcode stays 0 on success and becomes 1 both when no row is affected and when the
            // insert throws, so callers cannot tell the two apart.
            errorcode = 0;
            // postdate is not taken from the entity: getdate() stamps the row with the database
            // server's current time. noticeid is not in the column list, so no value for it is
            // sent.
            string sql = @"insert into [tab_notice] (title, remark, postdate, userid)
                                    values
                                    (@title, @remark, getdate(), @userid)";
            SqlParameter[] parameters = 
            { 
                new SqlParameter("@title", SqlDbType.VarChar, 250 ),
                new SqlParameter("@remark", SqlDbType.Text ),
                new SqlParameter("@userid", SqlDbType.VarChar )                
            };

            try
            {
                parameters[0].Value = noticeInfo.Title;
                parameters[1].Value = noticeInfo.Remark;
                parameters[2].Value = noticeInfo.UserId;
                // ret is the count returned by SQLHelper.ExecuteNonQuery, and any positive value
                // is taken as success.
                int ret = SQLHelper.ExecuteNonQuery(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, sql, parameters);
                if (ret > 0)
                {
                    return true;
                }

                errorcode = 1;   //执行失败
                return false;
            }
            catch (Exception)
            {
                errorcode = 1;   //执行失败
                return false;
            }
        }


        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="noticeId">GUID</param>
        /// <returns>1 是成功，0 是失败</returns>
        public bool Delete(Guid[] noticeId)
        {
            // One statement and one parameter object are reused for every id, and only the
            // parameter's value changes on each pass.
            string sql = "delete from [tab_notice] where noticeid=@noticeid";
            SqlParameter[] parameters = 
            { 
                new SqlParameter("@noticeid", SqlDbType.UniqueIdentifier )                
            };

            SqlConnection conn = null;
            SqlTransaction tran = null;

            try
            {
                conn = new SqlConnection(SQLHelper.connectionStringToExamAnalysis);
                conn.Open();
                // Every delete runs on this one transaction, so the whole batch is committed
                // together. An id that matches no row raises no error, so it is passed over and
                // the call still returns true. An empty array commits an empty transaction and
                // returns true.
                tran = conn.BeginTransaction();

                foreach (Guid n in noticeId)
                {
                    parameters[0].Value = n;

                    SQLHelper.ExecuteNonQuery(tran, CommandType.Text, sql, parameters);
                }

                tran.Commit();

                return true;
            }
            catch (Exception)
            {
                tran.Rollback();
                return false;
            }
            finally
            {
                // The connection is closed only if it was actually opened.
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }


        /// <summary>
        /// 分页
        /// </summary>
        /// <param name="list">返回列表</param>
        /// <param name="pageIndex">当前页</param>
        /// <param name="pageSize">每页摘要数</param>
        /// <param name="recordCount">总记录数</param>
        public bool GetPagedNoticeList(ref IList<NoticeInfo> list, int pageIndex, int pageSize, out int recordCount)
        {
            // pageIndex is 1-based: with pageIndex 3 and pageSize 10, beginIndex is 21 and
            // endIndex is 30.
            int beginIndex = (pageIndex - 1) * pageSize + 1;
            int endIndex = beginIndex + pageSize - 1;
            string sqlCount = "select count(*) from [tab_notice]";
            // recordCount is the size of the whole table, for the caller's page count, not the
            // number of rows on this page.
            recordCount = Convert.ToInt32(SQLHelper.ExecuteScalar(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, sqlCount, null));

            // row_number numbers all notices from 1, newest postdate first, and the outer query
            // keeps only the rows numbered from beginIndex to endIndex.
            string sqlp = @"select noticeid, title, remark, postdate, userid, row_number() over(order by postdate desc) as rownumber from [tab_notice]";
            string sql = @"select noticeid, title, remark, postdate, userid from (" +
                                    sqlp + @") t where rownumber between " + beginIndex + " and " + endIndex + " order by postdate desc";

            SqlDataReader sdr = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, sql, null);
            try
            {
                while (sdr.Read())
                {
                    NoticeInfo noticeInfo = new NoticeInfo();
                    // The id column is read through its string form and parsed back into a Guid.
                    noticeInfo.NoticeId = Guid.Parse(Convert.ToString(sdr[0]));
                    noticeInfo.Title = Convert.ToString(sdr[1]);
                    noticeInfo.Remark = Convert.ToString(sdr[2]);
                    noticeInfo.PostDate = Convert.ToDateTime(Convert.ToString(sdr[3]));
                    noticeInfo.UserId = Convert.ToString(sdr[4]);

                    // Rows are appended to the caller's list, which must not be null and which
                    // keeps any items already in it.
                    list.Add(noticeInfo);
                }
                return true;
            }
            catch (Exception)
            {
                // Rows read before the error stay in the list even though the method returns
                // false.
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
    }
}
