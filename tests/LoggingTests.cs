/*
 * Exercises logging as driven by log.ini. Each test rewrites the ini through Configure, logs
 * through Log, and then polls the log files or the captured console with WaitFor, because lines
 * arrive later from the writer thread. LogFile clears earlier output first, so a rerun starts from
 * absent files. Setting an older creation time on a live log file makes the next write roll it as
 * if a day or an hour had passed. Tests that change LoggerManager's static switches reset them in
 * finally, so later tests see the defaults.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using JALRITIA.Logs;
using Xunit;

namespace JALRITIA.Tests
{
    /// <summary>
    /// LoggerManager is shared by the whole process, so every logging test lives in this class
    /// and runs one after another. Each writes its own log.ini beside the test executable.
    /// </summary>
    public class LoggingTests
    {
        private static string Home
        {
            // Both log.ini and the logs folder that LogFile prepares sit under this directory.
            get { return AppContext.BaseDirectory; }
        }

        private static void Configure(params string[] lines)
        {
            // WriteAllLines replaces the whole ini, so no line from an earlier test survives. The
            // file has to be written before Init so that Init picks up the new settings.
            File.WriteAllLines(Path.Combine(Home, "log.ini"), lines);
            LoggerManager.Init();
        }

        /// <summary>
        /// Deletes the log file and its rolled files left by an earlier run, and gives its path.
        /// </summary>
        private static string LogFile(string name)
        {
            string dir = Path.Combine(Home, "logs");
            Directory.CreateDirectory(dir);
            // The trailing * also matches rolled copies such as daily.log.2000-01-01 or
            // size.log.1, which would otherwise skew the rolling checks.
            foreach (string f in Directory.GetFiles(dir, name + "*"))
            {
                File.Delete(f);
            }
            return Path.Combine(dir, name);
        }

        /// <summary>
        /// The file's text, or empty while it is missing or locked by the writer thread.
        /// </summary>
        private static string Read(string file)
        {
            try
            {
                // FileShare.ReadWrite lets this open succeed while the logger still holds the file
                // open for writing.
                using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                {
                    return reader.ReadToEnd();
                }
            }
            catch (IOException)
            {
                // A missing file or folder also throws an IOException subclass, so a file that
                // does not exist yet reads as empty and polling goes on.
                return string.Empty;
            }
        }

        private static bool WaitFor(Func<bool> done)
        {
            // Checks up to 100 times with 50 ms pauses, about five seconds in all, and stops early
            // once done is true.
            for (int i = 0; i < 100 && !done(); i++)
            {
                Thread.Sleep(50);
            }
            return done();
        }

        /// <summary>
        /// The log.ini lines of one file appender, named after its key, that this namespace writes to.
        /// </summary>
        private static string[] FileAppender(string key, string type)
        {
            // The logger key JALRITIA.Tests is the namespace of LoggingTests, so Log writes here.
            // The file name key.log matches what LogFile(key + ".log") cleared.
            return new[] {
                "logger.JALRITIA.Tests=DEBUG," + key,
                "appender." + key + ".type=" + type,
                "appender." + key + ".filename=" + key + ".log",
                "appender." + key + ".format=level"
            };
        }

        private static Logger Log
        {
            // Looked up on each use instead of kept in a field, so every call asks LoggerManager
            // after the latest Configure.
            get { return LoggerManager.GetLogger(typeof(LoggingTests)); }
        }

        /// <summary>
        /// Sends the console to Output until it is disposed.
        /// </summary>
        private class ConsoleCapture : IDisposable
        {
            /// <summary>
            /// Field initializers run before the constructor body, so this holds the console writer
            /// from before SetOut.
            /// </summary>
            private TextWriter old = Console.Out;

            public StringWriter Output = new StringWriter();

            public ConsoleCapture()
            {
                Console.SetOut(this.Output);
            }

            /// <summary>
            /// Waits for the last line a test logs, which gives the earlier lines time to arrive,
            /// and fails if that line has not appeared within about five seconds.
            /// </summary>
            public string WaitFor(string last)
            {
                Assert.True(LoggingTests.WaitFor(() => this.Output.ToString().Contains(last)));
                return this.Output.ToString();
            }

            public void Dispose()
            {
                // Runs at the end of the using block even when an assertion throws, so later tests
                // write to the real console again.
                Console.SetOut(this.old);
            }
        }

        private class Renamer : FileNameFormater
        {
            public string GetFileName(string fileName)
            {
                return fileName + ".renamed";
            }
        }

        [Fact]
        public void L1_RootWithoutAppenderWritesToConsole()
        {
            // A root level with no appender name writes to the console, and WARN filters out the
            // Info call below.
            Configure("rootLogger=WARN");
            using (ConsoleCapture console = new ConsoleCapture())
            {
                Log.Info("console-info");
                Log.Warn("console-warn");
                string text = console.WaitFor("console-warn");
                Assert.DoesNotContain("console-info", text);
                // With no format given, a line reads [LEVEL], date and time, two spaces, full type
                // name::method:line:, then the message.
                Assert.Matches(@"\[WARN\] \d{4}-\d\d-\d\d \d\d:\d\d:\d\d  JALRITIA\.Tests\.LoggingTests::L1_RootWithoutAppenderWritesToConsole:\d+: console-warn", text);
            }
        }

        [Fact]
        public void L2_DailyFileRollsOnANewDayAndKeepsMax()
        {
            string file = LogFile("daily.log");
            // The type string gives the date pattern used for rolled file suffixes and keeps at
            // most 3 files.
            Configure(FileAppender("daily", "Daily,yyyy-MM-dd,3"));
            Log.Info("first");
            Assert.True(WaitFor(() => Read(file).Contains("first")));
            // Two older rolled files, dated by their creation times, give the cleanup something to
            // choose from.
            File.WriteAllText(file + ".2000-01-01", "oldest");
            File.SetCreationTime(file + ".2000-01-01", new DateTime(2000, 1, 1));
            File.WriteAllText(file + ".2000-01-02", "old");
            File.SetCreationTime(file + ".2000-01-02", new DateTime(2000, 1, 2));
            DateTime yesterday = DateTime.Now.AddDays(-1);
            // Dating the live file to yesterday makes the next write roll it to the suffix for
            // yesterday's date.
            File.SetCreationTime(file, yesterday);

            // After this roll there are four files: the new log, yesterday's copy, 2000-01-02 and
            // 2000-01-01. With a maximum of 3, the oldest one, 2000-01-01, is deleted.
            Log.Info("second");
            Assert.True(WaitFor(() => Read(file).Contains("second")));
            Assert.DoesNotContain("first", Read(file));
            Assert.Contains("first", Read(file + "." + yesterday.ToString("yyyy-MM-dd")));
            Assert.False(File.Exists(file + ".2000-01-01"));
            Assert.True(File.Exists(file + ".2000-01-02"));

            // With max 1 only the new day's file stays.
            string one = LogFile("one.log");
            Configure(FileAppender("one", "Daily,yyyy-MM-dd,1"));
            Log.Info("first");
            Assert.True(WaitFor(() => Read(one).Contains("first")));
            File.SetCreationTime(one, yesterday);
            Log.Info("second");
            Assert.True(WaitFor(() => Read(one).Contains("second")));
            Assert.DoesNotContain("first", Read(one));
            // Single confirms that no rolled copy was left next to one.log.
            Assert.Single(Directory.GetFiles(Path.GetDirectoryName(one), "one.log*"));

            // A file that can't be written, here a folder, loses its lines but not the writer.
            Directory.CreateDirectory(LogFile("blocked.log"));
            // Plain Daily, with no pattern and no maximum, is accepted too.
            Configure(FileAppender("blocked", "Daily"));
            Log.Info("lost");
            Configure(FileAppender("one", "Daily"));
            Log.Info("third");
            Assert.True(WaitFor(() => Read(one).Contains("third")));
        }

        [Fact]
        public void L3_SizeFileRollsFromAFullFileAndKeepsMax()
        {
            string file = LogFile("size.log");
            // A leftover .1 and a live file of exactly 1024 bytes (1023 x plus a newline) give a
            // full 1K file before the logger starts.
            File.WriteAllText(file + ".1", "old line\n");
            File.WriteAllText(file, new string('x', 1023) + "\n");
            // Size,1K,3 rolls at 1024 bytes and keeps at most 3 files.
            Configure(FileAppender("size", "Size,1K,3"));
            Log.Info("after-full");
            Assert.True(WaitFor(() => Read(file).Contains("after-full")));
            // The full file moved to .2, the next free number, and the existing .1 was left
            // untouched.
            Assert.Equal("old line\n", Read(file + ".1"));
            Assert.Equal(1024, new FileInfo(file + ".2").Length);

            // Two hundred lines cause several more rolls, and pausing after every tenth line gives
            // the writer thread time between batches.
            for (int i = 0; i < 200; i++)
            {
                Log.Info("line {0:000}", i);
                if (i % 10 == 9) Thread.Sleep(50);
            }
            Assert.True(WaitFor(() => Read(file).Contains("line 199")));
            // After those rolls the numbered copies stay at .1 and .2 under the maximum of 3. The
            // .2 copy still holds exactly 1K, now of logged lines rather than the x filler.
            Assert.Equal(1024, new FileInfo(file + ".2").Length);
            Assert.Contains("line 1", Read(file + ".2"));
            Assert.False(File.Exists(file + ".3"));

            // A Size appender named only by the root also goes on after the numbered files.
            string root = LogFile("root.log");
            File.WriteAllText(root + ".1", "old line\n");
            File.WriteAllText(root, new string('x', 1023) + "\n");
            Configure("rootLogger=INFO,root", "appender.root.type=Size,1K,3", "appender.root.filename=root.log", "appender.root.format=level");
            Log.Info("after-full");
            Assert.True(WaitFor(() => Read(root).Contains("after-full")));
            Assert.Equal(1024, new FileInfo(root + ".2").Length);
            // Numbering continues after the existing .1, so no .0 is ever made.
            Assert.False(File.Exists(root + ".0"));
        }

        [Fact]
        public void L4_HourFileRollsOnANewHour()
        {
            string file = LogFile("hour.log");
            Configure(FileAppender("hour", "Hour"));
            Log.Info("first");
            Assert.True(WaitFor(() => Read(file).Contains("first")));
            DateTime hourAgo = DateTime.Now.AddHours(-1);
            // An hour-old creation time makes the next write roll the file to a yyyy-MM-dd-HH
            // suffix.
            File.SetCreationTime(file, hourAgo);

            Log.Info("second");
            Assert.True(WaitFor(() => Read(file).Contains("second")));
            Assert.Contains("first", Read(file + "." + hourAgo.ToString("yyyy-MM-dd-HH")));
        }

        [Fact]
        public void L5_NamedConsoleAppenderUsesItsFormat()
        {
            // The format lists only the level and %t:s, the short type name.
            Configure("logger.JALRITIA.Tests=INFO,out", "appender.out.type=Console", "appender.out.format=level,%t:s");
            using (ConsoleCapture console = new ConsoleCapture())
            {
                Log.Info("named-console");
                // Fields that are not listed leave empty slots. The line therefore keeps the blank
                // date gap, and the separators around the empty method and line fields remain as
                // ::::.
                Assert.Contains("[INFO]   LoggingTests:::: named-console", console.WaitFor("named-console"));
            }
        }

        [Fact]
        public void L6_LoggersRouteByNamespaceAndLevel()
        {
            string routed = LogFile("routed.log");
            string root = LogFile("root.log");
            // This namespace logs at INFO to routed, and everything else falls back to root at
            // ERROR.
            Configure("rootLogger=ERROR,root", "logger.JALRITIA.Tests=INFO,routed",
                "appender.root.type=Daily", "appender.root.filename=root.log", "appender.root.format=level",
                "appender.routed.type=Daily", "appender.routed.filename=routed.log", "appender.routed.format=level");
            // Other.Place matches no logger key, so only the root settings apply to it.
            Logger other = LoggerManager.GetLogger("Other.Place");
            Log.Debug("mine-debug");
            Log.Info("mine-info");
            other.Warn("other-warn");
            other.Error("other-error");
            Assert.True(WaitFor(() => Read(routed).Contains("mine-info") && Read(root).Contains("other-error")));
            // Debug is below INFO, and Other.Place never reaches routed.
            Assert.DoesNotContain("mine-debug", Read(routed));
            Assert.DoesNotContain("other", Read(routed));
            // Lines taken by the namespace logger do not also reach root, and WARN is below root's
            // ERROR.
            Assert.DoesNotContain("mine-info", Read(root));
            Assert.DoesNotContain("other-warn", Read(root));
        }

        [Fact]
        public void L7_FormatShowsOnlyListedFields()
        {
            string full = LogFile("full.log");
            string bare = LogFile("bare.log");
            // Both JALRITIA.Tests and its parent JALRITIA are configured, and the check below
            // shows that the one line reaches both appenders.
            Configure("logger.JALRITIA.Tests=INFO,full", "logger.JALRITIA=INFO,bare",
                "appender.full.type=Daily", "appender.full.filename=full.log", "appender.full.format=level,{yyyy-MM-dd},%t,%m,%l",
                "appender.bare.type=Daily", "appender.bare.filename=bare.log", "appender.bare.format=%t:s");
            Log.Info("formatted");
            Assert.True(WaitFor(() => Read(full).Contains("formatted") && Read(bare).Contains("formatted")));
            // The full list gives [INFO], a date only (because the pattern has no time part), two
            // spaces, the full type name::method:line:, then the message.
            Assert.Matches(@"^\[INFO\] \d{4}-\d\d-\d\d  JALRITIA\.Tests\.LoggingTests::L7_FormatShowsOnlyListedFields:\d+: formatted$", Read(full).TrimEnd());
            // With no level listed the brackets stay empty, and with no date the three-space gap
            // remains.
            Assert.Equal("[]   LoggingTests:::: formatted", Read(bare).TrimEnd());
        }

        [Fact]
        public void L8_InitFollowsAChangedIni()
        {
            string before = LogFile("before.log");
            string after = LogFile("after.log");
            // rootLogger=INFO with no appender sends lines to the console as well as to the before
            // file.
            Configure(new[] { "rootLogger=INFO" }.Concat(FileAppender("before", "Daily")).ToArray());
            Log.Info("to-before");
            Assert.True(WaitFor(() => Read(before).Contains("to-before")));
            using (ConsoleCapture console = new ConsoleCapture())
            {
                // The new ini has no rootLogger line, so the console root is gone too.
                Configure(FileAppender("after", "Daily"));
                Log.Info("to-after");
                Assert.True(WaitFor(() => Read(after).Contains("to-after")));
                Assert.DoesNotContain("to-after", console.Output.ToString());
            }
            // Init drops the appenders of the previous ini, so before gets no new lines.
            Assert.DoesNotContain("to-after", Read(before));
        }

        [Fact]
        public void L9_FileNameFormaterRenamesTheFiles()
        {
            string file = LogFile("named.log");
            // FileNameFormater is static on LoggerManager. It is set before Configure and reset in
            // finally for the other tests.
            LoggerManager.FileNameFormater = new Renamer();
            try
            {
                Configure(FileAppender("named", "Daily"));
                Log.Info("renamed-line");
                Assert.True(WaitFor(() => Read(file + ".renamed").Contains("renamed-line")));
                // Only the renamed path is written, and the configured name is never created.
                Assert.False(File.Exists(file));
            }
            finally
            {
                LoggerManager.FileNameFormater = new DefaultFileNameFormater();
            }
        }

        [Fact]
        public void L10_MutexEnabledWritesStillLand()
        {
            string file = LogFile("mutex.log");
            // MutexEnabled is process-wide like FileNameFormater and is reset afterwards.
            LoggerManager.MutexEnabled = true;
            try
            {
                Configure(FileAppender("mutex", "Size,1K,2"));
                Log.Info("locked");
                Assert.True(WaitFor(() => Read(file).Contains("locked")));
            }
            finally
            {
                LoggerManager.MutexEnabled = false;
            }
        }
    }
}
