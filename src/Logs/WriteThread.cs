/*
 * Queues log records per appender and writes them on one background thread, so a caller of Write
 * only takes a lock and appends to a list. Write adds a record to its appender's list in a shared
 * dictionary and signals an event. DoWrite swaps the whole dictionary out under the same lock,
 * then writes each appender's batch outside it, by type: to the console, to a file rolled by date,
 * or to a file rolled by size. The file writers can hold a named mutex per file path, so code that
 * opens a mutex of the same name takes turns with them. Close flushes what is queued and ends the
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Threading;
using JALRITIA.Utils;
using System.Security.Permissions;

namespace JALRITIA.Logs
{
    /// <summary>
    /// 后台数据写线程
    /// </summary>
    static class WriteThread
    {
        /** 日期格式化默认值 **/
        private const string DEFAULT_DATE_FORMATER = "yyyy-MM-dd";
        /** 数据读写同步锁 **/
        private static object locker;
        /** 数据域 **/
        private static Dictionary<Appender, LinkedList<BufferData>> datas;
        /** 写线程 **/
        private static Thread thread;
        /** 阻塞线程的ManualResetEvent对象 **/
        private static ManualResetEvent mre;
        /** Mutex标记 **/
        public static bool MutexEnabled { get; set; }

        /// <summary>
        /// The thread starts when the type is first used. It is a background thread, so process
        /// exit does not wait for it, and records still queued at that point are not written unless
        /// Close has run.
        /// </summary>
        static WriteThread()
        {
            locker = new Object();
            datas = new Dictionary<Appender, LinkedList<BufferData>>();
            mre = new ManualResetEvent(false);
            thread = new Thread(new ThreadStart(DoWrite))
            {
                IsBackground = true
            };
            thread.Start();
        }

        /** 标记线程是否已经关闭 **/
        public static bool Closed { get; private set; }
        /** 关闭线程 **/
        public static void Close()
        {
            // Wakes the thread, which writes what is queued and then ends. The wait handle is
            // closed only after that, and later writes are dropped.
            lock (locker)
            {
                Closed = true;
                mre.Set();
            }
            // Join waits until DoWrite has seen Closed and written its last batch. Only after that
            // can the event be closed without DoWrite still waiting on it.
            thread.Join();
            mre.Close();
        }

        /// <summary>
        /// 写数据
        /// </summary>
        /// <param name="appender"></param>
        /// <param name="data"></param>
        public static void Write(Appender appender, BufferData data)
        {
            lock (locker)
            {
                // Write checks Closed inside the same lock that Close uses to set it. So once
                // Close has taken the lock, no Write reaches mre.Set, which keeps it off the
                // handle that Close disposes afterwards.
                if (Closed) return;
                LinkedList<BufferData> datas;
                // The first record for an appender creates its list. The dictionary groups records
                // by the appender key's equality, and within a list they keep the order of the
                // calls.
                if (!WriteThread.datas.TryGetValue(appender, out datas))
                {
                    datas = new LinkedList<BufferData>();
                    WriteThread.datas.Add(appender, datas);
                }
                datas.AddLast(data);
                //发送给数据写线程
                mre.Set();
            }
        }

        /** 写线程线程执行的操作 **/
        private static void DoWrite()
        {
            // Read with the swap under the lock, so that what was queued before Close is written
            // before the thread ends.
            bool closed = false;
            while (!closed)
            {
                Dictionary<Appender, LinkedList<BufferData>> datas = null;
                lock (locker)
                {
                    // Closed is copied in the same locked step as the swap. Any record queued
                    // before Close is therefore in this batch or an earlier one, and the loop ends
                    // only after that record is written.
                    closed = Closed;
                    if (WriteThread.datas.Count > 0)
                    {
                        // A fresh dictionary lets Write keep queuing while this batch is written
                        // outside the lock. Reset happens inside the lock, so a Set from a later
                        // Write lands after it and the WaitOne below does not miss that record.
                        datas = WriteThread.datas;
                        WriteThread.datas = new Dictionary<Appender, LinkedList<BufferData>>();
                        //下次如果没有数据，线程就会阻塞
                        mre.Reset();
                    }
                }
                if (datas != null)
                {
                    //有数据就开始写。
                    foreach (var item in datas)
                    {
                        // A failed write, such as on a locked file, loses this appender's lines of
                        // the batch but not the thread.
                        try
                        {
                            // An appender whose Type matches none of these cases is skipped, and
                            // its records go with the discarded batch.
                            switch (item.Key.Type)
                            {
                                case AppenderType.Console:
                                    WriteConsole(item.Key, item.Value);
                                    break;
                                case AppenderType.Daily:
                                // Hour shares the daily writer, which reads Type again to decide
                                // whether hours are compared.
                                case AppenderType.Hour:
                                    WriteDaily(item.Key, item.Value);
                                    break;
                                case AppenderType.Size:
                                    WriteSize(item.Key, item.Value);
                                    break;
                            }
                        }
                        catch { }
                    }
                }
                //没有数据或者写操作已经完成就在这里休眠等待
                if (!closed) mre.WaitOne();
            }
        }
        /// <summary>
        /// The name is the class name plus the MD5.Code32 hex of the full path, so it holds only
        /// hex digits after the class name, whatever characters the path has. The same path gives
        /// the same name on every call. Each call makes a new Mutex object, which the caller
        /// closes.
        /// </summary>
        private static Mutex GetMutex(string fileName)
        {
            return new Mutex(false, typeof(WriteThread).FullName+"."+MD5.Code32(fileName));
        }

        /// <summary>
        /// 写控制台
        /// </summary>
        /// <param name="appender"></param>
        /// <param name="ds"></param>
        private static void WriteConsole(Appender appender, LinkedList<BufferData> ds)
        {
            foreach (var data in ds)
            {
                // One line is written per record. Records whose level the appender does not enable
                // are skipped.
                if (appender.IsEnable(data.Level))
                {
                    Console.WriteLine(appender.DataFormat(data));
                }
            }
        }
        /// <summary>
        /// 判断是不是同一天（按小时时判断是不是同一小时）
        /// </summary>
        /// <param name="d1"></param>
        /// <param name="d2"></param>
        /// <param name="hour">是否按小时</param>
        /// <returns></returns>
        private static bool OneDay(DateTime d1, DateTime d2, bool hour)
        {
            // Compares calendar dates only, and the hour too when hour is set. Times on the same
            // date (or in the same hour) count as one day.
            return d1.Year == d2.Year && d1.Month == d2.Month && d1.Day == d2.Day && (!hour || d1.Hour == d2.Hour);
        }

        /// <summary>
        /// 日期测略写文本（按天或按小时）
        /// </summary>
        /// <param name="appender"></param>
        /// <param name="ds"></param>
        private static void WriteDaily(Appender appender, LinkedList<BufferData> ds)
        {
            FileInfo file = new FileInfo(appender.FileName);
            Mutex mutex = null;
            //强制对并发写操作的独占
            if (MutexEnabled)
            {
                // A Mutex is also created for the path used by the other file writer here, so both
                // writers share one name per file.
                mutex = GetMutex(file.FullName);
                try
                {
                    // If the last owner ended without releasing, WaitOne throws while still
                    // granting ownership. The empty catch lets the write go ahead in that case,
                    // and also after any other failure of the wait.
                    mutex.WaitOne();
                }
                catch { }
            }
            try
            {
                // now is read once, so the rollover test and the new file's creation stamp use the
                // same moment.
                DateTime now = DateTime.Now;
                //按小时还是按天
                bool hour = appender.Type == AppenderType.Hour;
                //用于确定是否真的写文件
                bool flag = false;
                //是否需要重新创建日志文件
                if (file.Exists)
                {
                    // Rollover follows the file's creation time, not its last write. Example: a
                    // file created at 23:58 on the 1st gets a batch at 00:01 on the 2nd, so OneDay
                    // is false and the file rolls even though it was written minutes ago.
                    if (!OneDay(file.CreationTime, now, hour))
                    {
                        //开始处理上一天没有写完的数据
                        var data = ds.First;
                        // Records stamped with the old file's day go into the old file before it
                        // is renamed. Records whose level is disabled are dropped here as well.
                        // Both kinds of node are collected and removed only after the walk,
                        // because removing a node would break data.Next.
                        if (data != null)
                        {
                            LinkedList<LinkedListNode<BufferData>> preDels = new LinkedList<LinkedListNode<BufferData>>();
                            using (StreamWriter writer = new StreamWriter(file.FullName, true))
                            {
                                do
                                {
                                    if (appender.IsEnable(data.Value.Level))
                                    {
                                        // Example: the file was created on the 1st, and the batch
                                        // holds r1 from 23:59 on the 1st and r2 from 00:00 on the
                                        // 2nd. r1 is appended here and removed. r2 stays in ds and
                                        // is written to the new file below.
                                        if (OneDay(data.Value.Time, file.CreationTime, hour))
                                        {
                                            writer.WriteLine(appender.DataFormat(data.Value));
                                            preDels.AddLast(data);
                                        }
                                    }
                                    else
                                    {
                                        preDels.AddLast(data);
                                    }
                                } while ((data = data.Next) != null);
                            }
                            foreach (var item in preDels)
                            {
                                ds.Remove(item);
                            }
                        }

                        //后续的日志需要创建一个新的空间，开始处理当前的日志
                        //获取旧文件们
                        var files = new List<FileInfo>(Appender.GetNowFiles_Daily(appender.FileName));
                        // The files are sorted by oldest creation time first, so the deletion loop
                        // removes the oldest ones.
                        files.Sort((FileInfo f1, FileInfo f2) =>
                        {
                            return f1.CreationTime.CompareTo(f2.CreationTime);
                        });
                        //清理，保持文件数量不超出限制
                        while (files.Count >= appender.Max)
                        {
                            // Deletion runs until fewer than Max files remain, which leaves room
                            // for the file created below. With Max 3 and five files, three are
                            // deleted and two remain.
                            var f = files[0];
                            f.Delete();
                            files.Remove(f);
                        }
                        //将当前文件改成旧文件
                        string formatter = appender.TypeValue as string;
                        if (formatter == null)
                        {
                            formatter = DEFAULT_DATE_FORMATER;
                        }
                        // The old file name gains its creation date as a suffix, using TypeValue
                        // as the format when it is a string and "yyyy-MM-dd" otherwise. With max 1
                        // the cleanup above has already deleted it, and nothing is left to rename.
                        if (File.Exists(file.FullName)) file.MoveTo(file.FullName + "." + file.CreationTime.ToString(formatter));
                        //清理完后重新获取
                        file = new FileInfo(appender.FileName);
                        // flag means an empty file must be created before writing. The branch
                        // below sets it too when no file exists at all.
                        flag = true;
                    }
                }
                else
                {
                    flag = true;
                }
                // Rollover reads CreationTime, so the new file is stamped with now explicitly
                // rather than left to whatever time the file system assigns.
                if (flag)
                {
                    //需要新建文件
                    file.Create().Close();
                    //并把创建日期改掉,等会继续写
                    file.CreationTime = now;
                }
                //开始写
                if (ds.Count > 0)
                {
                    // The file is opened once for the whole remaining batch. Records whose level
                    // is disabled are skipped.
                    using (var writer = new StreamWriter(file.FullName, true))
                    {
                        foreach (var data in ds)
                        {
                            if (appender.IsEnable(data.Level))
                            {
                                writer.WriteLine(appender.DataFormat(data));
                            }
                        }
                    }
                }
            }
            finally
            {
                // ReleaseMutex throws when this thread does not own the mutex, as after a failed
                // wait. That exception is swallowed, and the handle is closed either way.
                if (mutex != null)
                {
                    try
                    { mutex.ReleaseMutex(); }
                    catch { }
                    mutex.Close();
                }
            }
        }

        /// <summary>
        /// 文件大小限制的文本
        /// </summary>
        /// <param name="appender"></param>
        /// <param name="ds"></param>
        private static void WriteSize(Appender appender, LinkedList<BufferData> ds)
        {
            FileInfo file = new FileInfo(appender.FileName);
            Mutex mutex = null;
            //强制对并发写操作的独占
            if (MutexEnabled)
            {
                mutex = GetMutex(file.FullName);
                try
                {
                    mutex.WaitOne();
                }
                catch { }
            }
            try
            {
                // For Size appenders, TypeValue must hold a boxed long, since unboxing to long
                // needs that exact type. It is the byte limit per file, and size is the room left
                // in the current file. Example: a limit of 1000 with a 700-byte file leaves size
                // 300.
                long max = (long)appender.TypeValue;
                long size = max;
                if (file.Exists)
                {
                    size -= file.Length;
                }
                else
                {
                    // A missing file is created and stamped, so it starts with the full limit.
                    file.Create().Close();
                    file.CreationTime = DateTime.Now;
                }
                // Now is the next numeric suffix used for rolled files. A file that is already full
                // is rolled before anything is written.
                int now = appender.Now;
                bool flag = size <= 0;
                //开始写操作
                foreach (var data in ds)
                {
                    if (appender.IsEnable(data.Level))
                    {
                        // Room is counted in bytes of Encoding.Default, with CRLF at the end of
                        // each record. A record that does not fit is written in pieces across
                        // files.
                        byte[] buf = Encoding.Default.GetBytes(appender.DataFormat(data) + "\r\n");
                        long idx = 0;
                        do
                        {
                            // A roll renames the full file to name.N and continues with a new file
                            // under the base name. Once N passes Max, name.1 is deleted and each
                            // name.i moves down to name.(i-1). Example: with Max 3 and now 3, the
                            // file becomes name.3, now reaches 4, name.1 is deleted, .2 and .3
                            // shift down, and now returns to 3 for the next roll.
                            if (flag)
                            {
                                //重新换一个空间存储日志
                                file.MoveTo(file.FullName + "." + now);
                                file = new FileInfo(appender.FileName);
                                //移动日志文件
                                if (++now > appender.Max)
                                {
                                    do
                                    {
                                        File.Delete(string.Format("{0}.{1}", file.FullName, 1));
                                        for (int i = 2; i < now; i++)
                                        {
                                            File.Move(string.Format("{0}.{1}", file.FullName, i), string.Format("{0}.{1}", file.FullName, i - 1));
                                        }
                                    } while (--now > appender.Max);
                                }

                                //重设写文件长度
                                size = max;
                                //重置消息
                                flag = false;
                            }
                            // length is the part of this record that fits in the room left. When
                            // it fills the room exactly, the file is marked full before the next
                            // piece or record.
                            long length = Math.Min(buf.Length - idx, size);
                            if (size == length)
                            {
                                //即将写文件结束（写完了将刚好到达指定大小）
                                flag = true;
                                //此时如果刚好写在可使用-128到0编码的ASCII中间，将会造成记录被中间分割！（以UTF-8的0-127为例，如果在127时写完正好可以，但是128-256处于UTF-8的保留区（并非真的空置），会导致下一次数据也写入这个文件，而不是写到下一个日志文件中）
                                int cn = buf[idx + length - 1];
                                if (cn < 0 || cn > 127)
                                {
                                    //往前提一位，切割一个完整的字符
                                    length--;
                                }
                            }
                            // FileMode.Append creates the file when a roll has just moved it away,
                            // and otherwise appends to it.
                            using (var writer = new FileStream(file.FullName, FileMode.Append))
                            {
                                writer.Write(buf, Convert.ToInt32(idx), Convert.ToInt32(length));
                            }

                            //移动指针
                            idx += length; size -= length;
                        } while (idx != buf.Length);
                    }
                }
                // The next batch goes on from the number reached here.
                appender.Now = now;
            }
            finally
            {
                // Released and closed the same way as in WriteDaily.
                if (mutex != null)
                {
                    try
                    { mutex.ReleaseMutex(); }
                    catch { }
                    mutex.Close();
                }
            }
        }

    }
}
