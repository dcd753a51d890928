/*
 * Reads SapPlus rows joined to their approved pricing information as a streaming reader, and
 * queues mail by inserting EmailTask rows. Both go through DbContext, on the given transaction or
 * on a private connection.
 */
using System.Collections.Generic;
using System.Data;
using GALDALIA.BaseContext.Common;
using GALDALIA.BaseContext.Concrete;
using GALDALIA.PFEPBusinessServices.CommonServices.Model.Data;
using DbType = GALDALIA.BaseContext.Concrete.DbType;

namespace GALDALIA.PFEPBusinessServices.CommonServices.Business
{
    /// <summary>
    /// 公共业务：报价信息、邮件任务
    /// </summary>
    public class DbCommonBusiness : DbContext
    {
        public DbCommonBusiness(string connStr, DbType dbType) : base(connStr, dbType)
        {
        }

        /// <summary>
        /// 每条SapPlus及其审批完成的报价信息一行；where 每项为相等条件，无条件时返回全部。DataReader关闭时连接随之关闭
        /// </summary>
        public IDataReader GetMaterialPricingInfoBySupplier(IDbTransaction trans, Dictionary<string, object> where, ResultMessage r)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            // The join is wrapped as derived table t, so the where keys filter t's output columns,
            // such as SapPlusId or a pricing column. Rows whose approval time is NULL never
            // appear.
            string sql = "SELECT * FROM (SELECT s.SapPlusId, s.EffectTime, s.Workday, m.供方编号, m.交货周期, m.最小包装量, m.最小送货量, m.PB00, m.币别, m.价格单位, m.审批完成时间"
                + " FROM SapPlus s INNER JOIN MaterialPricingInfo m ON m.SapPlusId = s.SapPlusId WHERE m.审批完成时间 IS NOT NULL) t" + Where(where, parameters);
            // Without a transaction the reader owns its connection, so the caller must dispose the
            // reader to close it; null comes back on failure.
            return ExecuteReader(trans, sql, parameters, r);
        }

        /// <summary>
        /// 写入邮件任务
        /// </summary>
        public void AddEmailTask(IDbTransaction trans, Emailer emailer, ResultMessage r)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            // Fixed parameter names are used here instead of AddParameter, and a null field is
            // sent as NULL.
            parameters.Add("@Operator", emailer.Operator);
            parameters.Add("@MailTo", emailer.MailTo);
            parameters.Add("@MailCc", emailer.MailCc);
            parameters.Add("@MailBcc", emailer.MailBcc);
            parameters.Add("@Subject", emailer.Subject);
            parameters.Add("@Body", emailer.Body);
            ExecuteNonQuery(trans, "INSERT INTO EmailTask (Operator, MailTo, MailCc, MailBcc, Subject, Body) VALUES (@Operator, @MailTo, @MailCc, @MailBcc, @Subject, @Body)", parameters, r);
        }
    }
}
