/*
 * Runs SQL Server commands for the data layer. Each public method builds its command through
 * PrepareCommand, which opens the connection if needed, attaches any transaction and adds the
 * parameters. The method then executes the command and clears its parameter collection. Overloads
 * that take a connection string create and dispose their own connection. Overloads that take a
 * transaction reuse its connection and leave commit, rollback and closing to the caller.
 * ExecuteReader is the exception: its reader owns the connection.
 */
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace DBUtility
{
    /// <summary>
    /// 数据库访问帮助类（SQL Server）
    /// </summary>
    public abstract class SQLHelper
    {
        /// <summary>
        /// 连接字符串，取自配置文件 connectionStrings 中的 ExamAnalysis
        /// </summary>
        public static readonly string connectionStringToExamAnalysis = ConfigurationManager.ConnectionStrings["ExamAnalysis"].ConnectionString;

        public static int ExecuteNonQuery(string connectionString, CommandType cmdType, string cmdText, params SqlParameter[] commandParameters)
        {
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                SqlCommand cmd = PrepareCommand(conn, null, cmdType, cmdText, commandParameters);
                int val = cmd.ExecuteNonQuery();
                // Clearing detaches the SqlParameter objects from this command. ADO.NET lets a
                // parameter sit in only one collection at a time, so without this step the caller
                // could not reuse the same instances on another command.
                cmd.Parameters.Clear();
                return val;
            }
        }

        public static int ExecuteNonQuery(SqlTransaction trans, CommandType cmdType, string cmdText, params SqlParameter[] commandParameters)
        {
            // The transaction's connection is used as is. Nothing here commits, rolls back or
            // closes it, so the caller owns the transaction's whole lifetime.
            SqlCommand cmd = PrepareCommand(trans.Connection, trans, cmdType, cmdText, commandParameters);
            int val = cmd.ExecuteNonQuery();
            cmd.Parameters.Clear();
            return val;
        }

        /// <summary>
        /// The reader owns its connection and closes it when it is closed.
        /// </summary>
        public static SqlDataReader ExecuteReader(string connectionString, CommandType cmdType, string cmdText, params SqlParameter[] commandParameters)
        {
            SqlConnection conn = new SqlConnection(connectionString);
            try
            {
                SqlCommand cmd = PrepareCommand(conn, null, cmdType, cmdText, commandParameters);
                // There is no using block here, so CloseConnection is what makes closing or
                // disposing the reader also close conn.
                SqlDataReader rdr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                cmd.Parameters.Clear();
                return rdr;
            }
            catch
            {
                // If anything fails before a reader exists, nothing owns the connection, so it is
                // closed here before the exception is rethrown.
                conn.Close();
                throw;
            }
        }

        public static object ExecuteScalar(string connectionString, CommandType cmdType, string cmdText, params SqlParameter[] commandParameters)
        {
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                SqlCommand cmd = PrepareCommand(conn, null, cmdType, cmdText, commandParameters);
                // ExecuteScalar returns the first column of the first row. It returns null when
                // there are no rows and DBNull.Value when that cell is NULL, so callers must
                // handle both.
                object val = cmd.ExecuteScalar();
                cmd.Parameters.Clear();
                return val;
            }
        }

        public static object ExecuteScalar(SqlTransaction trans, CommandType cmdType, string cmdText, params SqlParameter[] commandParameters)
        {
            SqlCommand cmd = PrepareCommand(trans.Connection, trans, cmdType, cmdText, commandParameters);
            object val = cmd.ExecuteScalar();
            cmd.Parameters.Clear();
            return val;
        }

        public static DataTable GetDataTable(string connectionString, CommandType cmdType, string cmdText, params SqlParameter[] commandParameters)
        {
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                SqlCommand cmd = PrepareCommand(conn, null, cmdType, cmdText, commandParameters);
                DataTable dt = new DataTable();
                // The connection is already open, so Fill leaves it open, and the using block
                // closes it afterwards.
                new SqlDataAdapter(cmd).Fill(dt);
                cmd.Parameters.Clear();
                return dt;
            }
        }

        private static SqlCommand PrepareCommand(SqlConnection conn, SqlTransaction trans, CommandType cmdType, string cmdText, SqlParameter[] cmdParms)
        {
            if (conn.State != ConnectionState.Open)
                conn.Open();
            SqlCommand cmd = new SqlCommand(cmdText, conn);
            cmd.CommandType = cmdType;
            if (trans != null)
                cmd.Transaction = trans;
            if (cmdParms != null)
            {
                foreach (SqlParameter parm in cmdParms)
                {
                    // An Input parameter whose Value is null would count as not supplied, so it is
                    // sent as SQL NULL instead. This changes the caller's parameter object.
                    if (parm.Direction == ParameterDirection.Input && parm.Value == null)
                        parm.Value = System.DBNull.Value;
                    cmd.Parameters.Add(parm);
                }
            }
            return cmd;
        }
    }
}
