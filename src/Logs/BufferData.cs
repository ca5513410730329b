/*
 * One pending log entry: the message format and its arguments, the caller's stack frame, the
 * level, and a time taken when the entry is created.
 */
using System;
using System.Diagnostics;

namespace JALRITIA.Logs {
    internal class BufferData {

        public string Format { get; private set; }

        public object[] Parameters { get; private set; }

        internal BufferData(string format, params object[] paramters) {
            this.Format = format;
            this.Parameters = paramters;
            this.Time = DateTime.Now;
        }

        public DateTime Time { get; set; }

        public StackFrame Frame { get; set; }

        public Level Level { get; set; }
    }
}
