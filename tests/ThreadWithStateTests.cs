/*
 * Integration tests that run ThreadWithState.ThreadProcessing on a background thread against the
 * database named in DA.xml. Each test judges the worker by the rows it writes to SapPlus and
 * EmailTask and by the Error log. Every test starts from emptied tables, seeds data through Query
 * and AddQuote, and starts the worker with Start. The tests then poll or sleep, because the worker
 * runs on its own schedule.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Threading;
using GALDALIA.PFEPWindowsServices.CommonServices;
using Xunit;

// 各测试共用一个数据库，不并行执行
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GALDALIA.PFEPWindowsServices.Tests
{
    /// <summary>
    /// 经 ThreadWithState.ThreadProcessing 执行每小时一次的处理，数据在 DA.xml 指向的数据库中
    /// </summary>
    public class ThreadWithStateTests
    {
        /// <summary>
        /// Expected MailTo of the administrator mails that the mail-checking tests look for.
        /// </summary>
        const string MailToAdmin = "admin@localhost";

        public ThreadWithStateTests()
        {
            // xUnit builds a new instance for each test, so these five tables are emptied before
            // every test.
            Query("DELETE FROM SapPlus; DELETE FROM MaterialPricingInfo; DELETE FROM SupplierMainData; DELETE FROM ReceivingSite; DELETE FROM EmailTask");
        }

        [Fact]
        public void OnePass_UpdatesSapPlusAndMailsMissingSupplierCodes()
        {
            // The quotes are approved 12, 8 and 5 days after the effect time with Workday 10. The
            // first is over by 2 and the second is under, which the ExceedTimeCount values 2 and 0
            // and the EnquiryCount values 12 and 8 check below.
            AddQuote(1, "PASS-A", 12, 12.5m);
            AddQuote(2, "PASS-B", 8, 3m);
            // 价格为空的报价不更新，也不中止其余的处理
            AddQuote(3, "PASS-C", 5, null);
            // PASS-B is in neither table and PASS-A has no receiving site, so one mail lists
            // PASS-A,PASS-B and the other lists PASS-B; PASS-C is in both and gets no mail.
            Query("INSERT INTO SupplierMainData (SupplierCode) VALUES (@p0), (@p1)", "PASS-A", "PASS-C");
            Query("INSERT INTO ReceivingSite (SupplierCode) VALUES (@p0)", "PASS-C");
            Start();

            string sql = "SELECT Operator, Subject, Body FROM EmailTask WHERE MailTo = @p0 AND Body LIKE @p1 ORDER BY Body";
            // Waits up to 240 seconds for both mails and then rereads them; ORDER BY Body puts the
            // two-code mail first.
            Assert.True(WaitFor(() => Query(sql, MailToAdmin, "%PASS-%").Rows.Count == 2, 240));
            DataTable mails = Query(sql, MailToAdmin, "%PASS-%");
            Assert.Equal("GALDALIA.PFEPWindowsServices", mails.Rows[0]["Operator"]);
            Assert.Equal("收料地点需要添加新供应商", mails.Rows[0]["Subject"]);
            Assert.Equal("新供应商为：PASS-A,PASS-B<br/><br/>", mails.Rows[0]["Body"]);
            Assert.Equal("供应商主数据需要添加新供应商", mails.Rows[1]["Subject"]);
            Assert.Equal("新供应商为：PASS-B<br/><br/>", mails.Rows[1]["Body"]);

            DataTable rows = Query("SELECT * FROM SapPlus ORDER BY SapPlusId");
            Assert.Equal(new object[] { "超期", "12", "2" }, new[] { rows.Rows[0]["IsExceedTime"], rows.Rows[0]["EnquiryCount"], rows.Rows[0]["ExceedTimeCount"] });
            Assert.Equal(new object[] { "未超期", "8", "0" }, new[] { rows.Rows[1]["IsExceedTime"], rows.Rows[1]["EnquiryCount"], rows.Rows[1]["ExceedTimeCount"] });
            Assert.Equal("已审批", rows.Rows[0]["EnquiryStatus"]);
            Assert.Equal("PASS-A", rows.Rows[0]["SupplierCode"]);
            Assert.Equal(12.5m, rows.Rows[0]["PB00"]);
            Assert.Equal(new DateTime(2026, 11, 14), rows.Rows[0]["ApprovalFinishedDate"]);
            Assert.Equal(new object[] { "30", "100", "500", "CNY", "1" }, new[] { rows.Rows[0]["DeliveryTime"], rows.Rows[0]["ZXBZL"], rows.Rows[0]["ZXSHL"], rows.Rows[0]["Currency"], rows.Rows[0]["PriceUnit"] });
            // The third quote, whose price is NULL, leaves its SapPlus row untouched.
            Assert.Equal(DBNull.Value, rows.Rows[2]["EnquiryStatus"]);
        }

        [Fact]
        public void Failure_MailsAdministratorAndLogsError()
        {
            // The log is deleted first so the assertions below see only this run's errors.
            string errorLog = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", "Error.txt");
            if (File.Exists(errorLog))
            {
                File.Delete(errorLog);
            }
            Thread worker = Start();
            Thread.Sleep(25 * 1000);
            // 处理中出现异常：在工作线程的一分钟暂停中中断它
            worker.Interrupt();

            // The worker must end within a minute of the interrupt, after mailing the
            // administrator and logging the exception type.
            Assert.True(worker.Join(60 * 1000));

            DataTable mail = Query("SELECT MailTo, Body FROM EmailTask WHERE Subject = @p0", "主题：服务（GALDALIA.PFEPWindowsServices）异常");
            Assert.Equal(MailToAdmin, Assert.Single(mail.Rows.Cast<DataRow>())["MailTo"]);
            string body = mail.Rows[0]["Body"].ToString();
            Assert.Contains("所属机器：localhost", body);
            Assert.EndsWith(new ThreadInterruptedException().Message, body);
            string log = File.ReadAllText(errorLog);
            Assert.Contains("_邮件发送给管理员[成功]", log);
            Assert.Contains("ThreadInterruptedException", log);
        }

        [Fact]
        public void Pause_StartsNoPassUntilContinued()
        {
            AddQuote(4, "PAUSE-A", 5, 1m);
            PausableService service = new PausableService();
            // The pause is made on a separate StartService before the worker starts, so the test
            // relies on that pause state reaching ThreadProcessing.
            service.Pause();
            Start();
            Thread.Sleep(30 * 1000);
            // The value is captured before Continue and asserted after it, so a failed check does
            // not leave the service paused.
            object paused = Query("SELECT EnquiryStatus FROM SapPlus").Rows[0][0];
            service.Continue();

            Assert.Equal(DBNull.Value, paused);
            Assert.True(WaitFor(() => "已审批".Equals(Query("SELECT EnquiryStatus FROM SapPlus").Rows[0][0]), 90));
        }

        [Fact]
        public void Abort_AtProcessExit_IsNoFailure()
        {
            Thread worker = Start();
            Thread.Sleep(25 * 1000);
            // 服务停止后进程退出时，后台线程被中止
            worker.Abort();

            // An aborted worker must end within ten seconds without queuing a service-failure
            // mail.
            Assert.True(worker.Join(10 * 1000));
            Assert.Empty(Query("SELECT * FROM EmailTask WHERE Subject LIKE @p0", "主题：服务%").Rows);
        }

        /// <summary>
        /// 经 StartService 自身的 OnPause、OnContinue 暂停与继续服务
        /// </summary>
        private class PausableService : StartService
        {
            public void Pause()
            {
                OnPause();
            }

            public void Continue()
            {
                OnContinue();
            }
        }

        /// <summary>
        /// 一条询价：SapPlus 行（2026-11-02 生效，10个工作日）及其报价，审批于生效后 days 天完成
        /// </summary>
        private static void AddQuote(int sapPlusId, string supplierCode, int days, decimal? pb00)
        {
            // Every SapPlus row gets the same effect time and Workday 10. The approval time is the
            // effect time plus days, and a null pb00 is stored as NULL by Query.
            DateTime effectTime = new DateTime(2026, 11, 2);
            Query("INSERT INTO SapPlus (SapPlusId, EffectTime, Workday) VALUES (@p0, @p1, @p2)", sapPlusId, effectTime, 10);
            Query("INSERT INTO MaterialPricingInfo (SapPlusId, 供方编号, 交货周期, 最小包装量, 最小送货量, PB00, 币别, 价格单位, 审批完成时间) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8)",
                sapPlusId, supplierCode, "30", "100", "500", pb00, "CNY", "1", effectTime.AddDays(days));
        }

        /// <summary>
        /// 如 OnStart 一样在另一线程执行 ThreadProcessing（后台线程，不阻塞测试进程）
        /// </summary>
        private static Thread Start()
        {
            Thread thread = new Thread(() =>
            {
                try
                {
                    new ThreadWithState().ThreadProcessing();
                }
                catch (NotImplementedException)
                {
                    // Mono 下没有服务管理器，ServiceController.Stop 抛出此异常
                }
            });
            // A background thread does not keep the test process alive while ThreadProcessing
            // keeps looping.
            thread.IsBackground = true;
            thread.Start();
            return thread;
        }

        private static bool WaitFor(Func<bool> done, int seconds)
        {
            // Checks, then sleeps one second, at most seconds times, then checks once more. For
            // example, seconds 90 gives up to 90 sleeps and 91 checks.
            for (int i = 0; i < seconds && !done(); i++)
            {
                Thread.Sleep(1000);
            }
            return done();
        }

        private static DataTable Query(string sql, params object[] values)
        {
            // Each call opens its own connection, apart from the worker. Values bind by position
            // to @p0, @p1 and so on, a null value becomes DBNull, and statements that return no
            // rows give an empty table.
            using (IDbConnection conn = DbProviderFactories.GetFactory("SqlServer").CreateConnection())
            {
                conn.ConnectionString = ConfigInfo.DB.ConnStr;
                conn.Open();
                IDbCommand cmd = conn.CreateCommand();
                cmd.CommandText = sql;
                for (int i = 0; i < values.Length; i++)
                {
                    IDbDataParameter p = cmd.CreateParameter();
                    p.ParameterName = "@p" + i;
                    p.Value = values[i] ?? DBNull.Value;
                    cmd.Parameters.Add(p);
                }
                DataTable dt = new DataTable();
                using (IDataReader reader = cmd.ExecuteReader())
                {
                    dt.Load(reader);
                }
                return dt;
            }
        }
    }
}
