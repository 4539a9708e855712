using System;
using System.Drawing;
using System.Windows.Forms;
using App.Controls;

namespace App.Highlighting
{
	public partial class MainForm
	{
		/// <summary>
		/// 画面の構築。編集グループの部品は、各エディタが Tag で探す（テキストボックス "1"～"5"、
		/// チェックボックス "1"～"6"、系列行のパネルは行番号、系列なしの説明ラベルは数値）。
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			colorDialog1 = new ColorDialog();
			colorDialog2 = new ColorDialog();
			SuspendLayout();

			// タブと編集グループ
			mainTabControl = new TabControl();
			mainTabControl.Name = "mainTabControl";
			mainTabControl.Dock = DockStyle.Fill;
			tabPage1 = BuildPage("tabPage1", "四則演算", group1Box = new GroupBox());
			tabPage2 = BuildPage("tabPage2", "道グラフ", group2Box = new GroupBox());
			tabPage3 = BuildPage("tabPage3", "カウンタ", group3Box = new GroupBox());
			tabPage4 = BuildPage("tabPage4", "売買シグナル", group4Box = new GroupBox());
			tabPage5 = BuildPage("tabPage5", "シグナルプログラム", itemGroupBox = new GroupBox());

			BuildFields(group1Box, group1TextBox1 = new TextBox(), group1TextBox2 = new TextBox(), group1TextBox3 = new TextBox());
			BuildFields(group2Box, group2TextBox1 = new TextBox(), group2TextBox2 = new TextBox(), group2TextBox3 = new TextBox());
			BuildFields(group3Box, group3TextBox1 = new TextBox(), group3TextBox2 = new TextBox(), group3TextBox3 = new TextBox());
			BuildFields(group4Box, group4TextBox1 = new TextBox(), group4TextBox2 = new TextBox(), group4TextBox3 = new TextBox());
			BuildFields(itemGroupBox, itemTextBox1 = new TextBox(), itemTextBox2 = new TextBox(), itemTextBox3 = new TextBox());
			BuildEditor(group1Box, group1Preview = new HighlightRichTextBox(), group1ListBox = new ListBox());
			BuildEditor(group2Box, group2Preview = new HighlightRichTextBox(), group2ListBox = new ListBox());
			BuildEditor(group3Box, group3Preview = new HighlightRichTextBox(), group3ListBox = new ListBox());
			BuildEditor(group4Box, group4Preview = new HighlightRichTextBox(), group4ListBox = new ListBox());
			BuildChecks(group1Box, group1CheckBox1 = new CheckBox(), group1CheckBox2 = new CheckBox(), group1CheckBox3 = new CheckBox(), group1CheckBox4 = new CheckBox(), group1CheckBox5 = new CheckBox(), group1CheckBox6 = new CheckBox());
			BuildChecks(group2Box, group2CheckBox1 = new CheckBox(), group2CheckBox2 = new CheckBox(), group2CheckBox3 = new CheckBox(), group2CheckBox4 = new CheckBox(), group2CheckBox5 = new CheckBox(), group2CheckBox6 = new CheckBox());
			BuildChecks(group3Box, group3CheckBox1 = new CheckBox(), group3CheckBox2 = new CheckBox(), group3CheckBox3 = new CheckBox(), group3CheckBox4 = new CheckBox(), group3CheckBox5 = new CheckBox(), group3CheckBox6 = new CheckBox());
			BuildChecks(group4Box, group4CheckBox1 = new CheckBox());
			group4CheckBox1.Text = "ユーザ定数";
			// 系列行（1グループ12行。四則演算の12行目は group1Panel）
			group1Row1Panel = BuildRow(group1Box, 1, group1Row1TextBox1 = new TextBox(), group1Row1TextBox2 = new TextBox(), group1Row1TextBox3 = new TextBox(), group1Row1Button = new Button(), group1Row1ComboBox = new ComboBox());
			group1Row2Panel = BuildRow(group1Box, 2, group1Row2TextBox1 = new TextBox(), group1Row2TextBox2 = new TextBox(), group1Row2TextBox3 = new TextBox(), group1Row2Button = new Button(), group1Row2ComboBox = new ComboBox());
			group1Row3Panel = BuildRow(group1Box, 3, group1Row3TextBox1 = new TextBox(), group1Row3TextBox2 = new TextBox(), group1Row3TextBox3 = new TextBox(), group1Row3Button = new Button(), group1Row3ComboBox = new ComboBox());
			group1Row4Panel = BuildRow(group1Box, 4, group1Row4TextBox1 = new TextBox(), group1Row4TextBox2 = new TextBox(), group1Row4TextBox3 = new TextBox(), group1Row4Button = new Button(), group1Row4ComboBox = new ComboBox());
			group1Row5Panel = BuildRow(group1Box, 5, group1Row5TextBox1 = new TextBox(), group1Row5TextBox2 = new TextBox(), group1Row5TextBox3 = new TextBox(), group1Row5Button = new Button(), group1Row5ComboBox = new ComboBox());
			group1Row6Panel = BuildRow(group1Box, 6, group1Row6TextBox1 = new TextBox(), group1Row6TextBox2 = new TextBox(), group1Row6TextBox3 = new TextBox(), group1Row6Button = new Button(), group1Row6ComboBox = new ComboBox());
			group1Row7Panel = BuildRow(group1Box, 7, group1Row7TextBox1 = new TextBox(), group1Row7TextBox2 = new TextBox(), group1Row7TextBox3 = new TextBox(), group1Row7Button = new Button(), group1Row7ComboBox = new ComboBox());
			group1Row8Panel = BuildRow(group1Box, 8, group1Row8TextBox1 = new TextBox(), group1Row8TextBox2 = new TextBox(), group1Row8TextBox3 = new TextBox(), group1Row8Button = new Button(), group1Row8ComboBox = new ComboBox());
			group1Row9Panel = BuildRow(group1Box, 9, group1Row9TextBox1 = new TextBox(), group1Row9TextBox2 = new TextBox(), group1Row9TextBox3 = new TextBox(), group1Row9Button = new Button(), group1Row9ComboBox = new ComboBox());
			group1Row10Panel = BuildRow(group1Box, 10, group1Row10TextBox1 = new TextBox(), group1Row10TextBox2 = new TextBox(), group1Row10TextBox3 = new TextBox(), group1Row10Button = new Button(), group1Row10ComboBox = new ComboBox());
			group1Row11Panel = BuildRow(group1Box, 11, group1Row11TextBox1 = new TextBox(), group1Row11TextBox2 = new TextBox(), group1Row11TextBox3 = new TextBox(), group1Row11Button = new Button(), group1Row11ComboBox = new ComboBox());
			group1Panel = BuildRow(group1Box, 12, group1TextBox4 = new TextBox(), group1TextBox5 = new TextBox(), group1TextBox6 = new TextBox(), group1Button = new Button(), group1ComboBox = new ComboBox());
			group2Row1Panel = BuildRow(group2Box, 1, group2Row1TextBox1 = new TextBox(), group2Row1TextBox2 = new TextBox(), group2Row1TextBox3 = new TextBox(), group2Row1Button = new Button(), group2Row1ComboBox = new ComboBox());
			group2Row2Panel = BuildRow(group2Box, 2, group2Row2TextBox1 = new TextBox(), group2Row2TextBox2 = new TextBox(), group2Row2TextBox3 = new TextBox(), group2Row2Button = new Button(), group2Row2ComboBox = new ComboBox());
			group2Row3Panel = BuildRow(group2Box, 3, group2Row3TextBox1 = new TextBox(), group2Row3TextBox2 = new TextBox(), group2Row3TextBox3 = new TextBox(), group2Row3Button = new Button(), group2Row3ComboBox = new ComboBox());
			group2Row4Panel = BuildRow(group2Box, 4, group2Row4TextBox1 = new TextBox(), group2Row4TextBox2 = new TextBox(), group2Row4TextBox3 = new TextBox(), group2Row4Button = new Button(), group2Row4ComboBox = new ComboBox());
			group2Row5Panel = BuildRow(group2Box, 5, group2Row5TextBox1 = new TextBox(), group2Row5TextBox2 = new TextBox(), group2Row5TextBox3 = new TextBox(), group2Row5Button = new Button(), group2Row5ComboBox = new ComboBox());
			group2Row6Panel = BuildRow(group2Box, 6, group2Row6TextBox1 = new TextBox(), group2Row6TextBox2 = new TextBox(), group2Row6TextBox3 = new TextBox(), group2Row6Button = new Button(), group2Row6ComboBox = new ComboBox());
			group2Row7Panel = BuildRow(group2Box, 7, group2Row7TextBox1 = new TextBox(), group2Row7TextBox2 = new TextBox(), group2Row7TextBox3 = new TextBox(), group2Row7Button = new Button(), group2Row7ComboBox = new ComboBox());
			group2Row8Panel = BuildRow(group2Box, 8, group2Row8TextBox1 = new TextBox(), group2Row8TextBox2 = new TextBox(), group2Row8TextBox3 = new TextBox(), group2Row8Button = new Button(), group2Row8ComboBox = new ComboBox());
			group2Row9Panel = BuildRow(group2Box, 9, group2Row9TextBox1 = new TextBox(), group2Row9TextBox2 = new TextBox(), group2Row9TextBox3 = new TextBox(), group2Row9Button = new Button(), group2Row9ComboBox = new ComboBox());
			group2Row10Panel = BuildRow(group2Box, 10, group2Row10TextBox1 = new TextBox(), group2Row10TextBox2 = new TextBox(), group2Row10TextBox3 = new TextBox(), group2Row10Button = new Button(), group2Row10ComboBox = new ComboBox());
			group2Row11Panel = BuildRow(group2Box, 11, group2Row11TextBox1 = new TextBox(), group2Row11TextBox2 = new TextBox(), group2Row11TextBox3 = new TextBox(), group2Row11Button = new Button(), group2Row11ComboBox = new ComboBox());
			group2Row12Panel = BuildRow(group2Box, 12, group2Row12TextBox1 = new TextBox(), group2Row12TextBox2 = new TextBox(), group2Row12TextBox3 = new TextBox(), group2Row12Button = new Button(), group2Row12ComboBox = new ComboBox());
			group3Row1Panel = BuildRow(group3Box, 1, group3Row1TextBox1 = new TextBox(), group3Row1TextBox2 = new TextBox(), group3Row1TextBox3 = new TextBox(), group3Row1Button = new Button(), group3Row1ComboBox = new ComboBox());
			group3Row2Panel = BuildRow(group3Box, 2, group3Row2TextBox1 = new TextBox(), group3Row2TextBox2 = new TextBox(), group3Row2TextBox3 = new TextBox(), group3Row2Button = new Button(), group3Row2ComboBox = new ComboBox());
			group3Row3Panel = BuildRow(group3Box, 3, group3Row3TextBox1 = new TextBox(), group3Row3TextBox2 = new TextBox(), group3Row3TextBox3 = new TextBox(), group3Row3Button = new Button(), group3Row3ComboBox = new ComboBox());
			group3Row4Panel = BuildRow(group3Box, 4, group3Row4TextBox1 = new TextBox(), group3Row4TextBox2 = new TextBox(), group3Row4TextBox3 = new TextBox(), group3Row4Button = new Button(), group3Row4ComboBox = new ComboBox());
			group3Row5Panel = BuildRow(group3Box, 5, group3Row5TextBox1 = new TextBox(), group3Row5TextBox2 = new TextBox(), group3Row5TextBox3 = new TextBox(), group3Row5Button = new Button(), group3Row5ComboBox = new ComboBox());
			group3Row6Panel = BuildRow(group3Box, 6, group3Row6TextBox1 = new TextBox(), group3Row6TextBox2 = new TextBox(), group3Row6TextBox3 = new TextBox(), group3Row6Button = new Button(), group3Row6ComboBox = new ComboBox());
			group3Row7Panel = BuildRow(group3Box, 7, group3Row7TextBox1 = new TextBox(), group3Row7TextBox2 = new TextBox(), group3Row7TextBox3 = new TextBox(), group3Row7Button = new Button(), group3Row7ComboBox = new ComboBox());
			group3Row8Panel = BuildRow(group3Box, 8, group3Row8TextBox1 = new TextBox(), group3Row8TextBox2 = new TextBox(), group3Row8TextBox3 = new TextBox(), group3Row8Button = new Button(), group3Row8ComboBox = new ComboBox());
			group3Row9Panel = BuildRow(group3Box, 9, group3Row9TextBox1 = new TextBox(), group3Row9TextBox2 = new TextBox(), group3Row9TextBox3 = new TextBox(), group3Row9Button = new Button(), group3Row9ComboBox = new ComboBox());
			group3Row10Panel = BuildRow(group3Box, 10, group3Row10TextBox1 = new TextBox(), group3Row10TextBox2 = new TextBox(), group3Row10TextBox3 = new TextBox(), group3Row10Button = new Button(), group3Row10ComboBox = new ComboBox());
			group3Row11Panel = BuildRow(group3Box, 11, group3Row11TextBox1 = new TextBox(), group3Row11TextBox2 = new TextBox(), group3Row11TextBox3 = new TextBox(), group3Row11Button = new Button(), group3Row11ComboBox = new ComboBox());
			group3Row12Panel = BuildRow(group3Box, 12, group3Row12TextBox1 = new TextBox(), group3Row12TextBox2 = new TextBox(), group3Row12TextBox3 = new TextBox(), group3Row12Button = new Button(), group3Row12ComboBox = new ComboBox());
			group4Row1Panel = BuildRow(group4Box, 1, group4Row1TextBox1 = new TextBox(), group4Row1TextBox2 = new TextBox(), group4Row1TextBox3 = new TextBox(), group4Row1Button = new Button(), group4Row1ComboBox = new ComboBox());
			group4Row2Panel = BuildRow(group4Box, 2, group4Row2TextBox1 = new TextBox(), group4Row2TextBox2 = new TextBox(), group4Row2TextBox3 = new TextBox(), group4Row2Button = new Button(), group4Row2ComboBox = new ComboBox());
			group4Row3Panel = BuildRow(group4Box, 3, group4Row3TextBox1 = new TextBox(), group4Row3TextBox2 = new TextBox(), group4Row3TextBox3 = new TextBox(), group4Row3Button = new Button(), group4Row3ComboBox = new ComboBox());
			group4Row4Panel = BuildRow(group4Box, 4, group4Row4TextBox1 = new TextBox(), group4Row4TextBox2 = new TextBox(), group4Row4TextBox3 = new TextBox(), group4Row4Button = new Button(), group4Row4ComboBox = new ComboBox());
			group4Row5Panel = BuildRow(group4Box, 5, group4Row5TextBox1 = new TextBox(), group4Row5TextBox2 = new TextBox(), group4Row5TextBox3 = new TextBox(), group4Row5Button = new Button(), group4Row5ComboBox = new ComboBox());
			group4Row6Panel = BuildRow(group4Box, 6, group4Row6TextBox1 = new TextBox(), group4Row6TextBox2 = new TextBox(), group4Row6TextBox3 = new TextBox(), group4Row6Button = new Button(), group4Row6ComboBox = new ComboBox());
			group4Row7Panel = BuildRow(group4Box, 7, group4Row7TextBox1 = new TextBox(), group4Row7TextBox2 = new TextBox(), group4Row7TextBox3 = new TextBox(), group4Row7Button = new Button(), group4Row7ComboBox = new ComboBox());
			group4Row8Panel = BuildRow(group4Box, 8, group4Row8TextBox1 = new TextBox(), group4Row8TextBox2 = new TextBox(), group4Row8TextBox3 = new TextBox(), group4Row8Button = new Button(), group4Row8ComboBox = new ComboBox());
			group4Row9Panel = BuildRow(group4Box, 9, group4Row9TextBox1 = new TextBox(), group4Row9TextBox2 = new TextBox(), group4Row9TextBox3 = new TextBox(), group4Row9Button = new Button(), group4Row9ComboBox = new ComboBox());
			group4Row10Panel = BuildRow(group4Box, 10, group4Row10TextBox1 = new TextBox(), group4Row10TextBox2 = new TextBox(), group4Row10TextBox3 = new TextBox(), group4Row10Button = new Button(), group4Row10ComboBox = new ComboBox());
			group4Row11Panel = BuildRow(group4Box, 11, group4Row11TextBox1 = new TextBox(), group4Row11TextBox2 = new TextBox(), group4Row11TextBox3 = new TextBox(), group4Row11Button = new Button(), group4Row11ComboBox = new ComboBox());
			group4Row12Panel = BuildRow(group4Box, 12, group4Row12TextBox1 = new TextBox(), group4Row12TextBox2 = new TextBox(), group4Row12TextBox3 = new TextBox(), group4Row12Button = new Button(), group4Row12ComboBox = new ComboBox());
			// カウンタ: 所属クラスの選択と、その式・説明（Tag "4", "5"）
			itemComboBox2 = new ComboBox();
			itemComboBox2.DropDownStyle = ComboBoxStyle.DropDownList;
			itemComboBox2.Bounds = new Rectangle(520, 170, 170, 20);
			group4TextBox4 = new TextBox();
			group4TextBox4.Tag = "4";
			group4TextBox4.Bounds = new Rectangle(520, 196, 170, 20);
			group4TextBox5 = new TextBox();
			group4TextBox5.Tag = "5";
			group4TextBox5.Multiline = true;
			group4TextBox5.Bounds = new Rectangle(520, 222, 170, 60);
			group3Box.Controls.AddRange(new Control[] { itemComboBox2, group4TextBox4, group4TextBox5 });

