/*
 * Tests CobStringList with xunit facts grouped by feature. They cover editing lines as key-value
 * pairs split at a separator, key look-ups with and without case, the Text form, the quoted
 * CommaText form, and saving and loading files in two encodings. Each fact builds its own lists
 * and shares no state.
 */
using System;
using System.IO;
using System.Text;
using Brilara.Common;
using Xunit;

namespace Brilara.Common.Tests
{
    public class CobStringListTests
    {
        #region Lines and pairs

        [Fact]
        public void LinesAndPairsAreAddedInsertedChangedAndDeleted() {
            CobStringList list = new CobStringList();
            list.Add("Host=localhost");
            list.AddPair("Port", "80");
            list.Insert(1, "# comment");
            Assert.Equal(3, list.Count);
            Assert.Equal("# comment", list[1]);
            Assert.Equal("Port=80", list[2]);

            list[1] = "User=admin";
            Assert.Equal("User", list.GetKey(1));
            Assert.Equal("admin", list.GetValue(1));

            // A key without the separator keeps the value; with it, the rest joins the value.
            list.SetKey(2, "Server");
            Assert.Equal("Server=80", list[2]);
            // The key is joined back with the old value, giving "Server=8=80". This splits at its
            // first '=' into key Server and value "8=80".
            list.SetKey(2, "Server=8");
            Assert.Equal("Server", list.GetKey(2));
            Assert.Equal("8=80", list.GetValue(2));

            // Deleting shifts the later lines down, so User=admin moves from index 1 to 0.
            list.Delete(0);
            Assert.Equal(2, list.Count);
            Assert.Equal("User=admin", list[0]);
            list.Clear();
            Assert.Equal(0, list.Count);
        }

        [Fact]
        public void LineSplitsAtFirstSeparatorOnly() {
            CobStringList list = new CobStringList();
            list.Add("a=b=c");
            Assert.Equal("a", list.GetKey(0));
            Assert.Equal("b=c", list.GetValue(0));
            Assert.Equal("a=b=c", list[0]);

            // With ':' as the separator, '=' is ordinary text, so "x:y=z" splits into x and "y=z".
            list.Separator = ':';
            list.Add("x:y=z");
            Assert.Equal("x", list.GetKey(1));
            Assert.Equal("y=z", list.GetValue(1));
        }

        [Fact]
        public void NullLineIsEmptyUnlessNullIsNotAllowed() {
            CobStringList list = new CobStringList();
            // By default a null line is stored as an empty string, while the list built with false
            // rejects it.
            list.Add(null);
            Assert.Equal("", list[0]);

            CobStringList strict = new CobStringList(false);
            Assert.Throws<ArgumentNullException>(() => strict.Add(null));
        }

        #endregion

        #region Look-ups

        [Fact]
        public void KeysAndValuesAreLookedUp() {
            CobStringList list = new CobStringList();
            list.Add("Host=localhost");
            list.Add("plain");

            Assert.True(list.KeyExists("HOST"));
            Assert.Equal(0, list.IndexOf("host"));
            Assert.Equal("localhost", list.GetValue("Host"));
            // A line without a separator has no value, so GetValue gives null, while GetKey
            // returns the whole line.
            Assert.Null(list.GetValue(1));
            Assert.Equal("plain", list.GetKey(1));
            // A missing key gives a null index rather than a number.
            Assert.Null(list.IndexOf("Port"));
            Assert.Null(list.GetValue("Port"));

            list.IgnoreCase = false;
            Assert.False(list.KeyExists("HOST"));
            Assert.Null(list.IndexOf("host"));
            Assert.Equal(0, list.IndexOf("Host"));
        }

        #endregion

        #region Text

