/*
 * Holds the connection fields that GetDA reads from XML; a field whose read failed is an empty
 * string.
 */
namespace GALDALIA.BaseSecurity
{
    /// <summary>
    /// 数据库连接信息
    /// </summary>
    public class DA
    {
        public string Server { get; set; }
        public string DataBase { get; set; }
        public string Uid { get; set; }
        public string Pwd { get; set; }
        public string Others { get; set; }
    }
}
