/*
 * Carries the values written to a SapPlus row. UpdateSapPlus uses each property name as a column
 * name, so any property added here joins every update and must match a column. Value-type fields
 * are never NULL in that update.
 */
using System;

namespace GALDALIA.PFEPBusinessServices.BusinessServices.Model.Data
{
    /// <summary>
    /// SapPlus 中由报价信息更新的字段
    /// </summary>
    public class SapPlus
    {
        public string SupplierCode { get; set; }
        public string DeliveryTime { get; set; }
        public string ZXBZL { get; set; }
        public string ZXSHL { get; set; }
        public decimal PB00 { get; set; }
        public string Currency { get; set; }
        public string PriceUnit { get; set; }
        public DateTime ApprovalFinishedDate { get; set; }
        public int SapStatus { get; set; }
        public string EnquiryStatus { get; set; }
        public string EnquiryCount { get; set; }
        public string IsExceedTime { get; set; }
        public string ExceedTimeCount { get; set; }
    }
}
