using System.Windows.Forms;

namespace App.Controls
{
	/// <summary>
	/// Plain ComboBox subclass with no added behaviour.
	/// </summary>
	public class ExtendedComboBox : ComboBox
	{
		public ExtendedComboBox()
		{
		}
	}
}
