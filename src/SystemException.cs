/*
 * Defines an exception that carries a negative error code and shows it with a tag and a minus sign
 * in its message. Each public constructor uses -int.MaxValue. A subclass passes its own code
 * through the protected constructors, which check it in InitCode. Inside the JALRITIA namespace
 * this name hides System.SystemException, so an unqualified catch there matches this type.
 */
using System;

namespace JALRITIA
{
    /// <summary>
    /// 系统异常
    /// </summary>
    public class SystemException:Exception
    {
        /// <summary>
        /// 最小Code
        /// </summary>
        public const int MIN_CODE = -int.MaxValue;
        /// <summary>
        /// 最大Code
        /// </summary>
        public const int MAX_CODE = -1000;
        /// <summary>
        /// 错误代码
        /// </summary>
        public const int CODE = -int.MaxValue;

        /// <summary>
        /// A subclass chooses its code here. The base constructor has already stored the message
        /// when InitCode checks the code.
        /// </summary>
        protected SystemException(int errorCode)
            : base()
        {
            this.InitCode(errorCode);
        }
        protected SystemException(int errorCode, string message)
            : base(message)
        {
            this.InitCode(errorCode);
        }
        protected SystemException(int errorCode, string message, Exception throwable)
            : base(message, throwable)
        {
            this.InitCode(errorCode);
        }

        public SystemException()
            : this(CODE) { }
        public SystemException(string message)
            : this(CODE, message) { }
        public SystemException(string message, Exception throwable)
            : this(CODE, message, throwable) { }

        private void InitCode(int code)
        {
            // Codes must lie between -int.MaxValue and -1000. Any other code makes the constructor
            // itself throw an ArgumentException.
            if (code < MIN_CODE || code > MAX_CODE)
            {
                throw new ArgumentException("Code must between " + MIN_CODE + " and " + MAX_CODE);
            }
            // The tag differs from the business exception's tag, so the two kinds can be told
            // apart in message text.
            this.NamePrefix = "__SEx";
            this.ErrorCode = code;
        }
        /// <summary>
        /// 错误代码
        /// </summary>
        public int ErrorCode { get; private set; }
        /// <summary>
        /// 验证码前缀
        /// </summary>
        public string NamePrefix { get; private set; }
        /// <summary>
        /// 异常信息
        /// </summary>
        public override string Message
        {
            get
            {
                // Example: code -1234 and message "x" give "__SEx[-01234]:x". The lower bound is
                // -int.MaxValue rather than int.MinValue, so Math.Abs here cannot overflow. The
                // default code prints all ten digits of int.MaxValue after the minus sign.
                return string.Format("{0}[{1}{2}]{3}",
                    this.NamePrefix == null ? "" : this.NamePrefix,
                    this.ErrorCode >= 0 ? "" : "-",
                    Math.Abs(this.ErrorCode).ToString().PadLeft(5, '0'),
                    ":" + base.Message);
            }
        }
    }
}
