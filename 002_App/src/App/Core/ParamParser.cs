using System;

using App.Filters;

namespace App.Core {
	/// <summary>Reads enum settings from their saved text.</summary>
	static class ParamParser {
		/// <summary>
		/// A Priority from its number or its name; empty text, or a value that Priority does not
		/// have, gives the default.
		/// </summary>
		public static Priority ParsePriority(string e, Priority @as) {
			if (e == null || e.Trim().Length == 0) {
				return @as;
			}
			Priority p;
			if (Enum.TryParse(e.Trim(), true, out p) && Enum.IsDefined(typeof(Priority), p)) {
				return p;
			}
			return @as;
		}
	}
}
