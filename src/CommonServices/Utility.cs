using GALDALIA.BaseContext.Common;
using System.ServiceProcess;

namespace GALDALIA.PFEPWindowsServices.CommonServices
{
    /// <summary>
    /// 工具类
    /// </summary>
    public class Utility : UtilityBase
    {
        /// <summary>
        /// 服务名
        /// </summary>
        public static string serviceName = new StartService().ServiceName;
    }
}
