/*
 * Defines an exception that carries a positive error code and puts a tag and the zero-padded code
 * in front of its message. Each public constructor uses code 1. A subclass passes its own code
 * through the protected constructors, and InitCode checks that code and stores it before any
 * message is read.
 */
using System;

namespace JALRITIA
{
    /// <summary>
    /// 业务异常
    /// </summary>
    public class BusinessException:Exception
    {
        /// <summary>
        /// 最小Code
        /// </summary>
        public const int MIN_CODE = 1;
        /// <summary>
        /// 最大Code
        /// </summary>
        public const int MAX_CODE = int.MaxValue;
        /// <summary>
        /// 错误代码
        /// </summary>
        public const int CODE = 1;

        /// <summary>
        /// A subclass chooses its code here. The base constructor runs first, and then InitCode can
        /// still reject the code.
        /// </summary>
        protected BusinessException(int errorCode)
            : base()
        {
            this.InitCode(errorCode);
        }
        protected BusinessException(int errorCode, string message)
            : base(message)
        {
            this.InitCode(errorCode);
        }
        protected BusinessException(int errorCode, string message, Exception throwable)
            : base(message,throwable)
        {
            this.InitCode(errorCode);
        }

        public BusinessException()
            : this(CODE) { }
        public BusinessException(string message):
            this(CODE,message){}
        public BusinessException(string message, Exception throwable) :
            this(CODE, message,throwable) { }

        private void InitCode(int code)
        {
            // MAX_CODE is int.MaxValue, so only the lower bound can fail. Zero or any negative
            // code throws ArgumentException from the constructor.
            if (code < MIN_CODE || code > MAX_CODE)
            {
                throw new ArgumentException("Code must between "+MIN_CODE+" and "+MAX_CODE);
            }
            this.NamePrefix = "__BEx";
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
                // Example: code 42 and base message "x" give "__BEx[00042]:x". The sign slot stays
                // empty for these positive codes. PadLeft fills to five digits and leaves longer
                // codes whole.
                return string.Format("{0}[{1}{2}]{3}", 
                    this.NamePrefix == null ? "" : this.NamePrefix,
                    this.ErrorCode >= 0 ? "" : "-",
                    Math.Abs(this.ErrorCode).ToString().PadLeft(5, '0'),
                    ":" + base.Message);
            }
        }
    }
}
