/*
 * A named tree node with a string value, string attributes in a Hashtable and an ordered list of
 * children, read by key, index or child name. Setting an attribute through the indexer also
 * records the longest key seen.
 */
using System;
using System.Collections;

namespace Tree
{
    public class TreeNode
    {
        private string name;
        private string value;
        private int maxKeyLength;
        /// <summary>
        /// Exposed directly through Attributes, so entries changed there leave maxKeyLength
        /// untouched.
        /// </summary>
        private Hashtable attributes;
        private ArrayList children;

        public TreeNode()
        {
            this.attributes = new Hashtable();
            this.children = new ArrayList();
        }

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }
        public string Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        public Hashtable Attributes
        {
            get { return this.attributes; }
        }

        public int MaxKeyLength
        {
            get { return this.maxKeyLength; }
        }

        /// <summary>
        /// Reading gives null for a missing key or a non-string value; writing with a null key
        /// throws from the Hashtable before the length check, and MaxKeyLength only ever grows.
        /// </summary>
        public string this[string key]
        {
            get { return this.attributes[key] as string; }
            set
            {
                this.attributes[key] = value;

                if (key != null && key.Length > this.maxKeyLength)
                {
                    this.maxKeyLength = key.Length;
                }
            }
        }

        /// <summary>
        /// A key stored with a null value counts as missing and yields defaultValue; a non-string
        /// value throws InvalidCastException.
        /// </summary>
        public string GetAttribute(string key, string defaultValue)
        {
            object attribute = this.attributes[key];

            if (attribute != null)
            {
                return (string)attribute;
            }

            return defaultValue;
        }

        /// <summary>
        /// Unlike the indexer, a non-string value throws here instead of giving null.
        /// </summary>
        public string GetAttribute(string key)
        {
            return (string)this.attributes[key];
        }

        public bool HasChildren
        {
            get { return this.children.Count > 0; }
        }

        public int ChildCount
        {
            get { return this.children.Count; }
        }

        public int AttributeCount
        {
            get { return this.attributes.Count; }
        }

        public IEnumerable Children
        {
            get { return this.children; }
        }

        /// <summary>
        /// An index at or past the end returns null, but a negative one still throws from
        /// ArrayList.
        /// </summary>
        public TreeNode GetChild(int index)
        {
            if (index >= this.children.Count)
            {
                return null;
            }
            return (TreeNode)this.children[index];
        }

        /// <summary>
        /// Returns the first child whose name is equal by ordinal string comparison, or null when
        /// none is.
        /// </summary>
        public TreeNode FindChild(string name)
        {
            foreach (TreeNode child in this.children)
            {
                if (child.Name == name)
                {
                    return child;
                }
            }

            return null;
        }
    }
}
