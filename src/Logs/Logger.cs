using System;

namespace JALRITIA.Logs {
    /// <summary>
    /// 日志记录器，由LoggerManager.GetLogger获得
    /// </summary>
    public interface Logger {
        /// <summary>
        /// 输出调试日志
        /// </summary>
        void Debug(string format, params object[] paramerters);

        /// <summary>
        /// 输出调试日志
        /// </summary>
        void Debug(string text);

        /// <summary>
        /// 输出信息日志
        /// </summary>
        void Info(string format, params object[] paramerters);

        /// <summary>
        /// 输出信息日志
        /// </summary>
        void Info(string text);

        /// <summary>
        /// 输出警告日志
        /// </summary>
        void Warn(string format, params object[] paramerters);

        /// <summary>
        /// 输出警告日志
        /// </summary>
        void Warn(string text);

        /// <summary>
        /// 输出警告日志及异常
        /// </summary>
        void Warn(string text, Exception e);

        /// <summary>
        /// 输出错误日志
        /// </summary>
        void Error(string format, params object[] paramerters);

        /// <summary>
        /// 输出错误日志
        /// </summary>
        void Error(string text);

        /// <summary>
        /// 输出错误日志及异常
        /// </summary>
        void Error(string text, Exception e);
    }
}
