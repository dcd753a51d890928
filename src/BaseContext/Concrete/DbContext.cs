/*
 * Runs parameterized SQL for the derived business classes, either on a caller's transaction or on
 * a connection it opens itself. ExecuteReader is the single path to the database; ExecuteDataTable
 * and ExecuteNonQuery wrap it and dispose its reader. AddParameter and Where build the SQL text
 * and the parameter dictionary that travel into it together. Database errors come back through the
 * ResultMessage and the Error log, not as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Reflection;
using GALDALIA.BaseContext.Common;

namespace GALDALIA.BaseContext.Concrete
{
    /// <summary>
    /// 数据访问基类：连接由 DbProviderFactories 中以 DbType 命名的提供程序打开
    /// </summary>
    public class DbContext
    {
        private readonly string connStr;
        private readonly DbType dbType;

        public DbContext(string connStr, DbType dbType)
        {
            this.connStr = connStr;
            this.dbType = dbType;
        }

        /// <summary>
        /// 执行SQL并返回DataReader；trans 为 null 时使用自己的连接，随DataReader关闭。失败时写入 r 并返回 null
        /// </summary>
        protected IDataReader ExecuteReader(IDbTransaction trans, string sql, Dictionary<string, object> parameters, ResultMessage r)
        {
            // With a transaction, the command runs on that transaction's connection, and closing
            // it stays the caller's job. Only a connection opened here is closed, either on
            // failure or by the reader.
            IDbConnection conn = trans == null ? null : trans.Connection;
            try
            {
                if (trans == null)
                {
                    conn = DbProviderFactories.GetFactory(dbType.ToString()).CreateConnection();
                    conn.ConnectionString = connStr;
                    conn.Open();
                }
                IDbCommand cmd = conn.CreateCommand();
                cmd.Transaction = trans;
                cmd.CommandText = sql;
                foreach (KeyValuePair<string, object> parameter in parameters)
                {
                    IDbDataParameter p = cmd.CreateParameter();
                    p.ParameterName = parameter.Key;
                    p.Value = parameter.Value ?? DBNull.Value;
                    cmd.Parameters.Add(p);
                }
                // CloseConnection ties the private connection's lifetime to the reader, so the
                // caller must dispose the reader to release that connection.
                IDataReader reader = cmd.ExecuteReader(trans == null ? CommandBehavior.CloseConnection : CommandBehavior.Default);
                r.Status = ResultType.Success;
                return reader;
            }
            catch (Exception ex)
            {
                if (trans == null && conn != null)
                {
                    conn.Close();
                }
                // Status is set only on success, so a failure leaves whatever Status r already
                // had; the same text is also appended to Log/Error.txt.
                r.ErrorMessage = UtilityBase.GetExceptionMessage(MethodBase.GetCurrentMethod(), ex, sql);
                LoggerContext2.CreateInstance().Write("Error", r.ErrorMessage);
                return null;
            }
        }

        /// <summary>
        /// 执行查询并返回DataTable；失败时返回 null
        /// </summary>
        protected DataTable ExecuteDataTable(IDbTransaction trans, string sql, Dictionary<string, object> parameters, ResultMessage r)
        {
            using (IDataReader reader = ExecuteReader(trans, sql, parameters, r))
            {
                if (reader == null)
                {
                    return null;
                }
                DataTable dt = new DataTable();
                dt.Load(reader);
                return dt;
            }
        }

        /// <summary>
        /// 执行增删改语句
        /// </summary>
        protected void ExecuteNonQuery(IDbTransaction trans, string sql, Dictionary<string, object> parameters, ResultMessage r)
        {
            // The statement runs through ExecuteReader and the reader is disposed at once, which
            // also closes a connection opened privately.
            using (ExecuteReader(trans, sql, parameters, r))
            {
            }
        }

        /// <summary>
        /// 添加参数并返回参数名
        /// </summary>
        protected static string AddParameter(Dictionary<string, object> parameters, object value)
        {
            // Names follow the entry count: an empty dictionary gives @p0 and then @p1. Names stay
            // distinct only while every entry is added through this method.
            string name = "@p" + parameters.Count;
            parameters.Add(name, value);
            return name;
        }

        /// <summary>
        /// 由条件生成WHERE子句，每一项为相等条件；无条件时返回空串
        /// </summary>
        protected static string Where(Dictionary<string, object> where, Dictionary<string, object> parameters)
        {
            List<string> conditions = new List<string>();
            foreach (KeyValuePair<string, object> condition in where)
            {
                // Keys go into the SQL as column text, and only values become parameters. For
                // example, {SapPlusId: 5} with three parameters already present yields " WHERE
                // SapPlusId = @p3".
                conditions.Add(condition.Key + " = " + AddParameter(parameters, condition.Value));
            }
            return conditions.Count == 0 ? string.Empty : " WHERE " + string.Join(" AND ", conditions);
        }
    }
}
