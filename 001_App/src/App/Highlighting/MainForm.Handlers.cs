/*
 * The constructor wires up the whole editor. It loads the editor config, attaches the shared
 * completion box, binds the status label, creates the data folder with one subfolder per category
 * plus a backup folder, loads the engine config, and builds the five editors. It then registers
 * highlight patterns and completion keywords from fixed call names, control syntax, the five
 * keyword lists and the library catalog. The three edit handlers route events to the editor of the
 * selected tab unless a keyword list has focus. WriteFunctionFiles exports list items as XML, one
 * file per category, and ImportFile saves each parsed entry through the list of its category.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections;

using App.Controls;
using App.Items;
using Conversion;
using App.Settings;
using Xml;
using AppContext = App.Settings.AppContext;

using System.IO;
using System.Drawing;


namespace App.Highlighting {
	public partial class MainForm : System.Windows.Forms.Form
	{

		private int redrawLock = 0;

		/// <summary>
		/// Started after each status message; its tick clears the label and stops it, so each Start
		/// clears the label once, 3000 ms later.
		/// </summary>
		private System.Windows.Forms.Timer tmStMsg = new System.Windows.Forms.Timer();



	//初期起動時の処理
		public MainForm() {
			InitializeComponent();
			// Paired with the ResumeLayout at the end of the constructor, so the many additions
			// below are laid out once.
			this.SuspendLayout();

			// Runs before the catalog check below reads AppContext.Catalog.
			AppContext.LoadEditorConfig();

			// Adds the combo and its label to this form, hidden; this must happen before any
			// ShowAt, which reads the combo's parent.
			CompletionHost.Completion.AttachTo(this);
			
			// Labelのメッセージ領域を作る
			StatusLabel.Font = new Font(StatusLabel.Font.FontFamily, 10f, FontStyle.Regular);
			// Must come before any SetStatus or LogError call, since both write to the bound
			// label.
			StatusReporter.BindStatusLabel(StatusLabel);
			
			////////////////////////////////////////////////
			// ディレクトリ作成
			////////////////////////////////////////////////
			String dataFolder = AppConstants.PathSettings.EsDataFolder;
			// The message appears only when the data folder is missing; the subfolders below are
			// created on every start if absent.
			if (!System.IO.Directory.Exists(dataFolder)) {
				MessageBox.Show("初回起動のため、EasyEditorデータフォルダ「EsData」を作成します。\n また、各インディケータ用フォルダも作成されます。");
				System.IO.Directory.CreateDirectory(dataFolder);
			}
			// One subfolder for each category key, named by the same keys that the editors and
			// WriteFunctionFiles use.
			if (!System.IO.Directory.Exists(dataFolder + "/" + AppConstants.ConfigKeys.PriceKey)) System.IO.Directory.CreateDirectory(dataFolder + "/" + AppConstants.ConfigKeys.PriceKey);
			if (!System.IO.Directory.Exists(dataFolder + "/" + AppConstants.ConfigKeys.VolumeKey)) System.IO.Directory.CreateDirectory(dataFolder + "/" + AppConstants.ConfigKeys.VolumeKey);
			if (!System.IO.Directory.Exists(dataFolder + "/" + AppConstants.ConfigKeys.OscillatorKey)) System.IO.Directory.CreateDirectory(dataFolder + "/" + AppConstants.ConfigKeys.OscillatorKey);
			
			if (!System.IO.Directory.Exists(dataFolder + "/" + AppConstants.ConfigKeys.OpenCloseKey)) System.IO.Directory.CreateDirectory(dataFolder + "/" + AppConstants.ConfigKeys.OpenCloseKey);
			if (!System.IO.Directory.Exists(dataFolder + "/" + AppConstants.ConfigKeys.UpperLimitCustomKey)) System.IO.Directory.CreateDirectory(dataFolder + "/" + AppConstants.ConfigKeys.UpperLimitCustomKey);
			if (!System.IO.Directory.Exists(dataFolder + "/" + AppConstants.ConfigKeys.UpperLimitKey)) System.IO.Directory.CreateDirectory(dataFolder + "/" + AppConstants.ConfigKeys.UpperLimitKey);
			if (!System.IO.Directory.Exists(dataFolder + "/backup")) System.IO.Directory.CreateDirectory(dataFolder + "/backup");

			// 検証エンジンの設定を読み込む。
			ConfigLoader.LoadConfig();

			// メインフォームから参照できるボタンに、検証ボタンの情報を渡す
			ActionButtonHolder.SetActionButton(button1);

			// ディレクトリを指定してキーワード作成クラスの生成
			itemEditPanel1 = new ItemEditPanel(group1Box, dragListView2, AppConstants.ConfigKeys.PriceKey);	// 四則演算
			// Each editor takes its group box, its drag list or lists, and its category key.
			itemEditPanel2 = new ItemEditPanel(group2Box, dragListView3, AppConstants.ConfigKeys.VolumeKey);	// 道グラフ
			// classEditor is built before oscillatorEditor because oscillatorEditor takes it in its constructor; the link back to
			// oscillatorEditor is set on the next line.
			constantEditor = new ConstantEditor(group4Box, dragListView5, dragListView4, AppConstants.ConfigKeys.UpperLimitKey);	// 売買付きプログラム
			classEditor = new ClassEditor(itemGroupBox, AppConstants.ConfigKeys.OpenCloseKey);	// シグナルプログラム
			oscillatorEditor = new OscillatorEditor(group3Box, dragListView1, AppConstants.ConfigKeys.OscillatorKey, classEditor);	// カウンタ型パラメータ
			classEditor.OscillatorPage = oscillatorEditor;	// カウンタ型パラメータとシグナルプログラムを連携させる。
			
			// キーワードの選択エリアを更新し、操作を取り付ける。
			ListViewSync.AttachView(dragListView2, 0);	// 四則
			ListViewSync.AttachView(dragListView3, 1);	// 道グラフ
			ListViewSync.AttachView(dragListView1, 2); 	// カウンタ
			ListViewSync.AttachView(dragListView5, 3);	// 売買シグナル
			ListViewSync.AttachView(dragListView4, 4);  // プログラム（売買付き）
			ListViewSync.AttachView(dragListView6, 5);	// ライブラリ機能

			////////////////////////////////////////////////
			// 操作優先順（上から順に）
			////////////////////////////////////////////////

			//	キーワード編集テキストボックス
			Dictionary<string, int> functionPatterns = new Dictionary<string, int>();
			// The keys are regular expressions, so literal parentheses are escaped; the
			// completions below insert the plain call text.
			functionPatterns.Add(@"open\(\)", 1);
			functionPatterns.Add(@"high\(\)", 1);
			functionPatterns.Add(@"low\(\)", 1);
			functionPatterns.Add(@"close\(\)", 1);
			functionPatterns.Add(@"volume\(\)", 1);
			functionPatterns.Add(@"voll\(\)", 1);
			functionPatterns.Add(@"vols\(\)", 1);
			functionPatterns.Add(@"cntl\(\)", 1);
			functionPatterns.Add(@"cnts\(\)", 1);
			functionPatterns.Add(@"vwap\(\)", 1);

			// Each call becomes a display key such as "open (open())" that inserts "open()".
			CompletionHost.Completion.Register("open", "open()", "始値");
			CompletionHost.Completion.Register("high", "high()", "高値");
			CompletionHost.Completion.Register("low", "low()", "安値");
			CompletionHost.Completion.Register("close", "close()", "終値");
			CompletionHost.Completion.Register("volume", "volume()", "出来高");
			CompletionHost.Completion.Register("voll", "voll()", "買出来高");
			CompletionHost.Completion.Register("vols", "vols()", "買出来高");
			CompletionHost.Completion.Register("cntl", "cntl()", "買件数");
			CompletionHost.Completion.Register("vwap", "vwap()", "VWAP");
			StyleRegistry.SyntaxHighlighter.Add(functionPatterns
				, FontStyle.Underline
				, Color.Black
				, Color.Silver);

			//	アンタッチャブル変数の置き換え
			Dictionary<string, int> placeholderPatterns = new Dictionary<string, int>();
			// These patterns match anywhere in the text, e.g. _\d{1,2} also matches "_12" inside a
			// longer name, and -\d matches a minus sign followed by a digit.
			placeholderPatterns.Add(@"@1@", 1);
			placeholderPatterns.Add(@"@2@", 1);
			placeholderPatterns.Add(@"@3@", 1);
			placeholderPatterns.Add(@"_\d{1,2}", 1);
			placeholderPatterns.Add(@"-\d", 1);
			StyleRegistry.SyntaxHighlighter.Add(placeholderPatterns
				, Color.Crimson);
			
			//	制御構文
			Dictionary<string, int> controlPatterns = new Dictionary<string, int>();
			controlPatterns.Add(@"if\s*\(", 1);
			controlPatterns.Add(@"\}\s*else\s*\{", 1);
			controlPatterns.Add(@"\}\s*elsif\s*\(", 1);
			controlPatterns.Add(@"\)\s*\{", 1);
			controlPatterns.Add(@"}", 1);
			controlPatterns.Add(@"return\s", 1);
			controlPatterns.Add(@";", 1);
			// Completions insert only the opening fragment, e.g. the key "if (if ()" inserts "if
			// (".
			CompletionHost.Completion.Register("if", "if (", "条件開始");
			CompletionHost.Completion.Register("else", "else {", "不成立の場合");
			CompletionHost.Completion.Register("elsif", "elsif (", "次の条件");
			CompletionHost.Completion.Register("return", "return ", "返り値");
			StyleRegistry.SyntaxHighlighter.Add(controlPatterns, Color.DarkCyan);

			//	四則演算キーワード
			Dictionary<string, int> keywordPatterns = new Dictionary<string, int>();

			// keywordPatterns is shared by the dragListView2, dragListView3 and dragListView1 lists, so the same Name in two of
			// those lists makes Add throw during startup.
			foreach (ListViewItem item in dragListView2.Items) {

				keywordPatterns.Add(item.Name, 1);
				// Only the number of parts is used, to tell names that hold an underscore from
				// names that do not.
				String[] parts = item.Name.Split("_".ToCharArray());

				string tip = "";
				// The Tag is either the Formula itself or a ListViewItem whose Tag is the Formula;
				// the tip is its expression and description on two lines.
				if (item.Tag is ListViewItem) {
					Formula formula = (Formula)(((ListViewItem)(item.Tag)).Tag);
					tip = formula.Expression + System.Environment.NewLine + formula.Description;
				} else {
					Formula formula = (Formula)(item.Tag);
					tip = formula.Expression + System.Environment.NewLine + formula.Description;
				}
				// A name holding an underscore is registered twice, both entries inserting the
				// full name: once without its first four characters and once whole. E.g. "prc_sma"
				// gives "sma (prc_sma)" and "prc_sma (prc_sma)". Substring(4) needs a name of at
				// least four characters.
				if (parts.Length > 1)
				{
					CompletionHost.Completion.Register(item.Name.Substring(4), item.Name, tip);
					CompletionHost.Completion.Register(item.Name, item.Name, tip);
				}
				else
				{
					CompletionHost.Completion.Register(item.Name, item.Name, tip);
				}
			}

			//	道グラフキーワード
			foreach (ListViewItem item in dragListView3.Items) {
				keywordPatterns.Add(item.Name, 1);
				String[] parts = item.Name.Split("_".ToCharArray());
				
				string tip = "";
				if (item.Tag is ListViewItem) {
					Formula formula = (Formula)(((ListViewItem)(item.Tag)).Tag);
					tip = formula.Expression + System.Environment.NewLine + formula.Description;
				} else {
					Formula formula = (Formula)(item.Tag);
					tip = formula.Expression + System.Environment.NewLine + formula.Description;
				}
				
				if (parts.Length > 1)
				{
					CompletionHost.Completion.Register(item.Name.Substring(4), item.Name, tip);
					CompletionHost.Completion.Register(item.Name, item.Name, tip);
				}
				else
				{
					CompletionHost.Completion.Register(item.Name, item.Name, tip);
				}
			}

			// カウンタキーワード
			foreach (ListViewItem item in dragListView1.Items) {
				keywordPatterns.Add(item.Name, 1);
				String[] parts = item.Name.Split("_".ToCharArray());
				
				string tip = "";
				if (item.Tag is ListViewItem) {
					Formula formula = (Formula)(((ListViewItem)(item.Tag)).Tag);
					tip = formula.Expression + System.Environment.NewLine + formula.Description;
				} else {
					Formula formula = (Formula)(item.Tag);
					tip = formula.Expression + System.Environment.NewLine + formula.Description;
				}
				
				if (parts.Length > 1)
				{
					CompletionHost.Completion.Register(item.Name.Substring(4), item.Name, tip);
					CompletionHost.Completion.Register(item.Name, item.Name, tip);
				}
				else
				{
					CompletionHost.Completion.Register(item.Name, item.Name, tip);
				}
			}
			Color keywordColor = Color.ForestGreen;
			// The price, volume and counter lists share one pattern set and one colour.
			StyleRegistry.SyntaxHighlighter.Add(keywordPatterns, keywordColor);

			//	シグナルプログラムキーワード
			Dictionary<string, int> signalPatterns = new Dictionary<string, int>();
			foreach (ListViewItem item in dragListView5.Items) {
				// The signal list uses its own pattern set, so a name shared with the lists above
				// does not throw here.
				signalPatterns.Add(item.Name, 1);
				String[] parts = item.Name.Split("_".ToCharArray());
				
				string tip = "";
				if (item.Tag is ListViewItem) {
					Formula formula = (Formula)(((ListViewItem)(item.Tag)).Tag);
					tip = formula.Expression + System.Environment.NewLine + formula.Description;
				} else {
					Formula formula = (Formula)(item.Tag);
					tip = formula.Expression + System.Environment.NewLine + formula.Description;
				}
				
				if (parts.Length > 1)
				{
					// Strips three characters rather than four, e.g. a name "ul_buy" gives the
					// keyword "buy".
					CompletionHost.Completion.Register(item.Name.Substring(3), item.Name, tip);
					CompletionHost.Completion.Register(item.Name, item.Name, tip);
				}
				else
				{
					CompletionHost.Completion.Register(item.Name, item.Name, tip);
				}
			}
			Color signalColor = Color.DarkOrchid;
			StyleRegistry.SyntaxHighlighter.Add(signalPatterns, signalColor);

			//	プログラム（売買エントリ付き）キーワード
			Dictionary<string, int> programPatterns = new Dictionary<string, int>();
			foreach (ListViewItem item in dragListView4.Items) {
				programPatterns.Add(item.Name, 1);
				String[] parts = item.Name.Split("_".ToCharArray());

				string tip = "";
				if (item.Tag is ListViewItem) {
					Formula formula = (Formula)(((ListViewItem)(item.Tag)).Tag);
					tip = formula.Expression + System.Environment.NewLine + formula.Description;
				} else {
					Formula formula = (Formula)(item.Tag);
					tip = formula.Expression + System.Environment.NewLine + formula.Description;
				}

				if (parts.Length > 1)
				{
					CompletionHost.Completion.Register(item.Name.Substring(4), item.Name, tip);
					CompletionHost.Completion.Register(item.Name, item.Name, tip);
				}
				else
				{
					CompletionHost.Completion.Register(item.Name, item.Name, tip);
				}
			}
			
			//	プログラムサンプル（売買付きプログラム） 
			Color programColor = Color.MediumOrchid;
			// The program list and the library below both use programColor.
			StyleRegistry.SyntaxHighlighter.Add(programPatterns, programColor);
			
			//////////////////////////////////////////////////////////////////////////
			// ライブラリ関数サンプルコードを取得してコンボボックスにセットする
			//////////////////////////////////////////////////////////////////////////
			if (AppContext.Catalog != null && AppContext.Catalog.Entries != null && AppContext.Catalog.Entries.Count > 0) {
				
				Dictionary<string, int> libraryPatterns = new Dictionary<string, int>();
				Color foreColor = Color.Black;
				Color backColor = Color.FromArgb(153, 255, 153);

				// Keys are sorted so the running numbers shown in dragListView6 follow alphabetical order of
				// catalog keys, not Hashtable order.
				System.Collections.ArrayList keys = new ArrayList(AppContext.Catalog.Entries.Keys);
				// ArrayList.Sort orders the string keys with the default comparer.
				keys.Sort();
				int index = 0;
				
				foreach (string key in keys) {
					ItemCatalog.CatalogEntry entry = (ItemCatalog.CatalogEntry) AppContext.Catalog.Entries[key];
					String [] fields = new String[3];
					fields[0] = entry.Code;
					fields[1] = entry.Label;
					fields[2] = entry.Details;

					// The fields array always has three entries, so the test only drops entries
					// whose code begins with "/"; those are left out of the list, the highlighting
					// and the completion.
					if ( fields != null && fields.Length > 2 && fields[0].StartsWith("/") == false) {
						ListViewItem item = new ListViewItem();
						item.Name = fields[0];
						// Two catalog entries with the same code make Add throw during startup.
						libraryPatterns.Add(item.Name, 1);
						// OnLibrarySelectedIndexChanged reads this string array back from the Tag.
						item.Tag = fields;
						String [] parts = fields[0].Split("_".ToCharArray());
						// The display text is a running number plus the part after the first
						// underscore. E.g. code "lib_avg" at index 0 shows "0 avg" and completes
						// from "avg", while "lib_a_b" keeps only "a". The index only counts kept
						// entries.
						if (parts.Length > 1)
						{
							item.Text = (index++).ToString() + " " + parts[1];
							CompletionHost.Completion.Register(parts[1], fields[0], fields[1] + System.Environment.NewLine + fields[2]);
						}
						else
						{
							item.Text = (index++).ToString() + " " + parts[0];
							CompletionHost.Completion.Register(parts[0], fields[0], fields[1] + System.Environment.NewLine + fields[2]);

						}

						// When several entries carry this marker, the last one in sorted key order
						// sets the keyword.
						if (fields[2].StartsWith("#条件分岐#")) {
							DisplayOptions.ConditionKeyword = fields[0];
						}
						dragListView6.Items.Add(item);
					}
				}
				StyleRegistry.SyntaxHighlighter.Add(libraryPatterns, programColor);
			}
			dragListView6.SelectedIndexChanged += new System.EventHandler(OnLibrarySelectedIndexChanged);

			////////////////////////////////////////////////
			// フォームの初期化終盤操作
			////////////////////////////////////////////////
			SessionHolder.Session = this;

			////////////////////////////////////////////////
			// ステータスメッセージ消去用タイマー
			////////////////////////////////////////////////
			tmStMsg.Tick += new EventHandler(OnStatusTimerTick);
			// Clears the status label 3000 ms after Start is called here or in WriteFunctionFiles.
			tmStMsg.Interval = 3000;

			this.ResumeLayout();

		}

		////////////////////////////////////////////////
		//	選択したライブラリ関数の説明をステータスに表示
		////////////////////////////////////////////////
		private void OnLibrarySelectedIndexChanged(object sender, EventArgs e)
		{
			// The status is shown only for a single selection; the cast holds because every item
			// in this list gets a string array Tag above.
			if (dragListView6.SelectedItems.Count == 1) {
				string[] fields = (string[])dragListView6.SelectedItems[0].Tag;
				// Shows the code and label, then the details on an indented second line.
				StatusReporter.SetStatus(fields[0] + "  : " + fields[1] + System.Environment.NewLine + "    " + fields[2]);
				tmStMsg.Start();
			}
		}

		// Labelのメッセージ領域
		public System.Windows.Forms.Label GetStatusLabel() {
			return StatusLabel;
		}
		/// <summary>
		/// timer処理
		/// </summary>
		void OnStatusTimerTick(object sender, EventArgs e)
		{
			StatusLabel.Text = "";
			tmStMsg.Stop();
		}




		////////////////////////////////////////////////
		// ファイル選択操作
		////////////////////////////////////////////////
		void OnImportClick(object sender, EventArgs e) {
			//xmlから
			OpenFileDialog openFileDialog2 = new OpenFileDialog();
			openFileDialog2.CheckFileExists = true;
			openFileDialog2.RestoreDirectory = true;
			openFileDialog2.CheckPathExists = true;
			openFileDialog2.Title = "xmlファイルからの取り込み";
			openFileDialog2.Filter = "xmlファイル(*.xml)|*.xml|全てのファイル(*.*)|*.*";
			// The file is imported only when the dialog returns OK.
			if (openFileDialog2.ShowDialog() == DialogResult.OK) {
				ImportFile(openFileDialog2.FileName);
			}
		}

		/// <summary>
		/// Unrecognised result types are ignored. Each imported entry is saved through the list of
		/// its category as "category_name", as a copy when the name is taken.
		/// </summary>
		public void ImportFile(string fileName) {
				MarkupFileReader reader = new MarkupFileReader();
				ArrayList results = reader.ParseFile(fileName);
				foreach (Object result in results) {
					// The cast runs before the type checks, so every parsed result must be a
					// Formula or the cast throws.
					Formula formula = (Formula)result;
					// Prefixes the category once, e.g. category "prc" turns name "sma" into
					// "prc_sma" and leaves "prc_sma" unchanged.
					if (!formula.Name.StartsWith(formula.Category + "_")) formula.Name = formula.Category + "_" + formula.Name;
					if (result is OscillatorItem) {
						classEditor.ClassTree.SaveItem(result, 2);
					} else if (result is ExtendedResultItem) {
						oscillatorEditor.ListFor(formula.Category).SaveItem(result, 2, false);
					} else if (result is ItemData) {
						ItemData data = (ItemData)result;
						// Any category other than these goes to the volume list.
						if (data.Category == AppConstants.ConfigKeys.PriceKey) {
							// The price category goes to the first panel, and both upper-limit
							// categories go to the constant editor.
							itemEditPanel1.ListFor(data.Category).SaveItem(data, 2, false);
						} else if (data.Category == AppConstants.ConfigKeys.UpperLimitKey || data.Category == AppConstants.ConfigKeys.UpperLimitCustomKey) {
							constantEditor.ListFor(data.Category).SaveItem(data, 2, false);
						} else {
							itemEditPanel2.ListFor(data.Category).SaveItem(data, 2, false);
						}
					}
				}
		}
		

		////////////////////////////////////////////////
		// フォームコントロール操作
		////////////////////////////////////////////////
		private void OnCloseClick(System.Object sender, System.EventArgs e) {
			Close();
		}

		private void OnFormKeyDown(object sender, KeyEventArgs e) {
			int tabIndex = 0;
			// F3 moves to the next tab and wraps, e.g. with five tabs, index 4 gives 5, which is
			// past 4, so the first tab is selected; F2 wraps the other way.
			if (e.KeyCode == Keys.F3) {
				// タブショートカットキー
				tabIndex = mainTabControl.TabPages.IndexOf(mainTabControl.SelectedTab) + 1;
				if (tabIndex > mainTabControl.TabCount - 1) {
					tabIndex = 0;
				}
				mainTabControl.SelectTab(tabIndex);
			} else if (e.KeyCode == Keys.F2) {
				// タブショートカットキー
				tabIndex = mainTabControl.TabPages.IndexOf(mainTabControl.SelectedTab) - 1;
				if (tabIndex < 0) {
					tabIndex = mainTabControl.TabCount - 1;
				}
				mainTabControl.SelectTab(tabIndex);
			} else {
				// キーワードショートカットキー
				switch (e.KeyCode) {
					// F4 to F9 move focus straight to a keyword list.
					case Keys.F5:
						dragListView2.Select();
						dragListView2.Focus();
						break;
					case Keys.F7:
						dragListView1.Select();
						dragListView1.Focus();
						break;
					case Keys.F6:
						dragListView3.Select();
						dragListView3.Focus();
						break;
					case Keys.F8:
						dragListView5.Select();
						dragListView5.Focus();
						break;
					case Keys.F4:
						dragListView6.Select();
						dragListView6.Focus();
						break;
					case Keys.F9:
						dragListView4.Select();
						dragListView4.Focus();
						break;
				}
			}
		}
		//----
		// Edit events are dropped while one of these keyword lists has focus, so list
		// navigation does not reach the editors.
		private bool KeywordListFocused {
			// The library list dragListView6 is not checked, so edit events are still routed while
			// it has focus.
			get { return dragListView2.Focused || dragListView3.Focused || dragListView1.Focused || dragListView4.Focused || dragListView5.Focused; }
		}
		// A menu item takes no focus: its button takes it first, so the edited box's Leave runs
		// (a focused keyword list keeps it, and the handler drops the command).
		private void OnEditMenuClick(Button button) {
			if (!KeywordListFocused)
				button.Focus();
			button.PerformClick();
		}
		private void OnEditValueChanged(Object sender, EventArgs e) {
			// A click whose press raised a rejection in a Leave saves nothing: the rejection's
			// message and refocus are still queued (ParameterPanelBase.Refocus).
			if (ParameterPanelBase.Refocusing)
				return;
			// The tab-to-editor pairing is not in number order: tabPage5 goes to classEditor and
			// tabPage3 to oscillatorEditor. A tab not listed routes nothing.
			if (KeywordListFocused) {
				// 無効
			} else if (mainTabControl.SelectedTab == tabPage1) {
				itemEditPanel1.OnValueChanged(sender, e);
			} else if (mainTabControl.SelectedTab == tabPage2) {
				itemEditPanel2.OnValueChanged(sender, e);
			} else if (mainTabControl.SelectedTab == tabPage5) {
				classEditor.OnValueChanged(sender, e);
			} else if (mainTabControl.SelectedTab == tabPage3) {
				oscillatorEditor.OnValueChanged(sender, e);
			} else if (mainTabControl.SelectedTab == tabPage4) {
				constantEditor.OnValueChanged(sender, e);
			}
		}
		private void OnEditCommitted(Object sender, EventArgs e) {
			if (ParameterPanelBase.Refocusing)
				return;
			if (KeywordListFocused) {
				// 無効
			} else if (mainTabControl.SelectedTab == tabPage1) {
				itemEditPanel1.OnCommitted(sender, e);
			} else if (mainTabControl.SelectedTab == tabPage2) {
				itemEditPanel2.OnCommitted(sender, e);
			} else if (mainTabControl.SelectedTab == tabPage5) {
				classEditor.OnCommitted(sender, e);
			} else if (mainTabControl.SelectedTab == tabPage3) {
				oscillatorEditor.OnCommitted(sender, e);
			} else if (mainTabControl.SelectedTab == tabPage4) {
				constantEditor.OnCommitted(sender, e); 
			}
		}
		/// <summary>
		/// Unlike the two handlers above, a cancel is routed even while
		/// ParameterPanelBase.Refocusing is set.
		/// </summary>
		private void OnEditCancelled(Object sender, EventArgs e) {
			if (KeywordListFocused) {
				// 無効
			} else if (mainTabControl.SelectedTab == tabPage1) {
				itemEditPanel1.OnCancelled(sender, e);
			} else if (mainTabControl.SelectedTab == tabPage2) {
				itemEditPanel2.OnCancelled(sender, e);
			} else if (mainTabControl.SelectedTab == tabPage5) {
				classEditor.OnCancelled(sender, e);
			} else if (mainTabControl.SelectedTab == tabPage3) {
				oscillatorEditor.OnCancelled(sender, e);
			} else if (mainTabControl.SelectedTab == tabPage4) {
				constantEditor.OnCancelled(sender, e);
			}
		}

		/// <summary>
		/// Uses the same tab pairing as the edit handlers; any other tab gives an empty string.
		/// </summary>
		public string GetActiveTabKey() {
			if (mainTabControl.SelectedTab == tabPage1) {
				return AppConstants.ConfigKeys.PriceKey;
			} else if (mainTabControl.SelectedTab == tabPage2) {
				return AppConstants.ConfigKeys.VolumeKey;
			} else if (mainTabControl.SelectedTab == tabPage5) {
				return AppConstants.ConfigKeys.OpenCloseKey;
			} else if (mainTabControl.SelectedTab == tabPage3) {
				return AppConstants.ConfigKeys.OscillatorKey;
			} else if (mainTabControl.SelectedTab == tabPage4) {
				return constantEditor.KeyPrefix;	// ul または ulc
			} else return "";
		}

		/// <summary>
		/// 検証エンジンのライブラリ (Functions フォルダ) へ、各リストのアイテムの BuildXml 出力を
		/// リストごとに1ファイル (prc.xml, vol.xml, osc.xml, ul.xml, ulc.xml) で書き出す。
		/// </summary>
		public void WriteFunctionFiles() {
			// The two arrays pair by index: dragListView2 with PriceKey, dragListView3 with
			// VolumeKey, dragListView1 with OscillatorKey, dragListView5 with UpperLimitKey and
			// dragListView4 with UpperLimitCustomKey.
			DragListView[] lists = { dragListView2, dragListView3, dragListView1, dragListView5, dragListView4 };
			string[] keys = { AppConstants.ConfigKeys.PriceKey, AppConstants.ConfigKeys.VolumeKey, AppConstants.ConfigKeys.OscillatorKey, AppConstants.ConfigKeys.UpperLimitKey, AppConstants.ConfigKeys.UpperLimitCustomKey };
			for (int i = 0; i < lists.Length; i++) {
				System.Text.StringBuilder xml = new System.Text.StringBuilder();
				foreach (ListViewItem item in lists[i].Items) {
					// Only ItemData tags are exported; items tagged otherwise are skipped.
					if (!(item.Tag is ItemData)) continue;
					string[] parts = ((ItemData)item.Tag).BuildXml(false);
					// A null result or empty parts add nothing, so each kept part becomes one
					// line.
					if (parts != null) foreach (string part in parts) if (part.Length > 0) xml.AppendLine(part);
				}
				// Each file is rewritten whole, so an empty list gives an empty file; this writes
				// into the Functions folder that ConfigLoader.LoadConfig creates.
				File.WriteAllText(AppConstants.PathSettings.FunctionsFolder + "/" + keys[i] + ".xml", xml.ToString(), System.Text.Encoding.GetEncoding(932));
			}
			StatusReporter.SetStatus("検証エンジンのライブラリを更新しました。");
			tmStMsg.Start();
		}


		private void OnPreviewKeyDown(object sender, PreviewKeyDownEventArgs e) {
			/* NOP */
		}

		private void OnPreviousTabClick(object sender, EventArgs e) {
			// Same wrap-around as F2: from the first tab it goes to the last.
			int istop = mainTabControl.TabPages.IndexOf(mainTabControl.SelectedTab) - 1;	// タブショートカットキー
			if (istop < 0) {
				istop = mainTabControl.TabCount - 1;
			}
			mainTabControl.SelectTab(istop);
		}
		private void OnNextTabClick(object sender, EventArgs e) {
			int iNext = mainTabControl.TabPages.IndexOf(mainTabControl.SelectedTab) + 1;	// タブショートカットキー
			if (iNext > mainTabControl.TabCount - 1) {
				iNext = 0;
			}
			mainTabControl.SelectTab(iNext);
		}

	}

}
