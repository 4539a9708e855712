namespace DependencyTracking {
	using System;
	using System.Collections;
	using System.Text.RegularExpressions;

	public static class DependencyIndex {
		/// <summary>
		/// Maps each referenced name to the list of item names that use it; the table is shared by
		/// the whole process.
		/// </summary>
		private static Hashtable table = new Hashtable();
		public static Hashtable Dependencies { get { return table; } }

		//----------------------------------------------------------------
		/// <summary>
		/// 登録
		/// </summary>
		/// <param name="s">アイテム名</param>
		/// <param name="e">キー名</param>
		public static void AddDependencies(string s, string e)
		{
			string[] wk = ParseReferencedNames(e);
			if (wk != null) {
				foreach (string w in wk) {
					if (!table.ContainsKey(w)) {
						ArrayList al = new ArrayList();
						al.Add(s);
						table.Add(w, al);
					} else {
						ArrayList al = (ArrayList)table[w];
						// An item is added once per name, however often it references it.
						if (!al.Contains(s)) al.Add(s);
					}
				}
			}
		}

		//----------------------------------------------------------------
		/// <summary>
		/// 登録
		/// </summary>
		/// <param name="s">アイテム名</param>
		/// <param name="e">キー名</param>
		public static void AddDependencies(string s, string[] e)
		{
			foreach (string w in e) {
				if (!table.ContainsKey(w)) {
					ArrayList al = new ArrayList();
					al.Add(s);
					table.Add(w, al);
				} else {
					ArrayList al = (ArrayList)table[w];
					if (!al.Contains(s)) al.Add(s);
				}
			}
		}

		//----------------------------------------------------------------
		/// <summary>
		/// 削除
		/// </summary>
		/// <param name="s">アイテム名</param>
		/// <param name="e">キー名</param>
		public static void RemoveDependencies(string s, string e)
		{
			string[] wk = ParseReferencedNames(e);
			if (wk != null) {
				foreach (string w in wk) {
					if (table.ContainsKey(w)) {
						ArrayList al = (ArrayList)table[w];
						// Emptied lists stay in the table under their name.
						if (al.Contains(s)) al.Remove(s);
					}
				}
			}
		}

		//----------------------------------------------------------------
		/// <summary>
		/// 削除
		/// </summary>
		/// <param name="s">アイテム名</param>
		/// <param name="e">キー名</param>
		public static void RemoveDependencies(string s, string[] e)
		{
			foreach (string w in e) {
				if (table.ContainsKey(w)) {
					ArrayList al = (ArrayList)table[w];
					if (al.Contains(s)) al.Remove(s);
				}
			}
		}

		//----------------------------------------------------------------
		/// <summary>
		/// 式を解析してキー名配列を戻す
		/// </summary>
		/// <param name="s">解析文字列</param>
		public static string[] ParseReferencedNames(string s)
		{
			// ファンクション呼び出し
			System.Collections.ArrayList al = new System.Collections.ArrayList();
			// Matches a non-word character and a name followed by "(", which is left for the next
			// match; the suffixes _1 to _12 are removed and names starting with "$" are skipped.
			// A call at the very start of the string has no leading character and is not matched.
			Regex regex = new Regex("(\\W\\w+(?=\\())");
			MatchCollection matches = regex.Matches(s);
			foreach (Match m in matches) {
				string wk = Regex.Replace(m.Value, "_[1-9]$|_1[0-2]$", "");
				if (wk != null && wk.StartsWith("$")) {
				} else {
					if (wk != null && wk.Length > 1) wk = wk.Substring(1);
					if (wk != null && !al.Contains(wk)) al.Add(wk);
				}
			}
			// 変数参照
			regex = new Regex("(\\W[a-zA-Z]+\\w+(?=;))");
			matches = regex.Matches(s);
			foreach (Match m in matches) {
				string wk = Regex.Replace(m.Value, "_[1-9]$|_1[0-2]$", "");
				if (wk != null && wk.StartsWith("$")) {
				} else {
					if (wk != null && wk.Length > 1) wk = wk.Substring(1);
					if (wk != null && !al.Contains(wk)) al.Add(wk);
				}
			}
			if (al.Count > 0) {
				return (string[])al.ToArray(typeof(string));
			} else {
				// Returns null rather than an empty array when nothing is found; callers test for
				// null.
				return null;
			}
		}
	}
}
