/*
 * Recognizes the symbols allowed in series value fields and formulas, which are numbers, shorthand
 * price and volume codes, reserved constants and library names, and turns them into function
 * names. It also finds the first call in a formula, tests for primitive-only arithmetic, and
 * generates items for any reserved constant that has none.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using App.Items;
using App.Settings;
using AppContext = App.Settings.AppContext;

namespace Formulas
{
	/// <summary>
	/// 計算式で使える関数の一覧。プリミティブ関数と、AppContext.Catalog のライブラリ関数。
	/// </summary>
	public static class FunctionLibrary
	{
		// 系列値の略記 → プリミティブ関数
		private static readonly string[,] primitives = {
			{ "o", "open" }, { "h", "high" }, { "l", "low" }, { "c", "close" }, { "v", "volume" },
			{ "cl", "cntl" }, { "cs", "cnts" } };
		/// <summary>
		/// Only CalcWordRegexInner uses this list; voll, vols and vwap have no shorthand.
		/// </summary>
		private static readonly string[] primitiveNames = { "open", "high", "low", "close", "volume", "voll", "vols", "cntl", "cnts", "vwap" };
		// 予約定数（ユーザ定数として常に存在する）
		private static readonly string[] reserved = { "SS1", "SS2", "SM1", "SM2", "SL1", "SL2", "V1", "V2" };

		/// <summary>
		/// 系列の値欄の入力を確認する。数値、略記、予約定数のどれかならその表記を返し、それ以外は "" を返す。
		/// </summary>
		public static string lv(string text)
		{
			// A null entry throws here.
			text = text.Trim();
			double number;
			if (text.Length == 0) return "0";
			// The parse uses the current culture, and the trimmed text is returned as typed; for
			// example, " 12.5 " gives "12.5".
			if (double.TryParse(text, out number)) return text;
			// Matching ignores case and returns the canonical lowercase form, so "C" gives "c".
			for (int i = 0; i < primitives.GetLength(0); i++)
				if (primitives[i, 0].Equals(text.ToLower())) return primitives[i, 0];
			// Reserved names return in upper case, so "ss1" gives "SS1".
			foreach (string r in reserved)
				if (r.Equals(text.ToUpper())) return r;
			return "";
		}

		/// <summary>
		/// 値欄の記号から呼び出す関数名を返す（例 "c" → "close", "SS1" → "ulc_SS1"）。
		/// </summary>
		public static string GetFunctionName(string text)
		{
			// Unlike lv, numbers are not checked here, so "12" reaches the catalog lookup.
			string key = text.Trim();
			for (int i = 0; i < primitives.GetLength(0); i++)
				if (primitives[i, 0].Equals(key.ToLower())) return primitives[i, 1];
			foreach (string r in reserved)
				if (r.Equals(key.ToUpper())) return AppConstants.ConfigKeys.UpperLimitCustomKey + "_" + r;
			// When there is no catalog or the catalog gives an empty name, the key is returned as
			// typed.
			string code = AppContext.Catalog == null ? "" : AppContext.Catalog.GetName(key);
			return code.Length > 0 ? code : key;
		}

		/// <summary>
		/// 式の最初の関数呼出し "name(" を探し、その関数名を返す。before に呼出し前の文字列、
		/// after に "(" の後の文字列が入る。呼出しが無ければ "" を返す。
		/// </summary>
		public static string GetExprStack(string text, ref string before, ref string after)
		{
			// The pattern is an identifier, optional spaces, then "("; for "1+avg (c)" it returns
			// "avg", with before = "1+" and after = "c)".
			Match m = Regex.Match(text, @"([A-Za-z_]\w*)\s*\(");
			// before and after are left unchanged when there is no call.
			if (!m.Success) return "";
			before = text.Substring(0, m.Index);
			after = text.Substring(m.Index + m.Length);
			return m.Groups[1].Value;
		}

		/// <summary>
		/// 式が数値・演算子とプリミティブ関数（引数なし）だけでできていれば true。
		/// </summary>
		public static bool CalcWordRegexInner(string text)
		{
			// \b keeps names such as "myclose()" intact, and calls that take arguments, such as
			// "close(1)", are left as letters, so they fail the test below.
			string rest = Regex.Replace(text, @"\b(" + string.Join("|", primitiveNames) + @")\s*\(\s*\)", " ");
			// Only digits, dots, whitespace, + - * / and parentheses may remain, so
			// "(high()+low())/2" passes and an empty text also passes.
			return Regex.IsMatch(rest, @"^[\d\.\s\+\-\*/\(\)]*$");
		}

		/// <summary>
		/// names に無い予約定数を、ユーザ定数 (ulc) のアイテムとして返す。
		/// </summary>
		public static ArrayList FindMissingItems(ArrayList names)
		{
			ArrayList missing = new ArrayList();
			foreach (string r in reserved)
			{
				string name = AppConstants.ConfigKeys.UpperLimitCustomKey + "_" + r;
				// Contains compares whole strings with case, so a name that differs only in case
				// counts as missing.
				if (names.Contains(name)) continue;
				ItemData item = new ItemData();
				item.Category = AppConstants.ConfigKeys.UpperLimitCustomKey;
				item.Name = name;
				item.Expression = r;
				item.Description = "予約定数";
				// Expression holds the bare constant name, and Expression2 starts at "0".
				item.Expression2 = "0";
				missing.Add(item);
			}
			// Items come out in reserved order, and the list is empty when every constant is
			// present.
			return missing;
		}
	}
}
