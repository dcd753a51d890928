namespace GALDALIA.BaseContext.Concrete
{
    /// <summary>
    /// 数据库类型，名称即 DbProviderFactories 中提供程序的名称
    /// </summary>
    public enum DbType
    {
        SqlServer
    }
}
