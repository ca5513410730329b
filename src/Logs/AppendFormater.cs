namespace JALRITIA.Logs {
    /// <summary>
    /// Chooses which fields a line shows. Fields that are turned off become empty strings and are
    /// not removed from the line.
    /// </summary>
    public class AppendFormater {
        /// <summary>
        /// 是否开启级别
        /// </summary>
        public bool LevelEnabled { get; set; }

        /// <summary>
        /// 是否显示时间格式是什么，如果没有设置，传null
        /// </summary>
        public string TimeFormater { get; set; }

        /// <summary>
        /// 是否开启文件名
        /// </summary>
        public bool FileEnabled { get; set; }
        
        /// <summary>
        /// 是否只开启文件名称
        /// </summary>
        public bool SimpleFileName { get; set; }

        /// <summary>
        /// 是否开启类型
        /// </summary>
        public bool TypeNameEnabled { get; set; }

        /// <summary>
        /// 是否只开启简写类型
        /// </summary>
        public bool SimpleTypeName { get; set; }

        /// <summary>
        /// 显示方法名称
        /// </summary>
        public bool MethodEnabled { get; set; }

        /// <summary>
        /// 显示行号
        /// </summary>
        public bool LineEnabled { get; set; }
    }
}
