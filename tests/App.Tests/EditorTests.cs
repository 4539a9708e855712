using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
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

		static MainForm Open(bool fresh = true)
		{
			if (fresh && Directory.Exists(Data)) Directory.Delete(Data, true);
			foreach (string file in Directory.GetFiles(Path.Combine(Base, "EsDataSample"), "*", SearchOption.AllDirectories)) {
				string target = Path.Combine(Data, file.Substring(Path.Combine(Base, "EsDataSample").Length + 1));
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				if (fresh) File.Copy(file, target);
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

		// the edit group on tab page i, and its controls by Tag or type
		static GroupBox Group(MainForm form, int tab)
		{
			TabControl tabs = Find<TabControl>(form, "mainTabControl");
			tabs.SelectedIndex = tab;
			return (GroupBox)tabs.TabPages[tab].Controls[0];
		}
		static T Part<T>(Control group, string tag) where T : Control
		{
			return group.Controls.OfType<T>().First(c => tag == null || tag.Equals(c.Tag));
		}
		static Button ButtonOf(MainForm form, string text)
		{
			return form.Controls.Find("", true).Length > 0 ? null : All(form).OfType<Button>().First(b => b.Text == text);
		}
		static System.Collections.Generic.IEnumerable<Control> All(Control c)
		{
			foreach (Control child in c.Controls) { yield return child; foreach (Control d in All(child)) yield return d; }
		}

		// raises a control's own event as the user's action would
		static void Raise(Control c, string method, EventArgs e)
		{
			typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(c, new object[] { e });
		}

		// answers the next message box with the button of that text
		static void Answer(string text)
		{
			Timer timer = new Timer();
			timer.Interval = 200;
			timer.Tick += delegate {
				foreach (Form f in Application.OpenForms)
					foreach (Button b in All(f).OfType<Button>())
						if (!(f is MainForm) && b.Text == text) { timer.Stop(); b.PerformClick(); return; }
			};
			timer.Start();
		}

		[Fact]
		public void MainWindowStartsWithTheListsLoadedFromEsData()
		{
			MainForm form = Open();
			Assert.Equal(5, Find<TabControl>(form, "mainTabControl").TabCount);
			Assert.True(Find<DragListView>(form, "dragListView2").Items.ContainsKey("prc_Average"));
			Assert.True(Find<DragListView>(form, "dragListView3").Items.ContainsKey("vol_VolAvg"));
			Assert.True(Find<DragListView>(form, "dragListView1").Items.ContainsKey("osc_Momentum"));
			Assert.True(Find<DragListView>(form, "dragListView5").Items.ContainsKey("ul_Cross"));
			Assert.True(Find<DragListView>(form, "dragListView4").Items.ContainsKey("ulc_Rate"));
			Assert.True(Find<DragTreeView>(form, "itemTreeView").Nodes.ContainsKey("ocl_Trend"));
			Assert.True(Find<DragListView>(form, "dragListView6").Items.ContainsKey("ld_Sum"));
			form.Hide();
		}

		[Fact]
		public void NewItemIsWrittenReadBackAndDeletedToBackup()
		{
			MainForm form = Open();
			GroupBox group = Group(form, 1);
			Part<TextBox>(group, "1").Text = "vol_Test";
			Part<TextBox>(group, "2").Text = "テスト";
			Part<TextBox>(group, "3").Text = "説明";
			Part<HighlightRichTextBox>(group, null).Text = "volume() * 2";
			All(form).OfType<Button>().First(b => b.Text == "新規").PerformClick();
			Assert.True(File.Exists(Data + "/vol/vol_Test.etd"));
			form.Hide();

			form = Open(false);
			Assert.True(Find<DragListView>(form, "dragListView3").Items.ContainsKey("vol_Test"));
			group = Group(form, 1);
			Part<TextBox>(group, "1").Text = "vol_Test";
			Answer("Yes");
			All(form).OfType<Button>().First(b => b.Text == "削除").PerformClick();
			Assert.False(Find<DragListView>(form, "dragListView3").Items.ContainsKey("vol_Test"));
			Assert.True(File.Exists(Data + "/backup/vol_Test.etd"));
			form.Hide();
		}
	}
}
