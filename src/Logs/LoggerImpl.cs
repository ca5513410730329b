/*
 * Sends each log call to every appender it was built with, at a fixed level for each method
 * family: Debug, Info, Warn and Error. For each appender it captures the caller's stack frame only
 * when that appender's format shows the file, line, method or type, and then hands the frame,
 * level and message to Appender.Write. Every appender needs a Format, since it is read on each
 * call.
 */
using System;
using System.Diagnostics;

namespace JALRITIA.Logs {
    internal class LoggerImpl : Logger {

        /// <summary>
        /// The array is kept as given, so appenders loaded by a later LoggerManager.Init do not
        /// reach this logger.
        /// </summary>
        public LoggerImpl(Appender[] appenders) {
            this.appenders = appenders;
        }

        private Appender[] appenders;

        /// <summary>
        /// StackTrace(1, ...) skips this method's own frame, so GetFrame(0) is the code that called
        /// Debug. File and line data are requested only when the format shows them; method and type
        /// need only the frame. With no caller field shown, null is passed and DataFormat never
        /// touches the frame.
        /// </summary>
        public void Debug(string format, params object[] paramerters) {
            foreach (Appender appender in appenders) {
                if (appender.Format.FileEnabled || appender.Format.LineEnabled || appender.Format.MethodEnabled || appender.Format.TypeNameEnabled)
                    appender.Write(new StackTrace(1, appender.Format.FileEnabled || appender.Format.LineEnabled).GetFrame(0), Level.DEBUG, format, paramerters);
                else
                    appender.Write(null, Level.DEBUG, format, paramerters);
            }
        }

        /// <summary>
        /// The text overload passes no parameter array, so the message is written as it is, even
        /// when it holds braces.
        /// </summary>
        public void Debug(string text) {
            foreach (Appender appender in appenders) {
                if (appender.Format.FileEnabled || appender.Format.LineEnabled || appender.Format.MethodEnabled || appender.Format.TypeNameEnabled)
                    appender.Write(new StackTrace(1, appender.Format.FileEnabled || appender.Format.LineEnabled).GetFrame(0), Level.DEBUG, text);
                else
                    appender.Write(null, Level.DEBUG, text);
            }
        }

        /// <summary>
        /// Info, Warn and Error repeat the Debug pattern and differ only in the level they pass.
        /// </summary>
        public void Info(string format, params object[] paramerters) {
            foreach (Appender appender in appenders) {
                if (appender.Format.FileEnabled || appender.Format.LineEnabled || appender.Format.MethodEnabled || appender.Format.TypeNameEnabled)
                    appender.Write(new StackTrace(1, appender.Format.FileEnabled || appender.Format.LineEnabled).GetFrame(0), Level.INFO, format, paramerters);
                else
                    appender.Write(null, Level.INFO, format, paramerters);
            }
        }

        public void Info(string text) {
            foreach (Appender appender in appenders) {
                if (appender.Format.FileEnabled || appender.Format.LineEnabled || appender.Format.MethodEnabled || appender.Format.TypeNameEnabled)
                    appender.Write(new StackTrace(1, appender.Format.FileEnabled || appender.Format.LineEnabled).GetFrame(0), Level.INFO, text);
                else
                    appender.Write(null, Level.INFO, text);
            }
        }

        public void Warn(string format, params object[] paramerters) {
            foreach (Appender appender in appenders) {
                if (appender.Format.FileEnabled || appender.Format.LineEnabled || appender.Format.MethodEnabled || appender.Format.TypeNameEnabled)
                    appender.Write(new StackTrace(1, appender.Format.FileEnabled || appender.Format.LineEnabled).GetFrame(0), Level.WARN, format, paramerters);
                else
                    appender.Write(null, Level.WARN, format, paramerters);
            }
        }

        public void Warn(string text) {
            foreach (Appender appender in appenders) {
                if (appender.Format.FileEnabled || appender.Format.LineEnabled || appender.Format.MethodEnabled || appender.Format.TypeNameEnabled)
                    appender.Write(new StackTrace(1, appender.Format.FileEnabled || appender.Format.LineEnabled).GetFrame(0), Level.WARN, text);
                else
                    appender.Write(null, Level.WARN, text);
            }
        }

        /// <summary>
        /// Appends the exception's message and stack trace on their own lines, joined with CRLF,
        /// before the shared loop. e must not be null, because its members are read without a
        /// check.
        /// </summary>
        public void Warn(string text, Exception e) {
            text = string.Format("{0}\r\n{1}\r\n{2}", text, e.Message, e.StackTrace);
            foreach (Appender appender in appenders) {
                if (appender.Format.FileEnabled || appender.Format.LineEnabled || appender.Format.MethodEnabled || appender.Format.TypeNameEnabled)
                    appender.Write(new StackTrace(1, appender.Format.FileEnabled || appender.Format.LineEnabled).GetFrame(0), Level.WARN, text);
                else
                    appender.Write(null, Level.WARN, text);
            }
        }

        public void Error(string format, params object[] paramerters) {
            foreach (Appender appender in appenders) {
                if (appender.Format.FileEnabled || appender.Format.LineEnabled || appender.Format.MethodEnabled || appender.Format.TypeNameEnabled)
                    appender.Write(new StackTrace(1, appender.Format.FileEnabled || appender.Format.LineEnabled).GetFrame(0), Level.ERROR, format, paramerters);
                else
                    appender.Write(null, Level.ERROR, format, paramerters);
            }

        }

        public void Error(string text) {
            foreach (Appender appender in appenders) {
                if (appender.Format.FileEnabled || appender.Format.LineEnabled || appender.Format.MethodEnabled || appender.Format.TypeNameEnabled)
                    appender.Write(new StackTrace(1, appender.Format.FileEnabled || appender.Format.LineEnabled).GetFrame(0), Level.ERROR, text);
                else
                    appender.Write(null, Level.ERROR, text);
            }
        }

        /// <summary>
        /// Builds the same three-part text as the Warn overload with an exception, logged at ERROR.
        /// </summary>
        public void Error(string text, Exception e) {
            text = string.Format("{0}\r\n{1}\r\n{2}", text, e.Message, e.StackTrace);
            foreach (Appender appender in appenders) {
                if (appender.Format.FileEnabled || appender.Format.LineEnabled || appender.Format.MethodEnabled || appender.Format.TypeNameEnabled)
                    appender.Write(new StackTrace(1, appender.Format.FileEnabled || appender.Format.LineEnabled).GetFrame(0), Level.ERROR, text);
                else
                    appender.Write(null, Level.ERROR, text);
            }
        }
    }
}
