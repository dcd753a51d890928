/*
 * Reads single values from an XML settings file and builds log text that names the failing method.
 * GetDA fills a DA by calling GetConfigValue once per field. Every failed read stores its text in
 * the shared ResultMessage through GetExceptionMessage.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using GALDALIA.BaseSecurity;

namespace GALDALIA.BaseContext.Common
{
    /// <summary>
    /// 工具基类
    /// </summary>
    public class UtilityBase
    {
        /// <summary>
        /// 默认最小日期
        /// </summary>
        public const string DefaultMinDate = "1900-01-01";

        /// <summary>
        /// 读取XML文件中 section 节点下 key 节点的值；失败时写入 r.ErrorMessage 并返回空串
        /// </summary>
        public static string GetConfigValue(ResultMessage r, string path, string section, string key)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(File.ReadAllText(path));
                // Each indexer takes the first child element with that name. A missing section or
                // key gives null, and the exception that follows is caught below, so both absence
                // and bad XML return an empty string.
                return doc.DocumentElement[section][key].InnerText;
            }
            catch (Exception ex)
            {
                r.ErrorMessage = GetExceptionMessage(MethodBase.GetCurrentMethod(), ex, path + "：" + section + "/" + key);
                return string.Empty;
            }
        }

        /// <summary>
        /// 读取DA.xml中名为 name 的数据库连接信息
        /// </summary>
        public static DA GetDA(ResultMessage r, string path, string name)
        {
            // The file is reread for each field. A failing key leaves its field empty and
            // overwrites r.ErrorMessage, so only the last failure is kept, and r.Status is never
            // changed.
            DA da = new DA();
            da.Server = GetConfigValue(r, path, name, "Server");
            da.DataBase = GetConfigValue(r, path, name, "DataBase");
            da.Uid = GetConfigValue(r, path, name, "Uid");
            da.Pwd = GetConfigValue(r, path, name, "Pwd");
            da.Others = GetConfigValue(r, path, name, "Others");
            return da;
        }

        /// <summary>
        /// 组合日志信息：方法所属类与方法名、信息，有异常时附异常及堆栈
        /// </summary>
        public static string GetExceptionMessage(MethodBase method, Exception ex, string msg)
        {
            // The result has the form declaring type full name, dot, method name, full-width
            // colon, then msg, with the exception text on a new line when ex is not null.
            string message = method.DeclaringType.FullName + "." + method.Name + "：" + msg;
            return ex == null ? message : message + Environment.NewLine + ex.ToString();
        }
    }
}
