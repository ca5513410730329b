namespace JALRITIA.Logs {
    /// <summary>
    /// 文件名命名规则
    /// </summary>
    public interface FileNameFormater {
        /// <summary>
        /// 依据配置的文件名获得实际写入的文件名
        /// </summary>
        /// <param name="fileName">配置的文件名</param>
        /// <returns></returns>
        string GetFileName(string fileName);
    }
}
