/*
 * Base for resolvers that apply settings from a data node. It keeps a fallback string, and
 * ResolveOrDefault returns the given default when the node is null.
 */
using System.Windows.Forms;

namespace App.Settings
{
	abstract class BaseResolver
	{
		protected string fallback;

		// コンストラクタ
		public BaseResolver( Xml.DataNode node, string defaultValue )
		{
			fallback = defaultValue;
		}

		public abstract void Resolve( Xml.DataNode node );

		protected string ResolveOrDefault( Xml.DataNode node, string key, string defaultValue )
		{
			if ( node == null ) return defaultValue;

			return node.GetValue( key, defaultValue );
		}
	}
}
