// 代替 Enterprise Library Data 的 DatabaseFactory 与 Database: 这里没有任何源提供 Enterprise Library,
// SQL Server 也无法运行, 由 MariaDB 代替, 通过 MySqlConnector 真实执行命令、参数与输出值.
// 连接串取自环境变量 GARRIFEN_DB, 默认为 db.sh 准备好的本机数据库. 只有 src/ 调用的成员.
using System;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    /// <summary>
    /// 创建数据库对象
    /// </summary>
    public static class DatabaseFactory
    {
        /// <summary>
        /// 按默认连接串创建数据库对象
        /// </summary>
        public static Database CreateDatabase()
        {
            return new Database(Environment.GetEnvironmentVariable("GARRIFEN_DB")
                ?? "Server=localhost;Database=garrifen;User ID=garrifen;Password=garrifen");
        }
    }

    /// <summary>
    /// 数据库
    /// </summary>
    public class Database
    {
        private string _connectionString;

        internal Database(string connectionString)
        {
            _connectionString = connectionString;
        }

        /// <summary>
        /// 创建连接
        /// </summary>
        public DbConnection CreateConnection()
        {
            return new MySqlConnection(_connectionString);
        }

        /// <summary>
        /// 创建SQL命令, SQL Server 的 convert(bigint ,X) 在 MariaDB 中写作 cast(X as signed)
        /// </summary>
        public DbCommand GetSqlStringCommand(string query)
        {
            return new MySqlCommand(Regex.Replace(query, @"convert\(\s*bigint\s*,\s*([^)]+?)\s*\)", "cast($1 as signed)", RegexOptions.IgnoreCase));
        }

        /// <summary>
        /// 创建存储过程命令
        /// </summary>
        public DbCommand GetStoredProcCommand(string storedProcedureName)
        {
            return new MySqlCommand(storedProcedureName) { CommandType = CommandType.StoredProcedure };
        }

        /// <summary>
        /// 增加输入参数
        /// </summary>
        public void AddInParameter(DbCommand command, string name, DbType dbType, object value)
        {
            AddParameter(command, name, dbType, ParameterDirection.Input, 0, value);
        }

        /// <summary>
        /// 增加输出参数
        /// </summary>
        public void AddOutParameter(DbCommand command, string name, DbType dbType, int size)
        {
            AddParameter(command, name, dbType, ParameterDirection.Output, size, null);
        }

        private static void AddParameter(DbCommand command, string name, DbType dbType, ParameterDirection direction, int size, object value)
        {
            DbParameter param = command.CreateParameter();
            param.ParameterName = name;
            param.DbType = dbType;
            param.Direction = direction;
            param.Size = size;
            param.Value = value ?? DBNull.Value;
            command.Parameters.Add(param);
        }

        /// <summary>
        /// 在新连接上执行命令
        /// </summary>
        public int ExecuteNonQuery(DbCommand command)
        {
            using (DbConnection conn = CreateConnection())
            {
                conn.Open();
                command.Connection = conn;
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 在事务中执行命令
        /// </summary>
        public int ExecuteNonQuery(DbCommand command, DbTransaction transaction)
        {
            command.Connection = transaction.Connection;
            command.Transaction = transaction;
            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// 取参数值(输出参数在执行后取)
        /// </summary>
        public object GetParameterValue(DbCommand command, string name)
        {
            return command.Parameters[name].Value;
        }
    }
}
