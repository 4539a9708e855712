/*
 * Holds a name and a value as a mutable pair; the constructor sets both, and the properties read
 * or replace either one.
 */
namespace Markup {

    /// <summary>名前と値の組</summary>
    internal class NameValuePair {
        private string name;
        private char separator;
        private string value;

        /// <summary>コンストラクタ</summary>
        public NameValuePair(string name, string value) {
            this.name = name;
            this.value = value;

            return;
        }

        public string Name {
            get { return name; }
            set { name = value; }
        }

        public string Value {
            get { return this.value; }
            set { this.value = value; }
        }
    }
}
