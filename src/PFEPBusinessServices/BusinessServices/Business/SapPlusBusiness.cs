/*
 * Updates SapPlus rows from a SapPlus object, writing every public property to the column of the
 * same name on the rows matched by the equality conditions.
 */
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using GALDALIA.BaseContext.Common;
using GALDALIA.BaseContext.Concrete;
using GALDALIA.PFEPBusinessServices.BusinessServices.Model.Data;
using DbType = GALDALIA.BaseContext.Concrete.DbType;

namespace GALDALIA.PFEPBusinessServices.BusinessServices.Business
{
    /// <summary>
    /// SapPlus 业务
    /// </summary>
    public class SapPlusBusiness : DbContext
    {
        public SapPlusBusiness(string connStr, DbType dbType) : base(connStr, dbType)
        {
        }

        /// <summary>
        /// 以 sapPlus 的各字段更新 where 选中的SapPlus行
        /// </summary>
        public void UpdateSapPlus(IDbTransaction trans, SapPlus sapPlus, Dictionary<string, object> where, ResultMessage r)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            List<string> fields = new List<string>();
            // All thirteen properties are set each time, including defaults such as 0 or the
            // minimum DateTime, and they take @p0 to @p12. Where then continues at @p13, and an
            // empty where updates every row.
            foreach (PropertyInfo property in typeof(SapPlus).GetProperties())
            {
                fields.Add(property.Name + " = " + AddParameter(parameters, property.GetValue(sapPlus, null)));
            }
            ExecuteNonQuery(trans, "UPDATE SapPlus SET " + string.Join(", ", fields) + Where(where, parameters), parameters, r);
        }
    }
}