			// シグナルプログラム: 期間の種類、クラスのツリー、所属オシレータの一覧
			itemComboBox1 = new ComboBox();
			itemComboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
			itemComboBox1.Items.AddRange(new object[] { "def", "1-0", "1-1", "V-0-V", "V-0" });
			itemComboBox1.Bounds = new Rectangle(520, 20, 170, 20);
			itemTreeView = new DragTreeView();
			itemTreeView.Name = "itemTreeView";
			itemTreeView.HideSelection = false;
			itemTreeView.Bounds = new Rectangle(10, 80, 250, 440);
			itemListView = new HeaderListView();
			itemListView.Name = "itemListView";
			itemListView.View = View.Details;
			itemListView.FullRowSelect = true;
			itemListView.Bounds = new Rectangle(270, 80, 420, 440);
			itemListView.Columns.AddRange(new ColumnHeader[] {
				columnHeader8 = BuildHeader("名前", 140), columnHeader9 = BuildHeader("表示名", 120), columnHeader10 = BuildHeader("説明", 150) });
			itemGroupBox.Controls.AddRange(new Control[] { itemComboBox1, itemTreeView, itemListView });

			// キーワードのリスト
			dragListView1 = BuildList("dragListView1", columnHeader1 = BuildHeader("カウンタ (F7)", 180));
			dragListView2 = BuildList("dragListView2", columnHeader2 = BuildHeader("四則演算 (F5)", 180));
			dragListView3 = BuildList("dragListView3", columnHeader3 = BuildHeader("道グラフ (F6)", 180));
			dragListView4 = BuildList("dragListView4", columnHeader4 = BuildHeader("プログラム (F9)", 180));
			dragListView5 = BuildList("dragListView5", columnHeader5 = BuildHeader("売買シグナル (F8)", 180));
			dragListView6 = BuildList("dragListView6", columnHeader6 = BuildHeader("ライブラリ (F4)", 120), columnHeader7 = BuildHeader("", 60));
			dragListView6.CheckBoxes = false;
			splitContainer2 = new SplitContainer();
			splitContainer2.Dock = DockStyle.Fill;
			splitContainer2.Orientation = Orientation.Horizontal;
			dragListView1.Dock = dragListView6.Dock = DockStyle.Fill;
			dragListView2.Dock = dragListView3.Dock = dragListView5.Dock = dragListView4.Dock = DockStyle.Top;
			dragListView2.Height = dragListView3.Height = dragListView5.Height = dragListView4.Height = 100;
			splitContainer2.Panel1.Controls.AddRange(new Control[] { dragListView1, dragListView3, dragListView2 });
			splitContainer2.Panel2.Controls.AddRange(new Control[] { dragListView6, dragListView4, dragListView5 });
			splitContainer1 = new SplitContainer();
			splitContainer1.Dock = DockStyle.Fill;
			splitContainer1.Panel1.Controls.Add(mainTabControl);
			splitContainer1.Panel2.Controls.Add(splitContainer2);

