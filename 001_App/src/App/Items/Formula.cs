/*
 * Holds a named expression with its metadata and numbered parameter rows, writes itself out as a
 * "%"-delimited string, and turns expression source into an expanded expression string. TryBuild
 * is the entry point: it checks the @n@ placeholders, calls Render, and registers the results in
 * LookupRegistry. Render in turn reads every LookupRegistry entry to inline calls to formulas
 * registered earlier, so the order in which formulas are built decides what can be expanded.
 * MapNesting, FindArgumentEnds and HasTopLevelOperator do the parenthesis scanning that the
 * expansion and the operator-aware bracketing rely on.
 */
using System;
using System.Text;
using System.Collections;
using System.Text.RegularExpressions;
using App.Highlighting;
using Formulas;

namespace App.Items
{
	public class Formula
	{
		protected int mode;
		protected string category;
		protected string name;
		protected string expression;
		protected string description;
		/// <summary>
		/// Keyed by each record's RowNumber; Serialized reads keys 1 through Count, so rows must be
		/// numbered contiguously from 1.
		/// </summary>
		protected Hashtable parts;
		protected int precision;
		protected int width;

		public Formula()
		{
			// Only parts is created here; the string fields stay null and the numeric fields stay
			// 0.
			this.parts = new Hashtable();
		}

		public Formula( ParameterPanelBase panel ) {
			this.name = panel.FirstValue;
			this.expression = panel.SecondValue;
			this.description = panel.Description;
			this.mode = panel.Index;
			this.category = panel.KeyPrefix;
			this.parts = new Hashtable();

			this.precision = panel.ChoiceIndex;
			this.width = panel.DisplayFlags;

			Hashtable rows = panel.Rows;

			if ( rows != null ) {
				int count = rows.Count;

				// Panel rows are read by the keys 1..Count, then re-keyed by each record's own
				// RowNumber; Hashtable.Add throws if two rows share a RowNumber.
				for ( int index = 1; index <= count; index++)
				{
					ParameterRecord record = new ParameterRecord( ( ParameterRow ) rows[index] );
					this.parts.Add( record.RowNumber, record );
				}
			}
		}

		public Formula( Formula source )
		{
			this.name = source.Name;
			this.expression = source.Expression;
			this.description = source.Description;
			this.mode = source.Mode;
			this.category = source.Category;
			this.parts = new Hashtable();
			this.precision = source.Precision;
			this.width = source.Width;

			ParameterRecord record;

			// Hashtable values come back in no fixed order, which is harmless because each copy is
			// re-keyed by RowNumber; every record is rebuilt, so the new Formula holds its own
			// ParameterRecord objects.
			foreach ( object value in source.Parts.Values )
			{
				record = new ParameterRecord( ( ParameterRecord ) value );
				this.parts.Add( record.RowNumber, record );
			}
		}

		/// <summary>
		/// Every field is followed by "%", the last included: name "f", expression "x", description
		/// "d", mode 0, category "c", precision 2, width 8 and one part give "f%x%d%0%c%2%8%" plus
		/// the part's Serialized text and a final "%".
		/// </summary>
		public virtual string Serialized
		{
			get {
				StringBuilder builder = new StringBuilder();

				builder.Append( this.name + "%" );
				builder.Append( this.expression + "%" );
				builder.Append( this.description + "%" );
				builder.Append( this.mode.ToString() + "%" );
				builder.Append( this.category + "%" );
				builder.Append( this.precision.ToString() + "%" );
				builder.Append( this.width.ToString() + "%" );

				for ( int index = 1; index <= this.parts.Count; index++)
				{
					builder.Append( ( ( ParameterRecord ) this.parts[index] ).Serialized + "%" );
				}

				return builder.ToString();
			}
		}

		public int Mode
		{
			get {
				return this.mode;
			}

			set {
				this.mode = value;
			}
		}

		public string Category
		{
			get {
				return this.category;
			}

			set {
				this.category = value;
			}
		}

		public string Name
		{
			get {
				return this.name;
			}

			set {
				this.name = value;
			}
		}

		public string Expression
		{
			get {
				return this.expression;
			}

			set {
				this.expression = value;
			}
		}

		public string Description
		{
			get {
				return this.description;
			}

			set {
				this.description = value;
			}
		}

		public int Precision
		{
			get {
				return this.precision;
			}

			set {
				this.precision = value;
			}
		}

		public int Width
		{
			get {
				return this.width;
			}

			set {
				this.width = value;
			}
		}

