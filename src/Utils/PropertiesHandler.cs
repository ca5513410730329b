namespace JALRITIA.Utils
{
    /// <summary>
    /// 遍历配置项的处理方法，返回false时停止遍历
    /// </summary>
    public delegate bool PropertiesHandler(PropertiesLoader loader, string key, string value);
}
