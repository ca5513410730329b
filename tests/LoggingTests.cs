using System;
using System.IO;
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
            get { return AppContext.BaseDirectory; }
        }

        private static void Configure(params string[] lines)
        {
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
            foreach (string f in Directory.GetFiles(dir, name + "*"))
            {
                File.Delete(f);
            }
            return Path.Combine(dir, name);
        }

        private static string Read(string file)
        {
            if (!File.Exists(file)) return string.Empty;
            using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                return reader.ReadToEnd();
            }
        }

        private static bool WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 100 && !done(); i++)
            {
                Thread.Sleep(50);
            }
            return done();
        }

        [Fact]
        public void L1_RootWithoutAppenderWritesToConsole()
        {
            Configure("rootLogger=WARN");
            TextWriter old = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                Logger logger = LoggerManager.GetLogger(typeof(LoggingTests));
                logger.Info("console-info");
                logger.Warn("console-warn");
                Assert.True(WaitFor(() => output.ToString().Contains("console-warn")));
            }
            finally
            {
                Console.SetOut(old);
            }
            string text = output.ToString();
            Assert.DoesNotContain("console-info", text);
            Assert.Contains("[WARN] " + DateTime.Now.ToString("yyyy-MM-dd"), text);
            Assert.Contains("JALRITIA.Tests.LoggingTests::L1_RootWithoutAppenderWritesToConsole:", text);
        }
    }
}