		public Hashtable Parts {
			get {
				return this.parts;
			}

			set {
				this.parts = value;
			}
		}

		/// <summary>
		/// The base class has no arguments to report and returns null for either flag value.
		/// </summary>
		public virtual string[] GetArguments( bool flag ) {
			return null;
		}

		/// <summary>
		/// Examples: "" gives "0", "-5" gives "0 - 5", "3.5" stays "3.5", and any other text
		/// becomes the function name looked up for it plus "()". The lookup gets the untrimmed
		/// operand.
		/// </summary>
		protected static string FormatOperand( string operand ) {
			string trimmed = operand.Trim();

			if ( trimmed.Length > 0 ) {
				if ( trimmed.StartsWith( "-" ) ) {
					return "0 - " + trimmed.Substring( 1 );
				}
				else {
					double number = 0;
					string result = "";

					if ( double.TryParse( trimmed, out number ) ) {
						result = trimmed;
					}
					else {
						result = FunctionLibrary.GetFunctionName( operand ) + "()";
					}

					return result;
				}
			}
			else return "0";
		}

		protected string Render( string text, ParameterRecord record, bool expandReferences )
		{
			if ( text == null || text.Trim().Length == 0 ) return "";

			ArrayList variables = new ArrayList();

			// Text before the first "#" is a ";"-separated list of "$name = value" assignments;
			// only names starting with "$" are kept, and the text after that "#" becomes the
			// expression.
			if ( Regex.IsMatch( text, "#" ) ) {
				string[] sections = text.Split( "#".ToCharArray() );
				string[] assignments = sections[0].Split( ";".ToCharArray() );

				foreach ( string assignment in assignments )
				{
					string[] pair = assignment.Split( "=".ToCharArray() );

					if ( pair.Length > 1 ) {
						pair[0] = pair[0].Trim();

						if ( pair[0].StartsWith( "$" ) ) {
							pair[1] = pair[1].Trim();
							variables.Add( pair );
						}
					}
				}

				text = sections[1];
				// Substitution runs from the last assignment back, so later values may use earlier
				// names. "$a=1+2;$b=$a*3#$b" first becomes "$a*3", then "(1+2)*3".
				int index = variables.Count - 1;

				for (; index > -1; index-- )
				{
					string[] variable = ( string[] ) variables[index];

					if ( Formula.HasTopLevelOperator( variable[1] ) ) {
						text = text.Replace( variable[0], "(" + variable[1] + ")" );
					}
					else {
						text = text.Replace( variable[0], variable[1] );
					}
				}
			}

			// After conversion, every "-" gets spaces around it and runs of whitespace collapse to
			// one space; square brackets become round ones.
			text = Formula.ConvertConditionals( text );
			text = text.Trim();
			text = Regex.Replace( text, System.Environment.NewLine, " " );
			text = Regex.Replace( text, "-", " - " );
			text = Regex.Replace( text, "\\s+", " " );
			text = Regex.Replace( text, "\\[", "(" );
			text = Regex.Replace( text, "\\]", ")" );

			// With a null record the @n@ placeholders stay in the text; TryBuild relies on this
			// when it registers the argument-taking form.
			if ( record != null ) {
				text = Regex.Replace( text, "@1@", Formula.FormatOperand( record.FirstText ) );
				text = Regex.Replace( text, "@2@", Formula.FormatOperand( record.SecondText ) );
				text = Regex.Replace( text, "@3@", Formula.FormatOperand( record.ThirdText ) );
			}

			bool failed = false;

			// Each sweep applies every registry entry once. Sweeps repeat while any entry changed
			// the text, up to the pass cap below.
			if ( expandReferences ) {
				// Collapses "( )" to "()" so that empty calls take one form before the registry
				// patterns are applied.
				text = Regex.Replace( text, "\\(\\s+\\)", "()" );
				int passes = 0;

				while ( true )
				{
					bool changed = false;

					foreach ( string pattern in LookupRegistry.Entries.Keys )
					{
						string replacement = ( string ) LookupRegistry.Entries[pattern];

						// A leading digit and "%" mark an argument-taking entry, the form TryBuild
						// registers as count + "%(" + body; the digit is the argument count.
						if ( Regex.IsMatch( replacement, "^\\d%" ) ) {
							int argumentCount = Convert.ToInt32( replacement.Substring( 0, 1 ) );
							replacement = replacement.Substring( 2 );

							while ( true )
							{
								int maxLevel = 0;
								// An empty level map means unbalanced parentheses or empty text,
								// and either one ends the whole render with "".
								ArrayList levels = Formula.MapNesting( text, ref maxLevel );

								if ( levels.Count > 0 ) {
									// The stored body starts with "(", so adding ")" gives a fully
									// bracketed template.
									string template = replacement + ")";
									Regex regex = new Regex( pattern );
									MatchCollection matches = regex.Matches( text );

									if ( matches.Count == 0 ) {
										break;
									}
									else {
										changed = true;
									}

									StringBuilder builder = new StringBuilder();
									ArrayList argumentEnds = new ArrayList();
									int position = 0;

									foreach ( Match match in matches )
									{
										// A wrong argument count for any match fails the whole
										// render, not just this entry.
										argumentEnds = Formula.FindArgumentEnds( text, match );

										if ( argumentEnds.Count != argumentCount ) {
											failed = true;
											break;
										}

										// The first match is always taken because maxLevel starts
										// at the deepest level. After that, matches nested deeper
										// than the last one taken are skipped, since they lie
										// inside arguments already copied. The inner loop picks
										// them up on the next pass over the rebuilt text.
										if ( ( int ) levels[match.Index] > maxLevel ) {
											continue;
										}
										else {
											maxLevel = ( int ) levels[match.Index];
											builder.Append( text.Substring( position, match.Index - position ) );
											position = match.Index + match.Length;
											string expanded = template;
											int index = 0;

											for (; index < argumentCount; index++)
											{
												// Arguments containing a top-level operator are
												// bracketed: template "(@1@*2)" with argument "x+1"
												// gives "((x+1)*2)".
												string argument = text.Substring( position, ( int ) argumentEnds[index] - position );

												if ( Formula.HasTopLevelOperator( argument ) ) {
													expanded = Regex.Replace( expanded, "\\@" + ( index + 1 ).ToString() + "\\@", "(" + argument + ")" );
												}
												else {
													expanded = Regex.Replace( expanded, "\\@" + ( index + 1 ).ToString() + "\\@", argument );
												}

												// Steps past the comma or closing parenthesis that
												// ended this argument.
												position = ( int ) argumentEnds[index] + 1;
											}

											builder.Append( expanded );
										}
									}

									if ( failed ) {
										break;
									}

									// Copies whatever follows the last expanded call.
									if ( position < text.Length ) {
										builder.Append( text.Substring( position, text.Length - position ) );
									}

									if ( builder.Length > 0 ) {
										text = builder.ToString();
									}
								}
								else {
									failed = true;
									break;
								}
							}
						}
						else {
							// Plain entries (body only, registered as name_variant) are inlined
							// only when ConfigLoader.PrimaryOption is set.
							if ( ConfigLoader.PrimaryOption ) {
								if ( text != null && text.Length > 1 ) {
									// If the body has a top-level operator, the match becomes "("
									// plus the body, and the ")" after it closes the group.
									// Otherwise the match and the ")" right after it are replaced
									// by the bare body.
									if ( Formula.HasTopLevelOperator( replacement.Substring( 1 ) ) ) {
										if ( Regex.IsMatch( text, pattern ) ) {
											text = Regex.Replace( text, pattern, replacement );
											changed = true;
										}
									}
									else {
										if ( Regex.IsMatch( text, pattern + "\\)" ) ) {
											text = Regex.Replace( text, pattern + "\\)", replacement.Substring( 1 ) );
											changed = true;
										}
									}
								}
							}
						}
					}

					// At most six sweeps run. If the sixth still changed something, the text is
					// cleared and an error naming this formula is logged.
					++passes;

					if ( !changed ) {
						break;
					}

					if ( passes > 5 ) {
						text = "";
						StatusReporter.LogError( this.name + "：参照が深すぎます" );
						break;
					}
				}
			}

			if ( failed ) {
				return "";
			}

			return text;
		}

