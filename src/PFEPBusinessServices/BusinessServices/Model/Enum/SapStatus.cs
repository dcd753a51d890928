namespace GALDALIA.PFEPBusinessServices.BusinessServices.Model.Enum
{
    /// <summary>
    /// SapPlus 状态
    /// </summary>
    public enum SapStatus
    {
        报价单完成
    }
}
