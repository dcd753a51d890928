/*
 * Runs the service's worker loop on the thread that StartService starts. After a 20-second initial
 * wait, each pass reads material pricing rows and writes their price, delivery and approval-timing
 * figures back to the matching SapPlus record. It also gathers the supplier codes it sees, checks
 * them against supplier master data and receiving sites, and queues an administrator email listing
 * the codes missing from each. Passes repeat about hourly, and StartService.isStop holds them off.
 * Any exception other than a thread abort ends the loop: the worker queues an alert email, logs
 * the error and asks the service controller to stop the service.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Reflection;
using System.Data;
using System.ServiceProcess;
using GALDALIA.BaseContext.Common;
using GALDALIA.BaseContext.Concrete;
using GALDALIA.BaseSecurity;
using GALDALIA.PFEPBusinessServices.BusinessServices.Business;
using GALDALIA.PFEPBusinessServices.BusinessServices.Model.Data;
using GALDALIA.PFEPBusinessServices.BusinessServices.Model.Enum;
using GALDALIA.PFEPBusinessServices.CommonServices.Business;
using GALDALIA.PFEPBusinessServices.CommonServices.Model.Data;

namespace GALDALIA.PFEPWindowsServices.CommonServices
{
    /// <summary>
    /// 启动服务
    /// </summary>
    public class ThreadWithState
    {
        public void ThreadProcessing()
        {
            LoggerContext2.CreateInstance().Write("Log", UtilityBase.GetExceptionMessage(MethodBase.GetCurrentMethod(), null, "\r\n\r\n..... 调试启动服务 等待20秒 .....\r\n\r\n"));
            // A thread joining itself can never finish, so this call simply blocks for the
            // 20-second timeout.
            Thread.CurrentThread.Join(20 * 1000);
            LoggerContext2.CreateInstance().Write("Log", UtilityBase.GetExceptionMessage(MethodBase.GetCurrentMethod(), null, "\r\n\r\n..... 调试启动服务 已经等待20秒 .....\r\n\r\n"));
            try
            {
                // The loop has no exit condition; only an exception leaves it.
                while (true)
                {
                    //服务暂停或停止时不执行，一分钟后再检查
                    if (StartService.isStop)
                    {
                        // While paused or stopped, the flag is polled once a minute. A pass
                        // already under way is not interrupted.
                        Thread.Sleep(1000 * 60);
                        continue;
                    }
                    bool execFlag = false;
                    string currentDateTime = DateTime.Now.ToString("HH");

                    #region    根据供应商，更新SapPlus的财年Id信息

                    // Comma-joined supplier codes from every row read, duplicates included. They
                    // drive the supplier and receiving-site checks below.
                    string supplierCodes = string.Empty;
                    ResultMessage r = new ResultMessage();
                    Dictionary<string, object> dicName = new Dictionary<string, object>();
                    using (IDataReader drMaterialPricing = new DbCommonBusiness(ConfigInfo.DB.ConnStr, ConfigInfo.DB.DbType).GetMaterialPricingInfoBySupplier(null, dicName, r))
                    {
                        if (drMaterialPricing != null)
                        {
                            while (drMaterialPricing.Read())
                            {
                                // Each row's update reports into a fresh ResultMessage, so results
                                // from one row do not carry over to the next.
                                r = new ResultMessage();

                                string sapPlusId = drMaterialPricing["SapPlusId"].ToString();
                                DateTime effectTime = GetDate(drMaterialPricing["EffectTime"].ToString());
                                string supplierCode = drMaterialPricing["供方编号"].ToString();
                                // The code is appended before the PB00 test, so a row skipped for
                                // a bad PB00 still takes part in the supplier checks.
                                if (supplierCodes.Trim().Length > 0) supplierCodes += ",";
                                supplierCodes += supplierCode;
                                string deliveryTime = drMaterialPricing["交货周期"].ToString();
                                string zxbzl = drMaterialPricing["最小包装量"].ToString();
                                string zxshl = drMaterialPricing["最小送货量"].ToString();
                                // A blank or non-numeric PB00 leaves this row unchanged; the
                                // other rows are still processed.
                                decimal pb00;
                                if (!decimal.TryParse(drMaterialPricing["PB00"].ToString(), out pb00)) continue;
                                string currency = drMaterialPricing["币别"].ToString();
                                string priceUnit = drMaterialPricing["价格单位"].ToString();
                                DateTime approvalFinishedDate = GetDate(drMaterialPricing["审批完成时间"].ToString());
                                int workday = GetWorkday(drMaterialPricing["Workday"].ToString());
                                // Days from effect time to approval completion; a blank date maps
                                // to the default minimum date, and the counts are then not stored.
                                TimeSpan ts = approvalFinishedDate.Subtract(effectTime);
                                // Whole days only; a partial day is dropped. Example: effect time
                                // on day 1 and approval on day 12 give 11. With a workday of 8,
                                // the row is marked over time with an excess of 3. With a workday
                                // of 15, the excess of -4 is clamped to 0.
                                int enquiryCount = ts.Days;
                                string isExceedTime = enquiryCount > workday ? "超期" : "未超期";
                                int exceedTimeCount = enquiryCount - workday;
                                exceedTimeCount = exceedTimeCount <= 0 ? 0 : exceedTimeCount;

                                SapPlus sapPlus = new SapPlus();
                                sapPlus.SupplierCode = supplierCode;
                                sapPlus.DeliveryTime = deliveryTime;
                                sapPlus.ZXBZL = zxbzl;
                                sapPlus.ZXSHL = zxshl;
                                sapPlus.PB00 = pb00;
                                sapPlus.Currency = currency;
                                sapPlus.PriceUnit = priceUnit;
                                sapPlus.ApprovalFinishedDate = approvalFinishedDate;
                                // For an enum, GetHashCode returns its underlying integer value,
                                // and that value is what gets stored.
                                sapPlus.SapStatus = SapStatus.报价单完成.GetHashCode();
                                sapPlus.EnquiryStatus = "已审批";
                                sapPlus.EnquiryCount = enquiryCount.ToString();
                                sapPlus.IsExceedTime = isExceedTime;
                                sapPlus.ExceedTimeCount = exceedTimeCount.ToString();
                                if (effectTime == DateTime.Parse(UtilityBase.DefaultMinDate) || approvalFinishedDate == DateTime.Parse(UtilityBase.DefaultMinDate))
                                {
                                    sapPlus.EnquiryCount = sapPlus.IsExceedTime = sapPlus.ExceedTimeCount = null;
                                }

                                // Restricts the update to the record whose SapPlusId came from
                                // this row.
                                Dictionary<string, object> where = new Dictionary<string, object>();
                                where.Add("SapPlusId", sapPlusId);

                                new SapPlusBusiness(ConfigInfo.DB.ConnStr, ConfigInfo.DB.DbType).UpdateSapPlus(null, sapPlus, where, r);
                            }
                            // The reader is closed explicitly once all rows are consumed; the
                            // using block then disposes it.
                            if (!drMaterialPricing.IsClosed)
                            {
                                drMaterialPricing.Close();
                            }
                        }
                    }

                    #endregion

                    #region    继续操作

                    #region 更改Supplier、Receiving site中供应商
                    // Runs only if at least one pricing row was read. A one-minute pause separates
                    // each step.
                    if (supplierCodes.Trim().Length > 0)
                    {
                        Thread.Sleep(1000 * 60);    //暂停一分钟

                        #region 更改Supplier中供应商
                        r = new ResultMessage();
                        // The table returned is expected to have a SupplierCode column, which
                        // GetNewSupplier matches against.
                        DataTable dt = new SupplierMainDataBusiness(ConfigInfo.DB.ConnStr, ConfigInfo.DB.DbType).GetSupplierCodeIsExists(null, supplierCodes, r);
                        if (dt != null)
                        {
                            string newSupplier = GetNewSupplier(supplierCodes, dt);

                            if (newSupplier.Trim().Length > 0)
                            {
                                Emailer emailer = new Emailer();
                                emailer.Operator = Utility.serviceName;
                                emailer.MailTo = ConfigInfo.Key.GetInstance().MailToAdmin;
                                emailer.MailCc = string.Empty;
                                emailer.MailBcc = string.Empty;
                                emailer.Subject = "供应商主数据需要添加新供应商";
                                emailer.Body = "新供应商为：" + newSupplier + "<br/><br/>";
                                // The email is queued as a task through the database rather than
                                // sent here.
                                new DbCommonBusiness(ConfigInfo.DB.ConnStr, ConfigInfo.DB.DbType).AddEmailTask(null, emailer, r);
                            }
                        }
                        #endregion

                        #region 更改Receiving site中供应商
                        Thread.Sleep(1000 * 60);    //暂停一分钟

                        r = new ResultMessage();
                        // The same check as above, against receiving-site data, with its own email
                        // subject.
                        DataTable dt2 = new ReceivingSiteBusiness(ConfigInfo.DB.ConnStr, ConfigInfo.DB.DbType).GetSupplierCodeIsExists(null, supplierCodes, r);
                        if (dt2 != null)
                        {
                            string newSupplier = GetNewSupplier(supplierCodes, dt2);

                            if (newSupplier.Trim().Length > 0)
                            {
                                Emailer emailer = new Emailer();
                                emailer.Operator = Utility.serviceName;
                                emailer.MailTo = ConfigInfo.Key.GetInstance().MailToAdmin;
                                emailer.MailCc = string.Empty;
                                emailer.MailBcc = string.Empty;
                                emailer.Subject = "收料地点需要添加新供应商";
                                emailer.Body = "新供应商为：" + newSupplier + "<br/><br/>";
                                new DbCommonBusiness(ConfigInfo.DB.ConnStr, ConfigInfo.DB.DbType).AddEmailTask(null, emailer, r);
                            }
                        }
                        #endregion
                    }
                    // With supplier codes present, a pass pauses three minutes in total before the
                    // hourly wait; without them, one minute.
                    Thread.Sleep(1000 * 60);    //暂停一分钟
                    #endregion
                    #endregion
                    execFlag = true;
                    // 3,600,000 ms, one hour. A full cycle is therefore one hour plus the pauses
                    // above plus processing time.
                    Thread.Sleep(3600 * 1000 * 1);       //暂停1个小时，也就是每个小时，执行一次
                    // execFlag is always true by now, so this extra pause never runs.
                    if (execFlag == false)
                    {
                        Thread.Sleep(1000 * 60);
                    }
                }
            }
            // A background thread is aborted when the stopped service's process exits: not a failure.
            catch (Exception ex) when (!(ex is ThreadAbortException))
            {
                // The message records the service name and the stop time. It is extended below
                // with the outcome of queuing the email.
                string msg = string.Format("服务({0})异常停止，停止时间({1})[邮件提醒管理员]",
                                              Utility.serviceName,
                                              DateTime.Now);

                #region 发送邮件给管理员
                ResultMessage r = new ResultMessage();
                Emailer emailer = new Emailer();
                emailer.Operator = Utility.serviceName;
                emailer.MailTo = ConfigInfo.Key.GetInstance().MailToAdmin;
                emailer.MailCc = string.Empty;
                emailer.MailBcc = string.Empty;
                emailer.Subject = string.Format("主题：服务（{0}）异常", Utility.serviceName);
                emailer.Body = msg + "<br/><br/>所属机器：" + ConfigInfo.Key.GetInstance().MachineName + "<br/><br/>邮件异常信息：<br/>" + ex.Message;
                new DbCommonBusiness(ConfigInfo.DB.ConnStr, ConfigInfo.DB.DbType).AddEmailTask(null, emailer, r);
                // Reports whether the alert email was queued, judged by the ResultMessage status.
                msg += string.Format("_邮件发送给管理员[{0}]",
                                              r.Status == ResultType.Success ? "成功" : "失败");
                #endregion

                #region 记录事件日志
                LoggerContext2.CreateInstance().Write("Error", UtilityBase.GetExceptionMessage(MethodBase.GetCurrentMethod(), ex, msg));
                #endregion

                #region 服务停止
                // Asks the service control manager to stop this service, which runs
                // StartService.OnStop. This thread then returns and ends.
                ServiceController svcCtr = new ServiceController(Utility.serviceName);
                svcCtr.Stop();
                #endregion
            }
        }

        private DateTime GetDate(string d)
        {
            try
            {
                // Blank or unparsable text maps to UtilityBase.DefaultMinDate. The loop compares
                // against that value to detect a missing date.
                return d.Trim().Length <= 0 ? DateTime.Parse(UtilityBase.DefaultMinDate) : DateTime.Parse(d);
            }
            catch
            {
                return DateTime.Parse(UtilityBase.DefaultMinDate);
            }
        }

        private int GetWorkday(string w)
        {
            try
            {
                // A non-numeric or blank workday count becomes 0. Any positive day count is then
                // marked over time, and the full count becomes the excess.
                return int.Parse(w);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// time 是否为 Config.xml 中 Times 所列的执行时间（多个以 | 分隔）；未调用
        /// </summary>
        private bool TimeOut(string time)
        {
            string times = ConfigInfo.Key.GetInstance().Times;
            if (times == null || times.Trim().Length <= 0)
            {
                return false;
            }
            else
            {
                // Example: Times "08|14" splits into "08" and "14", so "14" matches. A '|' only at
                // index 0 falls to the else branch, which compares the whole string. Values are
                // compared exactly, without trimming.
                if (times.IndexOf('|') > 0)
                {
                    string[] values = times.Split('|');
                    foreach (string value in values)
                    {
                        if (value == time)
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    if (times == time)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Returns, in their original order, the codes from the comma list that match no
        /// SupplierCode in the table. Duplicates are kept and the comparison is case-sensitive.
        /// Example: "A,B,C" against rows A and C gives "B".
        /// </summary>
        private string GetNewSupplier(string supplierCodes, DataTable dt)
        {
            string newSupplier = string.Empty;
            foreach (string supplierCode in supplierCodes.Split(','))
            {
                bool flag = false;
                foreach (DataRow dr in dt.Rows)
                {
                    if (supplierCode.Equals(dr["SupplierCode"].ToString()))
                    {
                        flag = true;
                        break;
                    }
                }
                if (flag == false)
                {
                    if (newSupplier.Trim().Length > 0)
                    {
                        newSupplier += ",";
                    }
                    newSupplier += supplierCode;
                }
            }
            return newSupplier;
        }
    }
}
