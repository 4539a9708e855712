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

using System.IO;
using System.Drawing;


namespace App.Highlighting {
	public partial class MainForm : System.Windows.Forms.Form
	{
		private IContainer tx = null;

		private int redrawLock = 0;

		private System.Windows.Forms.Timer tmStMsg = new System.Windows.Forms.Timer();



	//初期起動時の処理
		public MainForm() {
			// Layout stays suspended until ResumeLayout at the end of the constructor, so the
			// controls added and filled below do not relayout one by one.
			InitializeComponent();
			this.SuspendLayout();

			AppContext.akb();

			// The shared completion box must be attached to this form before ShowAt runs, because
			// ShowAt reads its Parent width for positioning.
			CompletionHost.Completion.AttachTo(this);
			
			// Labelのメッセージ領域を作る
			StatusLabel.Font = new Font(StatusLabel.Font.FontFamily, 10f, FontStyle.Regular);
			// Bind before anything calls StatusReporter.SetStatus or LogError; until then they
			// dereference a null label.
			StatusReporter.BindStatusLabel(StatusLabel);
			
			////////////////////////////////////////////////
			// ディレクトリ作成
			////////////////////////////////////////////////
			String dataFolder = AppConstants.PathSettings.EsDataFolder;
			// The notice only appears when the top folder is missing. Each subfolder below is
			// still checked on every start, so one deleted by hand is recreated.
			if (!System.IO.Directory.Exists(dataFolder)) {
				MessageBox.Show("初回起動のため、EasyEditorデータフォルダ「EsData」を作成します。\n また、各インディケータ用フォルダも作成されます。");
				System.IO.Directory.CreateDirectory(dataFolder);
			}
			// Directory.CreateDirectory also creates any missing parents and does nothing if the
			// folder already exists.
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
			ActionButtonHolder.SetActionButton(ahz);

			// ディレクトリを指定してキーワード作成クラスの生成
			aix = new ItemEditPanel(uf, xo, AppConstants.ConfigKeys.PriceKey);	// 四則演算
			aiy = new ItemEditPanel(xy, xp, AppConstants.ConfigKeys.VolumeKey);	// 道グラフ
			// aja is built before ajb because ajb takes it in its constructor; the link back to
			// ajb is set on the next line.
			aiz = new ConstantEditor(ael, xt, xr, AppConstants.ConfigKeys.UpperLimitKey);	// 売買付きプログラム
			aja = new ClassEditor(aho, AppConstants.ConfigKeys.OpenCloseKey);	// シグナルプログラム
			ajb = new OscillatorEditor(abe, xm, AppConstants.ConfigKeys.OscillatorKey, aja);	// カウンタ型パラメータ
			aja.OscillatorPage = ajb;	// カウンタ型パラメータとシグナルプログラムを連携させる。
			
			// キーワードの選択エリアを更新し、操作を取り付ける。
			ListViewSync.AttachView(xo, 0);	// 四則
			ListViewSync.AttachView(xp, 1);	// 道グラフ
			ListViewSync.AttachView(xm, 2); 	// カウンタ
			ListViewSync.AttachView(xt, 3);	// 売買シグナル
			ListViewSync.AttachView(xr, 4);  // プログラム（売買付き）
			ListViewSync.AttachView(xw, 5);	// ライブラリ機能

			////////////////////////////////////////////////
			// 操作優先順（上から順に）
			////////////////////////////////////////////////

			//	キーワード編集テキストボックス
			Dictionary<string, int> functionPatterns = new Dictionary<string, int>();
			// Each pattern is a regex, so parentheses are escaped. A duplicate key in any of these
			// dictionaries makes Add throw ArgumentException.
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

			CompletionHost.Completion.Register("open", "open()", "始値");
			CompletionHost.Completion.Register("high", "high()", "高値");
			CompletionHost.Completion.Register("low", "low()", "安値");
			CompletionHost.Completion.Register("close", "close()", "終値");
			CompletionHost.Completion.Register("volume", "volume()", "出来高");
			CompletionHost.Completion.Register("voll", "voll()", "買出来高");
			// Keys combine keyword and insert text, e.g. "vols (vols())", so these entries differ
			// from "voll" even though both share a description.
			CompletionHost.Completion.Register("vols", "vols()", "買出来高");
			CompletionHost.Completion.Register("cntl", "cntl()", "買件数");
			CompletionHost.Completion.Register("vwap", "vwap()", "VWAP");
			StyleRegistry.SyntaxHighlighter.nn(functionPatterns
				, FontStyle.Underline
				, Color.Black
				, Color.Silver);

			//	アンタッチャブル変数の置き換え
			Dictionary<string, int> placeholderPatterns = new Dictionary<string, int>();
			// "-\d" matches a minus followed by one digit anywhere, e.g. the "-1" inside "x-12".
			placeholderPatterns.Add(@"@1@", 1);
			placeholderPatterns.Add(@"@2@", 1);
			placeholderPatterns.Add(@"@3@", 1);
			placeholderPatterns.Add(@"_\d{1,2}", 1);
			placeholderPatterns.Add(@"-\d", 1);
			StyleRegistry.SyntaxHighlighter.nn(placeholderPatterns
				, Color.Crimson);
			
			//	制御構文
			Dictionary<string, int> controlPatterns = new Dictionary<string, int>();
			controlPatterns.Add(@"if\s*\(", 1);
			controlPatterns.Add(@"\}\s*else\s*\{", 1);
			controlPatterns.Add(@"\}\s*elsif\s*\(", 1);
			controlPatterns.Add(@"\)\s*\{", 1);
			// A bare "}" is listed after the else/elsif patterns so those have their own entries.
			// The order they are applied in depends on the highlighter.
			controlPatterns.Add(@"}", 1);
			controlPatterns.Add(@"return\s", 1);
			controlPatterns.Add(@";", 1);
			CompletionHost.Completion.Register("if", "if (", "条件開始");
			CompletionHost.Completion.Register("else", "else {", "不成立の場合");
			CompletionHost.Completion.Register("elsif", "elsif {", "次の条件");
			CompletionHost.Completion.Register("return", "return ", "返り値");
			StyleRegistry.SyntaxHighlighter.nn(controlPatterns, Color.DarkCyan);

			//	四則演算キーワード
			Dictionary<string, int> keywordPatterns = new Dictionary<string, int>();

			// keywordPatterns is shared by the xo, xp and xm lists, so the same Name in two of
			// those lists makes Add throw during startup.
			foreach (ListViewItem item in xo.Items) {

				keywordPatterns.Add(item.Name, 1);
				// Only the number of parts is used, as a test for whether the name contains "_".
				String[] parts = item.Name.Split("_".ToCharArray());

				string tip = "";
				// Tag is either a ListViewItem whose own Tag is the Formula, or the Formula
				// itself; any other Tag makes the cast throw.
				if (item.Tag is ListViewItem) {
					Formula formula = (Formula)(((ListViewItem)(item.Tag)).Tag);
					tip = formula.Expression + System.Environment.NewLine + formula.Description;
				} else {
					Formula formula = (Formula)(item.Tag);
					tip = formula.Expression + System.Environment.NewLine + formula.Description;
				}
				if (parts.Length > 1)
				{
					// The short key drops the first four characters, e.g. "abc_rsi" registers as
					// "rsi" as well as the full name. A name with "_" but fewer than four
					// characters makes Substring throw.
					CompletionHost.Completion.Register(item.Name.Substring(4), item.Name, tip);
					CompletionHost.Completion.Register(item.Name, item.Name, tip);
				}
				else
				{
					CompletionHost.Completion.Register(item.Name, item.Name, tip);
				}
			}

			//	道グラフキーワード
			foreach (ListViewItem item in xp.Items) {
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
			foreach (ListViewItem item in xm.Items) {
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
			StyleRegistry.SyntaxHighlighter.nn(keywordPatterns, keywordColor);

			//	シグナルプログラムキーワード
			Dictionary<string, int> signalPatterns = new Dictionary<string, int>();
			foreach (ListViewItem item in xt.Items) {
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
					// This list drops three characters instead of four, e.g. "ab_x" gives "x".
					CompletionHost.Completion.Register(item.Name.Substring(3), item.Name, tip);
					CompletionHost.Completion.Register(item.Name, item.Name, tip);
				}
				else
				{
					CompletionHost.Completion.Register(item.Name, item.Name, tip);
				}
			}
			Color signalColor = Color.DarkOrchid;
			StyleRegistry.SyntaxHighlighter.nn(signalPatterns, signalColor);

			//	プログラム（売買エントリ付き）キーワード
			Dictionary<string, int> programPatterns = new Dictionary<string, int>();
			foreach (ListViewItem item in xr.Items) {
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
			StyleRegistry.SyntaxHighlighter.nn(programPatterns, programColor);
			
			//////////////////////////////////////////////////////////////////////////
			// ライブラリ関数サンプルコードを取得してコンボボックスにセットする
			//////////////////////////////////////////////////////////////////////////
			if (AppContext.Catalog != null && AppContext.Catalog.Entries != null && AppContext.Catalog.Entries.Count > 0) {
				
				Dictionary<string, int> libraryPatterns = new Dictionary<string, int>();
				Color foreColor = Color.Black;
				Color backColor = Color.FromArgb(153, 255, 153);

				// Keys are sorted so the running numbers shown in xw follow alphabetical order of
				// catalog keys, not Hashtable order.
				System.Collections.ArrayList keys = new ArrayList(AppContext.Catalog.Entries.Keys);
				keys.Sort();
				int index = 0;
				
				foreach (string key in keys) {
					ItemCatalog.CatalogEntry entry = (ItemCatalog.CatalogEntry) AppContext.Catalog.Entries[key];
					String [] fields = new String[3];
					fields[0] = entry.Code;
					fields[1] = entry.Label;
					fields[2] = entry.Details;

					// Entries whose code starts with "/" are skipped and use no number. fields
					// always has three slots here; a null Code throws on StartsWith.
					if ( fields != null && fields.Length > 2 && fields[0].StartsWith("/") == false) {
						ListViewItem item = new ListViewItem();
						item.Name = fields[0];
						// Codes are added as regex patterns as they stand, so regex characters in
						// a code change what gets highlighted.
						libraryPatterns.Add(item.Name, 1);
						// OnLibrarySelectedIndexChanged casts this Tag back to string[] and reads
						// all three slots.
						item.Tag = fields;
						String [] parts = fields[0].Split("_".ToCharArray());
						if (parts.Length > 1)
						{
							// Display text uses only the part after the first "_", e.g. code
							// "lib_avg" at index 2 shows "2 avg"; any further parts are dropped.
							item.Text = (index++).ToString() + " " + parts[1];
							CompletionHost.Completion.Register(parts[1], fields[0], fields[1] + System.Environment.NewLine + fields[2]);
						}
						else
						{
							item.Text = (index++).ToString() + " " + parts[0];
							CompletionHost.Completion.Register(parts[0], fields[0], fields[1] + System.Environment.NewLine + fields[2]);

						}

						// If several entries carry this marker, the last one in sorted order wins.
						if (fields[2].StartsWith("#条件分岐#")) {
							DisplayOptions.ConditionKeyword = fields[0];
						}
						xw.Items.Add(item);
					}
				}
				StyleRegistry.SyntaxHighlighter.nn(libraryPatterns, programColor);
			}
			// The handler is attached after the list is filled, so filling it does not trigger
			// status updates.
			xw.SelectedIndexChanged += new System.EventHandler(OnLibrarySelectedIndexChanged);

			////////////////////////////////////////////////
			// フォームの初期化終盤操作
			////////////////////////////////////////////////
			SessionHolder.amg(this);

			////////////////////////////////////////////////
			// ステータスメッセージ消去用タイマー
			////////////////////////////////////////////////
			tmStMsg.Tick += new EventHandler(OnStatusTimerTick);
			// Each tick clears the status and stops the timer, so it acts as a one-shot 3-second
			// clear per start.
			tmStMsg.Interval = 3000;

			this.ResumeLayout();

		}

		////////////////////////////////////////////////
		//	選択したライブラリ関数の説明をステータスに表示
		////////////////////////////////////////////////
		private void OnLibrarySelectedIndexChanged(object sender, EventArgs e)
		{
			// Multi-selection or none leaves the status as it is.
			if (xw.SelectedItems.Count == 1) {
				string[] fields = (string[])xw.SelectedItems[0].Tag;
				StatusReporter.SetStatus(fields[0] + "  : " + fields[1] + System.Environment.NewLine + "    " + fields[2]);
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
			if (openFileDialog2.ShowDialog() == DialogResult.OK) {
				MarkupFileReader reader = new MarkupFileReader();
				// Unrecognised result types are ignored. Imported entries get a "?" prefix on
				// their display text but keep the plain Name.
				ArrayList results = reader.ParseFile(openFileDialog2.FileName);
				foreach (Object result in results) {
					ListViewItem item1 = new System.Windows.Forms.ListViewItem();
					if (result is OscillatorItem) {
						OscillatorItem oscillator = (OscillatorItem)result;
						TreeNode node2 = new System.Windows.Forms.TreeNode();
						node2.Name = oscillator.Name;
						node2.Text = "?" + oscillator.Name;
						node2.Tag = oscillator;
						(aja.ClassTree.axt).Nodes.Add(node2);

					} else if (result is ExtendedResultItem) {
						ExtendedResultItem extended = (ExtendedResultItem)result;
						item1.Name = extended.Name;
						item1.Text = "?" + extended.Name;
						item1.Tag = extended;
						xm.Items.Add(item1);
					} else if (result is ItemData) {
						ItemData data = (ItemData)result;
						item1.Name = data.Name;
						item1.Text = "?" + data.Name;
						item1.Tag = data;
						// Any category other than these three goes to xp.
						if (data.Category == AppConstants.ConfigKeys.PriceKey) {
							xo.Items.Add(item1);	
						} else if (data.Category == AppConstants.ConfigKeys.UpperLimitKey) {
							xt.Items.Add(item1);
						} else if (data.Category == AppConstants.ConfigKeys.UpperLimitCustomKey) {
							xr.Items.Add(item1);
						} else {
							xp.Items.Add(item1);
						}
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
			// F3 and F2 step through tabs with wraparound; with 5 tabs, F3 on index 4 goes to 0
			// and F2 on index 0 goes to 4.
			if (e.KeyCode == Keys.F3) {
				// タブショートカットキー
				tabIndex = ty.TabPages.IndexOf(ty.SelectedTab) + 1;
				if (tabIndex > ty.TabCount - 1) {
					tabIndex = 0;
				}
				ty.SelectTab(tabIndex);
			} else if (e.KeyCode == Keys.F2) {
				// タブショートカットキー
				tabIndex = ty.TabPages.IndexOf(ty.SelectedTab) - 1;
				if (tabIndex < 0) {
					tabIndex = ty.TabCount - 1;
				}
				ty.SelectTab(tabIndex);
			} else {
				// キーワードショートカットキー
				switch (e.KeyCode) {
					case Keys.F5:
						xo.Select();
						xo.Focus();
						break;
					case Keys.F7:
						xm.Select();
						xm.Focus();
						break;
					case Keys.F6:
						xp.Select();
						xp.Focus();
						break;
					case Keys.F8:
						xt.Select();
						xt.Focus();
						break;
					case Keys.F4:
						xw.Select();
						xw.Focus();
						break;
					case Keys.F9:
						xr.Select();
						xr.Focus();
						break;
				}
			}
		}
		//----
		private void OnEditValueChanged(Object sender, EventArgs e) {
			// Edit events are dropped while one of these keyword lists has focus, so list
			// navigation does not reach the editors.
			if (xo.Focused || xp.Focused || xm.Focused || xr.Focused || xt.Focused) {
				// 無効
			} else if (ty.SelectedTab == tz) {
				aix.OnValueChanged(sender, e);
			} else if (ty.SelectedTab == ua) {
				aiy.OnValueChanged(sender, e);
			} else if (ty.SelectedTab == ue) {
				aja.OnValueChanged(sender, e);
			} else if (ty.SelectedTab == ub) {
				ajb.OnValueChanged(sender, e);
			} else if (ty.SelectedTab == uc) {
				aiz.OnValueChanged(sender, e);
			}
		}
		private void OnEditCommitted(Object sender, EventArgs e) {
			if (xo.Focused || xp.Focused || xm.Focused || xr.Focused || xt.Focused) {
				// 無効
			} else if (ty.SelectedTab == tz) {
				aix.OnCommitted(sender, e);
			} else if (ty.SelectedTab == ua) {
				aiy.OnCommitted(sender, e);
			} else if (ty.SelectedTab == ue) {
				aja.OnCommitted(sender, e);
			} else if (ty.SelectedTab == ub) {
				ajb.OnCommitted(sender, e);
			} else if (ty.SelectedTab == uc) {
				aiz.OnCommitted(sender, e); 
			}
		}
		private void OnEditCancelled(Object sender, EventArgs e) {
			if (xo.Focused || xp.Focused || xm.Focused || xr.Focused || xt.Focused) {
				// 無効
			} else if (ty.SelectedTab == tz) {
				aix.OnCancelled(sender, e);
			} else if (ty.SelectedTab == ua) {
				aiy.OnCancelled(sender, e);
			} else if (ty.SelectedTab == ue) {
				aja.OnCancelled(sender, e);
			} else if (ty.SelectedTab == ub) {
				ajb.OnCancelled(sender, e);
			} else if (ty.SelectedTab == uc) {
				aiz.OnCancelled(sender, e);
			}
		}

		/// <summary>
		/// Returns "" for any tab not mapped here; callers should treat that as no category.
		/// </summary>
		public string GetActiveTabKey() {
			if (ty.SelectedTab == tz) {
				return AppConstants.ConfigKeys.PriceKey;
			} else if (ty.SelectedTab == ua) {
				return AppConstants.ConfigKeys.VolumeKey;
			} else if (ty.SelectedTab == ue) {
				return AppConstants.ConfigKeys.OpenCloseKey;
			} else if (ty.SelectedTab == ub) {
				return AppConstants.ConfigKeys.OscillatorKey;
			} else if (ty.SelectedTab == uc) {
				return AppConstants.ConfigKeys.UpperLimitKey;
			} else return "";
		}


		private void OnPreviewKeyDown(object sender, PreviewKeyDownEventArgs e) {
			/* NOP */
		}

		private void OnPreviousTabClick(object sender, EventArgs e) {
			int istop = ty.TabPages.IndexOf(ty.SelectedTab) - 1;	// タブショートカットキー
			if (istop < 0) {
				istop = ty.TabCount - 1;
			}
			ty.SelectTab(istop);
		}
		private void OnNextTabClick(object sender, EventArgs e) {
			int iNext = ty.TabPages.IndexOf(ty.SelectedTab) + 1;	// タブショートカットキー
			if (iNext > ty.TabCount - 1) {
				iNext = 0;
			}
			ty.SelectTab(iNext);
		}

	}

}
