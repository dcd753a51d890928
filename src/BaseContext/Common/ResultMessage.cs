namespace GALDALIA.BaseContext.Common
{
    /// <summary>
    /// 执行结果信息
    /// </summary>
    public class ResultMessage
    {
        /// <summary>
        /// 错误信息，无错误时为空串
        /// </summary>
        public string ErrorMessage { get; set; } = string.Empty;

        /// <summary>
        /// 执行结果，未执行成功前为 Failure
        /// </summary>
        public ResultType Status { get; set; } = ResultType.Failure;
    }
}
