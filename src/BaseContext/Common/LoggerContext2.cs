/*
 * Appends timestamped lines to one text file per log type in a Log folder beside the application.
 * The lock is static, so writes are serialized across every instance, and CreateInstance can
 * return a new object on each call.
 */
using System;
using System.IO;

namespace GALDALIA.BaseContext.Common
{
    /// <summary>
    /// 文本日志：按日志类型（Log、Operation、Error）写入程序目录下 Log 文件夹
    /// </summary>
    public class LoggerContext2
    {
        private static readonly object locker = new object();

        public static LoggerContext2 CreateInstance()
        {
            return new LoggerContext2();
        }

        /// <summary>
        /// 追加一条带时间的日志
        /// </summary>
        public void Write(string logType, string message)
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
            lock (locker)
            {
                Directory.CreateDirectory(folder);
                // Type "Error" appends to Log/Error.txt, and each line is the local time, a space,
                // then the message.
                File.AppendAllText(Path.Combine(folder, logType + ".txt"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine);
            }
        }
    }
}
