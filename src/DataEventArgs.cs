/*
 * Generic event argument classes that carry one to five values of caller-chosen types to an event
 * handler. Each constructor stores its arguments in parameter order, and the properties have
 * private setters, so the values cannot be changed from outside once the object is made.
 */
using System;

namespace JALRITIA {
    public class DataEventArgs<T> : EventArgs {
        public DataEventArgs(T data) {
            this.Data = data;
        }
        /// <summary>
        /// Holds whatever was passed in, null included, since the constructor checks nothing.
        /// </summary>
        public T Data { get; private set; }
    }

    /// <summary>
    /// The variants with two to five values number them Data1 upward, in the order of the
    /// constructor parameters.
    /// </summary>
    public class DataEventArgs<T1, T2> : EventArgs {
        public DataEventArgs(T1 data1, T2 data2) {
            this.Data1 = data1;
            this.Data2 = data2;
        }
        public T1 Data1 { get; private set; }
        public T2 Data2 { get; private set; }
    }

    public class DataEventArgs<T1, T2, T3> : EventArgs {
        public DataEventArgs(T1 data1, T2 data2, T3 data3) {
            this.Data1 = data1;
            this.Data2 = data2;
            this.Data3 = data3;
        }
        public T1 Data1 { get; private set; }
        public T2 Data2 { get; private set; }
        public T3 Data3 { get; private set; }
    }

    public class DataEventArgs<T1, T2, T3, T4> : EventArgs {
        public DataEventArgs(T1 data1, T2 data2, T3 data3, T4 data4) {
            this.Data1 = data1;
            this.Data2 = data2;
            this.Data3 = data3;
            this.Data4 = data4;
        }
        public T1 Data1 { get; private set; }
        public T2 Data2 { get; private set; }
        public T3 Data3 { get; private set; }
        public T4 Data4 { get; private set; }
    }

    public class DataEventArgs<T1, T2, T3, T4, T5> : EventArgs {
        public DataEventArgs(T1 data1, T2 data2, T3 data3, T4 data4, T5 data5) {
            this.Data1 = data1;
            this.Data2 = data2;
            this.Data3 = data3;
            this.Data4 = data4;
            this.Data5 = data5;
        }
        public T1 Data1 { get; private set; }
        public T2 Data2 { get; private set; }
        public T3 Data3 { get; private set; }
        public T4 Data4 { get; private set; }
        public T5 Data5 { get; private set; }
    }
}
