/*
 * Static entry point that loads the log configuration on each Init call and hands out loggers.
 * Init sets HOME to the program's folder and asks LoggerConfiguration for the root and namespace
 * appenders, which are kept in static fields. GetLogger builds a LoggerImpl from the root appender
 * plus every appender with a namespace that prefixes the requested name. The file-name formatter
 * is pushed onto the current appenders whenever it is set or the configuration is reloaded.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;

namespace JALRITIA.Logs{

    public static class LoggerManager{

        private static FileNameFormater filenameFormator;

        /// <summary>
        /// 文件名命名规则创建
        /// </summary>
        public static FileNameFormater FileNameFormater { 
            get { return filenameFormator; }
            // Setting it also updates the appenders already loaded, so new file names apply
            // without a reload.
            set {
                filenameFormator = value;
                if (rootAppender != null) rootAppender.fileNameFormator = value;
                if (appenders != null)
                    for (int i = 0; i < appenders.Length; i++) 
                        if (appenders[i] != null) appenders[i].fileNameFormator = value;
            }
        }

        /// <summary>
        /// Init runs first while no formatter exists, so its own re-apply step is skipped; the
        /// setter then pushes the default formatter onto the loaded appenders.
        /// </summary>
        static LoggerManager() {
            Init();
            FileNameFormater = new DefaultFileNameFormater();
        }

        /// <summary>
        /// 全局锁是否可用
        /// </summary>
        public static bool MutexEnabled {
            get { return WriteThread.MutexEnabled; }
            set { WriteThread.MutexEnabled = value; }
        }

        private static Appender[] appenders;

        private static Appender rootAppender;

        internal static string HOME;

        /// <summary>
        /// 重新加载配置文件。
        /// </summary>
        public static void Init() {
            // HOME comes from the main module's path, that is, the folder of the running
            // executable and not the current directory.
            DirectoryInfo physiFolder = new FileInfo(Process.GetCurrentProcess().MainModule.FileName).Directory;
            // HOME keeps a trailing directory separator because callers append file names to it
            // directly, e.g. HOME + "log.ini".
            HOME = physiFolder.FullName + Path.DirectorySeparatorChar;
            appenders = LoggerConfiguration.Init(ref rootAppender);
            // The new appenders get the formatter already set.
            if (filenameFormator != null) FileNameFormater = filenameFormator;
        }

        /// <summary>
        /// 依据类型获得配置文件
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static Appender[] GetAppender(Type type) {
            // The root appender, when present, comes first, followed by the appenders whose
            // namespaces are a prefix of the type's full name.
            List<Appender> list = new List<Appender>();
            if (rootAppender != null) list.Add(rootAppender);
            string fullName = type.FullName;
            foreach (Appender appender in appenders) {
                if (appender.Is(fullName)) list.Add(appender);
            }
            return list.ToArray();
        }

        /// <summary>
        /// 依据命名空间获得配置文件
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static Appender[] GetAppender(string name) {
            List<Appender> list = new List<Appender>();
            if (rootAppender != null) list.Add(rootAppender);
            foreach (Appender appender in appenders) {
                if (appender.Is(name)) list.Add(appender);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Each call builds a new LoggerImpl over the appenders that exist at that moment.
        /// </summary>
        public static Logger GetLogger(Type type) {
            return new LoggerImpl(GetAppender(type));
        }

        public static Logger GetLogger(string name) {
            return new LoggerImpl(GetAppender(name));
        }
    }

}
