/*
 * Finds which codes in a comma-separated list of supplier codes already appear in ReceivingSite.
 * It returns a one-column table of those codes, or null on failure.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GALDALIA.BaseContext.Common;
using GALDALIA.BaseContext.Concrete;
using DbType = GALDALIA.BaseContext.Concrete.DbType;

namespace GALDALIA.PFEPBusinessServices.BusinessServices.Business
{
    /// <summary>
    /// 收料地点业务
    /// </summary>
    public class ReceivingSiteBusiness : DbContext
    {
        public ReceivingSiteBusiness(string connStr, DbType dbType) : base(connStr, dbType)
        {
        }

        /// <summary>
        /// 返回逗号分隔的供应商编号中收料地点已有的编号（SupplierCode 列）
        /// </summary>
        public DataTable GetSupplierCodeIsExists(IDbTransaction trans, string supplierCodes, ResultMessage r)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            // Each code becomes its own parameter, so "A,B" gives IN (@p0, @p1). Codes are not
            // trimmed, and Join runs the lazy Select before the dictionary is passed on.
            string codes = string.Join(", ", supplierCodes.Split(',').Select(code => AddParameter(parameters, code)));
            return ExecuteDataTable(trans, "SELECT DISTINCT SupplierCode FROM ReceivingSite WHERE SupplierCode IN (" + codes + ")", parameters, r);
        }
    }
}
