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
	}

	class AttributeMapper : ItemParser
	{
		Markup.MarkupReader reader;

		public AttributeMapper( Markup.MarkupReader reader )
			: base( reader )
		{
			this.reader = reader;
		}

		/// <summary>
		/// Only the name, expression and period attributes are collected; an item is added to the
		/// list only when a name attribute is present, otherwise the element adds nothing.
		/// </summary>
		public void MapAttributes( Markup.MarkupElement element, ArrayList by )
		{
			Hashtable ht = new Hashtable();

			for ( int ii = 0; ii < element.ChildCount; ii++ )
			{
				// Names are lowercased before comparison and as keys, so matching depends on the
				// configured attribute names being lowercase.
				if ( element[ ii ].Name.ToLower() == App.Settings.AppContext.AttributeNames.Name )
				{
					// Hashtable.Add throws on a duplicate key, so an element carrying the same
					// attribute twice raises an exception here.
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

				// With no period attribute, x takes the attribute name itself, which falls through
				// to period 0 unless it equals one of the period types.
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
					// Any unrecognised period text maps to 0; recognised types map to 1 through 4.
					item.Period = 0;
				}

				by.Add( item );
			}
		}
	}
}
