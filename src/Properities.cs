/*
 * Holds string settings that are read from and written to a plain key=value text file, and exposes
 * them through an indexer and enumeration. ReLoad replaces everything in memory with the file's
 * pairs. Write saves the current pairs only, so a load-and-save round trip keeps the keys but
 * drops comment and blank lines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JALRITIA.Logs;
using JALRITIA.Utils;

namespace JALRITIA
{
    /// <summary>
    /// 配置读取器
    /// </summary>
    public class Properities : IEnumerable<KeyValuePair<string, string>>
    {
        private Dictionary<string, string> datas;

        public Properities()
        {
            datas = new Dictionary<string,string>();
        }

        /// <summary>
        /// 读取配置文件，清除之前配置。
        /// </summary>
        /// <param name="filePath"></param>
        public void ReLoad(string filePath)
        {
            // The old pairs are cleared before the file is opened. A missing file therefore leaves
            // the object empty, and the exception from StreamReader propagates.
            this.datas.Clear();
            using (StreamReader reader = new StreamReader(filePath))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // A line is a comment when its first non-blank character is #, and lines
                    // without = are ignored. Only the first = splits, so "a=b=c" gives key "a" and
                    // value "b=c". A repeated key keeps its last value.
                    if (!string.IsNullOrEmpty(line)&&!line.Trim().StartsWith("#"))
                    {
                        int indx = line.IndexOf('=');
                        if (indx != -1)
                        {
                            string key = line.Substring(0, indx);
                            string value = indx + 1 == line.Length ? "" : line.Substring(indx + 1);
                            datas[key.Trim()] = value.Trim();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 写到配置文件中去，将覆盖旧的
        /// </summary>
        /// <param name="filePath"></param>
        public void Write(string filePath)
        {
            using (StreamWriter writer = new StreamWriter(filePath))
            {
                foreach (var item in datas)
                {
                    writer.WriteLine(item.Key+"="+item.Value);
                }
            }
        }

        /// <summary>
        /// 获取属性
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string this[string key]
        {
            // A missing key returns null rather than throwing. A null value can be stored, and
            // Write outputs it as an empty value, because string concatenation treats null as
            // empty.
            get
            {
                string value;
                datas.TryGetValue(key, out value);
                return value;
            }
            set
            {
                datas[key] = value;
            }
        }

        /// <summary>
        /// 枚举
        /// </summary>
        /// <returns></returns>
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return datas.GetEnumerator();
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return datas.GetEnumerator();
        }
    }
}
