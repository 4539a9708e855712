/*
 * Holds one shared ColorPickerDialog instance, created when this class is initialized.
 */
namespace App.Highlighting
{
	/// <summary>
	/// 系列行の色ボタンが共有する色選択ダイアログ
	/// </summary>
	public static class DefaultSettings
	{
		public static c.ColorPickerDialog ColorPicker = new c.ColorPickerDialog();
	}
}
