/*
 * Logs each command-line argument at info level, then one debug, one warn and one error line with
 * an exception, through the logger that LoggerManager resolves for this type.
 */
using System;
using System.Threading;
using JALRITIA.Logs;

namespace Example
{
    class Program
    {
        static void Main(string[] args)
        {
            Logger logger = LoggerManager.GetLogger(typeof(Program));
            foreach (string arg in args)
            {
                logger.Info("argument: {0}", arg);
            }
            logger.Debug("debug line");
            logger.Warn("warn line");
            logger.Error("error line", new InvalidOperationException("example error"));
            // 写线程是后台线程，随进程结束，因此等待其写完
            Thread.Sleep(1000);
        }
    }
}
