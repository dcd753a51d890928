/*
 * Entry point: hands one StartService instance to ServiceBase.Run, which serves control requests
 * until the service stops.
 */
using System.ServiceProcess;

namespace GALDALIA.PFEPWindowsServices
{
    /// <summary>
    /// 入口程序
    /// </summary>
    static class Program
    {
        static void Main()
        {
            ServiceBase[] ServicesToRun;

            ServicesToRun = new ServiceBase[] { new StartService() };
            ServiceBase.Run(ServicesToRun);
        }
    }
}
