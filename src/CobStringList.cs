/*
 * Keeps an ordered list of strings, each stored as a key plus an optional value in two
 * index-aligned StringCollections; a null value marks a plain entry with no separator. Strings
 * that come in through Add, Insert, the indexer, Text, CommaText or LoadFromFile are split at the
 * first Separator into key and value. getString joins them back for output. CommaText reads and
 * writes the whole list as one delimited line with quoting and quote doubling, while Text,
 * ToString and the file methods use one entry per line. A null entry or key given to the adding
 * and setting methods becomes an empty string or raises ArgumentNullException, depending on the
 * allowNull flag fixed at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections.Specialized;
using System.IO;

namespace Brilara.Common
{
    public class CobStringList
    {
        #region Constants

        const string emptyString = "";
        const char quoteChar = '"';
        /// <summary>
        /// Two quote characters in a row are the escaped form of one quote inside comma text;
        /// unDoubleQuotes searches for this pair.
        /// </summary>
        const string dblQuote = "\"\"";
        const char spaceChar = ' ';

        #endregion

        #region Properties

        /// <summary>
        /// An entry is split into key and value at the first occurrence of this character. Changing
        /// it later does not re-split stored entries; it only changes how getString joins them and
        /// how new input is parsed.
        /// </summary>
        private char separator = '=';
        public char Separator
        {
            get { return separator; }
            set { separator = value; }
        }

        /// <summary>
        /// Delimits items in CommaText. A space also delimits when it is not inside quotes, as
        /// splitCommaString shows.
        /// </summary>
        private char commaSeparator = ',';
        public char CommaSeparator
        {
            get { return commaSeparator; }
            set { commaSeparator = value; }
        }

        /// <summary>
        /// When true, KeyExists and IndexOf match keys case-insensitively, so Name and NAME find
        /// the same entry.
        /// </summary>
        private bool ignoreCase = true;
        public bool IgnoreCase
        {
            get { return ignoreCase; }
            set { ignoreCase = value; }
        }

        /// <summary>
        /// Reading joins the entry's key and value. Writing reparses the new string, so assigning
        /// a=b stores key a with value b, and assigning a alone clears any value.
        /// </summary>
        public string this[int index]
        {
            get { return getString(index); }
            set { setString(index, value); }
        }

        /// <summary>
        /// Each entry takes one line ending in Environment.NewLine; setting the text replaces all
        /// entries.
        /// </summary>
        public string Text
        {
            get { return getText(); }
            set { setText(value); }
        }

        /// <summary>
        /// All entries as one delimited line. Setting it clears the list and passes each item
        /// through Add, so an item holding the separator becomes a key-value pair.
        /// </summary>
        public string CommaText
        {
            get { return getCommaText(); }
            set { setCommaText(value); }
        }

        /// <summary>
        /// Keys alone give the count; this works because every add, insert and remove changes both
        /// collections at the same index.
        /// </summary>
        public int Count
        {
            get { return keysCollection.Count; }
        }

        #endregion

        #region Fields

        /// <summary>
        /// keysCollection[i] and valuesCollection[i] belong to the same entry. A null in
        /// valuesCollection means the entry has no value, and getString then prints the key alone.
        /// </summary>
        private StringCollection keysCollection;
        private StringCollection valuesCollection;
        private bool allowNull;

        #endregion

        #region Constructor

        /// <summary>
        /// The default list turns null input into empty strings instead of throwing.
        /// </summary>
        public CobStringList()
            : this(true)
        { }

        public CobStringList(bool allowNull) {
            this.allowNull = allowNull;
            this.keysCollection = new StringCollection();
            this.valuesCollection = new StringCollection();
        }

        #endregion

        #region CommaText methods

        /// <summary>
        /// Null stays null. An empty string becomes two quote characters, the form setCommaText
        /// reads as one empty item.
        /// </summary>
        private string surroundByQuotes(string value) {
            if (value != null) {
                value = String.Concat(quoteChar, value, quoteChar);
            }
            return value;
        }

        /// <summary>
        /// Strips one outer pair only when the value both starts and ends with a quote; a single
        /// quote character, with length 1, comes back unchanged.
        /// </summary>
        private string unSurroundByQuotes(string value) {
            if (String.IsNullOrEmpty(value)) {
                return value;
            }
            if (value.Length < 2) {
                return value;
            }
            if ((value[0] == quoteChar) && (value[value.Length - 1] == quoteChar)) {
                return value.Substring(1, value.Length - 2);
            }
            else {
                return value;
            }
        }

        private string doubleQuotes(string value) {
            if (String.IsNullOrEmpty(value)) {
                return value;
            }

            int fromIndex = 0;
            int foundIndex = -1;
            while ((foundIndex = value.IndexOf(quoteChar, fromIndex)) != -1) {
                // The search resumes two places on, past the found quote and the one inserted
                // before it, so no quote is doubled twice; x"y becomes x""y.
                fromIndex = foundIndex + 2;
                value = value.Insert(foundIndex, quoteChar.ToString());
            }

            return value;
        }

        private string unDoubleQuotes(string value) {
            if (String.IsNullOrEmpty(value)) {
                return value;
            }

            int fromIndex = 0;
            int foundIndex = -1;
            while ((foundIndex = value.IndexOf(dblQuote, fromIndex)) != -1) {
                value = value.Remove(foundIndex, 1);
                // Each pair loses its first quote, and the search resumes just past the remaining
                // one, so x""""y becomes x""y rather than x"y, undoing doubleQuotes.
                fromIndex = foundIndex + 1;
            }

            return value;
        }

        /// <summary>
        /// Quotes are doubled first; then an item with a space, the comma separator or a quote is
        /// wrapped in quotes. So a b becomes "a b", and x"y becomes "x""y". Null passes through.
        /// </summary>
        private string getCommaPreparedString(string value) {
            if (value != null) {
                if (value.Contains(quoteChar)) {
                    value = doubleQuotes(value);
                }

                if (value.Contains(spaceChar) || value.Contains(CommaSeparator) || value.Contains(quoteChar)) {
                    value = surroundByQuotes(value);
                }

                // A lone empty item is written as two quotes, because empty CommaText reads back
                // as an empty list. With more items, the separators alone keep the empty places.
                if (Count == 1 && value == emptyString)
                    value = surroundByQuotes(value);
            }

            return value;
        }

        /// <summary>
        /// Items are joined with no trailing separator. For entries a b, x"y and c=d, the result is
        /// "a b","x""y",c=d.
        /// </summary>
        private string getCommaText() {
            if (Count == 0) {
                return emptyString;
            }

            StringBuilder result = new StringBuilder();
            string item;
            for (int i = 0; i < Count; i++) {
                item = getCommaPreparedString(getString(i));
                if (i < Count - 1) {
                    item += CommaSeparator;
                }
                result.Append(item);
            }

            return result.ToString();
        }

        /// <summary>
        /// Null or empty text leaves the list empty. Otherwise raw items are split out, then each
        /// is unwrapped and undoubled before Add parses it.
        /// </summary>
        private void setCommaText(string value) {
            Clear();
            StringCollection commaSplitted = new StringCollection();
            if (!String.IsNullOrEmpty(value)) {
                if (value == surroundByQuotes(emptyString)) {
                    commaSplitted.Add(emptyString);
                }
                else {
                    int index = 0;
                    while (index < value.Length) {
                        commaSplitted.Add(splitCommaString(value, ref index));
                    }
                    // splitCommaString consumes a final separator without producing an item, so
                    // a,b, would give only a and b; this step adds the empty third item.
                    if (value[value.Length - 1] == CommaSeparator) {
                        commaSplitted.Add(emptyString);
                    }
                }
            }

            foreach (string commaText in commaSplitted) {
                string s = unSurroundByQuotes(commaText);
                s = unDoubleQuotes(s);
                Add(s);
            }
        }

        /// <summary>
        /// Reads one item from index and leaves index just past the delimiter that ended it. A
        /// comma or space ends the item only after an even number of quotes, so delimiters inside
        /// quotes stay in the item, and the quotes stay too for the caller to remove. Consecutive
        /// delimiters give empty items, so a,,b yields a, an empty item and b.
        /// </summary>
        private string splitCommaString(string value, ref int index) {
            char ch;
            int quoteCount = 0;
            int startIndex = index;
            int length = 0;

            while (index < value.Length) {
                ch = value[index];
                if (((ch == CommaSeparator) || (ch == spaceChar)) && (quoteCount % 2 == 0)) {
                    break;
                }
                if (ch == quoteChar) {
                    quoteCount++;
                }
                index++;
            }
            length = index - startIndex;
            // At the end of the text this moves index past Length, which still ends the caller's
            // loop.
            index++;

            return value.Substring(startIndex, length);
        }

        #endregion

        #region Searching/Getting methods

        public bool KeyExists(string key) {
            bool result = false;
            for (int i = 0; i < this.keysCollection.Count; i++) {
                // String.Compare with a bool compares under the current culture.
                if (String.Compare(key, this.keysCollection[i], this.ignoreCase) == 0) {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the position of the first matching key, or null when none matches; later
        /// duplicates are never found.
        /// </summary>
        public int? IndexOf(string key) {
            int? result = null;
            for (int i = 0; i < this.keysCollection.Count; i++) {
                if (String.Compare(key, this.keysCollection[i], this.ignoreCase) == 0) {
                    result = i;
                    break;
                }
            }
            return result;
        }

        public string GetValue(int index) {
            return valuesCollection[index];
        }

        /// <summary>
        /// Returns null both when the key is absent and when the entry has no value; KeyExists
        /// tells the two apart.
        /// </summary>
        public string GetValue(string key) {
            string result = null;
            int? index = IndexOf(key);

            if (index.HasValue)
                result = valuesCollection[index.Value];

            return result;
        }

        public string GetKey(int index) {
            return this.keysCollection[index];
        }


        #endregion

        #region Set KeyValue

        /// <summary>
        /// Returns non-null input unchanged. A null becomes an empty string when allowNull is set,
        /// and throws otherwise.
        /// </summary>
        private string checkInput(string value) {
            string result = value;
            if (value == null) {
                if (this.allowNull) {
                    result = emptyString;
                }
                else {
                    throw new ArgumentNullException();
                }
            }
            return result;
        }

        /// <summary>
        /// Without the separator, only the key is replaced and the value stays. With it, the new
        /// key and the old value are rejoined and reparsed at the first separator: setting key a=b
        /// on an entry with value c gives key a and value b=c.
        /// </summary>
        public void SetKey(int index, string value) {
            if (value == null) {
                value = this.checkInput(value);
            }

            if (!value.Contains(Separator)) {
                this.keysCollection[index] = value;
            }
            else {
                string val;
                if (this.valuesCollection[index] != null) {
                    val = value + Separator + this.valuesCollection[index];
                }
                else {
                    val = value;
                }
                this.setString(index, val);
            }
        }

        #endregion

        #region Get/Set Text(Get/SetString)

        /// <summary>
        /// Every entry, the last included, is followed by a newline; an empty list gives an empty
        /// string.
        /// </summary>
        private string getText() {
            StringBuilder retVal = new StringBuilder();
            for (int i = 0; i < this.keysCollection.Count; i++) {
                retVal.Append(this.getString(i) + Environment.NewLine);
            }
            return retVal.ToString();
        }

        private void setText(string value) {
            this.Clear();
            // Splits on Environment.NewLine only, so other line endings stay inside a line;
            // the empty piece after the last newline (or of empty text) is no line, so text
            // from getText reads back as the same lines.
            string[] strings = value.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
            int count = strings.Length;
            // Split always returns at least one piece, so count - 1 is a valid index even for
            // empty text.
            if (strings[count - 1] == emptyString) {
                count--;
            }
            for (int i = 0; i < count; i++) {
                this.Add(strings[i]);
            }
        }

        /// <summary>
        /// An entry with an empty, non-null value still shows its separator, as in a=.
        /// </summary>
        private string getString(int index) {
            if (this.valuesCollection[index] == null) {
                return this.keysCollection[index];
            }
            else {
                return this.keysCollection[index] + Separator + this.valuesCollection[index];
            }
        }

        /// <summary>
        /// The whole string becomes the key and the value is cleared, so the entry prints without a
        /// separator.
        /// </summary>
        private void setStringFull(int index, string value) {
            if (value == null) {
                value = this.checkInput(value);
            }
            this.keysCollection[index] = value;
            this.valuesCollection[index] = null;
        }

        private void setPair(int index, string key, string value) {
            if (key == null) {
                key = this.checkInput(key);
            }
            this.keysCollection[index] = key;
            this.valuesCollection[index] = value;
        }

        /// <summary>
        /// Splits at the first separator only, so a=b=c gives key a and value b=c, and =x gives an
        /// empty key with value x.
        /// </summary>
        private void setString(int index, string value) {
            if (value == null) {
                value = this.checkInput(value);
            }

            if (value.Contains(Separator)) {
                string[] splValue = value.Split(new char[] { separator }, 2);
                if (splValue.Length == 2) {
                    this.setPair(index, splValue[0], splValue[1]);
                }
                else
                    this.setStringFull(index, value);
            }
            else {
                this.setStringFull(index, value);
            }
        }

        #endregion

        #region Add

        private void addFull(string value) {
            if (value == null) {
                value = this.checkInput(value);
            }
            this.keysCollection.Add(value);
            this.valuesCollection.Add(null);
        }

        /// <summary>
        /// Parses the same way as setString but appends; a line without the separator is stored
        /// with a null value.
        /// </summary>
        public void Add(string value) {
            if (value == null) {
                value = this.checkInput(value);
            }

            if (value.Contains(separator)) {
                string[] splValue = value.Split(new char[] { Separator }, 2);
                if (splValue.Length == 2) {
                    this.AddPair(splValue[0], splValue[1]);
                }
                else
                    this.addFull(value);
            }
            else {
                this.addFull(value);
            }
        }

        #endregion

        #region Insert

        public void Insert(int index, string value) {
            if (value == null) {
                value = this.checkInput(value);
            }
            // Placeholders go into both collections so they stay aligned; the indexer then parses
            // value into that slot. index may equal Count to append.
            this.keysCollection.Insert(index, null);
            this.valuesCollection.Insert(index, null);
            this[index] = value;
        }

        #endregion

        #region Delete

        public void Delete(int index) {
            this.keysCollection.RemoveAt(index);
            this.valuesCollection.RemoveAt(index);
        }

        #endregion

        #region ToString

        public override string ToString() {
            return this.getText();
        }

        #endregion

        #region AddPair

        /// <summary>
        /// Stores both parts as given, without looking for the separator; a null value makes a
        /// plain entry.
        /// </summary>
        public void AddPair(string key, string value) {
            if (key == null) {
                key = this.checkInput(key);
            }
            this.keysCollection.Add(key);
            this.valuesCollection.Add(value);
        }

        #endregion

        #region Save/Load from File

        public void SaveToFile(string fileName) {
            this.SaveToFile(fileName, Encoding.Unicode);
        }

        /// <summary>
        /// Overwrites any existing file, writing each entry as getString shows it. The default
        /// overload uses Encoding.Unicode, which is UTF-16.
        /// </summary>
        public void SaveToFile(string fileName, Encoding encoding) {
            using (StreamWriter sw = new StreamWriter(fileName, false, encoding)) {
                for (int i = 0; i < keysCollection.Count; i++)
                    sw.WriteLine(this.getString(i));
            }
        }

        public void LoadFromFile(string fileName) {
            LoadFromFile(fileName, Encoding.Unicode);
        }

        /// <summary>
        /// Clears the list first, then parses each line through Add, so pair lines written by
        /// SaveToFile come back as pairs. ReadLine accepts any of the CR, LF or CRLF line endings.
        /// </summary>
        public void LoadFromFile(string fileName, Encoding encoding) {
            this.Clear();
            using (StreamReader sr = new StreamReader(fileName, encoding)) {
                String line;
                while ((line = sr.ReadLine()) != null) {
                    this.Add(line);
                }
            }
        }

        #endregion

        #region Clear

        public void Clear() {
            this.keysCollection.Clear();
            this.valuesCollection.Clear();
        }

        #endregion
    }
}
