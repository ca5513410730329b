namespace JALRITIA.Logs {

    /// <summary>
    /// 级别设置
    /// </summary>
    public enum Level { DEBUG, INFO, WARN, ERROR }

    /// <summary>
    /// 文件保存的方式
    /// </summary>
    public enum AppenderType { 
        /// <summary>
        /// 按日期来创建文件
        /// </summary>
        Daily, 
        /// <summary>
        /// 按文件大小来创建文件
        /// </summary>
        Size, 
        /// <summary>
        /// 按小时来创建文件
        /// </summary>
        Hour, 
        /// <summary>
        /// 输出到控制台
        /// </summary>
        Console 
    }
}
