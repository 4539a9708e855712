/*
 * Turns markup elements into item records and appends them to a caller's list. NodeBinder reads a
 * user-function element, then the text and child tags that follow it from the shared reader up to
 * the closing tag, and builds an ItemData when a name and an expression were found.
 * AttributeMapper reads an element's name, expression and period attributes and builds an
 * OscillatorItem when a name is present. Both keep the reader that they also pass to the
 * ItemParser base.
 */
using System;
using System.Collections;

namespace Conversion
{
	class NodeBinder : ItemParser
	{
		Markup.MarkupReader reader;

		public NodeBinder( Markup.MarkupReader reader )
			: base( reader )
		{
			this.reader = reader;
		}

		/// <summary>
		/// &lt;user-func name="..."&gt; から終了タグまでを読み、ユーザ関数 (ul / ulc) のアイテムにする。
		/// 名前と式が揃わない要素は何も加えない。
		/// </summary>
		public void Bind( Markup.MarkupElement element, ArrayList list )
		{
			Hashtable node = new Hashtable();
			if ( element[ App.Settings.AppContext.Host.NameTag ] != null )
				node[ App.Settings.AppContext.Host.NameTag ] = element[ App.Settings.AppContext.Host.NameTag ].Value;
			System.Text.StringBuilder text = new System.Text.StringBuilder();
			while ( !reader.AtEnd() )
			{
				string part = reader.ReadText();
				// Text pieces are gathered until the next tag, and the buffer is cleared at every
				// tag. Only the text just before a closing expression or title tag is kept, with
				// each run of whitespace collapsed to one space.
				if ( part != null ) { text.Append( part ); continue; }
				string tag = reader.ReadElement().Name.ToLower();
				string txt = System.Text.RegularExpressions.Regex.Replace( text.ToString().Trim(), @"\s+", " " );
				text.Length = 0;
				// Tag names are lowercased before this comparison, so only lowercase tag constants
				// can match. If the reader ends before the closing tag, the loop just stops.
				if ( tag == "/" + App.Settings.AppContext.Host.UserFunctionTag ) break;
				if ( tag == "/" + App.Settings.AppContext.Host.ExpressionTag || tag == "/" + App.Settings.AppContext.Host.TitleTag ) node[ tag.Substring( 1 ) ] = txt;
			}
			if ( !node.ContainsKey( App.Settings.AppContext.Host.NameTag ) || !node.ContainsKey( App.Settings.AppContext.Host.ExpressionTag ) ) return;
			App.Items.ItemData item = new App.Items.ItemData();
			string name = (string)node[ App.Settings.AppContext.Host.NameTag ];
			// "ul_" で始まる名前は系列付き関数 (名前_n)、それ以外はユーザ定数関数
			if ( name.StartsWith( App.Settings.AppConstants.ConfigKeys.UpperLimitKey + "_" ) ) {
				item.Category = App.Settings.AppConstants.ConfigKeys.UpperLimitKey;
				// Drops a trailing underscore and digits, so key + "_avg_2" becomes key + "_avg".
				name = System.Text.RegularExpressions.Regex.Replace( name, @"_\d+$", "" );
			} else item.Category = App.Settings.AppConstants.ConfigKeys.UpperLimitCustomKey;
			item.Name = name;
			item.Expression = GetTitle( node );
			item.Description = GetDescription( node );
			// Single-digit placeholders become @-delimited, so "{0}*{1}" becomes "@0@*@1@", while
			// "{10}" stays unchanged.
			item.Expression2 = System.Text.RegularExpressions.Regex.Replace( (string)node[ App.Settings.AppContext.Host.ExpressionTag ], @"\{(?<ind>\d)\}", "@${ind}@" );
			item.Precision = 1;
			item.Parts.Add( 1, new App.Items.ParameterRecord( "1,0,0,0,None,Black" ) );
			list.Add( item );
		}
	}

	class AttributeMapper : ItemParser
	{
		Markup.MarkupReader reader;

		public AttributeMapper( Markup.MarkupReader reader )
			: base( reader )
		{
			this.reader = reader;
		}

		public void MapAttributes( Markup.MarkupElement element, ArrayList by )
		{
			Hashtable ht = new Hashtable();

			for ( int ii = 0; ii < element.ChildCount; ii++ )
			{
				if ( element[ ii ].Name.ToLower() == App.Settings.AppContext.AttributeNames.Name )
				{
					// Hashtable.Add throws ArgumentException on a key that is already present, so
					// an element that repeats one of these attributes raises an exception.
					ht.Add( element[ ii ].Name.ToLower(), element[ ii ].Value );
				}
				else if ( element[ ii ].Name.ToLower() == App.Settings.AppContext.AttributeNames.Expression )
				{
					ht.Add( element[ ii ].Name.ToLower(), element[ ii ].Value );
				}
				else if ( element[ ii ].Name.ToLower() == App.Settings.AppContext.AttributeNames.Period )
				{
					ht.Add( element[ ii ].Name.ToLower(), element[ ii ].Value );
				}
			}

			if ( ht.ContainsKey( App.Settings.AppContext.AttributeNames.Name ) )
			{
				App.Items.OscillatorItem item = new App.Items.OscillatorItem();

				item.Category = App.Settings.AppConstants.ConfigKeys.OpenCloseKey;

				item.Name = (string)ht[ App.Settings.AppContext.AttributeNames.Name ];
				item.Expression = ht.ContainsKey( App.Settings.AppContext.AttributeNames.Expression ) ? (string)ht[ App.Settings.AppContext.AttributeNames.Expression ] : "不明";
				item.Description = "不明";

				// Without a period attribute, x holds the attribute name itself and is compared
				// against the four types like any other value; when nothing matches, the period is
				// 0.
				string x = ht.ContainsKey( App.Settings.AppContext.AttributeNames.Period ) ? (string)ht[ App.Settings.AppContext.AttributeNames.Period ] : App.Settings.AppContext.AttributeNames.Period;

				if ( x == App.Settings.AppContext.AttributeNames.PeriodType1 )
				{
					item.Period = 1;
				}
				else if ( x == App.Settings.AppContext.AttributeNames.PeriodType2 )
				{
					item.Period = 2;
				}
				else if ( x == App.Settings.AppContext.AttributeNames.PeriodType3 )
				{
					item.Period = 3;
				}
				else if ( x == App.Settings.AppContext.AttributeNames.PeriodType4 )
				{
					item.Period = 4;
				}
				else
				{
					item.Period = 0;
				}

				by.Add( item );
			}
		}
	}
}