		/// <summary>
		/// Starts at depth 1 just past the match, so the match must end inside the call's opening
		/// parenthesis. For "f(a,(b,c))" with match "f(", the ends are [3, 9]: the comma at depth 1
		/// and the ")" that brings depth to 0. Inner commas are ignored.
		/// </summary>
		private static ArrayList FindArgumentEnds( string text, Match match )
		{
			int start = match.Index + match.Length;

			if ( string.Equals( text, string.Empty ) ) return new ArrayList();

			char[] chars = text.ToCharArray();
			int length = chars.Length;
			int depth = 1;

			ArrayList ends = new ArrayList();

			for ( int position = start; position < length; position++ )
			{
				if ( chars[position].Equals( ')' ) ) {
					--depth;

					if ( depth == 0 ) {
						ends.Add( position );
						break;
					}
				}
				else if ( chars[position].Equals( '(' ) ) {
					++depth;
				}
				else if ( depth == 1 && chars[position].Equals( ',' ) ) {
					ends.Add( position );
				}
			}

			return ends;
		}

		/// <summary>
		/// Returns one nesting level per character; a "(" gets the level outside it. The list is
		/// empty when the text is empty, when a ")" appears before any "(", or when the parentheses
		/// do not balance. lastLevel receives the greatest depth reached by any "(".
		/// </summary>
		private static ArrayList MapNesting( string text, ref int lastLevel )
		{
			if ( string.Equals( text, string.Empty ) ) return new ArrayList();

			char[] chars = text.ToCharArray();
			int length = chars.Length;

			ArrayList levels = new ArrayList();
			int open = -1;
			int level = 0;

			for ( int position = 0; position < length; position++ )
			{
				if ( chars[position].Equals( '(' ) ) {
					levels.Add( level );
					open = position;
					++level;
					lastLevel = Math.Max( lastLevel, level );
				}
				else if ( chars[position].Equals( ')' ) ) {
					if ( open < 0 ) {
						levels.Clear();
						return levels;
					}
					else {
						// A ")" records the level inside the group it closes, so "f(a)" maps to 0,
						// 0, 1, 1.
						levels.Add( level );
						open = ( int ) levels[open];
						--level;
					}
				}
				else {
					levels.Add( level );
				}
			}

			if ( level != 0 ) {
				levels.Clear();
			}

			return levels;
		}

