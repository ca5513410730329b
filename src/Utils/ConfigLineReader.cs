using System.IO;

namespace JALRITIA.Utils
{
    /// <summary>
    /// 按行读取配置文件
    /// </summary>
    public class ConfigLineReader : StreamReader
    {
        public ConfigLineReader(string filePath)
            : base(filePath)
        {
        }
    }
}
