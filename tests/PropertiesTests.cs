/*
 * Tests two classes. Properities loads, edits and writes back one key=value file. PropertiesLoader
 * merges several files, walks its entries with a PropertiesHandler, and can take a caller's
 * PropertiesReader.
 */
using System.IO;
using System.Linq;
using JALRITIA.Utils;
using Xunit;

namespace JALRITIA.Tests
{
    public class PropertiesTests
    {
        /// <summary>
        /// A caller's reader that stores every key in upper case through its loader.
        /// </summary>
        private class UpperReader : PropertiesReader
        {
            public override void Read(string filePath)
            {
                foreach (string line in File.ReadAllLines(filePath))
                {
                    var kv = PropertiesReader.Parse(line);
                    // Parse gives no value for lines that are not pairs, and HasValue skips those.
                    // Each key is stored upper-cased through Loader.
                    if (kv.HasValue) this.Loader[kv.Value.Key.ToUpper()] = kv.Value.Value;
                }
            }
        }

        [Fact]
        public void P1_ProperitiesReadsSetsAndWrites()
        {
            string file = Path.GetTempFileName();
            // Covers a comment, a blank line, a line with no equals sign, a padded key and value,
            // a value holding an equals sign, and a repeated key.
            File.WriteAllLines(file, new[] { "# a=0", "", "no equals", " a = 1 ", "url = x=y", "a=2" });
            Properities p = new Properities();
            p.ReLoad(file);
            // The later a=2 overrides a=1, and spaces around the key and value are trimmed.
            Assert.Equal("2", p["a"]);
            // Only the first equals sign splits the line, so the value keeps x=y.
            Assert.Equal("x=y", p["url"]);
            Assert.Null(p["no equals"]);
            Assert.Equal(2, p.Count());

            p["b"] = "3";
            p.Write(file);
            // The lines are sorted so that the comparison does not depend on the order Write uses,
            // and keys and values come out without padding.
            Assert.Equal(new[] { "a=2", "b=3", "url=x=y" }, File.ReadAllLines(file).OrderBy(l => l));
            Properities again = new Properities();
            again.ReLoad(file);
            Assert.Equal("3", again["b"]);
            Assert.Equal(3, again.Count());
            File.Delete(file);
        }

        [Fact]
        public void P2_PropertiesLoaderLoadsIteratesAndClears()
        {
            string first = Path.GetTempFileName();
            string second = Path.GetTempFileName();
            File.WriteAllLines(first, new[] { "a=1", " b = 2 ", "#c=0" });
            File.WriteAllLines(second, new[] { "c=3" });
            PropertiesLoader loader = new PropertiesLoader();
            loader.Load(first);
            // A second Load adds to the keys of the first instead of replacing them.
            loader.Load(second);
            Assert.Equal("1", loader["a"]);
            Assert.Equal("2", loader["b"]);
            Assert.Equal("3", loader["c"]);

            int seen = 0;
            // Returning false from the handler stops the walk after the first entry, so seen ends
            // at 1.
            loader.ForEach(delegate(PropertiesLoader l, string key, string value) { seen++; return false; });
            Assert.Equal(1, seen);

            loader.Reader = new UpperReader();
            loader.Load(first);
            // The new reader stores b, trimmed from " b = 2 ", under the key B.
            Assert.Equal("2", loader["B"]);

            loader.Clear();
            // Clear removes the keys from every loaded file.
            Assert.Null(loader["a"]);
            File.Delete(first);
            File.Delete(second);
        }
    }
}
