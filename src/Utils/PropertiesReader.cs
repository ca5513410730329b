/*
 * Base class for custom settings readers that PropertiesLoader calls with a file path. The loader
 * sets Loader just before calling Read. Parse holds the line rule shared by subclasses and the
 * loader.
 */
using System;
using System.Collections.Generic;
using JALRITIA.Logs;

namespace JALRITIA.Utils
{
    public abstract class PropertiesReader
    {
        public PropertiesLoader Loader { get; internal set; }
        public abstract void Read(string filePath);

        /// <summary>
        /// Returns null for blank lines, for lines that start with # after trimming, and for lines
        /// without =. Only the first = splits, and both sides are trimmed: " a = b=c " gives ("a",
        /// "b=c").
        /// </summary>
        public static KeyValuePair<string, string>? Parse(string line)
        {
            line = line.Trim();
            if (line.Length == 0)
            {
                return null;
            }
            if (line.StartsWith("#"))
            {
                return null;
            }
            int eqIndex = line.IndexOf('=');
            if (eqIndex == -1)
            {
                return null;
            }
            return new KeyValuePair<string, string>(
                line.Substring(0, eqIndex).Trim(),
                eqIndex+1==line.Length?string.Empty:line.Substring(eqIndex+1).Trim());
        }
    }
}
