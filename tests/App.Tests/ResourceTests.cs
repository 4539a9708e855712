/*
 * Loads resources from the application assembly by the names the forms use, and checks that each
 * expected icon and the practice bar's image stream are present.
 */
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using App.Series;
using Xunit;

namespace App.Tests
{
	public class ResourceTests
	{
		// The forms' InitializeComponent reads these through ComponentResourceManager(typeof(form)),
		// whose base name is the form's full type name.
		[Fact]
		public void FormsFindTheirIconsAndPracticeBarItsImageList()
		{
			System.Reflection.Assembly app = typeof(DiffSeries).Assembly;
			ResourceManager main = new ResourceManager("App.StockListEditor.MainForm", app);
			Assert.IsType<Icon>(main.GetObject("notifyIcon1.Icon"));
			foreach (string form in new[] { "App.StockListEditor.MainForm", "App.StockListEditor.ScrollPadForm", "App.Dialogs.ColumnWidthDialog", "App.Dialogs.ConfigEditorForm" })
				Assert.IsType<Icon>(new ResourceManager(form, app).GetObject("$this.Icon"));
			ImageList images = new ImageList();
			// The resource is a serialized ImageListStreamer; assigning it to a new ImageList
			// restores its images, two here.
			images.ImageStream = (ImageListStreamer)new ResourceManager("App.Dialogs.PracticeBar", app).GetObject("imageList1.ImageStream");
			Assert.Equal(2, images.Images.Count);
		}
	}
}