			// ボタンとメッセージ領域
			panel1 = new Panel();
			panel1.Dock = DockStyle.Bottom;
			panel1.Height = 64;
			button1 = BuildButton("検証エンジンへ送信", 10, delegate { ActionButtonHolder.RefreshAll(); });
			button2 = BuildButton("新規", 150, OnEditCommitted);
			button3 = BuildButton("保存", 240, OnEditValueChanged);
			button4 = BuildButton("削除", 330, OnEditCancelled);
			button5 = BuildButton("< 前のタブ", 440, OnPreviousTabClick);
			button6 = BuildButton("次のタブ >", 530, OnNextTabClick);
			button1.Width = 130;
			StatusLabel = new Label();
			StatusLabel.Name = "StatusLabel";
			StatusLabel.Bounds = new Rectangle(630, 2, 460, 60);
			StatusLabel.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
			panel1.Controls.AddRange(new Control[] { button1, button2, button3, button4, button5, button6, StatusLabel });

			// メニュー
			menuStrip = new MenuStrip();
			menuItem1 = new ToolStripMenuItem("ファイル(&F)");
			menuItem2 = new ToolStripMenuItem("xmlファイルの取り込み(&I)...", null, OnImportClick);
			menuSeparator1 = new ToolStripSeparator();
			menuItem3 = new ToolStripMenuItem("閉じる(&X)", null, OnCloseClick);
			menuItem1.DropDownItems.AddRange(new ToolStripItem[] { menuItem2, menuSeparator1, menuItem3 });
			menuItem4 = new ToolStripMenuItem("編集(&E)");
			menuItem5 = new ToolStripMenuItem("新規(&N)", null, delegate { OnEditMenuClick(button2); });
			menuItem6 = new ToolStripMenuItem("保存(&S)", null, delegate { OnEditMenuClick(button3); });
			menuItem7 = new ToolStripMenuItem("削除(&D)", null, OnEditCancelled);
			menuSeparator2 = new ToolStripSeparator();
			menuItem8 = new ToolStripMenuItem("前のタブ (F2)", null, OnPreviousTabClick);
			menuItem9 = new ToolStripMenuItem("次のタブ (F3)", null, OnNextTabClick);
			menuItem4.DropDownItems.AddRange(new ToolStripItem[] { menuItem5, menuItem6, menuItem7, menuSeparator2, menuItem8, menuItem9 });
			menuStrip.Items.AddRange(new ToolStripItem[] { menuItem1, menuItem4 });

