/*
 * Hands back the configured log file name unchanged, so log files keep exactly the name given in
 * the configuration.
 */
namespace JALRITIA.Logs {
    /// <summary>
    /// 默认文件名命名规则：保持配置的文件名不变
    /// </summary>
    public class DefaultFileNameFormater : FileNameFormater {
        public string GetFileName(string fileName) {
            return fileName;
        }
    }
}
