/*
 * Installer picked up through RunInstaller(true). Its designer half registers the service under
 * LocalSystem with automatic start.
 */
using System.ServiceProcess;
using GALDALIA.PFEPWindowsServices.CommonServices;
using System.ComponentModel;

namespace GALDALIA.PFEPWindowsServices
{
    /// <summary>
    /// 安装类
    /// </summary>
    [RunInstaller(true)]
    public partial class ProjectInstaller : System.Configuration.Install.Installer
    {
        public ProjectInstaller()
        {
            InitializeComponent();
        }
    }
}
