/*
 * Reads log.ini in the program folder into Appender objects. Each line is routed by its key:
 * rootLogger gives the root level and output, logger.<namespace> lines give a level and an
 * appender name for a namespace, and appender.<name>.<property> lines set the type, format or
 * filename of the appender with that name. Once all lines are read, Init resolves the root output,
 * gives levels and namespaces to the appenders named by logger lines, and seeds each one's Now
 * from files already on disk. The root appender comes back through the ref parameter and the rest
 * as the return value.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace JALRITIA.Logs {

    internal class LoggerConfiguration {

        /// <summary>
        /// One parsed logger or rootLogger line; Namespace is filled in only for logger lines.
        /// </summary>
        class Data {

            public string Namespace { get; set; }

            public Level Level { get; set; }

            public string OutKey { get; set; }
        }

        private const string ROOT_LOGGER = "rootLogger";

        private const string LOGGER = "logger";

        private const string APPENDER = "appender";

        /// <summary>
        /// Parses "LEVEL[,out]": "info, file" gives INFO with OutKey "file", while "warn" and
        /// "warn," both give OutKey null. The level is upper-cased first, so any letter case works,
        /// and a name outside the Level enum makes Enum.Parse throw.
        /// </summary>
        private static Data GetLogger(string value) {
            int index = value.IndexOf(',');
            string level = index == -1 ? value.Trim() : value.Substring(0, index).Trim();
            object _level = Enum.Parse(typeof(Level), level.ToUpper());
            if (_level == null) return null;
            string _out = (index == -1 || index == value.Length - 1) ? null : value.Substring(index + 1).Trim();
            return new Data { Level = (Level)_level, OutKey = _out };
        }

        /// <summary>
        /// Splits at the last dot, so "appender.my.file.filename" gives appender "my.file" and
        /// property "filename". The property is lower-cased but the appender name keeps its case. A
        /// key with no dot after the prefix, or one ending in a dot, is ignored. Looking the
        /// appender up first lets its lines come in any order and still land on one object.
        /// </summary>
        private static void GetAppender(Dictionary<string, Appender> appenders, string key, string value) {
            key = key.Replace("appender.", "");
            int index = key.LastIndexOf('.');
            if (index == -1 || index == key.Length - 1) return;
            string ap = key.Substring(0, index).Trim();
            string p = key.Substring(index + 1).Trim().ToLower();
            Appender appender;
            bool flag = appenders.TryGetValue(ap, out appender);
            appender = SetProperty(appender, p, value);
            if (!flag) appenders.Add(ap, appender);
        }

        /// <summary>
        /// Returns the appender it was given, or a new one when that was null and the property is
        /// type, format or filename, so GetAppender can store it.
        /// </summary>
        private static Appender SetProperty(Appender appender, string p, string value) {
            switch (p) {
                case "type": {
                        // Unlike the level, the type name is parsed case-sensitively and must
                        // match the enum spelling exactly; any further comma-separated parts are
                        // that type's settings.
                        string[] type = value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        object filetype = Enum.Parse(typeof(AppenderType), type[0].Trim());    //获得文件创建类型
                        if (filetype == null) return null;
                        if (appender == null) appender = new Appender();
                        appender.Type = (AppenderType)filetype;
                        // Console sets neither TypeValue nor Max.
                        switch (appender.Type) {
                            case AppenderType.Daily: //按天来创建文件
                            case AppenderType.Hour: { //按小时来创建文件
                                    // Daily: "Daily[,datePattern[,max]]", Hour the same. The
                                    // pattern defaults to "yyyy-MM-dd" ("yyyy-MM-dd-HH" by the
                                    // hour) and max defaults to 365 when it is missing,
                                    // unreadable or not positive.
                                    if (type.Length < 2) appender.TypeValue = appender.Type == AppenderType.Hour ? "yyyy-MM-dd-HH" : "yyyy-MM-dd";
                                    else appender.TypeValue = type[1].Trim();
                                    int timeval;
                                    if (type.Length < 3) timeval = 365;
                                    else if (!int.TryParse(type[2].TrimEnd(), out timeval) || timeval <= 0) timeval = 365;
                                    appender.Max = timeval;
                                }
                                break;
                            case AppenderType.Size: { //按文件大小创建文件
                                    // The size suffix must be an upper-case K, M or G. For example
                                    // "Size,10M,5" gives 10 × 1024 × 1024 = 10485760 bytes and Max
                                    // 5, and the default "100M" gives 104857600. A missing or
                                    // lower-case suffix, or a number that does not parse, leaves
                                    // sizeval at 0, which then becomes int.MaxValue.
                                    long sizeval = 0;
                                    string t;
                                    if (type.Length < 2) t = "100M"; else t = type[1].Trim();
                                    if (t.EndsWith("K")) { t = t.TrimEnd('K'); if (long.TryParse(t, out sizeval)) sizeval *= 1024; }
                                    else if (t.EndsWith("M")) { t = t.TrimEnd('M'); if (long.TryParse(t, out sizeval)) sizeval *= 1024 * 1024; }
                                    else if (t.EndsWith("G")) { t = t.TrimEnd('G'); if (long.TryParse(t, out sizeval)) sizeval *= 1024 * 1024 * 1024; }
                                    if (sizeval <= 0) sizeval = int.MaxValue;
                                    appender.TypeValue = sizeval;
                                    int numval;
                                    // Without a usable count, Max falls back to short.MaxValue,
                                    // which is 32767.
                                    if (type.Length < 3) numval = short.MaxValue;
                                    else if (!int.TryParse(type[2].TrimEnd(), out numval) || numval <= 0) numval = short.MaxValue;
                                    appender.Max = numval;
                                }
                                break;
                        }
                    }
                    break;
                case "format": {
                        // Every field starts out hidden and is shown only when it is listed.
                        AppendFormater format = new AppendFormater();
                        // Tokens are split on commas, so a time pattern cannot contain one. For
                        // example "level,{HH:mm:ss},%t:s,%l" turns on the level, a HH:mm:ss time,
                        // the short type name and the line number. Unknown tokens are ignored, and
                        // each format line replaces the whole previous format.
                        string[] formats = value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string f in formats) {
                            string v = f.Trim();
                            if ("level".Equals(v)) format.LevelEnabled = true;
                            else if (v.StartsWith("{") && v.EndsWith("}")) format.TimeFormater = v.Substring(1, v.Length - 2);
                            else if (v.StartsWith("%f")) {
                                format.FileEnabled = true;
                                if (v.Equals("%f:s")) format.SimpleFileName = true;
                            }
                            else if (v.StartsWith("%t")) {
                                format.TypeNameEnabled = true;
                                if (v.Equals("%t:s")) format.SimpleTypeName = true;
                            }
                            else if (v.Equals("%m")) format.MethodEnabled = true;
                            else if (v.Equals("%l")) format.LineEnabled = true;
                        }
                        if (appender == null) appender = new Appender();
                        appender.Format = format;
                    }
                    break;
                case "filename": {
                        // A value that names an existing file is used as is. Otherwise it is
                        // placed under HOME/logs and its folder is created during the load.
                        FileInfo file = new FileInfo(value);
                        // The existence test resolves a relative value against the current working
                        // directory, which may differ from HOME.
                        if (!file.Exists) {
                            file = new FileInfo(LoggerManager.HOME + "logs" + Path.DirectorySeparatorChar + value);
                            DirectoryInfo dir = file.Directory;
                            if (!dir.Exists) dir.Create();
                        }
                        if (appender == null) appender = new Appender();
                        appender.FileName = file.FullName;
                    }
                    break;
            }
            return appender;
        }

        public static Appender[] Init(ref Appender rootAppender) {
            Data root = null;
            List<Data> loggers = new List<Data>();
            Dictionary<string, Appender> appenders = new Dictionary<string, Appender>();
            // Without log.ini, or without a rootLogger line, there is no root appender, and
            // without log.ini no appenders either, so loggers write nowhere.
            rootAppender = null;
            if (!File.Exists(LoggerManager.HOME + "log.ini"))
                return new Appender[0];
            JALRITIA.Utils.PropertiesLoader loader = new JALRITIA.Utils.PropertiesLoader();
            loader.Load(LoggerManager.HOME + "log.ini");
            // Keys beginning with "logger" are read as namespace loggers. For example
            // "logger.App.Data = debug, file" adds namespace "App.Data" at DEBUG for appender
            // "file". A logger line without an output is dropped, since no appender could carry
            // its namespace.
            loader.ForEach(delegate(JALRITIA.Utils.PropertiesLoader _loader, string key, string value) {
                if (ROOT_LOGGER.Equals(key))
                    root = GetLogger(value);
                else if (key.StartsWith(LOGGER)) {
                    var logger = GetLogger(value);
                    if (logger != null && logger.OutKey != null) {
                        logger.Namespace = key.Replace("logger.", "").Trim();
                        loggers.Add(logger);
                    }
                }
                else if (key.StartsWith(APPENDER)) {
                    GetAppender(appenders, key, value);
                }
                return true;
            });
            if (root != null) {
                Appender appender;
                // A root line that names no appender, or names one no appender line defined, gets
                // a console appender with a fixed format at the root level.
                if (root.OutKey == null || !appenders.TryGetValue(root.OutKey, out appender)) {
                    appender = new Appender {  //如果没有指定出口，则已控制台为出口
                        Type = AppenderType.Console,
                        Level = root.Level,
                        Format = new AppendFormater {
                             LevelEnabled = true,
                             MethodEnabled = true,
                             TimeFormater = "yyyy-MM-dd HH:mm:ss",
                             TypeNameEnabled = true,
                             LineEnabled=true
                        }
                    };
                }
                else {
                    // The root's level holds for the appender it names, until a logger line below
                    // sets that appender's level.
                    appender.Level = root.Level;
                    // Size continues after the highest numeric suffix already on disk, as below.
                    if (appender.Type == AppenderType.Size) appender.Now = Appender.GetNextIndex_Size(appender.FileName);
                }
                rootAppender = appender;
            }
            Dictionary<Appender, List<string>> anamespaces = new Dictionary<Appender, List<string>>();
            // When several logger lines name the same appender, all their namespaces are collected
            // and the last line's level wins; lines naming an unknown appender are skipped. The
            // dictionary is keyed by Appender, whose hash follows the configured file name while
            // equality stays by reference.
            foreach (Data item in loggers) {
                Appender appender;
                if (appenders.TryGetValue(item.OutKey, out appender)) {
                    appender.Level = item.Level;
                    List<string> list;
                    if (!anamespaces.TryGetValue(appender, out list))
                        anamespaces.Add(appender, list = new List<string>());
                    list.Add(item.Namespace);
                }
            }
            foreach (KeyValuePair<Appender, List<string>> pair in anamespaces) {
                pair.Key.Namespaces = pair.Value.ToArray();
                switch (pair.Key.Type) {
                    case AppenderType.Daily:
                    case AppenderType.Hour:
                        // Daily and Hour start counting from the number of files already matching
                        // "name.*", so a restart carries on where it left off.
                        pair.Key.Now = Appender.GetNowFiles_Daily(pair.Key.FileName).Length;
                        break;
                    case AppenderType.Size:
                        pair.Key.Now = Appender.GetNextIndex_Size(pair.Key.FileName);
                        break;
                }
            }
            // Only appenders named by at least one logger line are returned; the root appender
            // reaches the caller through the ref parameter.
            Appender[] _appenders = new Appender[anamespaces.Count];
            anamespaces.Keys.CopyTo(_appenders, 0);
            return _appenders;
        }
    }
}
