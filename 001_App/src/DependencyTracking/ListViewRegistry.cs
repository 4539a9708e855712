/*
 * Collects the ListView controls passed to RegisterView in an internal list; it also exposes a
 * public Bindings table and holds a private table.
 */
using System.Windows.Forms;
using System.Collections;
using System.Timers;

namespace DependencyTracking
{
	public class ListViewRegistry
	{
		ArrayList views = new ArrayList();
		public Hashtable Bindings;

		Hashtable table = new Hashtable();

		public ListViewRegistry()
		{
		}

		public void RegisterView( ListView listView )
		{
			views.Add( listView );
		}
	}
}
