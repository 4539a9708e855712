using System;
using System.IO;
using System.Windows.Forms;
using App.Controls;
using App.Highlighting;
using Xunit;

namespace App.Tests
{
	[CollectionDefinition("Editor", DisableParallelization = true)]
	public class EditorCollection { }

	/// <summary>
	/// The editor (001) as its main window joins it, on a fresh copy of the sample EsData folder.
	/// </summary>
	[Collection("Editor")]
	public class EditorTests
	{
		static readonly string Base = AppDomain.CurrentDomain.BaseDirectory;
		// joined as the program joins it (the test host's base folder has no trailing separator)
		static string Data { get { return Base + "EsData"; } }

		static MainForm Open()
		{
			if (Directory.Exists(Data)) Directory.Delete(Data, true);
			foreach (string file in Directory.GetFiles(Path.Combine(Base, "EsDataSample"), "*", SearchOption.AllDirectories)) {
				string target = Path.Combine(Data, file.Substring(Path.Combine(Base, "EsDataSample").Length + 1));
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				File.Copy(file, target);
			}
			MainForm form = new MainForm();
			form.Show();
			Application.DoEvents();
			return form;
		}

		static T Find<T>(Control form, string name) where T : Control
		{
			return (T)form.Controls.Find(name, true)[0];
		}

		[Fact]
		public void MainWindowStartsWithTheListsLoadedFromEsData()
		{
			using (MainForm form = Open()) {
				Assert.Equal(5, Find<TabControl>(form, "mainTabControl").TabCount);
				Assert.True(Find<DragListView>(form, "dragListView2").Items.ContainsKey("prc_Average"));
				Assert.True(Find<DragListView>(form, "dragListView3").Items.ContainsKey("vol_VolAvg"));
				Assert.True(Find<DragListView>(form, "dragListView1").Items.ContainsKey("osc_Momentum"));
				Assert.True(Find<DragListView>(form, "dragListView5").Items.ContainsKey("ul_Cross"));
				Assert.True(Find<DragListView>(form, "dragListView4").Items.ContainsKey("ulc_Rate"));
				Assert.True(Find<DragTreeView>(form, "itemTreeView").Nodes.ContainsKey("ocl_Trend"));
				Assert.True(Find<DragListView>(form, "dragListView6").Items.ContainsKey("ld_Sum"));
			}
		}
	}
}