			Controls.Add(splitContainer1);
			Controls.Add(panel1);
			Controls.Add(menuStrip);
			MainMenuStrip = menuStrip;
			Text = "EasyEditor";
			ClientSize = new Size(1180, 740);
			KeyPreview = true;
			KeyDown += new KeyEventHandler(OnFormKeyDown);
			ResumeLayout(false);
			PerformLayout();
			splitContainer1.SplitterDistance = 740;
			splitContainer2.SplitterDistance = 320;
		}

		private TabPage BuildPage(string name, string text, GroupBox group)
		{
			TabPage page = new TabPage(text);
			page.Name = name;
			group.Dock = DockStyle.Fill;
			page.Controls.Add(group);
			mainTabControl.TabPages.Add(page);
			return page;
		}

		// 名前・表示名・説明（Tag "1"～"3"）
		private void BuildFields(GroupBox group, TextBox name, TextBox title, TextBox description)
		{
			string[] captions = { "名前", "表示名", "説明" };
			TextBox[] boxes = { name, title, description };
			for (int i = 0; i < 3; i++) {
				Label caption = new Label();
				caption.Text = captions[i];
				caption.Bounds = new Rectangle(10 + (i % 2) * 250, 22 + (i / 2) * 28, 50, 20);
				boxes[i].Tag = (i + 1).ToString();
				boxes[i].Bounds = new Rectangle(60 + (i % 2) * 250, 20 + (i / 2) * 28, i < 2 ? 180 : 430, 20);
				group.Controls.Add(caption);
				group.Controls.Add(boxes[i]);
			}
		}

