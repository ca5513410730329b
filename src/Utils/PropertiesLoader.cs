/*
 * Loads key=value settings from a file into a dictionary, either by parsing the lines itself or by
 * handing the path to a PropertiesReader subclass. When a Reader is set, Load only links the
 * reader back to this loader and calls Read, and stores nothing itself. Values are then read and
 * written through the indexer, and ForEach walks them.
 */
using System.Collections.Generic;
using System.IO;

namespace JALRITIA.Utils
{
    public class PropertiesLoader
    {
        private Dictionary<string, string> res;
        public PropertiesLoader()
        {
            this.res = new Dictionary<string, string>();
        }
        public PropertiesReader Reader { get; set; }

        /// <summary>
        /// Load adds to what is already held. A repeated key takes the file's value and other keys
        /// stay, so call Clear first for a fresh load.
        /// </summary>
        public void Load(string filePath)
        {
            if (Reader == null)
            {
                using (var reader = new StreamReader(filePath))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        KeyValuePair<string, string>? kv = PropertiesReader.Parse(line);
                        if (kv.HasValue)
                        {
                            this.res[kv.Value.Key] = kv.Value.Value;
                        }
                    }
                }
            }
            else
            {
                // Loader is set before each Read, so the reader always points at the loader that
                // called it.
                Reader.Loader = this;
                Reader.Read(filePath);
            }
        }

        public void Clear()
        {
            this.res = new Dictionary<string, string>();
        }

        public string this[string key]
        {
            get
            {
                string res;
                this.res.TryGetValue(key, out res);
                return res;
            }
            set
            {
                this.res[key] = value;
            }
        }

        /// <summary>
        /// Stops at the first false from handler. Pairs come in the dictionary's enumeration order.
        /// </summary>
        public void ForEach(PropertiesHandler handler)
        {
            foreach (var item in this.res)
            {
                if (!handler(this, item.Key, item.Value))
                {
                    break;
                }
            }
        }
    }
}
