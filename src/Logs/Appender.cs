/*
 * One log output target: its storage mode, limits, level, line format and the namespaces it
 * serves. LoggerConfiguration fills these properties from log.ini. LoggerImpl calls Write with the
 * caller's stack frame, and Write packs the message into a BufferData for WriteThread. DataFormat
 * turns such a buffer into the final text line. The static helpers look at files beside the log
 * file so rolling counters can resume after a restart, and FileName is passed through the
 * formatter that LoggerManager sets, on every read.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Diagnostics;


namespace JALRITIA.Logs {
    public class Appender {

        private static readonly Regex regex = new Regex("\\{\\d+\\}");

        /// <summary>
        /// Seven slots: level, time, file, type, method, line, message. Hidden fields become empty
        /// but their separators stay, so with only the level shown, INFO and the message "hi" give
        /// "[INFO]   :::: hi".
        /// </summary>
        private const string BASE_FORMATER = "[{0}] {1} {2} {3}::{4}:{5}: {6}";

        internal string[] Namespaces { get; set; }

        /// <summary>
        /// 文件记录类型
        /// </summary>
        public AppenderType Type { get; set; }

        /// <summary>
        /// 该记录类型的参数
        /// 1. 天
        /// 2. 文件大小
        /// </summary>
        public object TypeValue { get; set; }

        internal FileNameFormater fileNameFormator;

        private string fileName;

        public string[] FileNameArgs = new[] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };

        /// <summary>
        /// 文件名称
        /// </summary>
        public string FileName { 
            get {
                // The formatter receives the stored name on each read, so the returned name can
                // change between reads while fileName itself stays as set.
                if (fileNameFormator != null) return fileNameFormator.GetFileName(fileName);
                return fileName;
            }
            set { fileName = value; }
        }

        /// <summary>
        /// 输出格式
        /// </summary>
        public AppendFormater Format { get; internal set; }

        /// <summary>
        /// 输出文件的当前记录
        /// </summary>
        public int Now { get; set; }

        /// <summary>
        /// 输出文件的最大记录
        /// </summary>
        public int Max { get; set; }

        /// <summary>
        /// 输出等级
        /// </summary>
        public Level Level { get; set; }
        
        /// <summary>
        /// Prefix match with StartsWith against each configured namespace; for example "App"
        /// matches "App.Core.Service". Namespaces must be set first, which LoggerConfiguration does
        /// for appenders named by a logger line.
        /// </summary>
        internal bool Is(string name) {
            foreach(string _namespace in Namespaces){
                if (name.StartsWith(_namespace)) {
                    return true;
                }
            }
            return false;
        }

        internal String DataFormat(BufferData data) {
            string log;
            // Text written through the text overload of Write carries null parameters, so braces
            // in it are kept literally instead of being read as placeholders.
            if (data.Parameters == null) log = data.Format;
            else log = string.Format(data.Format, data.Parameters);
            // Frame is read only for the four caller fields, and LoggerImpl passes a null frame
            // only when all four are off. SimpleFileName strips the HOME prefix from the path.
            return string.Format(BASE_FORMATER,
                Format.LevelEnabled ? data.Level.ToString() : string.Empty,
                Format.TimeFormater == null ? string.Empty : data.Time.ToString(Format.TimeFormater),
                Format.FileEnabled ? Format.SimpleFileName ? data.Frame.GetFileName().Replace(LoggerManager.HOME, "") : data.Frame.GetFileName() : string.Empty,
                Format.TypeNameEnabled ? Format.SimpleTypeName ? data.Frame.GetMethod().ReflectedType.Name : data.Frame.GetMethod().ReflectedType.FullName : string.Empty,
                Format.MethodEnabled ? data.Frame.GetMethod().Name : string.Empty,
                Format.LineEnabled ? data.Frame.GetFileLineNumber().ToString() : string.Empty,
                log
            );
        }

        /// <summary>
        /// Uses the enum order DEBUG &lt; INFO &lt; WARN &lt; ERROR, so an appender at WARN takes
        /// WARN and ERROR.
        /// </summary>
        public bool IsEnable(Level level) {
            return level >= this.Level;
        }

        /// <summary>
        /// Lists the files in the log file's folder whose names are the file name, then a dot, then
        /// anything else.
        /// </summary>
        internal static FileInfo[] GetNowFiles_Daily(string fileName) {
            FileInfo file = new FileInfo(fileName);
            DirectoryInfo dir = file.Directory;
            return dir.GetFiles(file.Name + ".*");
        }

        /// <summary>
        /// Returns one more than the highest numeric suffix, or 1 when there is none. With
        /// app.log.1, app.log.3 and app.log.bak, the first two raise max to 2 and then 4, and
        /// app.log.bak fails the regex, so the result is 4.
        /// </summary>
        internal static int GetNextIndex_Size(string fileName) {
            FileInfo file = new FileInfo(fileName);
            DirectoryInfo dir = file.Directory;
            FileInfo[] fs = dir.GetFiles(file.Name + ".*");
            Regex reg = new Regex("\\.\\d+");
            int max = 1;
            foreach (FileInfo f in fs) {
                if (!reg.IsMatch(f.Name))continue;
                int index = f.Name.LastIndexOf('.');
                if (index == -1 || index == f.Name.Length - 1) continue;
                string _index = f.Name.Substring(index + 1);
                if (int.TryParse(_index, out index)) {
                    if (max <= index) max = index + 1;
                }
            }
            return max;
        }

        /// <summary>
        /// The hash follows the configured file name, not the formatted one, so it stays the same
        /// while the appender is used as a dictionary key.
        /// </summary>
        public override int GetHashCode() {
            if (fileName != null) return fileName.GetHashCode();
            return string.Empty.GetHashCode();
        }

        /// <summary>
        /// 输出日志
        /// </summary>
        /// <param name="frame"></param>
        /// <param name="level"></param>
        /// <param name="format"></param>
        /// <param name="paramters"></param>
        internal void Write(StackFrame frame, Level level, string format, params object[] paramters) {
            // BufferData stamps the time while it is being constructed, so the logged time is that
            // of this call.
            WriteThread.Write(this, new BufferData(format, paramters) { Frame = frame, Level = level });
        }

        /// <summary>
        /// Passing null leaves Parameters null, which makes DataFormat use the text unformatted.
        /// </summary>
        internal void Write(StackFrame frame, Level level, string text) {
            WriteThread.Write(this, new BufferData(text, null) { Frame = frame, Level = level });
        } 
    }
}
