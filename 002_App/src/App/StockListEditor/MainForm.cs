/*
 * Runs the main window of a board viewer. A split container holds a web browser with overlay cells
 * on one side and a read-only data grid on the other, and menus load a board file, import or edit
 * a watch list, start a live session or a practice replay, and switch chart intervals and cell
 * layouts. The constructor loads settings, registers the starting state of most menu items with
 * SplitterHelper, builds the column and oscillator submenus, and places the browser and grid into
 * the split panels. Opening a file navigates the browser, and OnDocumentCompleted then asks
 * BoardPlayer to load the workbook. It sets boardLoaded and listReady, which UpdateMenuState turns
 * into the enabled state of the start commands. BoardPlayer, SplitterHelper and SettingsWriter
 * hold state shared by every handler, so layout mode, split ratio and column settings carry across
 * calls and are written out in Dispose.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using System.Diagnostics;

using App.Core;
using App.Data;
using App.Dialogs;
using App.Filters;
using App.Grid;
using App.Import;
using App.Charts;
using Modes;

namespace App.StockListEditor
{
	public partial class MainForm : Form
	{

		#region Windows Form Designer generated code
		private IContainer components;
		private StatusStrip statusStrip;
		private ToolStripProgressBar progressBarMain;
		private ToolStripStatusLabel statusLabelMain;
		private MenuStrip menuStrip;
		private ToolStripMenuItem fileMenuItem;
		private ToolStripMenuItem settingsMenuItem;
		private ToolStripMenuItem openBoardMenuItem;
		private ToolStripMenuItem exitMenuItem;
		private ToolStripMenuItem editListMenuItem;
		private ToolStripMenuItem runMenuItem;
		private ToolStripMenuItem startCommMenuItem;
		private ToolStripMenuItem stopCommMenuItem;
		private NotifyIcon notifyIcon;
		private ContextMenuStrip trayContextMenu;
		private ToolStripMenuItem trayStopCommMenuItem;
		private ToolStripMenuItem trayExitMenuItem;
		private ToolStripSeparator traySeparator;
		private WebBrowser webBrowser;
		private ToolStripMenuItem closeBoardMenuItem;
		private SplitContainer splitContainer;
		private ToolStripMenuItem infoPanelMenuItem;
		private ToolStripMenuItem showInfoPanelMenuItem;
		private ToolStripSeparator infoPanelSeparator1;
		private ToolStripMenuItem sideBySideMenuItem;
		private ToolStripMenuItem stackedMenuItem;
		private ToolStripSeparator infoPanelSeparator2;
		private ToolStripMenuItem infoPanelFirstMenuItem;
		private ToolStripMenuItem infoPanelSecondMenuItem;
		private ToolStripMenuItem chartMenuItem;
		private ToolStripMenuItem standardViewMenuItem;
		private ToolStripMenuItem showAllWideMenuItem;
		private Button infoPanelButton;
		private ToolStripMenuItem showAllTallMenuItem;
		private ToolStripMenuItem volumeMenuItem;
		private ToolStripMenuItem oscillator1MenuItem;
		private ToolStripMenuItem oscillator2MenuItem;
		private ToolStripSeparator chartSeparator2;
		private ToolStripMenuItem interval1MenuItem;
		private ToolStripMenuItem interval3MenuItem;
		private ToolStripMenuItem interval5MenuItem;
		private ToolStripMenuItem interval10MenuItem;
		private ToolStripMenuItem interval30MenuItem;
		private ToolStripSeparator chartSeparator1;
		private ToolStripMenuItem zoom1x1MenuItem;
		private ToolStripMenuItem zoom1x2MenuItem;
		private ToolStripMenuItem zoom1xCMenuItem;
		private ToolStripMenuItem zoom2x1MenuItem;
		private ToolStripMenuItem zoomCx1MenuItem;
		private ToolStripMenuItem saveDataMenuItem;
		private ToolStripMenuItem trayRestoreMenuItem;
		private Button intervalChangeButton;
		private ToolStripSeparator fileSeparator;
		private ToolStripMenuItem importListMenuItem;
		private ToolStripMenuItem optionsMenuItem;
		private DataGridView rankingGrid;
		private ToolStripSeparator settingsSeparator1;
		private ToolStripMenuItem opacityMenuItem;
		private ToolStripMenuItem opacity100MenuItem;
		private ToolStripMenuItem opacity75MenuItem;
		private ToolStripMenuItem opacity50MenuItem;
		private ToolStripMenuItem opacity25MenuItem;
		private ToolStripSeparator settingsSeparator2;
		private ToolStripMenuItem resetColumnsMenuItem;
		private ContextMenuStrip rankingContextMenu;
		private ToolStripMenuItem hideColumnMenuItem;
		private ToolStripMenuItem columnWidthMenuItem;
		private ToolStripMenuItem navigatorMenuItem;
		private ToolStripMenuItem halfDayMenuItem;
		private ToolStripSeparator runSeparator;
		private ToolStripMenuItem startPracticeMenuItem;
		private ToolStripMenuItem stopPracticeMenuItem;
		private ToolStripMenuItem practiceLogMenuItem;
		/// <summary>
		/// Set once OnDocumentCompleted loads a workbook and cleared by OnCloseBoardClick;
		/// UpdateMenuState needs it to enable both start commands.
		/// </summary>
		private bool boardLoaded = false;
		/// <summary>
		/// True when a usable watch list exists: from the workbook load, a non-empty import, or an
		/// edit dialog closed with OK. Together with boardLoaded it enables the live session
		/// command.
		/// </summary>
		private bool listReady = false;
		private ArrayList extraItems = new ArrayList();
		private ScrollPadForm scrollPad;
		/// <summary>
		/// Holds the zoomed layouts. The zoom handlers show its items, and ShowAllWide, ShowAllTall
		/// and ShowStandard hide them when it is open.
		/// </summary>
		private PagerPanel pagerPanel = new PagerPanel();
		/// <summary>
		/// Created on the first OnOptionsClick and then reused, so the options dialog keeps its
		/// state between openings.
		/// </summary>
		private ConfigEditorForm configEditor;
		/// <summary>
		/// Docked at the bottom by the constructor and shown only while practice is running; its
		/// events drive BoardPlayer's replay.
		/// </summary>
		private PracticeBar practiceBar = new PracticeBar();

		/// <summary>
		/// The three static calls run whether or not e is true, because they come before the
		/// components check. The session is stopped and the board closed before the config files
		/// are saved, so settings changed during the run are written last.
		/// </summary>
		protected override void Dispose(bool e)
		{
			BoardPlayer.FlushAndStop();

			BoardPlayer.CloseBoard();

			SettingsWriter.SaveConfigFiles();

			if( e && components != null )
			{
				components.Dispose();
			}
			base.Dispose( e );
		}

		/// <summary>
		/// Designer layout. The grid starts in Panel1 and the browser in Panel2, and the
		/// constructor swaps them. The four info-panel arrangement items start disabled, and
		/// ToggleInfoPanel enables them. StopRssCommunication is bound to both the Run menu and the
		/// tray menu, and ToggleInfoPanel to both the menu item and the button.
		/// </summary>
		private void  InitializeComponent()
		{
			components = new Container();
			ComponentResourceManager km = new ComponentResourceManager(typeof(MainForm));
			DataGridViewCellStyle kx1 = new DataGridViewCellStyle();
			this.statusStrip = new System.Windows.Forms.StatusStrip();
			this.progressBarMain = new System.Windows.Forms.ToolStripProgressBar();
			this.statusLabelMain = new System.Windows.Forms.ToolStripStatusLabel();
			this.menuStrip = new System.Windows.Forms.MenuStrip();
			this.fileMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.openBoardMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.importListMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.practiceLogMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.navigatorMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.fileSeparator = new System.Windows.Forms.ToolStripSeparator();
			this.saveDataMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.closeBoardMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.exitMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.settingsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.editListMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.optionsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.settingsSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.opacityMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.opacity100MenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.opacity75MenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.opacity50MenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.opacity25MenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.settingsSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.runMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.startCommMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.stopCommMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.runSeparator = new System.Windows.Forms.ToolStripSeparator();
			this.startPracticeMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.stopPracticeMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.infoPanelMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.showInfoPanelMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.resetColumnsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.infoPanelSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.sideBySideMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.stackedMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.infoPanelSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.infoPanelFirstMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.infoPanelSecondMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.chartMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.interval1MenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.interval3MenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.interval5MenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.interval10MenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.interval30MenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.halfDayMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.chartSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.volumeMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.oscillator1MenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.oscillator2MenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.chartSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.standardViewMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.showAllWideMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.showAllTallMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.zoom1x1MenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.zoom1x2MenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.zoom1xCMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.zoom2x1MenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.zoomCx1MenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
			this.trayContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.trayStopCommMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.trayExitMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.traySeparator = new System.Windows.Forms.ToolStripSeparator();
			this.trayRestoreMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.webBrowser = new System.Windows.Forms.WebBrowser();
			this.splitContainer = new System.Windows.Forms.SplitContainer();
			this.rankingGrid = new System.Windows.Forms.DataGridView();
			this.rankingContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.hideColumnMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.columnWidthMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.infoPanelButton = new System.Windows.Forms.Button();
			this.intervalChangeButton = new System.Windows.Forms.Button();
			this.statusStrip.SuspendLayout();
			this.menuStrip.SuspendLayout();
			this.trayContextMenu.SuspendLayout();
			this.splitContainer.Panel1.SuspendLayout();
			this.splitContainer.Panel2.SuspendLayout();
			this.splitContainer.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.rankingGrid)).BeginInit();
			this.rankingContextMenu.SuspendLayout();
			this.SuspendLayout();
			// 
			// statusStrip1
			// 
			this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.progressBarMain,
            this.statusLabelMain});
			this.statusStrip.Location = new System.Drawing.Point(0, 548);
			this.statusStrip.Name = "statusStrip1";
			this.statusStrip.Size = new System.Drawing.Size(836, 22);
			this.statusStrip.TabIndex = 0;
			this.statusStrip.Text = "statusStrip1";
			// 
			// toolStripProgressBarMain
			// 
			this.progressBarMain.Name = "toolStripProgressBarMain";
			this.progressBarMain.Size = new System.Drawing.Size(100, 16);
			// 
			// toolStripStatusLabelMain
			// 
			this.statusLabelMain.Name = "toolStripStatusLabelMain";
			this.statusLabelMain.Size = new System.Drawing.Size(0, 17);
			// 
			// menuStrip1
			// 
			this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileMenuItem,
            this.settingsMenuItem,
            this.runMenuItem,
            this.infoPanelMenuItem,
            this.chartMenuItem});
			this.menuStrip.Location = new System.Drawing.Point(0, 0);
			this.menuStrip.Name = "menuStrip1";
			this.menuStrip.Size = new System.Drawing.Size(836, 24);
			this.menuStrip.TabIndex = 1;
			this.menuStrip.Text = "menuStrip1";
			// 
			// toolStripMenuItemファイル
			// 
			this.fileMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openBoardMenuItem,
            this.importListMenuItem,
            this.practiceLogMenuItem,
            this.navigatorMenuItem,
            this.fileSeparator,
            this.saveDataMenuItem,
            this.closeBoardMenuItem,
            this.exitMenuItem});
			this.fileMenuItem.Name = "toolStripMenuItemファイル";
			this.fileMenuItem.Size = new System.Drawing.Size(66, 20);
			this.fileMenuItem.Text = "ファイル(&F)";
			// 
			// toolStripMenuItemSボード用Excelシートを開く
			// 
			this.openBoardMenuItem.Name = "toolStripMenuItemSボード用Excelシートを開く";
			this.openBoardMenuItem.ShortcutKeyDisplayString = "";
			this.openBoardMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O)));
			this.openBoardMenuItem.Size = new System.Drawing.Size(247, 22);
			this.openBoardMenuItem.Text = "ボード用Excelシートを開く";
			this.openBoardMenuItem.Click += new System.EventHandler(this.OnOpenExcelClick);
			// 
			// toolStripMenuItemSリスト読み込み
			// 
			this.importListMenuItem.Name = "toolStripMenuItemSリスト読み込み";
			this.importListMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.L)));
			this.importListMenuItem.Size = new System.Drawing.Size(247, 22);
			this.importListMenuItem.Text = "銘柄リストのインポート";
			this.importListMenuItem.Click += new System.EventHandler(this.OnImportListClick);
			// 
			// toolStripMenuItemSログファイルを指定
			// 
			this.practiceLogMenuItem.Name = "toolStripMenuItemSログファイルを指定";
			this.practiceLogMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.K)));
			this.practiceLogMenuItem.Size = new System.Drawing.Size(247, 22);
			this.practiceLogMenuItem.Text = "練習用ログファイルを指定する";
			this.practiceLogMenuItem.Click += new System.EventHandler(this.OnPracticeLogClick);
			// 
			// toolStripMenuItemSナビ
			// 
			this.navigatorMenuItem.Name = "toolStripMenuItemSナビ";
			this.navigatorMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N)));
			this.navigatorMenuItem.Size = new System.Drawing.Size(247, 22);
			this.navigatorMenuItem.Text = "ナビゲーターを表示";
			this.navigatorMenuItem.Click += new System.EventHandler(this.OnNavigatorClick);
			// 
			// toolStripSeparator1
			// 
			this.fileSeparator.Name = "toolStripSeparator1";
			this.fileSeparator.Size = new System.Drawing.Size(244, 6);
			// 
			// toolStripMenuItemSデータ保存
			// 
			this.saveDataMenuItem.Name = "toolStripMenuItemSデータ保存";
			this.saveDataMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
			this.saveDataMenuItem.Size = new System.Drawing.Size(247, 22);
			this.saveDataMenuItem.Text = "分足データの保存";
			this.saveDataMenuItem.Click += new System.EventHandler(this.SaveMinuteData);
			// 
			// toolStripMenuItemSボード用Excelシートを閉じる
			// 
			this.closeBoardMenuItem.Name = "toolStripMenuItemSボード用Excelシートを閉じる";
			this.closeBoardMenuItem.ShortcutKeyDisplayString = "Ctrl+W";
			this.closeBoardMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.W)));
			this.closeBoardMenuItem.Size = new System.Drawing.Size(247, 22);
			this.closeBoardMenuItem.Text = "Excelシートを閉じる";
			this.closeBoardMenuItem.Click += new System.EventHandler(this.OnCloseBoardClick);
			// 
			// toolStripMenuItemS終了Q
			// 
			this.exitMenuItem.Name = "toolStripMenuItemS終了Q";
			this.exitMenuItem.Size = new System.Drawing.Size(247, 22);
			this.exitMenuItem.Text = "終了 (&X)";
			this.exitMenuItem.Click += new System.EventHandler(this.OnExitClick);
			// 
			// toolStripMenuItem設定
			// 
			this.settingsMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.editListMenuItem,
            this.optionsMenuItem,
            this.settingsSeparator1,
            this.opacityMenuItem,
            this.settingsSeparator2});
			this.settingsMenuItem.Name = "toolStripMenuItem設定";
			this.settingsMenuItem.Size = new System.Drawing.Size(56, 20);
			this.settingsMenuItem.Text = "設定(&E)";
			// 
			// toolStripMenuItemS銘柄リストの編集
			// 
			this.editListMenuItem.Name = "toolStripMenuItemS銘柄リストの編集";
			this.editListMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.E)));
			this.editListMenuItem.Size = new System.Drawing.Size(189, 22);
			this.editListMenuItem.Text = "銘柄リストの編集";
			this.editListMenuItem.Click += new System.EventHandler(this.OnEditListClick);
			// 
			// 各種設定の編集ToolStripMenuItem
			// 
			this.optionsMenuItem.Name = "各種設定の編集ToolStripMenuItem";
			this.optionsMenuItem.Size = new System.Drawing.Size(189, 22);
			this.optionsMenuItem.Text = "各種設定";
			this.optionsMenuItem.Click += new System.EventHandler(this.OnOptionsClick);
			// 
			// toolStripSeparator2
			// 
			this.settingsSeparator1.Name = "toolStripSeparator2";
			this.settingsSeparator1.Size = new System.Drawing.Size(186, 6);
			// 
			// toolStripMenuItemS透明にする
			// 
			this.opacityMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.opacity100MenuItem,
            this.opacity75MenuItem,
            this.opacity50MenuItem,
            this.opacity25MenuItem});
			this.opacityMenuItem.Name = "toolStripMenuItemS透明にする";
			this.opacityMenuItem.Size = new System.Drawing.Size(189, 22);
			this.opacityMenuItem.Text = "透明度の設定";
			// 
			// toolStripMenuItemSS不透明
			// 
			this.opacity100MenuItem.Name = "toolStripMenuItemSS不透明";
			this.opacity100MenuItem.Size = new System.Drawing.Size(138, 22);
			this.opacity100MenuItem.Text = "100%(不透明)";
			this.opacity100MenuItem.Click += new System.EventHandler(this.OnOpacityClick);
			// 
			// toolStripMenuItemSS透明75
			// 
			this.opacity75MenuItem.Name = "toolStripMenuItemSS透明75";
			this.opacity75MenuItem.Size = new System.Drawing.Size(138, 22);
			this.opacity75MenuItem.Text = "75%";
			this.opacity75MenuItem.Click += new System.EventHandler(this.OnOpacityClick);
			// 
			// toolStripMenuItemSS透明50
			// 
			this.opacity50MenuItem.Name = "toolStripMenuItemSS透明50";
			this.opacity50MenuItem.Size = new System.Drawing.Size(138, 22);
			this.opacity50MenuItem.Text = "50%";
			this.opacity50MenuItem.Click += new System.EventHandler(this.OnOpacityClick);
			// 
			// toolStripMenuItemSS透明25
			// 
			this.opacity25MenuItem.Name = "toolStripMenuItemSS透明25";
			this.opacity25MenuItem.Size = new System.Drawing.Size(138, 22);
			this.opacity25MenuItem.Text = "25%";
			this.opacity25MenuItem.Click += new System.EventHandler(this.OnOpacityClick);
			// 
			// toolStripSeparator6
			// 
			this.settingsSeparator2.Name = "toolStripSeparator6";
			this.settingsSeparator2.Size = new System.Drawing.Size(186, 6);
			// 
			// toolStripMenuItem実行
			// 
			this.runMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.startCommMenuItem,
            this.stopCommMenuItem,
            this.runSeparator,
            this.startPracticeMenuItem,
            this.stopPracticeMenuItem});
			this.runMenuItem.Name = "toolStripMenuItem実行";
			this.runMenuItem.Size = new System.Drawing.Size(57, 20);
			this.runMenuItem.Text = "実行(&R)";
			// 
			// toolStripMenuItemS通信開始
			// 
			this.startCommMenuItem.Name = "toolStripMenuItemS通信開始";
			this.startCommMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.R)));
			this.startCommMenuItem.Size = new System.Drawing.Size(196, 22);
			this.startCommMenuItem.Text = "RSSとの通信開始";
			this.startCommMenuItem.Click += new System.EventHandler(this.StartRssCommunication);
			// 
			// toolStripMenuItemS通信終了
			// 
			this.stopCommMenuItem.Name = "toolStripMenuItemS通信終了";
			this.stopCommMenuItem.Size = new System.Drawing.Size(196, 22);
			this.stopCommMenuItem.Text = "RSSとの通信終了(&E)";
			this.stopCommMenuItem.Click += new System.EventHandler(this.StopRssCommunication);
			// 
			// toolStripSeparator7
			// 
			this.runSeparator.Name = "toolStripSeparator7";
			this.runSeparator.Size = new System.Drawing.Size(193, 6);
			// 
			// toolStripMenuItemS練習
			// 
			this.startPracticeMenuItem.Name = "toolStripMenuItemS練習";
			this.startPracticeMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.P)));
			this.startPracticeMenuItem.Size = new System.Drawing.Size(196, 22);
			this.startPracticeMenuItem.Text = "練習モード開始";
			this.startPracticeMenuItem.Click += new System.EventHandler(this.StartPractice);
			// 
			// toolStripMenuItemS練習終了
			// 
			this.stopPracticeMenuItem.Name = "toolStripMenuItemS練習終了";
			this.stopPracticeMenuItem.Size = new System.Drawing.Size(196, 22);
			this.stopPracticeMenuItem.Text = "練習モード終了";
			this.stopPracticeMenuItem.Click += new System.EventHandler(this.StopPractice);
			// 
			// toolStripMenuItemランキング
			// 
			this.infoPanelMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.showInfoPanelMenuItem,
            this.resetColumnsMenuItem,
            this.infoPanelSeparator1,
            this.sideBySideMenuItem,
            this.stackedMenuItem,
            this.infoPanelSeparator2,
            this.infoPanelFirstMenuItem,
            this.infoPanelSecondMenuItem});
			this.infoPanelMenuItem.Name = "toolStripMenuItemランキング";
			this.infoPanelMenuItem.Size = new System.Drawing.Size(88, 20);
			this.infoPanelMenuItem.Text = "情報パネル(&W)";
			// 
			// toolStripMenuItemSランキング
			// 
			this.showInfoPanelMenuItem.Name = "toolStripMenuItemSランキング";
			this.showInfoPanelMenuItem.Size = new System.Drawing.Size(215, 22);
			this.showInfoPanelMenuItem.Text = "情報パネルを表示する";
			this.showInfoPanelMenuItem.Click += new System.EventHandler(this.ToggleInfoPanel);
			// 
			// toolStripMenuItemS列状態初期化
			// 
			this.resetColumnsMenuItem.Name = "toolStripMenuItemS列状態初期化";
			this.resetColumnsMenuItem.Size = new System.Drawing.Size(215, 22);
			this.resetColumnsMenuItem.Text = "列の状態を状態を最初に戻す";
			this.resetColumnsMenuItem.Click += new System.EventHandler(this.ResetColumns);
			// 
			// toolStripSeparator4
			// 
			this.infoPanelSeparator1.Name = "toolStripSeparator4";
			this.infoPanelSeparator1.Size = new System.Drawing.Size(212, 6);
			// 
			// toolStripMenuItemS左右に表示
			// 
			this.sideBySideMenuItem.Checked = true;
			this.sideBySideMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
			this.sideBySideMenuItem.Enabled = false;
			this.sideBySideMenuItem.Name = "toolStripMenuItemS左右に表示";
			this.sideBySideMenuItem.Size = new System.Drawing.Size(215, 22);
			this.sideBySideMenuItem.Text = "左右に表示";
			this.sideBySideMenuItem.Click += new System.EventHandler(this.OnSideBySideClick);
			// 
			// toolStripMenuItemS上下に表示
			// 
			this.stackedMenuItem.Enabled = false;
			this.stackedMenuItem.Name = "toolStripMenuItemS上下に表示";
			this.stackedMenuItem.Size = new System.Drawing.Size(215, 22);
			this.stackedMenuItem.Text = "上下に表示";
			this.stackedMenuItem.Click += new System.EventHandler(this.OnStackedClick);
			// 
			// toolStripSeparator5
			// 
			this.infoPanelSeparator2.Name = "toolStripSeparator5";
			this.infoPanelSeparator2.Size = new System.Drawing.Size(212, 6);
			// 
			// toolStripMenuItemS左上をランキング画面にする
			// 
			this.infoPanelFirstMenuItem.Checked = true;
			this.infoPanelFirstMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
			this.infoPanelFirstMenuItem.Enabled = false;
			this.infoPanelFirstMenuItem.Name = "toolStripMenuItemS左上をランキング画面にする";
			this.infoPanelFirstMenuItem.Size = new System.Drawing.Size(215, 22);
			this.infoPanelFirstMenuItem.Text = "左(上)を情報パネルにする";
			this.infoPanelFirstMenuItem.Click += new System.EventHandler(this.OnInfoPanelFirstClick);
			// 
			// toolStripMenuItemS右下をランキング画面にする
			// 
			this.infoPanelSecondMenuItem.Enabled = false;
			this.infoPanelSecondMenuItem.Name = "toolStripMenuItemS右下をランキング画面にする";
			this.infoPanelSecondMenuItem.Size = new System.Drawing.Size(215, 22);
			this.infoPanelSecondMenuItem.Text = "右（下）を情報パネルにする";
			this.infoPanelSecondMenuItem.Click += new System.EventHandler(this.OnInfoPanelSecondClick);
			// 
			// toolStripMenuItemチャート
			// 
			this.chartMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.interval1MenuItem,
            this.interval3MenuItem,
            this.interval5MenuItem,
            this.interval10MenuItem,
            this.interval30MenuItem,
            this.halfDayMenuItem,
            this.chartSeparator1,
            this.volumeMenuItem,
            this.oscillator1MenuItem,
            this.oscillator2MenuItem,
            this.chartSeparator2,
            this.standardViewMenuItem,
            this.showAllWideMenuItem,
            this.showAllTallMenuItem,
            this.zoom1x1MenuItem,
            this.zoom1x2MenuItem,
            this.zoom1xCMenuItem,
            this.zoom2x1MenuItem,
            this.zoomCx1MenuItem});
			this.chartMenuItem.Name = "toolStripMenuItemチャート";
			this.chartMenuItem.Size = new System.Drawing.Size(68, 20);
			this.chartMenuItem.Text = "チャート(&C)";
			// 
			// toolStripMenuItemS１分足
			// 
			this.interval1MenuItem.Name = "toolStripMenuItemS１分足";
			this.interval1MenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.F1)));
			this.interval1MenuItem.Size = new System.Drawing.Size(216, 22);
			this.interval1MenuItem.Text = "1分足";
			this.interval1MenuItem.Click += new System.EventHandler(this.SetInterval1);
			// 
			// toolStripMenuItemS３分足
			// 
			this.interval3MenuItem.Name = "toolStripMenuItemS３分足";
			this.interval3MenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.F2)));
			this.interval3MenuItem.Size = new System.Drawing.Size(216, 22);
			this.interval3MenuItem.Text = "3分足";
			this.interval3MenuItem.Click += new System.EventHandler(this.SetInterval3);
			// 
			// toolStripMenuItemS５分足
			// 
			this.interval5MenuItem.Name = "toolStripMenuItemS５分足";
			this.interval5MenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.F3)));
			this.interval5MenuItem.Size = new System.Drawing.Size(216, 22);
			this.interval5MenuItem.Text = "5分足";
			this.interval5MenuItem.Click += new System.EventHandler(this.SetInterval5);
			// 
			// toolStripMenuItemS１０分足
			// 
			this.interval10MenuItem.Name = "toolStripMenuItemS１０分足";
			this.interval10MenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.F4)));
			this.interval10MenuItem.Size = new System.Drawing.Size(216, 22);
			this.interval10MenuItem.Text = "10分足";
			this.interval10MenuItem.Click += new System.EventHandler(this.SetInterval10);
			// 
			// toolStripMenuItemS３０分足
			// 
			this.interval30MenuItem.Name = "toolStripMenuItemS３０分足";
			this.interval30MenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.F5)));
			this.interval30MenuItem.Size = new System.Drawing.Size(216, 22);
			this.interval30MenuItem.Text = "30分足";
			this.interval30MenuItem.Click += new System.EventHandler(this.SetInterval30);
			// 
			// toolStripMenuItemS半日足
			// 
			this.halfDayMenuItem.Name = "toolStripMenuItemS半日足";
			this.halfDayMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.F6)));
			this.halfDayMenuItem.Size = new System.Drawing.Size(216, 22);
			this.halfDayMenuItem.Text = "半日足";
			this.halfDayMenuItem.Click += new System.EventHandler(this.SetHalfDay);
			// 
			// toolStripSeparator9
			// 
			this.chartSeparator1.Name = "toolStripSeparator9";
			this.chartSeparator1.Size = new System.Drawing.Size(213, 6);
			// 
			// toolStripMenuItemS出来高表示
			// 
			this.volumeMenuItem.Name = "toolStripMenuItemS出来高表示";
			this.volumeMenuItem.Size = new System.Drawing.Size(216, 22);
			this.volumeMenuItem.Text = "出来高";
			this.volumeMenuItem.Click += new System.EventHandler(this.ToggleVolume);
			// 
			// toolStripMenuItemSオシレータ１
			// 
			this.oscillator1MenuItem.Name = "toolStripMenuItemSオシレータ１";
			this.oscillator1MenuItem.Size = new System.Drawing.Size(216, 22);
			this.oscillator1MenuItem.Text = "オシレータ１";
			this.oscillator1MenuItem.Click += new System.EventHandler(this.ToggleOscillator1);
			// 
			// toolStripMenuItemSオシレータ２
			// 
			this.oscillator2MenuItem.Name = "toolStripMenuItemSオシレータ２";
			this.oscillator2MenuItem.Size = new System.Drawing.Size(216, 22);
			this.oscillator2MenuItem.Text = "オシレータ２";
			this.oscillator2MenuItem.Click += new System.EventHandler(this.ToggleOscillator2);
			// 
			// toolStripSeparator8
			// 
			this.chartSeparator2.Name = "toolStripSeparator8";
			this.chartSeparator2.Size = new System.Drawing.Size(213, 6);
			// 
			// toolStripMenuItemS標準
			// 
			this.standardViewMenuItem.Name = "toolStripMenuItemS標準";
			this.standardViewMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F1))));
			this.standardViewMenuItem.Size = new System.Drawing.Size(216, 22);
			this.standardViewMenuItem.Text = "標準";
			this.standardViewMenuItem.Click += new System.EventHandler(this.ShowStandard);
			// 
			// toolStripMenuItemS全てを表示
			// 
			this.showAllWideMenuItem.Name = "toolStripMenuItemS全てを表示";
			this.showAllWideMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F2))));
			this.showAllWideMenuItem.Size = new System.Drawing.Size(216, 22);
			this.showAllWideMenuItem.Text = "全てを表示(横に多く）";
			this.showAllWideMenuItem.Click += new System.EventHandler(this.ShowAllWide);
			// 
			// toolStripMenuItemS全てを表示縦に多く
			// 
			this.showAllTallMenuItem.Name = "toolStripMenuItemS全てを表示縦に多く";
			this.showAllTallMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F3))));
			this.showAllTallMenuItem.Size = new System.Drawing.Size(216, 22);
			this.showAllTallMenuItem.Text = "全てを表示(縦に多く）";
			this.showAllTallMenuItem.Click += new System.EventHandler(this.ShowAllTall);
			// 
			// toolStripMenuItemS拡大1x1
			// 
			this.zoom1x1MenuItem.Name = "toolStripMenuItemS拡大1x1";
			this.zoom1x1MenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F4))));
			this.zoom1x1MenuItem.Size = new System.Drawing.Size(216, 22);
			this.zoom1x1MenuItem.Text = "拡大 (1x1)";
			this.zoom1x1MenuItem.Click += new System.EventHandler(this.Zoom1x1);
			// 
			// toolStripMenuItemS拡大1x2
			// 
			this.zoom1x2MenuItem.Name = "toolStripMenuItemS拡大1x2";
			this.zoom1x2MenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F5))));
			this.zoom1x2MenuItem.Size = new System.Drawing.Size(216, 22);
			this.zoom1x2MenuItem.Text = "拡大 (1x2)";
			this.zoom1x2MenuItem.Click += new System.EventHandler(this.Zoom1x2);
			// 
			// toolStripMenuItemS拡大1xC
			// 
			this.zoom1xCMenuItem.Name = "toolStripMenuItemS拡大1xC";
			this.zoom1xCMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F6))));
			this.zoom1xCMenuItem.Size = new System.Drawing.Size(216, 22);
			this.zoom1xCMenuItem.Text = "拡大 (1xC)";
			this.zoom1xCMenuItem.Click += new System.EventHandler(this.Zoom1xC);
			// 
			// toolStripMenuItemS拡大2x1
			// 
			this.zoom2x1MenuItem.Name = "toolStripMenuItemS拡大2x1";
			this.zoom2x1MenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F7))));
			this.zoom2x1MenuItem.Size = new System.Drawing.Size(216, 22);
			this.zoom2x1MenuItem.Text = "拡大 (2x1)";
			this.zoom2x1MenuItem.Click += new System.EventHandler(this.Zoom2x1);
			// 
			// toolStripMenuItemS拡大Cx1
			// 
			this.zoomCx1MenuItem.Name = "toolStripMenuItemS拡大Cx1";
			this.zoomCx1MenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.F9))));
			this.zoomCx1MenuItem.Size = new System.Drawing.Size(216, 22);
			this.zoomCx1MenuItem.Text = "拡大 (Cx1)";
			this.zoomCx1MenuItem.Click += new System.EventHandler(this.ZoomCx1);
			// 
			// notifyIcon1
			// 
			this.notifyIcon.ContextMenuStrip = this.trayContextMenu;
			this.notifyIcon.Icon = ((System.Drawing.Icon)(km.GetObject("notifyIcon1.Icon")));
			this.notifyIcon.Text = "ExStockBoad";
			this.notifyIcon.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.OnNotifyIconDoubleClick);
			// 
			// contextMenuStrip1
			// 
			this.trayContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.trayStopCommMenuItem,
            this.trayExitMenuItem,
            this.traySeparator,
            this.trayRestoreMenuItem});
			this.trayContextMenu.Name = "contextMenuStrip1";
			this.trayContextMenu.Size = new System.Drawing.Size(152, 76);
			// 
			// toolStripMenuItem_TdDE通信を終了する
			// 
			this.trayStopCommMenuItem.Name = "toolStripMenuItem_TdDE通信を終了する";
			this.trayStopCommMenuItem.Size = new System.Drawing.Size(151, 22);
			this.trayStopCommMenuItem.Text = "DDE通信の終了";
			this.trayStopCommMenuItem.Click += new System.EventHandler(this.StopRssCommunication);
			// 
			// toolStripMenuItem_T終了
			// 
			this.trayExitMenuItem.Name = "toolStripMenuItem_T終了";
			this.trayExitMenuItem.Size = new System.Drawing.Size(151, 22);
			this.trayExitMenuItem.Text = "終了";
			this.trayExitMenuItem.Click += new System.EventHandler(this.OnExitClick);
			// 
			// toolStripSeparator3
			// 
			this.traySeparator.Name = "toolStripSeparator3";
			this.traySeparator.Size = new System.Drawing.Size(148, 6);
			// 
			// toolStripMenuItemS元に戻す
			// 
			this.trayRestoreMenuItem.Name = "toolStripMenuItemS元に戻す";
			this.trayRestoreMenuItem.Size = new System.Drawing.Size(151, 22);
			this.trayRestoreMenuItem.Text = "元に戻す";
			this.trayRestoreMenuItem.Click += new System.EventHandler(this.OnTrayRestoreClick);
			// 
			// webBrowser1
			// 
			this.webBrowser.AllowWebBrowserDrop = false;
			this.webBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
			this.webBrowser.IsWebBrowserContextMenuEnabled = false;
			this.webBrowser.Location = new System.Drawing.Point(0, 0);
			this.webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
			this.webBrowser.Name = "webBrowser1";
			this.webBrowser.ScrollBarsEnabled = false;
			this.webBrowser.Size = new System.Drawing.Size(526, 524);
			this.webBrowser.TabIndex = 5;
			this.webBrowser.WebBrowserShortcutsEnabled = false;
			// 
			// splitContainer1
			// 
			this.splitContainer.BackColor = System.Drawing.Color.Black;
			this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer.Location = new System.Drawing.Point(0, 24);
			this.splitContainer.Name = "splitContainer1";
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer.Panel1.BackColor = System.Drawing.Color.Black;
			this.splitContainer.Panel1.Controls.Add(this.rankingGrid);
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer.Panel2.BackColor = System.Drawing.Color.Black;
			this.splitContainer.Panel2.Controls.Add(this.webBrowser);
			this.splitContainer.Size = new System.Drawing.Size(836, 524);
			this.splitContainer.SplitterDistance = 307;
			this.splitContainer.SplitterWidth = 3;
			this.splitContainer.TabIndex = 7;
			// 
			// dataGridView1
			// 
			this.rankingGrid.AllowUserToAddRows = false;
			this.rankingGrid.AllowUserToDeleteRows = false;
			this.rankingGrid.AllowUserToOrderColumns = true;
			this.rankingGrid.AllowUserToResizeRows = false;
			this.rankingGrid.BackgroundColor = System.Drawing.Color.Black;
			this.rankingGrid.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.rankingGrid.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
			this.rankingGrid.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
			this.rankingGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			this.rankingGrid.ContextMenuStrip = this.rankingContextMenu;
			kx1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			kx1.BackColor = System.Drawing.Color.Black;
			kx1.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			kx1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
			kx1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			kx1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			kx1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.rankingGrid.DefaultCellStyle = kx1;
			this.rankingGrid.GridColor = System.Drawing.SystemColors.ControlDarkDark;
			this.rankingGrid.Location = new System.Drawing.Point(0, 0);
			this.rankingGrid.Name = "dataGridView1";
			this.rankingGrid.ReadOnly = true;
			this.rankingGrid.RowHeadersVisible = false;
			this.rankingGrid.RowTemplate.Height = 21;
			this.rankingGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
			this.rankingGrid.ShowCellToolTips = false;
			this.rankingGrid.Size = new System.Drawing.Size(307, 270);
			this.rankingGrid.TabIndex = 1;
			// 
			// contextMenuStripRanking
			// 
			this.rankingContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.hideColumnMenuItem,
            this.columnWidthMenuItem});
			this.rankingContextMenu.Name = "contextMenuStripRanking";
			this.rankingContextMenu.Size = new System.Drawing.Size(208, 48);
			this.rankingContextMenu.Opened += new System.EventHandler(this.OnRankingMenuOpened);
			// 
			// toolStripMenuItemD_ランキングこの列を非表示
			// 
			this.hideColumnMenuItem.Name = "toolStripMenuItemD_ランキングこの列を非表示";
			this.hideColumnMenuItem.Size = new System.Drawing.Size(207, 22);
			this.hideColumnMenuItem.Text = "この列を非表示";
			this.hideColumnMenuItem.Click += new System.EventHandler(this.ToggleColumn);
			// 
			// 列幅の変更ToolStripMenuItem
			// 
			this.columnWidthMenuItem.Name = "列幅の変更ToolStripMenuItem";
			this.columnWidthMenuItem.Size = new System.Drawing.Size(207, 22);
			this.columnWidthMenuItem.Text = "この列と選択セルの幅を変更";
			this.columnWidthMenuItem.Click += new System.EventHandler(this.OnColumnWidthClick);
			// 
			// button1
			// 
			this.infoPanelButton.Location = new System.Drawing.Point(431, 1);
			this.infoPanelButton.Name = "button1";
			this.infoPanelButton.Size = new System.Drawing.Size(77, 23);
			this.infoPanelButton.TabIndex = 9;
			this.infoPanelButton.Text = "IP On/Off";
			this.infoPanelButton.UseVisualStyleBackColor = true;
			this.infoPanelButton.Click += new System.EventHandler(this.ToggleInfoPanel);
			//
			// button2
			// 
			this.intervalChangeButton.Location = new System.Drawing.Point(348, 1);
			this.intervalChangeButton.Name = "button2";
			this.intervalChangeButton.Size = new System.Drawing.Size(77, 23);
			this.intervalChangeButton.TabIndex = 9;
			this.intervalChangeButton.Text = "CS Change";
			this.intervalChangeButton.UseVisualStyleBackColor = true;
			this.intervalChangeButton.Click += new System.EventHandler(this.CycleInterval);
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(836, 570);
			this.Controls.Add(this.infoPanelButton);
			this.Controls.Add(this.intervalChangeButton);
			this.Controls.Add(this.splitContainer);
			this.Controls.Add(this.statusStrip);
			this.Controls.Add(this.menuStrip);
			this.Icon = ((System.Drawing.Icon)(km.GetObject("$this.Icon")));
			this.IsMdiContainer = true;
			this.KeyPreview = true;
			this.MainMenuStrip = this.menuStrip;
			this.MinimumSize = new System.Drawing.Size(460, 80);
			this.Name = "MainForm";
			this.Text = "EasyStock";
			this.Deactivate += new System.EventHandler(this.OnMainDeactivate);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.OnFormClosed);
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.OnMainKeyUp);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnMainKeyDown);
			this.Leave += new System.EventHandler(this.OnMainLeave);
			this.statusStrip.ResumeLayout(false);
			this.statusStrip.PerformLayout();
			this.menuStrip.ResumeLayout(false);
			this.menuStrip.PerformLayout();
			this.trayContextMenu.ResumeLayout(false);
			this.splitContainer.Panel1.ResumeLayout(false);
			this.splitContainer.Panel2.ResumeLayout(false);
			this.splitContainer.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.rankingGrid)).EndInit();
			this.rankingContextMenu.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Order matters here: settings must load before anything reads SettingsWriter.Options, the
		/// indicator context must exist before its formulas fill the oscillator menus, and the
		/// panels must be reassigned before FirstPanel gets its size handler.
		/// </summary>
		public MainForm()
		{
			InitializeComponent();

			// 表示位置の調整
			StartPosition = FormStartPosition.CenterScreen;

			// The Load handler only sets paint styles. SuspendLayout below is paired with the
			// ResumeLayout near the end of the constructor.
			Load += new EventHandler(OnFormLoad);
			SuspendLayout();

			// 多重起動の禁止
			Process[] proc = Process.GetProcessesByName( Process.GetCurrentProcess().ProcessName );
			// The lookup by name includes this process, so a count above one means another
			// instance with the same name is already running.
			if( proc.Length > 1 ) {
				MessageBox.Show( "多重起動はできません" );
				Close();
				Environment.Exit( 0 );	// the constructor would go on with the closed form
			}

			SettingsWriter.LoadConfigFiles();

			// IndicatorSet is enumerated further down to build the oscillator submenus, so it is
			// initialised first.
			App.Charts.AppContext.Initialize();

			scrollPad = new ScrollPadForm();
			SplitterHelper.BrowserController = scrollPad;

			try { webBrowser.Enabled = false; } catch( NotSupportedException ) { }	// Mono's WebBrowser has no Enabled
			webBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(OnDocumentCompleted);
			// The browser stays hidden until OnDocumentCompleted has loaded a workbook into it.
			webBrowser.Visible = false;

			// The first flag is false for commands that need a loaded board or session (close,
			// save, start and stop). The third flag follows saved settings or a fixed default, as
			// the later calls pass ShowInfoPanel, the orientation, the volume flag, the oscillator
			// flags and the candle span there.
			SplitterHelper.RegisterMenuItem( fileMenuItem, true, true, false, true );
			SplitterHelper.RegisterMenuItem( openBoardMenuItem, true, true, false, true );
			SplitterHelper.RegisterMenuItem( closeBoardMenuItem, false, true, false, true );
			SplitterHelper.RegisterMenuItem( saveDataMenuItem, false, true, false, true );
			SplitterHelper.RegisterMenuItem( exitMenuItem, true, true, false, true );

			SplitterHelper.RegisterMenuItem( settingsMenuItem, true, true, false, true );
			SplitterHelper.RegisterMenuItem( editListMenuItem, true, true, false, true );

			SplitterHelper.RegisterMenuItem( runMenuItem, true, true, false, true );
			SplitterHelper.RegisterMenuItem( startCommMenuItem, false, true, false, true );
			SplitterHelper.RegisterMenuItem( stopCommMenuItem, false, true, false, true );
			SplitterHelper.RegisterMenuItem( startPracticeMenuItem, false, true, false, true );
			SplitterHelper.RegisterMenuItem( stopPracticeMenuItem, false, true, false, true );

			SplitterHelper.RegisterMenuItem( infoPanelMenuItem, true, true, false, true );
			SplitterHelper.RegisterMenuItem( showInfoPanelMenuItem, true, true, SettingsWriter.Options.ShowInfoPanel, true );

			// Exactly one item of each pair gets the third flag set, chosen by the saved panel
			// order here and by the saved orientation below. The pair's first flag follows
			// ShowInfoPanel, as ToggleInfoPanel does later.
			if( SettingsWriter.Options.PanelOrder == SplitterHelper.SplitPanelOrder.InfoPanelSecond ) {
				SplitterHelper.RegisterMenuItem( infoPanelSecondMenuItem, SettingsWriter.Options.ShowInfoPanel, true, true, false );
				SplitterHelper.RegisterMenuItem( infoPanelFirstMenuItem, SettingsWriter.Options.ShowInfoPanel, true, false, false );
			} else {
				SplitterHelper.RegisterMenuItem( infoPanelSecondMenuItem, SettingsWriter.Options.ShowInfoPanel, true, false, false );
				SplitterHelper.RegisterMenuItem( infoPanelFirstMenuItem, SettingsWriter.Options.ShowInfoPanel, true, true, false );
			}
			if( SettingsWriter.Options.SplitOrientation == Orientation.Vertical ) {
				SplitterHelper.RegisterMenuItem( sideBySideMenuItem, SettingsWriter.Options.ShowInfoPanel, true, true, false );
				SplitterHelper.RegisterMenuItem( stackedMenuItem, SettingsWriter.Options.ShowInfoPanel, true, false, false );
			} else {
				SplitterHelper.RegisterMenuItem( sideBySideMenuItem, SettingsWriter.Options.ShowInfoPanel, true, false, false );
				SplitterHelper.RegisterMenuItem( stackedMenuItem, SettingsWriter.Options.ShowInfoPanel, true, true, false );
			}

			// フォームの透明化
			SplitterHelper.RegisterMenuItem( opacityMenuItem, true, true, false, false );
			SplitterHelper.RegisterMenuItem( opacity100MenuItem, true, true, false, false );
			SplitterHelper.RegisterMenuItem( opacity75MenuItem, true, true, false, false );
			SplitterHelper.RegisterMenuItem( opacity50MenuItem, true, true, false, false );
			SplitterHelper.RegisterMenuItem( opacity25MenuItem, true, true, false, false );

			SplitterHelper.RegisterMenuItem( chartMenuItem, false, true, false, true );
			SplitterHelper.RegisterMenuItem( standardViewMenuItem, true, true, true, true );
			SplitterHelper.RegisterMenuItem( showAllWideMenuItem, true, true, false, true );
			SplitterHelper.RegisterMenuItem( showAllTallMenuItem, true, true, false, true );
			SplitterHelper.RegisterMenuItem( zoom1x1MenuItem, true, true, false, true );
			SplitterHelper.RegisterMenuItem( zoom1x2MenuItem, true, true, false, true );
			SplitterHelper.RegisterMenuItem( zoom1xCMenuItem, true, true, false, true );
			SplitterHelper.RegisterMenuItem( zoom2x1MenuItem, true, true, false, true );
			SplitterHelper.RegisterMenuItem( zoomCx1MenuItem, true, true, false, true );
			SplitterHelper.RegisterMenuItem( volumeMenuItem, true, true, SettingsWriter.MainConfig.ShowVolume, false );
			SplitterHelper.RegisterMenuItem( oscillator1MenuItem, true, true, SettingsWriter.MainConfig.Oscillators[0].Enabled, false );
			SplitterHelper.RegisterMenuItem( oscillator2MenuItem, true, true, SettingsWriter.MainConfig.Oscillators[1].Enabled, false );

			// Only one interval item can match CandleSpan, and fnd records whether any did. With
			// CandleSpan 5, only the 5-minute item gets true and half-day gets false. With a span
			// that matches none of 1, 3, 5, 10 or 30, fnd stays false and the half-day item is the
			// one marked.
			bool sel = (SettingsWriter.MainConfig.CandleSpan == 1);
			bool fnd = sel;
			SplitterHelper.RegisterMenuItem( interval1MenuItem, true, true, sel, false );
			sel = (SettingsWriter.MainConfig.CandleSpan == 3);
			fnd = (fnd || sel);
			SplitterHelper.RegisterMenuItem( interval3MenuItem, true, true, sel, false );
			sel = (SettingsWriter.MainConfig.CandleSpan == 5);
			fnd = (fnd || sel);
			SplitterHelper.RegisterMenuItem( interval5MenuItem, true, true, sel, false );
			sel = (SettingsWriter.MainConfig.CandleSpan == 10);
			fnd = (fnd || sel);
			SplitterHelper.RegisterMenuItem( interval10MenuItem, true, true, sel, false );
			sel = (SettingsWriter.MainConfig.CandleSpan == 30);
			fnd = (fnd || sel);
			SplitterHelper.RegisterMenuItem( interval30MenuItem, true, true, sel, false );
			SplitterHelper.RegisterMenuItem( halfDayMenuItem, true, true, !fnd, false );

			// Stays disabled until a live session or practice replay starts.
			intervalChangeButton.Enabled = false;

			StatusProgress.Initialize( progressBarMain, statusLabelMain );

			// ウィンドウのサイズ変更イベントフック
			SizeChanged += new EventHandler(OnFormSizeChanged);

			// FirstPanel and SecondPanel are whatever Attach assigns for the saved order. The
			// browser and grid are taken out and put back so that the browser always sits in
			// FirstPanel and the grid in SecondPanel, whichever side that is.
			SplitterHelper.MainForm = this;
			SplitterHelper.WebBrowser = webBrowser;
			SplitterHelper.Setup( splitContainer, SettingsWriter.Options.SplitRatio, SettingsWriter.Options.SplitOrientation );
			SplitterHelper.FirstPanel.Controls.Remove( webBrowser );
			SplitterHelper.SecondPanel.Controls.Remove( rankingGrid );
			SplitterHelper.Attach( splitContainer, SettingsWriter.Options.PanelOrder );
			SplitterHelper.FirstPanel.Controls.Add( webBrowser );
			SplitterHelper.SecondPanel.Controls.Add( rankingGrid );
			SplitterHelper.SetSplitterEnabled( splitContainer, SettingsWriter.Options.ShowInfoPanel );

			// The size handler is hooked only after Attach, because FirstPanel can be a different
			// panel afterwards. The panel-order handlers unhook and rehook it for the same reason.
			SplitterHelper.FirstPanel.SizeChanged += new EventHandler(OnBoardPanelSizeChanged);
			splitContainer.SplitterMoved += new SplitterEventHandler(OnSplitterMoved);
			rankingGrid.Dock = System.Windows.Forms.DockStyle.Fill;

			SheetOutput.Setup( rankingGrid );

			// Matches the form's starting Opacity of 1.0. The other three opacity items start
			// unchecked.
			opacity100MenuItem.Checked = true;

			SplitterHelper.TrackMenuItem( chartMenuItem );
			SplitterHelper.TrackMenuItem( infoPanelMenuItem );
			SplitterHelper.TrackMenuItem( settingsMenuItem );
			SplitterHelper.TrackMenuItem( runMenuItem );
			SplitterHelper.TrackMenuItem( fileMenuItem );

			// ランキング列のメニュー作成
			ArrayList deleteColList = new ArrayList();
			// Stored states whose column no longer exists in the grid are collected first and
			// removed in a second loop, because removing from Keys while enumerating it would
			// throw.
			foreach( string colName in SettingsWriter.OptionsSection.ColumnStates.Keys ) {
				if( ! rankingGrid.Columns.Contains( colName ) ) {
					deleteColList.Add( colName );
				}
			}
			foreach( string colName in deleteColList ) {
				SettingsWriter.OptionsSection.RemoveColumnState( colName );
			}

			foreach( DataGridViewColumn col in rankingGrid.Columns ) {
				SettingsWriter.OptionsSection.RegisterColumn( col );
			}

			// Each column and its menu item point at each other: the item's Tag is the column and
			// the column's HeaderCell.Tag is the item. ResetColumns, ToggleColumn and
			// OnColumnMenuItemClick rely on these links to keep check marks and visibility in
			// step. Adding the items turns showInfoPanelMenuItem into a submenu.
			foreach( DataGridViewColumn col in rankingGrid.Columns ) {
				SettingsWriter.OptionsSection.ApplyOrStoreColumn( col );
				ToolStripMenuItem wrk = new ToolStripMenuItem();
				wrk.Name = col.Name;
				wrk.Text = col.HeaderText;
				wrk.Checked = col.Visible;
				wrk.Tag = col;
				col.HeaderCell.Tag = wrk;

				// コールバック
				wrk.Click += new EventHandler(OnColumnMenuItemClick);

				showInfoPanelMenuItem.DropDownItems.Add( wrk );
			}

			// イベントの登録
			rankingGrid.ColumnWidthChanged += new DataGridViewColumnEventHandler(OnColumnWidthChanged);

			// Each indicator gets an item in both oscillator submenus. The item whose Name equals
			// the saved oscillator name is checked, and if the oscillator has no Indicator object
			// yet it takes this one, so a name-only setting gets its indicator here.
			foreach( IndicatorList info in App.Charts.AppContext.IndicatorSet.Formulas ) {
				ToolStripMenuItem item1 = new ToolStripMenuItem();
				item1.Name = info.Code;
				item1.Text = info.DisplayName;
				item1.Tag = info;
				oscillator1MenuItem.DropDownItems.Add( item1 );
				if( item1 != null && String.Equals( item1.Name, SettingsWriter.MainConfig.Oscillators[0].Name ) ) {
					item1.Checked = true;
					if( SettingsWriter.MainConfig.Oscillators[0].Indicator== null ) {
						SettingsWriter.MainConfig.Oscillators[0].Indicator = info;
					}
				}
				item1.Click += new EventHandler(OnOscillator1ItemClick);

				ToolStripMenuItem item2 = new ToolStripMenuItem();
				item2.Name = info.Code;
				item2.Text = info.DisplayName;
				item2.Tag = info;
				oscillator2MenuItem.DropDownItems.Add( item2 );
				if( item2 != null && String.Equals( item2.Name, SettingsWriter.MainConfig.Oscillators[1].Name ) ) {
					item2.Checked = true;
					if( SettingsWriter.MainConfig.Oscillators[1].Indicator== null ) {
						SettingsWriter.MainConfig.Oscillators[1].Indicator = info;
					}
				}
				item2.Click += new EventHandler(OnOscillator2ItemClick);

			}

			// Hidden until StartPractice. Its play, speed and seek events go straight to
			// BoardPlayer through the handlers near the end of the class.
			Controls.Add( practiceBar );
			practiceBar.Dock = System.Windows.Forms.DockStyle.Bottom;
			practiceBar.Visible = false;
			practiceBar.PlayStateChanged += new PracticeBar.PlayStateChangedHandler(OnPlayStateChanged);
			practiceBar.SpeedChanged += new PracticeBar.SpeedChangedHandler(OnSpeedChanged);
			practiceBar.ValueIncreased += new PracticeBar.ValueIncreasedHandler(OnValueIncreased);
			practiceBar.ValueDecreased += new PracticeBar.ValueDecreasedHandler(OnValueDecreased);

			ResumeLayout();

			// Hooked after ResumeLayout. The handler also saves only while the grid has focus.
			rankingGrid.ColumnDisplayIndexChanged += new DataGridViewColumnEventHandler(OnColumnDisplayIndexChanged);

			// ShowDialog is modal, so the constructor waits here until the navigator closes. The
			// navigator can open a board through OnOpenExcelClick.
			if( SettingsWriter.Options.ShowNavigatorAtStartup ) {
				NavigatorForm ro1 = new NavigatorForm();
				ro1.StartPosition = FormStartPosition.CenterParent;
				ro1.ShowDialog();
			}

			SplitterHelper.RegisterMenuItem( navigatorMenuItem, true, true, false, false );
		}

		/// <summary>
		/// Makes the submenu act as a radio group. A click on an unchecked item clears all items,
		/// checks the clicked one and stores its indicator as the second oscillator. A click on the
		/// already checked item changes nothing, so once one item is selected one always stays
		/// selected.
		/// </summary>
		private void OnOscillator2ItemClick( object sender, EventArgs e )
		{
			if( ((ToolStripMenuItem) sender).Checked == false )
			{
				foreach( ToolStripMenuItem tsmi in oscillator2MenuItem.DropDownItems ) {
					tsmi.Checked = false;
				}
				
				ToolStripMenuItem wrk = (ToolStripMenuItem) sender;
				wrk.Checked = true;
				SettingsWriter.MainConfig.Oscillators[1].Indicator = (IndicatorList) (wrk.Tag);
			}
		}

		/// <summary>
		/// Same radio behaviour as OnOscillator2ItemClick, for the first oscillator.
		/// </summary>
		private void OnOscillator1ItemClick( object sender, EventArgs e )
		{
			if( ((ToolStripMenuItem) sender).Checked == false )
			{
				foreach( ToolStripMenuItem tsmi in oscillator1MenuItem.DropDownItems ) {
					tsmi.Checked = false;
				}
				
				ToolStripMenuItem wrk = (ToolStripMenuItem) sender;
				wrk.Checked = true;
				SettingsWriter.MainConfig.Oscillators[0].Indicator = (IndicatorList) (wrk.Tag);
			}
		}

		void OnFormLoad( object sender, EventArgs e ) {
			this.SetStyle( ControlStyles.DoubleBuffer, true );
			this.SetStyle( ControlStyles.UserPaint, true );
			this.SetStyle( ControlStyles.AllPaintingInWmPaint, true );
		}

		/// <summary>
		/// Every width change, whether by dragging or from OnColumnWidthClick, is stored under the
		/// column name.
		/// </summary>
		void OnColumnWidthChanged( object sender, DataGridViewColumnEventArgs e ) {

			// 変更した値を格納しておく
			SettingsWriter.OptionsSection.SetWidth( e.Column.Name, e.Column.Width, true );
		}

		/// <summary>
		/// Saved only while the grid has focus, so display-index changes made while focus is
		/// elsewhere, for example during a menu command, are not stored.
		/// </summary>
		void OnColumnDisplayIndexChanged( object sender, DataGridViewColumnEventArgs e )
		{
			if( rankingGrid.Focused ) {
				SettingsWriter.OptionsSection.SetDisplayIndex( e.Column.Name, e.Column.DisplayIndex );
				return;
			}
		}

		/// <summary>
		/// Each column goes back to its stored initial state, and its menu item, reached through
		/// HeaderCell.Tag, is checked to match the restored visibility.
		/// </summary>
		private void ResetColumns( object sender, EventArgs e )
		{
			//表示状態初期化
			rankingGrid.SuspendLayout();
			foreach( DataGridViewColumn col in rankingGrid.Columns ) {
				SettingsWriter.OptionsSection.RestoreColumn( col );
				((ToolStripMenuItem) col.HeaderCell.Tag).Checked = col.Visible;
			}

			rankingGrid.ResumeLayout();
		}

		/// <summary>
		/// The target column is the one OnRankingMenuOpened last found under the context menu. If
		/// none has been found yet, Tag is not a column and nothing happens. Both the column and
		/// its menu check mark flip, and the new visibility is stored.
		/// </summary>
		private void ToggleColumn( object sender, EventArgs e ) {
			if( hideColumnMenuItem.Tag is DataGridViewColumn ) {
				DataGridViewColumn col1 = (DataGridViewColumn) hideColumnMenuItem.Tag;
				ToolStripMenuItem wrk = (ToolStripMenuItem) col1.HeaderCell.Tag;
				if( wrk.Checked == false ) {
					col1.Visible = true;
					wrk.Checked = true;
				} else {
					col1.Visible = false;
					wrk.Checked = false;
				}

				SettingsWriter.OptionsSection.SetVisible( col1.Name, col1.Visible );
			}
		}

		private void ReloadBrowser()
		{
			webBrowser.Visible = false;

			BoardPlayer.CloseBoard();

			SplitterHelper.FirstPanel.Controls.Remove( webBrowser );
			webBrowser.Dispose();
			GC.Collect();

			webBrowser = new WebBrowser();
			webBrowser.Visible = false;
			SplitterHelper.FirstPanel.Controls.Add( webBrowser );
			SplitterHelper.WebBrowser = webBrowser;
			webBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler( OnDocumentCompleted );
			webBrowser.Dock = DockStyle.Fill;
			webBrowser.WebBrowserShortcutsEnabled = false;
			try { webBrowser.Enabled = false; } catch( NotSupportedException ) { }	// Mono's WebBrowser has no Enabled

			SplitterHelper.RestoreMenuStates();
		}

		/// <summary>
		/// Re-lays out the board whenever the panel holding it resizes. Both show-all modes
		/// recompute their grid from the new size. Any mode ordered at or after Zoom1x1 in Status
		/// goes to ArrangeItems. Standard is left alone, because its cells use fixed anchor
		/// positions.
		/// </summary>
		private void OnBoardPanelSizeChanged( object sender, EventArgs e ) {
			// ブラウザサイズ変更イベント発生時処理
			if( BoardPlayer.LayoutMode == Status.AllWide ) {
				ShowAllWide( sender, e );
			} else if( BoardPlayer.LayoutMode == Status.AllTall ) {
				ShowAllTall( sender, e );
			} else if( BoardPlayer.LayoutMode >= Status.Zoom1x1 ) {
				BoardPlayer.ArrangeItems();
			}
		}

		/// <summary>
		/// IsPaused marks a load requested by OnOpenExcelClick. Navigation is switched off at once,
		/// so the loaded sheet cannot navigate the browser elsewhere. A successful load records
		/// both flags (the out value becomes listReady) and shows the browser. A failed load closes
		/// the board, which also rebuilds the browser.
		/// </summary>
		private void OnDocumentCompleted( object sender, WebBrowserDocumentCompletedEventArgs e )
		{
			bool isSucceed = false;

			webBrowser.AllowNavigation = false;
			if( AppState.IsPaused )
			{
				AppState.LastSheetName = webBrowser.DocumentTitle;
				if( BoardPlayer.LoadWorkbook( AppState.LastFilePath, out isSucceed, webBrowser ) ) {
					boardLoaded = true;
					listReady = isSucceed;
					UpdateMenuState();
					StatusProgress.ProgressBar.Value = 0;
					webBrowser.Visible = true;
				} else {
					OnCloseBoardClick( this, new EventArgs() );
				}
			}

			// Reset on every completion, including a failed load or one with no load pending.
			StatusProgress.ProgressBar.Value = 0;
		}

		/// <summary>
		/// Mono's WebBrowser loads nothing and raises no DocumentCompleted, so there the handler
		/// runs once the message loop is back, as the event would.
		/// </summary>
		private void CompleteDocumentOnMono( string path )
		{
			// On .NET the real DocumentCompleted event arrives, so nothing is scheduled there.
			if( Type.GetType( "Mono.Runtime" ) == null ) return;
			// A one-millisecond WinForms timer ticks on the UI thread after the current handler
			// returns. Stopping and disposing it inside the tick makes it fire only once.
			System.Windows.Forms.Timer once = new System.Windows.Forms.Timer();
			once.Interval = 1;
			once.Tick += delegate {
				once.Stop();
				once.Dispose();
				// Builds an absolute file Uri from the path so the arguments look like those of a
				// real completion. OnDocumentCompleted itself does not read them.
				OnDocumentCompleted( webBrowser, new WebBrowserDocumentCompletedEventArgs( new Uri( System.IO.Path.GetFullPath( path ) ) ) );
			};
			once.Start();
		}

		/// <summary>
		/// Live session needs both a loaded board and a list. Practice needs only the board. This
		/// method never disables the practice command; StartRssCommunication and StartPractice do
		/// that themselves.
		/// </summary>
		private void UpdateMenuState()
		{
			if( boardLoaded && listReady ) {
				startCommMenuItem.Enabled = true;
			} else {
				startCommMenuItem.Enabled = false;
			}

			if( boardLoaded )
			{
				startPracticeMenuItem.Enabled = true;
			}
		}

		/// <summary>
		/// Runs before Dispose, which calls FlushAndStop again and then closes the board and saves
		/// settings.
		/// </summary>
		private void OnFormClosed( object sender, FormClosedEventArgs e )
		{
			BoardPlayer.FlushAndStop();
		}

		/// <summary>
		/// A minimised window shows the tray icon (OnNotifyIconDoubleClick brings it back). It keeps
		/// its taskbar entry: Mono makes the window anew when ShowInTaskbar changes and then reads
		/// the minimised window as Normal, so the icon could no longer restore it.
		/// </summary>
		private void OnFormSizeChanged( object sender, EventArgs e ) {
			if( WindowState == FormWindowState.Minimized ) {
				notifyIcon.Visible = true;
			}
		}

		/// <summary>
		/// Passes null mouse arguments, which is fine because OnNotifyIconDoubleClick does not read
		/// them.
		/// </summary>
		private void OnTrayRestoreClick( object sender, EventArgs e ) {
			OnNotifyIconDoubleClick( sender, null );
		}

		/// <summary>
		/// Acts only on a minimised window. It restores the window, makes sure the taskbar entry is
		/// shown, and hides the tray icon that OnFormSizeChanged showed.
		/// </summary>
		private void OnNotifyIconDoubleClick( object sender, System.Windows.Forms.MouseEventArgs e ) {
			// 通知アイコンダブルクリック時処理

			//最小化表示からの復帰
			if( WindowState == FormWindowState.Minimized ) {
				WindowState = FormWindowState.Normal;
				ShowInTaskbar = true;
				notifyIcon.Visible = false;
			}
		}

		/// <summary>
		/// The enabled check matters because OnMainKeyDown calls this directly on Ctrl+O, bypassing
		/// the menu, so the key cannot reopen a board while one is loaded.
		/// </summary>
		internal void OnOpenExcelClick( object sender, EventArgs e ) {
			// Board用Excelシートを開く
			if( ! openBoardMenuItem.Enabled ) return;

			System.Diagnostics.Process[] proc1 = System.Diagnostics.Process.GetProcessesByName( "EXCEL" );
			// If any process named EXCEL is running, the user is asked to end them (No is the
			// default). Answering Yes kills them all and shows a notice but opens nothing, so the
			// user has to issue the command again. Answering No also does nothing more.
			if( proc1.Length > 0 ) {
				if( MessageBox.Show( AppSettings.ErrorMessages.ExcelRunningPrompt, "警告", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2 ) == DialogResult.Yes ) {
					proc1 = System.Diagnostics.Process.GetProcessesByName( "EXCEL" );
					foreach( System.Diagnostics.Process p in proc1 ) {
						p.Kill();
					}
	
					System.Windows.Forms.MessageBox.Show( AppSettings.HintMessages.ExcelProcessEndedNotice );
	
				}
			} else {
				// A MessageEventArgs comes from NavigatorForm and carries the file path. Its
				// sender must be that NavigatorForm, because it is cast and told to finish as if
				// OK was clicked. This path does not update LastBoardFile, unlike the dialog path.
				MessageEventArgs wbw = e as MessageEventArgs;
				if( wbw != null ) {
					AppState.LastFilePath = wbw.Message;
					// IsPaused is the pending-load flag that OnDocumentCompleted reads once
					// navigation finishes.
					AppState.IsPaused = true;
					webBrowser.Navigate( wbw.Message );
					CompleteDocumentOnMono( wbw.Message );
					openBoardMenuItem.Enabled = false;
					closeBoardMenuItem.Enabled = true;
					NavigatorForm we1 = (NavigatorForm) sender;
					we1.OnOkClick( this, e );
				} else {
					OpenFileDialog opnfd = new OpenFileDialog();
					opnfd.CheckFileExists = true;
					// The dialog opens on the last board file when one is stored. Any exception
					// while showing the dialog or navigating clears that stored path, so the next
					// attempt starts without it.
					if( 0 != SettingsWriter.Options.LastBoardFile.Length ) {
						opnfd.FileName = SettingsWriter.Options.LastBoardFile;
					}
					opnfd.CheckPathExists = true;
					opnfd.Title = "ボード用Excelファイルを開く";
					opnfd.Filter = "ボード用Excelファイル(*_ES.xls)|*_ES.xls|全てのExcelファイル(*.xls)|*.xls";

					try {

						if( opnfd.ShowDialog() == DialogResult.OK ) {
							AppState.LastFilePath = opnfd.FileName;
							AppState.IsPaused = true;
							SettingsWriter.Options.LastBoardFile = opnfd.FileName;
							webBrowser.Navigate( opnfd.FileName );
							CompleteDocumentOnMono( opnfd.FileName );
							openBoardMenuItem.Enabled = false;
							closeBoardMenuItem.Enabled = true;
						}
					} catch {
						SettingsWriter.Options.LastBoardFile = "";
					}
				}

			}
		}

		/// <summary>
		/// Closing a board throws away the browser and builds a fresh one instead of reusing it.
		/// The new one gets the same settings and DocumentCompleted handler, and SplitterHelper is
		/// given it so it never holds the disposed instance. AllowNavigation keeps its default on
		/// the new browser, so the next Navigate works after OnDocumentCompleted switched
		/// navigation off on the old one.
		/// </summary>
		private void OnCloseBoardClick( object sender, EventArgs e ) {

			// Board用Excelシートを閉じる

			if( ! closeBoardMenuItem.Enabled ) return;

			BoardPlayer.CloseBoard();

			SplitterHelper.FirstPanel.Controls.Remove( webBrowser );
			webBrowser.Dispose();
			GC.Collect();

			webBrowser = new WebBrowser();
			webBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler( OnDocumentCompleted );
			SplitterHelper.FirstPanel.Controls.Add( webBrowser );
			webBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
			webBrowser.Visible = false;
			webBrowser.WebBrowserShortcutsEnabled = false;
			SplitterHelper.WebBrowser = webBrowser;
			try { webBrowser.Enabled = false; } catch( NotSupportedException ) { }	// Mono's WebBrowser has no Enabled

			// Open and close swap back. Only boardLoaded is cleared; listReady keeps its value for
			// the next board.
			openBoardMenuItem.Enabled = true;
			closeBoardMenuItem.Enabled = false;
			intervalChangeButton.Enabled = false;

			SplitterHelper.RestoreMenuStates();

			// Restores the container that OnExitClick hides.
			splitContainer.Visible = true;

			boardLoaded = false;
		}

		/// <summary>
		/// listReady is only ever set here, never cleared: an import that leaves the list empty or
		/// null keeps the previous value.
		/// </summary>
		private void OnImportListClick( object sender, EventArgs e ) {	// 銘柄リストの読み込み
			MainDialogHost.ImportList( sender, e );
			if( null != WatchList.Items && WatchList.Items.Count > 0 ) {
				listReady = true;
				UpdateMenuState();
			}
		}

		/// <summary>
		/// Only an OK result updates listReady, and then from the list count in either direction. A
		/// cancelled dialog leaves the menus as they were.
		/// </summary>
		private void OnEditListClick( object sender, EventArgs e ) {

			DialogResult drt = MainDialogHost.ShowSettingsDialog();
			if( drt == DialogResult.OK ) {
				if( WatchList.Items.Count > 0 ) {
					listReady = true;
				} else {
					listReady = false;
				}
				UpdateMenuState();
			}
		}

		/// <summary>
		/// The dialog is created and handed to ChartFormHolder once, then shown modally on every
		/// request.
		/// </summary>
		private void OnOptionsClick( object sender, EventArgs e ) {	// 各種設定
			if( configEditor == null ) {
				configEditor = new ConfigEditorForm();
				ChartFormHolder.SetChartForm( configEditor );
			}

			configEditor.StartPosition = FormStartPosition.CenterParent;
			configEditor.ShowDialog();
		}

		/// <summary>
		/// Save is disabled after saving and re-enabled by StopRssCommunication. StartPractice
		/// reads an enabled Save item as a sign of unsaved data. Nothing happens while BoardPlayer
		/// has no items.
		/// </summary>
		public void SaveMinuteData( object sender, EventArgs e ) {

			if( BoardPlayer.Items != null ) {

				BoardPlayer.SaveAllData();

				saveDataMenuItem.Enabled = false;
			}
		}

		/// <summary>
		/// Close raises FormClosed (FlushAndStop) and then Dispose, which stops, closes the board
		/// and writes the config files.
		/// </summary>
		private void OnExitClick( object sender, EventArgs e ) {	// 終了

			splitContainer.Visible = false;

			Close();
		}

		/// <summary>
		/// Both start commands are disabled before the session starts, so a second start cannot
		/// begin while this one runs.
		/// </summary>
		private void StartRssCommunication( object sender, EventArgs e ) {	// RSSとの通信開始

			startCommMenuItem.Enabled = false;
			startPracticeMenuItem.Enabled = false;
			stopPracticeMenuItem.Enabled = false;

			// Multi-cell zooms need enough items. With one item all four are disabled. If the
			// count is at least two but below GridColCount (for example 3 items and 4 columns),
			// only the 1xC and Cx1 zooms are disabled. With 4 or more items none change. Items
			// disabled here are not re-enabled by this method.
			if( WatchList.Items.Count < 2 ) {
				zoom1x2MenuItem.Enabled = false;
				zoom2x1MenuItem.Enabled = false;
				zoom1xCMenuItem.Enabled = false;
				zoomCx1MenuItem.Enabled = false;
			} else {
				if( WatchList.Items.Count < BoardPlayer.GridColCount ) {
					zoom1xCMenuItem.Enabled = false;
					zoomCx1MenuItem.Enabled = false;
				}
			}

			// On failure the menus go back to the not-running state and the partly started session
			// is flushed and stopped before the message is shown.
			if( ! BoardPlayer.StartSession() ) {
				startCommMenuItem.Enabled = true;
				stopCommMenuItem.Enabled = false;
				trayStopCommMenuItem.Enabled = false;
				chartMenuItem.Enabled = false;
				intervalChangeButton.Enabled = false;

				BoardPlayer.FlushAndStop();

				System.Windows.Forms.MessageBox.Show( "通信に失敗しました" );

				return;
			} else {
				stopCommMenuItem.Enabled = true;
				trayStopCommMenuItem.Enabled = true;
				chartMenuItem.Enabled = true;
				intervalChangeButton.Enabled = true;
			}
		}

		/// <summary>
		/// UpdateMenuState runs first, and the explicit assignments after it take precedence, so
		/// the start command ends enabled here whatever the two flags say.
		/// </summary>
		public void StopRssCommunication( object sender, EventArgs e ) {	// RSSとの通信終了

			UpdateMenuState();

			startCommMenuItem.Enabled = true;
			stopCommMenuItem.Enabled = false;
			saveDataMenuItem.Enabled = true;
			trayStopCommMenuItem.Enabled = false;
			intervalChangeButton.Enabled = false;

			BoardPlayer.FlushAndStop();
		}

		/// <summary>
		/// The menu item's check mark is the state being toggled. The four arrangement items follow
		/// it. SplitterLocked is raised around the change and lowered after, as in the other split
		/// handlers.
		/// </summary>
		private void ToggleInfoPanel( object sender, EventArgs e ) {	// 情報パネルの表示切替

			if( ! showInfoPanelMenuItem.Checked ) {
				showInfoPanelMenuItem.Checked = true;

				sideBySideMenuItem.Enabled = true;
				stackedMenuItem.Enabled = true;
				infoPanelFirstMenuItem.Enabled = true;
				infoPanelSecondMenuItem.Enabled = true;

				SplitterHelper.SplitterLocked = true;

				SplitterHelper.SetSplitterEnabled( splitContainer, true );

				SplitterHelper.SplitterLocked = false;
			} else {
				showInfoPanelMenuItem.Checked = false;

				sideBySideMenuItem.Enabled = false;
				stackedMenuItem.Enabled = false;
				infoPanelFirstMenuItem.Enabled = false;
				infoPanelSecondMenuItem.Enabled = false;

				SplitterHelper.SplitterLocked = true;

				SplitterHelper.SetSplitterEnabled( splitContainer, false );

				SplitterHelper.SplitterLocked = false;
			}

			// When triggered from the submenu, the parent dropdown is closed. The IP button raises
			// the same handler without a dropdown.
			if( showInfoPanelMenuItem.IsOnDropDown ) {
				infoPanelMenuItem.HideDropDown();
			}
		}

		/// <summary>
		/// Same flip as ToggleColumn, but the column comes from the clicked item's Tag set in the
		/// constructor.
		/// </summary>
		private void OnColumnMenuItemClick( object sender, EventArgs e ) {
			if( sender is ToolStripMenuItem ) {
				ToolStripMenuItem tsmi = (ToolStripMenuItem) sender;
				DataGridViewColumn wrk = (DataGridViewColumn) tsmi.Tag;
				if( tsmi.Checked == false ) {
					wrk.Visible = true;
					tsmi.Checked = true;
				} else {
					wrk.Visible = false;
					tsmi.Checked = false;
				}

				SettingsWriter.OptionsSection.SetVisible( wrk.Name, wrk.Visible );
			}
		}

		/// <summary>
		/// Does nothing if side-by-side is already checked. After the orientation change, the split
		/// is set again from SplitterHelper's saved SplitRatio so the layout keeps its stored
		/// proportion.
		/// </summary>
		private void OnSideBySideClick( object sender, EventArgs e ) {	// 情報パネル左右に表示
			if( ! sideBySideMenuItem.Checked ) {
				SplitterHelper.SplitterLocked = true;
				splitContainer.SuspendLayout();

				sideBySideMenuItem.Checked = true;
				stackedMenuItem.Checked = false;
				SplitterHelper.SetOrientation( splitContainer, Orientation.Vertical );
				SplitterHelper.SetSplitRatio( splitContainer, ( SplitterHelper.SplitRatio ) );
				splitContainer.ResumeLayout( true );
				SplitterHelper.SplitterLocked = false;
			}
		}

		/// <summary>
		/// Mirror of OnSideBySideClick for the stacked layout.
		/// </summary>
		private void OnStackedClick( object sender, EventArgs e ) {	// 情報パネル上下に表示
			if( ! stackedMenuItem.Checked ) {
				SplitterHelper.SplitterLocked = true;
				splitContainer.SuspendLayout();

				stackedMenuItem.Checked = true;
				sideBySideMenuItem.Checked = false;
				SplitterHelper.SetOrientation( splitContainer, Orientation.Horizontal );
				SplitterHelper.SetSplitRatio( splitContainer, ( SplitterHelper.SplitRatio ) );
				splitContainer.ResumeLayout( true );
				SplitterHelper.SplitterLocked = false;
			}
		}

		/// <summary>
		/// The split ratio is captured before the panels are swapped. The browser and every overlay
		/// cell with its index label leave the current FirstPanel, and the size handler is
		/// unhooked. Attach reassigns the panels, and everything is added to the new FirstPanel
		/// with the handler rehooked. Cells are brought to front above the browser. Unhooking with
		/// a new delegate works because delegates with the same target and method compare equal.
		/// </summary>
		private void OnInfoPanelFirstClick( object sender, EventArgs e ) {	// 左上を情報パネル
			if( ! infoPanelFirstMenuItem.Checked ) {
				infoPanelFirstMenuItem.Checked = true;
				infoPanelSecondMenuItem.Checked = false;

				SplitterHelper.SplitterLocked = true;
				splitContainer.SuspendLayout();

				double pos = SplitterHelper.SplitRatio;

				SplitterHelper.FirstPanel.Controls.Remove( webBrowser );

				if( BoardPlayer.Items != null ) {
					foreach( CellOverlay bdh in BoardPlayer.Items ) {
						SplitterHelper.FirstPanel.Controls.Remove( bdh.IndexLabel );
						SplitterHelper.FirstPanel.Controls.Remove( bdh );
					}
				}
				SplitterHelper.FirstPanel.SizeChanged -= ( new EventHandler( OnBoardPanelSizeChanged ) );

				SplitterHelper.SecondPanel.Controls.Remove( rankingGrid );
				SplitterHelper.Attach( splitContainer, SplitterHelper.SplitPanelOrder.InfoPanelFirst );

				SplitterHelper.FirstPanel.SizeChanged += ( new EventHandler( OnBoardPanelSizeChanged ) );
				SplitterHelper.FirstPanel.Controls.Add( webBrowser );
				if( BoardPlayer.Items != null ) {
					foreach( CellOverlay bdh in BoardPlayer.Items ) {
						SplitterHelper.FirstPanel.Controls.Add( bdh.IndexLabel );
						SplitterHelper.FirstPanel.Controls.Add( bdh );
						bdh.BringToFront();
					}
				}

				SplitterHelper.SecondPanel.Controls.Add( rankingGrid );
				SplitterHelper.SetSplitRatio( splitContainer, pos );

				splitContainer.ResumeLayout( true );
				SplitterHelper.SplitterLocked = false;
			}
		}

		/// <summary>
		/// Same steps as OnInfoPanelFirstClick with the opposite panel order.
		/// </summary>
		private void OnInfoPanelSecondClick( object sender, EventArgs e ) {	// 右下を情報パネル
			if( ! infoPanelSecondMenuItem.Checked ) {
				infoPanelFirstMenuItem.Checked = false;
				infoPanelSecondMenuItem.Checked = true;

				SplitterHelper.SplitterLocked = true;
				splitContainer.SuspendLayout();

				double pos = SplitterHelper.SplitRatio;

				SplitterHelper.FirstPanel.Controls.Remove( webBrowser );
				if( BoardPlayer.Items != null ) {
					foreach( CellOverlay bdh in BoardPlayer.Items ) {
						SplitterHelper.FirstPanel.Controls.Remove( bdh.IndexLabel );
						SplitterHelper.FirstPanel.Controls.Remove( bdh );
					}
				}

				SplitterHelper.FirstPanel.SizeChanged -= ( new EventHandler( OnBoardPanelSizeChanged ) );
				SplitterHelper.SecondPanel.Controls.Remove( rankingGrid );
				SplitterHelper.Attach( splitContainer, SplitterHelper.SplitPanelOrder.InfoPanelSecond );
				SplitterHelper.FirstPanel.SizeChanged += ( new EventHandler( OnBoardPanelSizeChanged ) );
				SplitterHelper.FirstPanel.Controls.Add( webBrowser );
				if( BoardPlayer.Items != null ) {
					foreach( CellOverlay bdh in BoardPlayer.Items ) {
						SplitterHelper.FirstPanel.Controls.Add( bdh.IndexLabel );
						SplitterHelper.FirstPanel.Controls.Add( bdh );
						bdh.BringToFront();
					}
				}

				SplitterHelper.SecondPanel.Controls.Add( rankingGrid );
				SplitterHelper.SetSplitRatio( splitContainer, pos );

				splitContainer.ResumeLayout( true );
				SplitterHelper.SplitterLocked = false;
			}
		}

		/// <summary>
		/// Stores the ratio after every move so that later orientation or order changes reuse it.
		/// </summary>
		private void  OnSplitterMoved( object sender, SplitterEventArgs e ) {
			SplitterHelper.SaveSplitRatio( splitContainer );
		}

		private void OnOpacityClick( object sender, EventArgs e )
		{
			SetOpacity( (ToolStripMenuItem) sender );
		}

		/// <summary>
		/// Radio behaviour: the chosen item is checked and the other three cleared. For example,
		/// the 50% item gives Opacity 0.5. An item that is none of the four keeps opa at 1.0.
		/// </summary>
		private void SetOpacity( ToolStripMenuItem tsmi )
		{
			tsmi.Checked = true;
			double opa = 1.0;
			if( tsmi == opacity100MenuItem ) {
				opacity75MenuItem.Checked = false;
				opacity50MenuItem.Checked = false;
				opacity25MenuItem.Checked = false;
			} else if( tsmi == opacity75MenuItem ) {
				opacity100MenuItem.Checked = false;
				opacity50MenuItem.Checked = false;
				opacity25MenuItem.Checked = false;
				opa = 0.75;
			} else if( tsmi == opacity50MenuItem ) {
				opacity100MenuItem.Checked = false;
				opacity75MenuItem.Checked = false;
				opacity25MenuItem.Checked = false;
				opa = 0.5;
			} else if( tsmi == opacity25MenuItem ) {
				opacity100MenuItem.Checked = false;
				opacity75MenuItem.Checked = false;
				opacity50MenuItem.Checked = false;
				opa = 0.25;
			}
			Opacity = opa;
		}

		private void OnNavigatorClick( object sender, EventArgs e )
		{
			NavigatorForm g1 = new NavigatorForm();
			g1.StartPosition = FormStartPosition.CenterParent;
			g1.ShowDialog( (IWin32Window) this );
		}

		/// <summary>
		/// KeyPreview is on, so these keys reach the form before the focused control. Ctrl+D starts
		/// the session only when its menu item is enabled. Ctrl+PageDown and Ctrl+PageUp (Keys.Next
		/// and Keys.Prior) scroll the board vertically and return, so the plain PageDown/PageUp
		/// branch at the end does not also scroll horizontally.
		/// </summary>
		private void OnMainKeyDown( object sender, KeyEventArgs e ) {
			if( 0 != (e.Modifiers & Keys.Control) ) {
				if( e.KeyCode == Keys.O ) {
					OnOpenExcelClick( this, new EventArgs() );
				} else if( e.KeyCode == Keys.E ) {
					OnEditListClick( this, new EventArgs() );
				} else if( e.KeyCode == Keys.D && startCommMenuItem.Enabled )
				{
					StartRssCommunication( this, new EventArgs() );
				} else if( e.KeyCode == Keys.Next ) {
					if( webBrowser.Visible ) {
						BoardPlayer.ScrollVertical( true );
					}
					return;
				} else if( e.KeyCode == Keys.Prior ) {
					if( webBrowser.Visible ) {
						BoardPlayer.ScrollVertical( false );
					}
					return;
				}
			} else if( 0 != (e.Modifiers & Keys.Alt) ) {

				// Alt+F, Alt+E and Alt+R only select a menu entry; they do not run it.
				if( e.KeyCode == Keys.F ) {
					fileMenuItem.Select();
				} else if( e.KeyCode == Keys.E ) {
					settingsMenuItem.Select();
				} else if( e.KeyCode == Keys.R ) {
					startCommMenuItem.Select();
				}
			}

			// Without modifiers, or after the other Ctrl keys fall through, PageDown and PageUp
			// scroll the visible board horizontally.
			if( webBrowser.Visible ) {
				if( e.KeyCode == Keys.Next ) {
					BoardPlayer.ScrollHorizontal( true );
				} else if( e.KeyCode == Keys.Prior ) {
					BoardPlayer.ScrollHorizontal( false );
				}
			}
		}

		private void OnMainKeyUp( object sender, KeyEventArgs e )
		{

		}

		private void OnMainDeactivate( object sender, EventArgs e )
		{

		}

		private void OnMainLeave( object sender, EventArgs e )
		{
		}

		/// <summary>
		/// Tiles every cell in a near-square grid, with more columns than rows. For 10 cells, sqrt
		/// is about 3.16, so w1 = 4 columns and h1 = ceil(10/4) = 3 rows, and each tile is a
		/// quarter of the panel width by a third of its height. Cell 5 goes to column 5 % 4 = 1,
		/// row 5 / 4 = 1. The browser is hidden because the tiles cover the panel.
		/// </summary>
		private void ShowAllWide( object sender, EventArgs e ) {
			//
			// 表示形式（全てを表示）
			//
			double srq = Math.Sqrt( BoardPlayer.Items.Length );
			int w1 = (int) Math.Ceiling( srq );
			int h1 = (int) Math.Ceiling( (double) BoardPlayer.Items.Length / w1 );

			if( pagerPanel.IsOpen ) {
				pagerPanel.HideItems();
			}

			webBrowser.Visible = false;
			BoardPlayer.SuspendBoardLayout();


			showAllWideMenuItem.Checked = true;
			int ry1 = (int) ( SplitterHelper.FirstPanel.Height / h1 );
			int rx1 = (int) ( SplitterHelper.FirstPanel.Width / w1 );
			int rx2 = 0;
			foreach( CellOverlay bdh in BoardPlayer.Items ) {
				int iy1 = bdh.IndexLabel.Height;

				int x1 = ( rx2 ) % w1;
				int y1 = (int) ( ( rx2 ) / w1 );

				// Each tile's index label sits 2 pixels below the tile top. The cell sits under
				// the label and its height leaves room for the label plus 2 pixels, and 2 pixels
				// are also trimmed from the width as a gap.
				bdh.Location = new Point( x1 * rx1, y1 * ry1 + iy1 + 2 );
				bdh.Size = new Size( rx1 - 2, ry1 - iy1 - 2 );

				bdh.IndexLabel.BringToFront();
				bdh.BringToFront();
				bdh.IndexLabel.Location = new Point( x1 * rx1, y1 * ry1 + 2 );
				bdh.IndexLabel.Visible = true;
				bdh.SetRedraw( true );
				bdh.Visible = true;

				rx2++;
			}
			BoardPlayer.LayoutMode = Status.AllWide;
			standardViewMenuItem.Checked = false;
			showAllTallMenuItem.Checked = false;
			zoom1x1MenuItem.Checked = false;
			zoom1x2MenuItem.Checked = false;
			zoomCx1MenuItem.Checked = false;
			zoom2x1MenuItem.Checked = false;
			zoom1xCMenuItem.Checked = false;
		}

		/// <summary>
		/// Same tiling as ShowAllWide with the counts swapped: h1 becomes the column count and w1
		/// the row count. For 10 cells that gives 3 columns and 4 rows, each tile a third of the
		/// panel width by a quarter of its height, and cell 5 lands in column 2, row 1.
		/// </summary>
		private void ShowAllTall( object sender, EventArgs e ) {
			//
			// 表示形式（全てを表示）
			//
			double srq = Math.Sqrt( BoardPlayer.Items.Length );
			int w1 = (int) Math.Ceiling( srq );
			int h1 = (int) Math.Ceiling( (double) BoardPlayer.Items.Length / w1 );

			if( pagerPanel.IsOpen ) {
				pagerPanel.HideItems();
			}

			webBrowser.Visible = false;
			BoardPlayer.SuspendBoardLayout();

			showAllTallMenuItem.Checked = true;
			int ry1 = (int) ( SplitterHelper.FirstPanel.Height / w1 );
			int rx1 = (int) ( SplitterHelper.FirstPanel.Width / h1 );
			int rx2 = 0;
			foreach( CellOverlay bdh in BoardPlayer.Items ) {
				int iy1 = bdh.IndexLabel.Height;

				int x1 = ( rx2 ) % h1;
				int y1 = (int) ( ( rx2 ) / h1 );

				bdh.Location = new Point( x1 * rx1, y1 * ry1 + iy1 + 2 );
				bdh.Size = new Size( rx1 - 2, ry1 - iy1 - 2 );

				bdh.IndexLabel.BringToFront();
				bdh.BringToFront();
				bdh.IndexLabel.Location = new Point( x1 * rx1, y1 * ry1 + 2 );
				bdh.IndexLabel.Visible = true;
				bdh.SetRedraw( true );

				bdh.Visible = true;

				rx2++;
			}

			BoardPlayer.LayoutMode = Status.AllTall;

			standardViewMenuItem.Checked = false;
			showAllWideMenuItem.Checked = false;
			zoom1x1MenuItem.Checked = false;
			zoom1x2MenuItem.Checked = false;
			zoomCx1MenuItem.Checked = false;
			zoom2x1MenuItem.Checked = false;
			zoom1xCMenuItem.Checked = false;
		}

		/// <summary>
		/// Returns early if already standard. Each cell goes back to its anchor position and size
		/// over the browser and loses its index label. Only cells whose top-left lies inside the
		/// panel are made visible; the rest keep their current visibility.
		/// </summary>
		private void ShowStandard( object sender, EventArgs e ) {
			//
			// 表示形式（標準）
			//
			if( standardViewMenuItem.Checked ) { return; }

			standardViewMenuItem.Checked = true;

			if( pagerPanel.IsOpen ) {
				pagerPanel.HideItems();
			}

			BoardPlayer.SuspendBoardLayout();
			webBrowser.Visible = true;
			foreach( CellOverlay bdh in BoardPlayer.Items ) {
				bdh.IndexLabel.Visible = false;
				bdh.Location = bdh.AnchorPoint;
				bdh.Size = bdh.AnchorSize;
				bdh.BringToFront();

				if( bdh.Top >= 0 && bdh.Top <= SplitterHelper.FirstPanel.Height && bdh.Left >= 0 && bdh.Left <= SplitterHelper.FirstPanel.Width ) {
					bdh.Visible = true;
				}

				bdh.SetRedraw( true );
			}
			webBrowser.Visible = true;

			BoardPlayer.ResumeBoardLayout();

			BoardPlayer.LayoutMode = Status.Standard;

			showAllWideMenuItem.Checked = false;
			showAllTallMenuItem.Checked = false;
			zoom1x1MenuItem.Checked = false;
			zoom1x2MenuItem.Checked = false;
			zoomCx1MenuItem.Checked = false;
			zoom2x1MenuItem.Checked = false;
			zoom1xCMenuItem.Checked = false;
		}

		/// <summary>
		/// LayoutMode is set before ArrangeItems and stays set, so OnBoardPanelSizeChanged
		/// rearranges the cells on later resizes. Unlike ShowStandard there is no early return, so
		/// picking the checked zoom again rearranges again.
		/// </summary>
		private void Zoom1x1( object sender, EventArgs e ) {
			zoom1x1MenuItem.Checked = true;
			BoardPlayer.LayoutMode = Status.Zoom1x1;
			pagerPanel.ShowItems();
			BoardPlayer.ArrangeItems();

			standardViewMenuItem.Checked = false;
			showAllWideMenuItem.Checked = false;
			showAllTallMenuItem.Checked = false;
			zoom1x2MenuItem.Checked = false;
			zoomCx1MenuItem.Checked = false;
			zoom2x1MenuItem.Checked = false;
			zoom1xCMenuItem.Checked = false;
		}

		/// <summary>
		/// Same as Zoom1x1 with the 1x2 mode.
		/// </summary>
		private void Zoom1x2( object sender, EventArgs e ) {
			zoom1x2MenuItem.Checked = true;
			BoardPlayer.LayoutMode = Status.Zoom1x2;
			pagerPanel.ShowItems();
			BoardPlayer.ArrangeItems();

			standardViewMenuItem.Checked = false;
			showAllWideMenuItem.Checked = false;
			showAllTallMenuItem.Checked = false;
			zoom1x1MenuItem.Checked = false;
			zoomCx1MenuItem.Checked = false;
			zoom2x1MenuItem.Checked = false;
			zoom1xCMenuItem.Checked = false;
		}

		/// <summary>
		/// Same as Zoom1x1 with the 1xC mode; StartRssCommunication disables it when the list has
		/// fewer items than GridColCount.
		/// </summary>
		private void Zoom1xC( object sender, EventArgs e ) {
			zoom1xCMenuItem.Checked = true;
			BoardPlayer.LayoutMode = Status.Zoom1xC;
			pagerPanel.ShowItems();
			BoardPlayer.ArrangeItems();

			standardViewMenuItem.Checked = false;
			showAllWideMenuItem.Checked = false;
			showAllTallMenuItem.Checked = false;
			zoom1x1MenuItem.Checked = false;
			zoom1x2MenuItem.Checked = false;
			zoomCx1MenuItem.Checked = false;
			zoom2x1MenuItem.Checked = false;
		}

		/// <summary>
		/// Same as Zoom1x1 with the 2x1 mode.
		/// </summary>
		private void Zoom2x1( object sender, EventArgs e ) {
			zoom2x1MenuItem.Checked = true;
			BoardPlayer.LayoutMode = Status.Zoom2x1;
			pagerPanel.ShowItems();
			BoardPlayer.ArrangeItems();

			standardViewMenuItem.Checked = false;
			showAllWideMenuItem.Checked = false;
			showAllTallMenuItem.Checked = false;
			zoom1x1MenuItem.Checked = false;
			zoom1x2MenuItem.Checked = false;
			zoomCx1MenuItem.Checked = false;
			zoom1xCMenuItem.Checked = false;
		}

		/// <summary>
		/// Same as Zoom1x1 with the Cx1 mode.
		/// </summary>
		private void ZoomCx1( object sender, EventArgs e ) {
			zoomCx1MenuItem.Checked = true;
			BoardPlayer.LayoutMode = Status.ZoomCx1;
			pagerPanel.ShowItems();
			BoardPlayer.ArrangeItems();

			standardViewMenuItem.Checked = false;
			showAllWideMenuItem.Checked = false;
			showAllTallMenuItem.Checked = false;
			zoom1x1MenuItem.Checked = false;
			zoom1x2MenuItem.Checked = false;
			zoom2x1MenuItem.Checked = false;
			zoom1xCMenuItem.Checked = false;
		}

		/// <summary>
		/// The check mark is the state; it is flipped and passed to BoardPlayer.
		/// </summary>
		private void ToggleVolume( object sender, EventArgs e ) {

			if( ! volumeMenuItem.Checked ) {
				volumeMenuItem.Checked = true;
				BoardPlayer.SetFeedEnabled( true );
			} else {
				volumeMenuItem.Checked = false;
				BoardPlayer.SetFeedEnabled( false );
			}
		}

		/// <summary>
		/// With no indicator configured, the item cannot be turned on. If the saved config marks it
		/// enabled, it is unchecked and its channel turned off, then a message is shown. Otherwise
		/// the check mark flips and the first channel follows. Either way an open chart dropdown is
		/// closed.
		/// </summary>
		private void ToggleOscillator1( object sender, EventArgs e ) {
			if( ! SettingsWriter.MainConfig.Oscillators[0].HasIndicator ) {

				if( SettingsWriter.MainConfig.Oscillators[0].Enabled ) {
					oscillator1MenuItem.Checked = false;
					BoardPlayer.SetFirstChannel( false );
				}

				if( oscillator1MenuItem.IsOnDropDown ) {
					chartMenuItem.HideDropDown();
				}

				MessageBox.Show( "オシレータ１は設定されていません" );
				return;
			}

			if( ! oscillator1MenuItem.Checked ) {
				oscillator1MenuItem.Checked = true;
				BoardPlayer.SetFirstChannel( true );
			} else {
				oscillator1MenuItem.Checked = false;
				BoardPlayer.SetFirstChannel( false );
			}

			if( oscillator1MenuItem.IsOnDropDown ) {
				chartMenuItem.HideDropDown();
			}
		}

		/// <summary>
		/// Same as ToggleOscillator1 for the second oscillator and channel.
		/// </summary>
		private void  ToggleOscillator2( object sender, EventArgs e ) {
			if( ! SettingsWriter.MainConfig.Oscillators[1].HasIndicator ) {

				if( SettingsWriter.MainConfig.Oscillators[1].Enabled ) {
					oscillator2MenuItem.Checked = false;
					BoardPlayer.SetSecondChannel( false );
				}

				if( oscillator2MenuItem.IsOnDropDown ) {
					chartMenuItem.HideDropDown();
				}

				MessageBox.Show( "オシレータ２は設定されていません" );
				return;
			}

			if( ! oscillator2MenuItem.Checked ) {
				oscillator2MenuItem.Checked = true;
				BoardPlayer.SetSecondChannel( true );
			} else {
				oscillator2MenuItem.Checked = false;
				BoardPlayer.SetSecondChannel( false );
			}

			if( oscillator2MenuItem.IsOnDropDown ) {
				chartMenuItem.HideDropDown();
			}

		}

		/// <summary>
		/// Cycles 1 → 3 → 5 → 10 → 30 → 1 minutes. When half-day is checked no branch matches and
		/// the button does nothing.
		/// </summary>
		private void  CycleInterval( object sender, EventArgs e ) {
			if( interval1MenuItem.Checked ) {
				SetInterval3( sender, e );
			} else if( interval3MenuItem.Checked ) {
				SetInterval5( sender, e );
			} else if( interval5MenuItem.Checked ) {
				SetInterval10( sender, e );
			} else if( interval10MenuItem.Checked ) {
				SetInterval30( sender, e );
			} else if( interval30MenuItem.Checked ) {
				SetInterval1( sender, e );
			}
		}

		/// <summary>
		/// Returns if already selected. In Standard layout the board layout is suspended while
		/// every cell switches period. For each cell with a NextItem, the indicator values are
		/// written to the grid row with the same index, starting at FixedColumnCount. For example,
		/// with 3 fixed columns and 2 display indicators, row c1 gets columns 3 and 4. c1 also
		/// advances for cells without data, so rows stay aligned with cells.
		/// </summary>
		private void SetInterval1( object sender, EventArgs e ) {
			if( interval1MenuItem.Checked ) { return; }

			interval1MenuItem.Checked = true;

			if( BoardPlayer.LayoutMode == Status.Standard ) {
				BoardPlayer.SuspendBoardLayout();
				webBrowser.Visible = true;
			}

			int c1 = 0;
			foreach( CellOverlay bdh in BoardPlayer.Items ) {
				bdh.SetPeriod( Interval.Minute1 );

				BarRecord df1 = bdh.NextItem;
				if( df1 != null ) {
					Indicator[] df2 = App.Charts.AppContext.IndicatorSet.GetDisplayColumns();
					int h1 = SheetOutput.FixedColumnCount;
					foreach( Indicator df3 in df2 ) {
						double ds2 = df1.GetIndicatorValue( df3 );
						SheetOutput.SetCellValue( c1, h1++, ds2 );
					}
				}

				c1++;
			}

			if( BoardPlayer.LayoutMode == Status.Standard ) {
				webBrowser.Visible = true;
				BoardPlayer.ResumeBoardLayout();
			}

			// The other five interval items are cleared so exactly one stays checked.
			interval3MenuItem.Checked = false;
			interval5MenuItem.Checked = false;
			interval10MenuItem.Checked = false;
			interval30MenuItem.Checked = false;
			halfDayMenuItem.Checked = false;
		}

		/// <summary>
		/// Same as SetInterval1 with the 3-minute period.
		/// </summary>
		private void SetInterval3( object sender, EventArgs e ) {
			if( interval3MenuItem.Checked ) { return; }

			interval3MenuItem.Checked = true;

			if( BoardPlayer.LayoutMode == Status.Standard ) {
				BoardPlayer.SuspendBoardLayout();
				webBrowser.Visible = true;
			}

			int c1 = 0;
			foreach( CellOverlay bdh in BoardPlayer.Items ) {
				bdh.SetPeriod( Interval.Minute3 );

				BarRecord df1 = bdh.NextItem;
				if( df1 != null ) {
					Indicator[] df2 = App.Charts.AppContext.IndicatorSet.GetDisplayColumns();
					int h1 = SheetOutput.FixedColumnCount;
					foreach( Indicator df3 in df2 ) {
						double ds2 = df1.GetIndicatorValue( df3 );
						SheetOutput.SetCellValue( c1, h1++, ds2 );
					}
				}

				c1++;
			}

			if( BoardPlayer.LayoutMode == Status.Standard ) {
				webBrowser.Visible = true;
				BoardPlayer.ResumeBoardLayout();
			}

			interval1MenuItem.Checked = false;
			interval5MenuItem.Checked = false;
			interval10MenuItem.Checked = false;
			interval30MenuItem.Checked = false;
			halfDayMenuItem.Checked = false;
		}

		/// <summary>
		/// Same as SetInterval1 with the 5-minute period.
		/// </summary>
		private void SetInterval5( object sender, EventArgs e ) {
			if( interval5MenuItem.Checked ) { return; }

			interval5MenuItem.Checked = true;

			if( BoardPlayer.LayoutMode == Status.Standard ) {
				BoardPlayer.SuspendBoardLayout();
				webBrowser.Visible = true;
			}

			int c1 = 0;
			foreach( CellOverlay bdh in BoardPlayer.Items ) {
				bdh.SetPeriod( Interval.Minute5 );

				BarRecord df1 = bdh.NextItem;
				if( df1 != null ) {
					Indicator[] df2 = App.Charts.AppContext.IndicatorSet.GetDisplayColumns();
					int h1 = SheetOutput.FixedColumnCount;
					foreach( Indicator df3 in df2 ) {
						double ds2 = df1.GetIndicatorValue( df3 );
						SheetOutput.SetCellValue( c1, h1++, ds2 );
					}
				}

				c1++;
			}

			if( BoardPlayer.LayoutMode == Status.Standard ) {
				webBrowser.Visible = true;
				BoardPlayer.ResumeBoardLayout();
			}

			interval1MenuItem.Checked = false;
			interval3MenuItem.Checked = false;
			interval10MenuItem.Checked = false;
			interval30MenuItem.Checked = false;
			halfDayMenuItem.Checked = false;
		}

		/// <summary>
		/// Same as SetInterval1 with the 10-minute period.
		/// </summary>
		private void SetInterval10( object sender, EventArgs e ) {
			if( interval10MenuItem.Checked ) { return; }

			interval10MenuItem.Checked = true;

			if( BoardPlayer.LayoutMode == Status.Standard ) {
				BoardPlayer.SuspendBoardLayout();
				webBrowser.Visible = true;
			}

			int c1 = 0;
			foreach( CellOverlay bdh in BoardPlayer.Items ) {
				bdh.SetPeriod( Interval.Minute10 );

				BarRecord df1 = bdh.NextItem;
				if( df1 != null ) {
					Indicator[] df2 = App.Charts.AppContext.IndicatorSet.GetDisplayColumns();
					int h1 = SheetOutput.FixedColumnCount;
					foreach( Indicator df3 in df2 ) {
						double ds2 = df1.GetIndicatorValue( df3 );
						SheetOutput.SetCellValue( c1, h1++, ds2 );
					}
				}

				c1++;
			}

			if( BoardPlayer.LayoutMode == Status.Standard ) {
				webBrowser.Visible = true;
				BoardPlayer.ResumeBoardLayout();
			}

			interval1MenuItem.Checked = false;
			interval3MenuItem.Checked = false;
			interval5MenuItem.Checked = false;
			interval30MenuItem.Checked = false;
			halfDayMenuItem.Checked = false;
		}

		/// <summary>
		/// Same as SetInterval1 with the 30-minute period.
		/// </summary>
		private void SetInterval30( object sender, EventArgs e ) {
			if( interval30MenuItem.Checked ) { return; }

			interval30MenuItem.Checked = true;

			if( BoardPlayer.LayoutMode == Status.Standard ) {
				BoardPlayer.SuspendBoardLayout();
				webBrowser.Visible = true;
			}

			int c1 = 0;
			foreach( CellOverlay bdh in BoardPlayer.Items ) {
				bdh.SetPeriod( Interval.Minute30 );

				BarRecord df1 = bdh.NextItem;
				if( df1 != null ) {
					Indicator[] df2 = App.Charts.AppContext.IndicatorSet.GetDisplayColumns();
					int h1 = SheetOutput.FixedColumnCount;
					foreach( Indicator df3 in df2 ) {
						double ds2 = df1.GetIndicatorValue( df3 );
						SheetOutput.SetCellValue( c1, h1++, ds2 );
					}
				}

				c1++;
			}

			if( BoardPlayer.LayoutMode == Status.Standard ) {
				webBrowser.Visible = true;
				BoardPlayer.ResumeBoardLayout();
			}

			interval1MenuItem.Checked = false;
			interval3MenuItem.Checked = false;
			interval5MenuItem.Checked = false;
			interval10MenuItem.Checked = false;
			halfDayMenuItem.Checked = false;
		}

		/// <summary>
		/// Same as SetInterval1 with the half-day period. CycleInterval has no branch for this
		/// state.
		/// </summary>
		private void SetHalfDay( object sender, EventArgs e ) {
			if( halfDayMenuItem.Checked ) { return; }

			halfDayMenuItem.Checked = true;

			if( BoardPlayer.LayoutMode == Status.Standard ) {
				BoardPlayer.SuspendBoardLayout();
				webBrowser.Visible = true;
			}

			int c1 = 0;
			foreach( CellOverlay bdh in BoardPlayer.Items ) {
				bdh.SetPeriod( Interval.HalfDay );

				BarRecord df1 = bdh.NextItem;
				if( df1 != null ) {
					Indicator[] df2 = App.Charts.AppContext.IndicatorSet.GetDisplayColumns();
					int h1 = SheetOutput.FixedColumnCount;
					foreach( Indicator df3 in df2 ) {
						double ds2 = df1.GetIndicatorValue( df3 );
						SheetOutput.SetCellValue( c1, h1++, ds2 );
					}
				}

				c1++;
			}

			if( BoardPlayer.LayoutMode == Status.Standard ) {
				webBrowser.Visible = true;
				BoardPlayer.ResumeBoardLayout();
			}

			interval1MenuItem.Checked = false;
			interval3MenuItem.Checked = false;
			interval5MenuItem.Checked = false;
			interval10MenuItem.Checked = false;
			interval30MenuItem.Checked = false;
		}

		/// <summary>
		/// The menu's screen top-left is converted to grid coordinates, and the column whose
		/// displayed rectangle spans that X is stored for ToggleColumn. Columns not displayed give
		/// an empty rectangle and cannot match. If no column matches, the Tag keeps the column from
		/// an earlier opening.
		/// </summary>
		private void OnRankingMenuOpened( object sender, EventArgs e ) {
			// コンテキストメニュー表示直前にカーソルのある列を
			// 特定する

			Point wrk = rankingGrid.PointToClient( new Point( rankingContextMenu.Left, rankingContextMenu.Top ) );
			int cnt1 = rankingGrid.Columns.Count;
			for( int i1 = 0; i1 < cnt1; i1 ++ ) {
				Rectangle wrk2 = rankingGrid.GetColumnDisplayRectangle( i1, false );

				if( wrk2.Left <= wrk.X && wrk.X < wrk2.Left + wrk2.Width ) {
					hideColumnMenuItem.Tag = rankingGrid.Columns[ i1 ];
				}
			}
		}

		private void OnColumnWidthClick( object sender, EventArgs e ) {
			// 列幅の変更処理
			ColumnWidthDialog o1 = new ColumnWidthDialog();
			// Widths are limited to 1 through 200.
			o1.SetRange( 1, 200 );
			o1.StartPosition = FormStartPosition.CenterParent;
			if( o1.ShowDialog( this ) == DialogResult.OK ) {
				// With rows and a selection, every selected cell's column gets the new width,
				// assigned only when it differs so unchanged columns raise no width event.
				// Otherwise the column under the context menu is found the same way as in
				// OnRankingMenuOpened. Each change reaches OnColumnWidthChanged and is stored.
				if( rankingGrid.Rows.Count > 0 && rankingGrid.SelectedCells.Count > 0 ) {
					foreach( DataGridViewCell cell1 in rankingGrid.SelectedCells ) {
						if( rankingGrid.Columns[ cell1.ColumnIndex ].Width != o1.SelectedWidth ) {
							rankingGrid.Columns[ cell1.ColumnIndex ].Width = o1.SelectedWidth;
						}
					}
				} else {
					Point wrk = rankingGrid.PointToClient( new Point( rankingContextMenu.Left, rankingContextMenu.Top ) );
					int cnt1 = rankingGrid.Columns.Count;
					for( int i1 = 0; i1 < cnt1; i1 ++ ) {
						Rectangle wrk2 = rankingGrid.GetColumnDisplayRectangle( i1, false );

						if( wrk2.Left <= wrk.X && wrk.X < wrk2.Left + wrk2.Width ) {
							rankingGrid.Columns[ i1 ].Width = o1.SelectedWidth;
						}
					}
				}
			}
		}

		private void  OnPracticeLogClick( object sender, EventArgs e ) {
			SelectPracticeLog();
		}

		/// <summary>
		/// A chosen file is stored in the settings and true is returned. Cancel returns false and
		/// leaves the stored path unchanged. StartPractice checks the stored path afterwards rather
		/// than this result.
		/// </summary>
		private bool  SelectPracticeLog() {
			OpenFileDialog o1 = new OpenFileDialog();
			o1.CheckFileExists = true;
			o1.RestoreDirectory = true;
			o1.CheckPathExists = true;
			o1.Title = "ザラバ記録ファイルを指定する";
			o1.Filter = "ザラバ記録ファイル(*.esb)|*.esb";

			if( o1.ShowDialog() == DialogResult.OK ) {
				SettingsWriter.Options.PracticeLogFile = o1.FileName;
				return true;
			}
			return false;
		}

		/// <summary>
		/// An enabled Save item means live data not yet saved, so the user is offered a save first
		/// (Yes is the default). An empty log path prompts for a file once; if it is still empty,
		/// practice does not start.
		/// </summary>
		private void StartPractice( object sender, EventArgs e ) {
			// 練習モードの開始
			if( saveDataMenuItem.Enabled && DialogResult.Yes == MessageBox.Show( AppSettings.HintMessages.SaveBeforePracticePrompt, "警告", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1 ) ) {
				SaveMinuteData( sender, e );
			}

			if( SettingsWriter.Options.PracticeLogFile == "" ) {
				MessageBox.Show( "練習用のザラバ記録ファイルを指定してください。" );
				SelectPracticeLog();
			}

			if( SettingsWriter.Options.PracticeLogFile == "" ) {
				MessageBox.Show( "練習用のザラバ記録ファイルが無いため、実行できません。" );
				return;
			}

			// The live commands are disabled before the replay starts. If loading the log fails,
			// StopPractice restores the menus through UpdateMenuState.
			startPracticeMenuItem.Enabled = false;
			stopPracticeMenuItem.Enabled = true;
			startCommMenuItem.Enabled = false;
			stopCommMenuItem.Enabled = false;

			if( ! BoardPlayer.StartFromSource( SettingsWriter.Options.PracticeLogFile ) ) {
				MessageBox.Show( "練習用のザラバ記録ファイルの読み込みに失敗しました。" );
				StopPractice( sender, e );
				return;
			}
			practiceBar.InitializeState();
			practiceBar.Visible = true;

			chartMenuItem.Enabled = true;
			intervalChangeButton.Enabled = true;
		}

		#region 練習モード関連メソッド
		/// <summary>
		/// Public entry points that forward replay progress, speed, date and status to the practice
		/// bar.
		/// </summary>
		public void SetPracticeTicks( long tick, long msec )
		{
			practiceBar.UpdateTicks( tick, msec );
		}
		public void SetPracticeSpeed( double interval )
		{
			practiceBar.SetPosition( interval );
		}

		public int GetPracticeCount()
		{
			return practiceBar.TrackMaximum;
		}

		public void SetPracticeDate( DateTime dt )
		{
			practiceBar.StartClock( dt );
		}
		public void ResetPractice()
		{
			practiceBar.StopClock();
		}

		public void SetPracticeSymbol( string str )
		{
			practiceBar.SetStatusText( str );
		}

		public void SetPracticeAutoAdvance( bool flag )
		{
			practiceBar.SetPlayEnabled( flag );
		}

		public  void  SetPracticePaused( bool flag )
		{
			practiceBar.SetControlsEnabled( flag );
		}

		public void FinishPractice()
		{
			practiceBar.Halt();
		}
		#endregion

		/// <summary>
		/// Moving forward seeks to the new position; moving back calls RestartAt instead of SeekTo.
		/// </summary>
		private void OnValueIncreased( object sender, RateEventArgs e ) {
			BoardPlayer.SeekTo( e.Rate );
		}

		private void OnValueDecreased( object sender, RateEventArgs e ) {
			BoardPlayer.RestartAt( e.Rate );
		}

		/// <summary>
		/// The practice bar's play/pause picture: play resumes the replay, pause holds it.
		/// </summary>
		private void OnPlayStateChanged( object sender, FlagEventArgs e ) {
			if( e.Start ) {
				BoardPlayer.ResumeSession();
			} else {
				BoardPlayer.PauseSession();
			}
		}

		private void OnSpeedChanged( object sender, ValueEventArgs e ) {
			BoardPlayer.SetSpeed( e.Value );
		}

		/// <summary>
		/// UpdateMenuState re-enables the start commands according to boardLoaded and listReady.
		/// The chart menu stays enabled; only the interval button is switched off.
		/// </summary>
		public void StopPractice( object sender, EventArgs e )
		{
			UpdateMenuState();

			stopPracticeMenuItem.Enabled = false;
			intervalChangeButton.Enabled = false;
			practiceBar.Visible = false;

			BoardPlayer.FlushAndStop();
		}
	}
}
