using System.IO;

namespace JALRITIA.Utils
{
    /// <summary>
    /// 按行写配置文件，将覆盖旧的内容
    /// </summary>
    public class ConfigLineWriter : StreamWriter
    {
        public ConfigLineWriter(string filePath)
            : base(filePath)
        {
        }
    }
}