		// 計算式の入力欄、系列数の一覧と系列なしの説明（Tag 1 のラベル）
		private void BuildEditor(GroupBox group, HighlightRichTextBox editor, ListBox count)
		{
			editor.Bounds = new Rectangle(10, 80, 480, 110);
			for (int i = 1; i <= 12; i++) count.Items.Add(i.ToString() + "系列");
			count.Bounds = new Rectangle(10, 200, 64, 180);
			Label empty = new Label();
			empty.Tag = 1;
			empty.Text = "複数系列を指定するためには、計算式の適切な箇所に、@n@と記載したパラメータを指定してください。(1<=n<=3)";
			empty.Bounds = new Rectangle(80, 520, 600, 36);
			group.Controls.AddRange(new Control[] { editor, count, empty });
		}

		private void BuildChecks(GroupBox group, params CheckBox[] checks)
		{
			string[] captions = { "レベル", "チャート表示", "数値表示", "補助表示", "オプション1", "オプション2" };
			for (int i = 0; i < checks.Length; i++) {
				checks[i].Tag = (i + 1).ToString();
				checks[i].Text = captions[i];
				checks[i].Bounds = new Rectangle(520, 18 + i * 24, 160, 22);
				group.Controls.Add(checks[i]);
			}
		}

		// 系列行: 値3つ、線種、色ボタン。パネルの Tag が行番号
		private Panel BuildRow(GroupBox group, int level, TextBox first, TextBox second, TextBox third, Button color, ComboBox style)
		{
			Panel row = new Panel();
			row.Tag = level.ToString();
			row.Bounds = new Rectangle(80, 200 + (level - 1) * 26, 420, 24);
			TextBox[] values = { first, second, third };
			for (int i = 0; i < 3; i++) {
				values[i].Tag = (i + 1).ToString();
				values[i].Bounds = new Rectangle(i * 65, 0, 60, 20);
			}
			style.DropDownStyle = ComboBoxStyle.DropDownList;
			style.Items.AddRange(new object[] { "なし", "ライン", "点線", "太線", "点" });
			style.Bounds = new Rectangle(200, 0, 100, 20);
			color.Text = "―――";
			color.Bounds = new Rectangle(305, 0, 80, 22);
			row.Controls.AddRange(new Control[] { first, second, third, style, color });
			group.Controls.Add(row);
			return row;
		}

		private ColumnHeader BuildHeader(string text, int width)
		{
			ColumnHeader header = new ColumnHeader();
			header.Text = text;
			header.Width = width;
			return header;
		}

		// .eti ファイルはリストの Name で保存される
		private DragListView BuildList(string name, params ColumnHeader[] headers)
		{
			DragListView list = new DragListView();
			list.Name = name;
			list.View = View.Details;
			list.CheckBoxes = true;
			list.FullRowSelect = true;
			list.HideSelection = false;
			list.Columns.AddRange(headers);
			return list;
		}

		private Button BuildButton(string text, int left, EventHandler click)
		{
			Button button = new Button();
			button.Text = text;
			button.Bounds = new Rectangle(left, 8, 84, 28);
			button.Click += click;
			return button;
		}
	}
}
