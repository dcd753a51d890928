using System;
using System.ServiceProcess;
using System.Reflection;
using GALDALIA.PFEPWindowsServices.CommonServices;
using System.ComponentModel;
using GALDALIA.BaseContext.Common;

namespace GALDALIA.PFEPWindowsServices
{
    /// <summary>
    /// Window服务
    /// </summary>
    public class StartService : System.ServiceProcess.ServiceBase
    {
        //停止服务标示，工作线程在其为 true 时不执行
        internal static bool isStop = false;

        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public StartService()
        {
            InitializeComponent();
            // Pause and stop set isStop, continue clears it; the worker thread starts no pass
            // while it is set.
            this.CanPauseAndContinue = true;
            this.CanStop = true;
        }

        /// <summary>
        /// 暂停
        /// </summary>
        protected override void OnPause()
        {
            LoggerContext2.CreateInstance().Write("Operation", UtilityBase.GetExceptionMessage(MethodBase.GetCurrentMethod(), null, "\r\n\r\n.....暂停服务.....\r\n\r\n"));
            // The worker thread starts no pass until continued.
            isStop = true;
        }

        /// <summary>
        /// 继续
        /// </summary>
        protected override void OnContinue()
        {
            LoggerContext2.CreateInstance().Write("Operation", UtilityBase.GetExceptionMessage(MethodBase.GetCurrentMethod(), null, "\r\n\r\n.....继续服务.....\r\n\r\n"));
            isStop = false;
        }

        /// <summary>
        /// 停止
        /// </summary>
        protected override void OnStop()
        {
            LoggerContext2.CreateInstance().Write("Operation", UtilityBase.GetExceptionMessage(MethodBase.GetCurrentMethod(), null, "\r\n\r\n.....停止服务.....\r\n\r\n"));
            // The worker thread starts no further pass; as a background thread it does not keep
            // the process alive.
            isStop = true;
        }

        /// <summary>
        /// 开始
        /// </summary>
        /// <param name="args"></param>
        protected override void OnStart(string[] args)
        {
            // Only failures creating or starting the thread are caught here; errors inside the
            // loop are handled by ThreadProcessing.
            try
            {
                //启动线程执行任务
                if (isStop == false)
                {
                    // Work runs on a separate thread so OnStart returns promptly, as the service
                    // control manager expects.
                    ThreadWithState threadWithState = new ThreadWithState();
                    System.Threading.Thread threadProcessing = new System.Threading.Thread(new System.Threading.ThreadStart(threadWithState.ThreadProcessing));
                    // Background thread, so it does not keep the process alive once the service stops.
                    threadProcessing.IsBackground = true;
                    threadProcessing.Start();
                }
            }
            catch (Exception ex)
            {
                string msg = string.Format("服务异常停止，停止时间({0})",
                                              DateTime.Now);

                #region 记录事件日志
                LoggerContext2.CreateInstance().Write("Error", UtilityBase.GetExceptionMessage(MethodBase.GetCurrentMethod(), ex, msg));
                #endregion
            }
        }

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            // 
            // StartService
            //
            this.ServiceName = "GALDALIA.PFEPWindowsServices";
        }

        #endregion
    }
}
