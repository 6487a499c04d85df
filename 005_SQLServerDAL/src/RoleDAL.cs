/*
 * Inserts a list of roles into [tab_roles] inside one transaction on a connection it opens itself,
 * so either every row is inserted or, on any exception, all are rolled back.
 */
using System;
using System.Data;
using DBUtility;
using System.Data.SqlClient;
using IDAL;
using System.Collections.Generic;
using Entity;
using Common;

namespace SQLServerDAL
{
    public class RoleDAL:IRoleDAL
    {
        #region 按照类批量插入角色信息 + bool AddBatch(IList<RoleInfo> roleList, out int errorcode)
        /// <summary>
        /// 按照类批量插入角色信息
        /// </summary>
        /// <param name="roleList">角色类的列表信息</param>
        /// <param name="errorcode">
        /// 0：操作成功
        /// 1：操作失败
        /// </param>
        /// <returns>true 操作成功，false 操作失败</returns>
        public bool AddBatch(IList<RoleInfo> roleList, out int errorcode)
        {
            string sql = @"insert into [tab_roles] (rolename, roletype) values (@rolename, @roletype)";
            // The same parameter objects are reused for every row, with only their values changed.
            SqlParameter[] parms = new SqlParameter[]
                {
                    new SqlParameter("@rolename", SqlDbType.VarChar, 50),
                    new SqlParameter("@roletype", SqlDbType.VarChar, 50)
                };
            SqlTransaction tran = null;
            System.Data.SqlClient.SqlConnection conn = null;
            try
            {
                conn = new SqlConnection(SQLHelper.connectionStringToExamAnalysis);
                conn.Open();
                //开启事务
                tran = conn.BeginTransaction();;
                // roletype stores the enum's first flag description text rather than its number;
                // an empty roleList commits with no inserts and returns true.
                foreach (RoleInfo info in roleList)
                {
                    parms[0].Value = info.RoleName;
                    parms[1].Value = EnumDescInfo<RoleTypeEnum>.GetFlagsEnumInfo(info.RoleType)[0].Desc;
                    SQLHelper.ExecuteNonQuery(tran, CommandType.Text, sql, parms);
                }
                tran.Commit();
                errorcode = 0;
                return true;
            }
            catch (Exception ex)
            {
                // tran is still null if opening the connection or starting the transaction threw,
                // so there is nothing to roll back; errorcode 1 covers every failure.
                if (tran != null)
                    tran.Rollback();
                errorcode = 1;
                return false;
            }
            finally
            {
                if (conn != null && conn.State == ConnectionState.Open)
                    conn.Close();
            }
        }
        #endregion
    }
}
