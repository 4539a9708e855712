/*
 * Keeps one static table of lower-case tag names, each mapped to 1; Initialize fills it and Tags
 * returns it. Hashtable.Add throws on a duplicate key, so a second Initialize call throws. Lookups
 * are case-sensitive, so callers must use lower-case names.
 */
namespace Markup {
    using System.Collections;

    /// <summary>HTML4以下の単独タグ用ハッシュ</summary>
    public static class VoidElements {
        private static Hashtable tags = new Hashtable();

        /// <summary>単独タグ用ハッシュ設定</summary>
        public static void Initialize() {
            tags.Add("area", 1);
            tags.Add("basefont", 1);
            tags.Add("bgsound", 1);
            tags.Add("br", 1);
            tags.Add("col", 1);
            tags.Add("embed", 1);
            tags.Add("frame", 1);
            tags.Add("hr", 1);
            tags.Add("img", 1);
            tags.Add("input", 1);
            tags.Add("isindex", 1);
            tags.Add("keygen", 1);
            tags.Add("link", 1);
            tags.Add("meta", 1);
            tags.Add("nextid", 1);
            tags.Add("param", 1);
            tags.Add("spacer", 1);
            tags.Add("wbr", 1);

            return;
        }

        /// <summary>単独タグ用ハッシュ取得</summary>
        public static Hashtable Tags {
            get
            {
                return tags;
            }
        }
    }
}