        [Fact]
        public void TextEndsEveryLineAndReadsBackTheSameLines() {
            CobStringList list = new CobStringList();
            list.Add("Host=localhost");
            list.Add("# plain comment");
            // Every line, the last included, is followed by a newline.
            string text = "Host=localhost" + Environment.NewLine + "# plain comment" + Environment.NewLine;
            Assert.Equal(text, list.Text);
            Assert.Equal(text, list.ToString());

            // The trailing newline does not create an extra empty line, so the round trip keeps 2
            // lines.
            list.Text = list.Text;
            Assert.Equal(2, list.Count);
            Assert.Equal(text, list.Text);

            // A last line with no newline after it is still read as a line.
            list.Text = "x" + Environment.NewLine + "y=1";
            Assert.Equal(2, list.Count);
            Assert.Equal("1", list.GetValue("y"));

            // A lone newline reads as one empty line, while an empty string reads as none.
            list.Text = Environment.NewLine;
            Assert.Equal(1, list.Count);
            Assert.Equal("", list[0]);

            list.Text = "";
            Assert.Equal(0, list.Count);
        }

        #endregion

        #region CommaText

        [Fact]
        public void CommaTextQuotesItemsAndReadsThemBack() {
            CobStringList list = new CobStringList();
            list.Add("Name=a b");
            list.Add("x,y");
            list.Add("say \"hi\"");
            list.Add("plain");
            // Items holding a space, the comma separator or a quote are wrapped in quotes, with
            // inner quotes doubled. "plain" needs neither, so it stays bare.
            string commaText = "\"Name=a b\",\"x,y\",\"say \"\"hi\"\"\",plain";
            Assert.Equal(commaText, list.CommaText);

            CobStringList back = new CobStringList();
            back.CommaText = commaText;
            Assert.Equal(list.Text, back.Text);
        }

        [Fact]
        public void CommaTextKeepsEmptyItems() {
            CobStringList list = new CobStringList();
            list.Add("");
            // An empty item is written as two quotes, so reading it back yields one empty line,
            // not none.
            Assert.Equal("\"\"", list.CommaText);
            list.CommaText = list.CommaText;
            Assert.Equal(1, list.Count);
            Assert.Equal("", list[0]);

            // A trailing separator adds a final empty item.
            list.CommaText = "a,";
            Assert.Equal(2, list.Count);
            Assert.Equal("", list[1]);

            // Null and empty comma text both clear the list.
            list.CommaText = null;
            Assert.Equal(0, list.Count);
            list.CommaText = "";
            Assert.Equal(0, list.Count);
        }

        [Fact]
        public void CommaTextUsesTheGivenCommaSeparator() {
            CobStringList list = new CobStringList();
            list.CommaSeparator = ';';
            list.Add("a,b");
            list.Add("c;d");
            // With ';' as the comma separator, a comma no longer forces quoting, but ';' does.
            Assert.Equal("a,b;\"c;d\"", list.CommaText);

            list.CommaText = "x;\"y;z\"";
            Assert.Equal(2, list.Count);
            Assert.Equal("y;z", list[1]);
        }

        #endregion

        #region Files

        [Fact]
        public void SavedFileLoadsBackTheSameLines() {
            // A fresh random folder keeps runs apart and is removed in the finally block.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            try {
                CobStringList list = new CobStringList();
                list.Add("Host=localhost");
                // The non-ASCII letter checks that both encodings keep characters intact.
                list.Add("Name=Zoë");
                list.Add("# plain comment");

                string unicodeFile = Path.Combine(folder, "unicode.txt");
                list.SaveToFile(unicodeFile);
                byte[] bytes = File.ReadAllBytes(unicodeFile);
                // The default save starts with FF FE, the byte order mark of little-endian UTF-16.
                Assert.Equal(new byte[] { 0xFF, 0xFE }, new byte[] { bytes[0], bytes[1] });
                CobStringList back = new CobStringList();
                back.LoadFromFile(unicodeFile);
                Assert.Equal(list.Text, back.Text);

                string utf8File = Path.Combine(folder, "utf8.txt");
                list.SaveToFile(utf8File, Encoding.UTF8);
                back.LoadFromFile(utf8File, Encoding.UTF8);
                Assert.Equal(list.Text, back.Text);

                // Loading a missing file throws instead of leaving the list empty.
                Assert.Throws<FileNotFoundException>(() => back.LoadFromFile(Path.Combine(folder, "missing.txt")));
            }
            finally {
                Directory.Delete(folder, true);
            }
        }

        #endregion
    }
}