		/// <summary>
		/// Reports whether text has "-", "+", "&amp;", "|" or ":" outside all parentheses; "*" and
		/// "/" do not count. "(a+b)" gives false, "-x" gives true.
		/// </summary>
		private static bool HasTopLevelOperator( string text )
		{
			if ( string.Equals( text, string.Empty ) ) return false;

			string converted = "";
			StringBuilder builder = new StringBuilder();
			int position = 0;

			// The words "and" and "or" between non-word characters are rewritten to "&&" and "||"
			// first, so that "a and b" counts as a top-level operator.
			Regex logical = new Regex( "\\Wand\\W|\\Wor\\W" );
			MatchCollection matches = logical.Matches( text );

			foreach ( Match match in matches )
			{
				builder.Append( text.Substring( position, match.Index + 1 - position ) );

				if ( Regex.IsMatch( match.Value, "and" ) ) builder.Append( "&&" );
				else builder.Append( "||" );

				position = match.Index + match.Length;
			}

			builder.Append( text.Substring( position, text.Length - position ) );
			converted = builder.ToString();

			char[] chars = converted.ToCharArray();
			int length = chars.Length;
			int depth = 0;

			for ( int index = 0; index < length; index++ )
			{
				if ( chars[index].Equals( '(' ) ) {
					++depth;
				}
				else if ( chars[index].Equals( ')' ) ) {
					--depth;
				}
				else {
					if ( depth == 0 && Regex.IsMatch( chars[index].ToString(), "-|[\\+\\&\\|\\:]" ) ) {
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Turns if/elsif/else blocks into calls to the configured condition keyword, with
		/// condition and values separated by " , ".
		/// </summary>
		private static string ConvertConditionals( string text )
		{
			string result = text;
			// The leading space lets an "if" at the very start match the whitespace required
			// before it.
			result = result.Insert( 0, " " );
			// Matches only chains with at least one elsif and a final else; plain if/else is
			// handled after the loop.
			Regex block = new Regex( "[\\s]if\\s*\\(.*\\)\\s*\\{[^\\{\\}]+(\\}\\s*elsif\\s*\\(.*\\)\\s*\\{[^\\{\\}]+)+\\}\\s*else\\s*\\{[^\\{\\}]+\\}" );

			while ( true )
			{
				MatchCollection matches = block.Matches( result, 0 );

				if ( matches.Count == 0 ) {
					break;
				}

				foreach ( Match match in matches )
				{
					string converted = match.Value;
					int elsifCount = Regex.Matches( match.Value, "\\}\\s*elsif\\s*\\(" ).Count;

					if ( string.IsNullOrEmpty( DisplayOptions.AlternateConditionKeyword ) ) {
						// Each "} elsif (" becomes a nested "} else { if (", and one " }" is added
						// per elsif to close the nesting. Each branch then becomes a nested
						// keyword call.
						converted = Regex.Replace( converted, "\\}\\s*elsif\\s*\\(", "} else { if (" );

						for ( int index = 0; index < elsifCount; index++ ) converted += " }";

						converted = Regex.Replace( converted, "\\sif\\s*\\(", DisplayOptions.ConditionKeyword + "( " );
						converted = Regex.Replace( converted, "\\}\\s*else\\s*\\{", " , " );
						converted = Regex.Replace( converted, "\\)\\s*\\{(?<a>\\D)", " , ${a}" );
						converted = Regex.Replace( converted, "(?<a>\\D)\\}", "${a} )" );
						converted = Regex.Replace( converted, "\\s+return\\s+", "" );
						converted = Regex.Replace( converted, ";", "" );
						converted = converted.Replace( System.Environment.NewLine, " " );
					}
					else {
						// With an alternate keyword the chain stays flat: one call lists every
						// condition and value in order.
						converted = Regex.Replace( converted, "\\}\\s*elsif\\s*\\(", " , " );
						converted = Regex.Replace( converted, "\\sif\\s*\\(", DisplayOptions.AlternateConditionKeyword + "( " );
						converted = Regex.Replace( converted, "\\}\\s*else\\s*\\{", " , " );
						converted = Regex.Replace( converted, "\\)\\s*\\{(?<a>\\D)", " , ${a}" );
						converted = Regex.Replace( converted, "(?<a>\\D)\\}", "${a} )" );
						converted = Regex.Replace( converted, "\\s+return\\s+", "" );
						converted = Regex.Replace( converted, ";", "" );
						converted = converted.Replace( System.Environment.NewLine, " " );
					}

					result = result.Replace( match.Value, converted );
				}
			}

			// " if (x>0) { return 1; } else { return 2; }" becomes the condition keyword followed
			// by "( x>0 ,1  ,2  )"; Render collapses the extra spaces later.
			result = Regex.Replace( result, "\\sif\\s*\\(", DisplayOptions.ConditionKeyword + "( " );
			result = Regex.Replace( result, "\\}\\s*else\\s*\\{", " , " );
			result = Regex.Replace( result, "\\)\\s*\\{(?<a>\\D)", " , ${a}" );
			result = Regex.Replace( result, "(?<a>\\D)\\}", "${a} )" );
			result = Regex.Replace( result, "\\s+return\\s+", "" );
			result = Regex.Replace( result, ";", "" );
			result = result.Replace( System.Environment.NewLine, " " );

			return result;
		}

		/// <summary>
		/// Placeholders must number between 1 and 3. A source that fails a check is logged, gets an
		/// empty result and returns false.
		/// </summary>
		public bool TryBuild( int variant, string label, string source, out string result, ParameterRecord record, bool expandReferences )
		{
			string text = source;
			text = text.Trim();
			bool hasArguments = false;

			Regex placeholder = new Regex( "\\@\\d\\@" );
			MatchCollection placeholders = placeholder.Matches( source );

			if ( placeholders.Count > 0 ) hasArguments = true;

			int argumentCount = 0;
			string error = "";

			if ( hasArguments ) {
				foreach ( Match match in placeholders )
				{
					// The count is the highest placeholder number, not how many placeholders
					// appear: "@1@+@3@" counts 3.
					argumentCount = Math.Max( argumentCount, Convert.ToInt32( match.Value.Substring( 1, match.Value.Length - 2 ) ) );
				}

				if ( argumentCount < 1 || argumentCount > 3 ) {
					error = "：引数は、1～3種類まで指定可能です。";
				}

				// Rejects text calling this formula's own numbered variant, and any "_(" at all.
				if ( Regex.IsMatch( text, name + "_\\d{1,2}\\(|_\\(" ) ) {
					error = "：自分自身を参照した関数です。";
				}
			}
			if ( error.Length > 0 ) {
				StatusReporter.LogError( error );
				result = "";
				return false;
			}

			// Variant 1 also registers the placeholder form under the bare name, so other formulas
			// can call it with their own arguments.
			if ( variant == 1 ) {
				text = this.Render( source, null, expandReferences );

				if ( hasArguments && this.name.Length > 0 && text.Length > 0 ) LookupRegistry.Register( name, argumentCount.ToString() + "%(" + text );
			}

			// This render fills the placeholders from record and registers the result as
			// name_variant.
			text = this.Render( source, record, expandReferences );

			if ( this.name.Length > 0 && text.Length > 0 ) LookupRegistry.Register( name + "_" + variant, "(" + text );

			result = text;

			// Returns whether placeholders were found, so false also comes back on success when
			// the source has none.
			return hasArguments;
		}
	}
}
