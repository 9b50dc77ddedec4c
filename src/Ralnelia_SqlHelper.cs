/*
 * Small ADO.NET wrappers that open a new SQL Server connection for each call, using the "Ralnelia"
 * connection string from the application config, attach the given parameters and run one command.
 * ExecuteReader hands back an open reader, and the caller owns it and must close it to release the
 * connection. ExecuteNonQuery and ExecuteScalar close their connection before returning.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
namespace Ralnelia.Blog
{
    /// <summary>
    /// 数据库访问
    /// </summary>
    public class Ralnelia_SqlHelper
    {
        /// <summary>
        /// 连接字符串，读自 web.config
        /// </summary>
        public static string DbConnectionString
        {
            get { return ConfigurationManager.ConnectionStrings["Ralnelia"].ConnectionString; }
        }

        /// <summary>
        /// A null parameter array is allowed and adds nothing.
        /// </summary>
        private static SqlCommand PrepareCommand(SqlConnection conn, CommandType cmdType, string cmdText, SqlParameter[] cmdParms)
        {
            SqlCommand cmd = new SqlCommand(cmdText, conn);
            cmd.CommandType = cmdType;
            if (cmdParms != null)
            {
                foreach (SqlParameter parm in cmdParms)
                {
                    cmd.Parameters.Add(parm);
                }
            }
            return cmd;
        }

        #region 返回只读数据，关闭读取器时关闭连接
        public static SqlDataReader ExecuteReader(string connectionString, CommandType cmdType, string cmdText, params SqlParameter[] commandParameters)
        {
            SqlConnection conn = new SqlConnection(connectionString);
            try
            {
                conn.Open();
                SqlCommand cmd = PrepareCommand(conn, cmdType, cmdText, commandParameters);
                // CloseConnection ties the connection's lifetime to the reader, so closing the
                // reader also closes the connection.
                SqlDataReader rdr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                // Clearing detaches the SqlParameter objects, since one parameter can belong to
                // only one command's collection at a time.
                cmd.Parameters.Clear();
                return rdr;
            }
            catch
            {
                // No reader will own the connection after a failure here, so it is closed before
                // the exception is rethrown.
                conn.Close();
                throw;
            }
        }
        #endregion

        #region 执行命令，返回影响行数
        public static int ExecuteNonQuery(string connectionString, CommandType cmdType, string cmdText, params SqlParameter[] commandParameters)
        {
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.Open();
                SqlCommand cmd = PrepareCommand(conn, cmdType, cmdText, commandParameters);
                int val = cmd.ExecuteNonQuery();
                cmd.Parameters.Clear();
                return val;
            }
        }
        #endregion

        #region 返回第一行第一列
        public static object ExecuteScalar(string connectionString, CommandType cmdType, string cmdText, params SqlParameter[] commandParameters)
        {
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.Open();
                SqlCommand cmd = PrepareCommand(conn, cmdType, cmdText, commandParameters);
                object val = cmd.ExecuteScalar();
                cmd.Parameters.Clear();
                return val;
            }
        }
        #endregion
    }
}
