/*
 * Resolves the service's settings from two XML files under the application base directory. DA.xml
 * holds database access entries, and Config\System\Config.xml holds the System and Key sections.
 * Sys and Key read their values when an instance is constructed. Path exposes the two file paths.
 * DB builds a SQL Server connection string from the "BusinessDb" entry each time ConnStr is read.
 */
using System;
using GALDALIA.BaseSecurity;
using GALDALIA.BaseContext.Common;
using GALDALIA.BaseContext.Concrete;

namespace GALDALIA.PFEPWindowsServices.CommonServices
{
    public class ConfigInfo
    {
        /// <summary>
        /// Passed to every GetConfigValue call in Sys and Key. DB.BuildSqlConnectionString declares
        /// its own local ResultMessage, so its error check sees only its own read.
        /// </summary>
        static ResultMessage r = new ResultMessage();

        /// <summary>
        /// Both paths add their own separator, so they resolve whether or not BaseDirectory ends
        /// with one.
        /// </summary>
        static readonly string Path_DA = AppDomain.CurrentDomain.BaseDirectory + "\\DA.xml";
        static readonly string Path_SysConfig = AppDomain.CurrentDomain.BaseDirectory + "\\Config\\System\\Config.xml"; 

        public class Sys
        {
            public readonly string Version = UtilityBase.GetConfigValue(r, Path_SysConfig, "System", "Version");
        }

        public class Path
        {
            public static readonly string DA = Path_DA;
            public static readonly string SysConfig = Path_SysConfig;
        }

        public class DB
        {
            public static string ConnStr
            {
                get
                {
                    // Built anew on every read. Callers that read ConnStr repeatedly, such as once
                    // per row in the worker loop, repeat the DA.xml lookup each time.
                    return BuildSqlConnectionString("BusinessDb");
                }
            }
            private static string BuildSqlConnectionString(string tableName)
            {
                ResultMessage r = new ResultMessage();
                DA da = UtilityBase.GetDA(r, Path_DA, tableName);
                // A non-empty error message after GetDA means the entry could not be loaded. The
                // caller then gets an empty string rather than a partial connection string.
                if (r.ErrorMessage.Trim().Length > 0)
                {
                    return string.Empty;
                }
                else
                {
                    // Example: Server "s1", DataBase "d1", Uid "u", Pwd "p" and empty Others give
                    // "server=s1;Initial Catalog=d1;User ID=u;Password=p;". Others is appended
                    // verbatim, so it must carry its own separators.
                    string connStr = "server=" + da.Server + ";";
                    connStr += "Initial Catalog=" + da.DataBase + ";";
                    connStr += "User ID=" + da.Uid + ";";
                    connStr += "Password=" + da.Pwd + ";";
                    connStr += da.Others;
                    return connStr;
                }
            }
            public static DbType DbType = DbType.SqlServer;
        }

        public class Key
        {
            public readonly string MachineName = UtilityBase.GetConfigValue(r, Path_SysConfig, "Key", "MachineName");
            public readonly string Times = UtilityBase.GetConfigValue(r, Path_SysConfig, "Key", "Times");
            public readonly string MailToAdmin = UtilityBase.GetConfigValue(r, Path_SysConfig, "Key", "MailToAdmin");

            private Key() { }
            /// <summary>
            /// Each call constructs a new Key, so all three field reads run again.
            /// </summary>
            public static Key GetInstance()
            {
                return new Key();
            }
        }
    }
}
