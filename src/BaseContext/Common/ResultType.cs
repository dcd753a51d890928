namespace GALDALIA.BaseContext.Common
{
    /// <summary>
    /// 执行结果类型
    /// </summary>
    public enum ResultType
    {
        Failure,
        Success
    }
}
