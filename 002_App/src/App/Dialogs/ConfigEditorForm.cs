/*
 * Lets the user edit chart colours, font and candle settings, per-market and per-stock csv
 * file-name patterns, and a logging option, then writes them back through SettingsWriter.
 * ConfigEditor_Load copies the current values from MainConfig, SettingsSection and Options into
 * the controls and into the bb* working fields. The colour, font and candle-count handlers change
 * only those fields and the on-screen samples. buttonOK_Click checks the candle count, passes the
 * fields to MainConfig.ApplyValues, makes each open CellOverlay recalculate and redraw, and
 * rebuilds the stock entries from the list view. The pre-open candle combo and the SkipSave
 * checkbox write to MainConfig as soon as they change, so Cancel does not undo them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Text.RegularExpressions;

using App.Core;
using Modes;
using App.Import;

namespace App.Dialogs {
	/// <summary>
	/// 各種設定を行なうフォーム
	/// </summary>
	public partial class ConfigEditorForm : Form {
		#region コントロール
		/// <summary>
		/// Container for the three tooltips, which are created with it, so disposing it in Dispose
		/// also releases them.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button buttonText;
		private System.Windows.Forms.Button buttonBack;
		private System.Windows.Forms.Button buttonBull;
		private System.Windows.Forms.Button buttonBear;
		private System.Windows.Forms.Button buttonVolume;
		private System.Windows.Forms.Button buttonYAxis1;
		private System.Windows.Forms.Button buttonYAxis2;
		private System.Windows.Forms.Button buttonXAxis;
		private System.Windows.Forms.Label labelColorXAxis;
		private System.Windows.Forms.Label labelColorVolume;
		private System.Windows.Forms.Label labelColorYAxis2;
		private System.Windows.Forms.Label labelColorBear;
		private System.Windows.Forms.Label labelColorYAxis1;
		private System.Windows.Forms.Label labelColorBull;
		private System.Windows.Forms.Label labelColorBack;
		private System.Windows.Forms.Label labelTextSize;
		private System.Windows.Forms.Label labelTextName;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.TextBox textBoxCandleCount;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Label labelColorFree;
		private System.Windows.Forms.Label labelColorTrack;
		private System.Windows.Forms.Button buttonFree;
		private System.Windows.Forms.Button buttonTrack;
		private System.Windows.Forms.ComboBox comboBoxCS;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label labelTextColor;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Label labelVwap;
		private System.Windows.Forms.Label labelCntR;
		private System.Windows.Forms.Label labelVolR;
		private System.Windows.Forms.Button buttonVolR;
		private System.Windows.Forms.Button buttonCntR;
		private System.Windows.Forms.Button buttonVwap;
		private System.Windows.Forms.Panel panelFont;
		private System.Windows.Forms.Panel panelBackColor;
		private System.Windows.Forms.Panel panelChartOther;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.ComboBox comboBox1;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.CheckBox checkBox1;
		private System.Windows.Forms.TabControl tabMain;
		private System.Windows.Forms.TabPage tabChartBasic;
		private System.Windows.Forms.TabPage tabCSV;
		private System.Windows.Forms.Panel panelCSV;
		private System.Windows.Forms.TextBox textBox6;
		private System.Windows.Forms.TextBox textBox4;
		private System.Windows.Forms.TextBox textBox2;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox textBox7;
		private System.Windows.Forms.TextBox textBox5;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.TextBox textBox3;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.ListView listView1;
		private System.Windows.Forms.CheckBox checkBoxCSVTrans;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.CheckBox checkBoxCSV;
		private System.Windows.Forms.Button buttonCSVDelete;
		private System.Windows.Forms.Button buttonCSVAdd;
		private System.Windows.Forms.TextBox textBox8;
		private System.Windows.Forms.Label label16;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.Label label18;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.ToolTip toolTip2;
		private System.Windows.Forms.TabPage tabPageOther;
		private System.Windows.Forms.CheckBox checkBoxOtherLog;
		private System.Windows.Forms.ToolTip toolTip3;
		#endregion

		#region メンバ変数
		/// <summary>
		/// Sample labels in the same order as bbColors from index 1: the label at index i-1 shows
		/// bbColors[i], so index 0 is the background sample for bbColors[1].
		/// </summary>
		List<Label> colorSampleLabels = new List<Label>();
		/// <summary>
		/// Font name and size chosen for chart text. They start as the current MainConfig font and
		/// are held until OK passes them to ApplyValues.
		/// </summary>
		string bbFontName;
		float bbFontSize;
		/// <summary>
		/// Working copy of the 13 colours passed to ApplyValues, filled in ConfigEditor_Load in
		/// this order: 0 text, 1 background, 2 bear, 3 bull, 4 volume, 5 tracking line, 6 FLine, 7
		/// X axis, 8 Y axis, 9 second Y axis line, 10 volume rate, 11 count rate, 12 VWAP.
		/// </summary>
		Color[] bbColors = new Color[13];
		/// <summary>
		/// Last candle count that parsed as a positive integer. An invalid entry leaves the
		/// previous value here.
		/// </summary>
		int bbCandleCount;
		/// <summary>
		/// Minutes per candle. It is set only in the OK handler, from the combo, or from
		/// MainConfig.CandleSpan when nothing is selected.
		/// </summary>
		int bbMinutes;
		/// <summary>
		/// Last accepted text of each of the seven wildcard boxes, created in Load. textBox_Leave
		/// uses it to roll back an entry that has a refused character.
		/// </summary>
		Dictionary<TextBox, string> bbOldValuesSetting;
		/// <summary>
		/// One colour dialog shared by every colour button. Each handler reads SelectedColor only
		/// when ShowDialog returns OK.
		/// </summary>
		c.ColorPickerDialog bbColorDialog;
		#endregion

		#region コンストラクタ
		/// <summary>
		/// コンストラクター
		/// </summary>
		public ConfigEditorForm() {
			InitializeComponent();

			// Values are read from the settings in ConfigEditor_Load when the form loads, not in
			// the constructor.
			this.Load += new EventHandler(ConfigEditor_Load);
		}
		#endregion

		#region 破棄
		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region レイアウト
		/// <summary>
		/// Creates the controls and lays them out on three tabs (chart basics, csv search, other),
		/// with OK and Cancel below, then attaches the click, leave, key and label-edit handlers
		/// used further down. Cancel closes the form through its DialogResult property alone, while
		/// OK has a handler that sets DialogResult itself.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigEditorForm));
			this.buttonText = new System.Windows.Forms.Button();
			this.buttonBack = new System.Windows.Forms.Button();
			this.buttonBull = new System.Windows.Forms.Button();
			this.buttonBear = new System.Windows.Forms.Button();
			this.buttonVolume = new System.Windows.Forms.Button();
			this.buttonYAxis1 = new System.Windows.Forms.Button();
			this.buttonYAxis2 = new System.Windows.Forms.Button();
			this.buttonXAxis = new System.Windows.Forms.Button();
			this.button1 = new System.Windows.Forms.Button();
			this.labelTextColor = new System.Windows.Forms.Label();
			this.labelTextSize = new System.Windows.Forms.Label();
			this.labelTextName = new System.Windows.Forms.Label();
			this.labelColorFree = new System.Windows.Forms.Label();
			this.labelColorXAxis = new System.Windows.Forms.Label();
			this.labelColorVolume = new System.Windows.Forms.Label();
			this.labelColorTrack = new System.Windows.Forms.Label();
			this.labelColorYAxis2 = new System.Windows.Forms.Label();
			this.labelColorBear = new System.Windows.Forms.Label();
			this.labelColorYAxis1 = new System.Windows.Forms.Label();
			this.labelColorBull = new System.Windows.Forms.Label();
			this.labelColorBack = new System.Windows.Forms.Label();
			this.buttonFree = new System.Windows.Forms.Button();
			this.buttonTrack = new System.Windows.Forms.Button();
			this.comboBoxCS = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.textBoxCandleCount = new System.Windows.Forms.TextBox();
			this.label10 = new System.Windows.Forms.Label();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonVwap = new System.Windows.Forms.Button();
			this.buttonCntR = new System.Windows.Forms.Button();
			this.buttonVolR = new System.Windows.Forms.Button();
			this.labelVolR = new System.Windows.Forms.Label();
			this.labelCntR = new System.Windows.Forms.Label();
			this.labelVwap = new System.Windows.Forms.Label();
			this.panelFont = new System.Windows.Forms.Panel();
			this.panelBackColor = new System.Windows.Forms.Panel();
			this.panelChartOther = new System.Windows.Forms.Panel();
			this.comboBox1 = new System.Windows.Forms.ComboBox();
			this.label6 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.tabMain = new System.Windows.Forms.TabControl();
			this.tabChartBasic = new System.Windows.Forms.TabPage();
			this.tabCSV = new System.Windows.Forms.TabPage();
			this.label18 = new System.Windows.Forms.Label();
			this.checkBoxCSV = new System.Windows.Forms.CheckBox();
			this.panelCSV = new System.Windows.Forms.Panel();
			this.label17 = new System.Windows.Forms.Label();
			this.buttonCSVDelete = new System.Windows.Forms.Button();
			this.buttonCSVAdd = new System.Windows.Forms.Button();
			this.textBox8 = new System.Windows.Forms.TextBox();
			this.label16 = new System.Windows.Forms.Label();
			this.listView1 = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.checkBoxCSVTrans = new System.Windows.Forms.CheckBox();
			this.textBox6 = new System.Windows.Forms.TextBox();
			this.textBox4 = new System.Windows.Forms.TextBox();
			this.textBox2 = new System.Windows.Forms.TextBox();
			this.label14 = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.textBox7 = new System.Windows.Forms.TextBox();
			this.textBox5 = new System.Windows.Forms.TextBox();
			this.label15 = new System.Windows.Forms.Label();
			this.textBox3 = new System.Windows.Forms.TextBox();
			this.label13 = new System.Windows.Forms.Label();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.label9 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.toolTip2 = new System.Windows.Forms.ToolTip(this.components);
			this.tabPageOther = new System.Windows.Forms.TabPage();
			this.checkBoxOtherLog = new System.Windows.Forms.CheckBox();
			this.toolTip3 = new System.Windows.Forms.ToolTip(this.components);
			this.panelFont.SuspendLayout();
			this.panelBackColor.SuspendLayout();
			this.panelChartOther.SuspendLayout();
			this.tabMain.SuspendLayout();
			this.tabChartBasic.SuspendLayout();
			this.tabCSV.SuspendLayout();
			this.panelCSV.SuspendLayout();
			this.tabPageOther.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonText
			// 
			this.buttonText.Location = new System.Drawing.Point(20, 8);
			this.buttonText.Name = "buttonText";
			this.buttonText.Size = new System.Drawing.Size(100, 23);
			this.buttonText.TabIndex = 0;
			this.buttonText.Text = "文字のフォント";
			this.buttonText.UseVisualStyleBackColor = true;
			this.buttonText.Click += new System.EventHandler(this.buttonText_Click);
			// 
			// buttonBack
			// 
			this.buttonBack.Location = new System.Drawing.Point(20, 8);
			this.buttonBack.Name = "buttonBack";
			this.buttonBack.Size = new System.Drawing.Size(100, 23);
			this.buttonBack.TabIndex = 1;
			this.buttonBack.Text = "背景色";
			this.buttonBack.UseVisualStyleBackColor = true;
			this.buttonBack.Click += new System.EventHandler(this.buttonBack_Click);
			// 
			// buttonBull
			// 
			this.buttonBull.Location = new System.Drawing.Point(247, 8);
			this.buttonBull.Name = "buttonBull";
			this.buttonBull.Size = new System.Drawing.Size(100, 23);
			this.buttonBull.TabIndex = 7;
			this.buttonBull.Text = "陽線";
			this.buttonBull.UseVisualStyleBackColor = true;
			this.buttonBull.Click += new System.EventHandler(this.buttonBull_Click);
			// 
			// buttonBear
			// 
			this.buttonBear.Location = new System.Drawing.Point(247, 37);
			this.buttonBear.Name = "buttonBear";
			this.buttonBear.Size = new System.Drawing.Size(100, 23);
			this.buttonBear.TabIndex = 8;
			this.buttonBear.Text = "陰線";
			this.buttonBear.UseVisualStyleBackColor = true;
			this.buttonBear.Click += new System.EventHandler(this.buttonBear_Click);
			// 
			// buttonVolume
			// 
			this.buttonVolume.Location = new System.Drawing.Point(247, 66);
			this.buttonVolume.Name = "buttonVolume";
			this.buttonVolume.Size = new System.Drawing.Size(100, 23);
			this.buttonVolume.TabIndex = 9;
			this.buttonVolume.Text = "出来高";
			this.buttonVolume.UseVisualStyleBackColor = true;
			this.buttonVolume.Click += new System.EventHandler(this.buttonVolume_Click);
			// 
			// buttonYAxis1
			// 
			this.buttonYAxis1.Location = new System.Drawing.Point(20, 37);
			this.buttonYAxis1.Name = "buttonYAxis1";
			this.buttonYAxis1.Size = new System.Drawing.Size(100, 23);
			this.buttonYAxis1.TabIndex = 2;
			this.buttonYAxis1.Text = "Ｙ軸目盛";
			this.buttonYAxis1.UseVisualStyleBackColor = true;
			this.buttonYAxis1.Click += new System.EventHandler(this.buttonYAxis1_Click);
			// 
			// buttonYAxis2
			// 
			this.buttonYAxis2.Location = new System.Drawing.Point(20, 66);
			this.buttonYAxis2.Name = "buttonYAxis2";
			this.buttonYAxis2.Size = new System.Drawing.Size(100, 23);
			this.buttonYAxis2.TabIndex = 3;
			this.buttonYAxis2.Text = "前日終値線";
			this.buttonYAxis2.UseVisualStyleBackColor = true;
			this.buttonYAxis2.Click += new System.EventHandler(this.buttonYAxis2_Click);
			// 
			// buttonXAxis
			// 
			this.buttonXAxis.Location = new System.Drawing.Point(20, 95);
			this.buttonXAxis.Name = "buttonXAxis";
			this.buttonXAxis.Size = new System.Drawing.Size(100, 23);
			this.buttonXAxis.TabIndex = 4;
			this.buttonXAxis.Text = "X軸目盛";
			this.buttonXAxis.UseVisualStyleBackColor = true;
			this.buttonXAxis.Click += new System.EventHandler(this.buttonXAxis_Click);
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(275, 8);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(61, 23);
			this.button1.TabIndex = 0;
			this.button1.Text = "文字色";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// labelTextColor
			// 
			this.labelTextColor.BackColor = System.Drawing.SystemColors.Control;
			this.labelTextColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.labelTextColor.Location = new System.Drawing.Point(342, 9);
			this.labelTextColor.Name = "labelTextColor";
			this.labelTextColor.Size = new System.Drawing.Size(78, 20);
			this.labelTextColor.TabIndex = 1;
			this.labelTextColor.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelTextSize
			// 
			this.labelTextSize.BackColor = System.Drawing.SystemColors.Control;
			this.labelTextSize.Location = new System.Drawing.Point(207, 1);
			this.labelTextSize.Name = "labelTextSize";
			this.labelTextSize.Size = new System.Drawing.Size(47, 20);
			this.labelTextSize.TabIndex = 1;
			this.labelTextSize.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.labelTextSize.Visible = false;
			// 
			// labelTextName
			// 
			this.labelTextName.BackColor = System.Drawing.SystemColors.Control;
			this.labelTextName.Location = new System.Drawing.Point(127, 9);
			this.labelTextName.Name = "labelTextName";
			this.labelTextName.Size = new System.Drawing.Size(142, 20);
			this.labelTextName.TabIndex = 1;
			this.labelTextName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// labelColorFree
			// 
			this.labelColorFree.BackColor = System.Drawing.SystemColors.Control;
			this.labelColorFree.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.labelColorFree.Location = new System.Drawing.Point(126, 154);
			this.labelColorFree.Name = "labelColorFree";
			this.labelColorFree.Size = new System.Drawing.Size(80, 20);
			this.labelColorFree.TabIndex = 1;
			this.labelColorFree.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelColorXAxis
			// 
			this.labelColorXAxis.BackColor = System.Drawing.SystemColors.Control;
			this.labelColorXAxis.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.labelColorXAxis.Location = new System.Drawing.Point(126, 96);
			this.labelColorXAxis.Name = "labelColorXAxis";
			this.labelColorXAxis.Size = new System.Drawing.Size(80, 20);
			this.labelColorXAxis.TabIndex = 1;
			this.labelColorXAxis.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelColorVolume
			// 
			this.labelColorVolume.BackColor = System.Drawing.SystemColors.Control;
			this.labelColorVolume.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.labelColorVolume.Location = new System.Drawing.Point(353, 67);
			this.labelColorVolume.Name = "labelColorVolume";
			this.labelColorVolume.Size = new System.Drawing.Size(80, 20);
			this.labelColorVolume.TabIndex = 1;
			this.labelColorVolume.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelColorTrack
			// 
			this.labelColorTrack.BackColor = System.Drawing.SystemColors.Control;
			this.labelColorTrack.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.labelColorTrack.Location = new System.Drawing.Point(126, 125);
			this.labelColorTrack.Name = "labelColorTrack";
			this.labelColorTrack.Size = new System.Drawing.Size(80, 20);
			this.labelColorTrack.TabIndex = 1;
			this.labelColorTrack.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelColorYAxis2
			// 
			this.labelColorYAxis2.BackColor = System.Drawing.SystemColors.Control;
			this.labelColorYAxis2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.labelColorYAxis2.Location = new System.Drawing.Point(126, 67);
			this.labelColorYAxis2.Name = "labelColorYAxis2";
			this.labelColorYAxis2.Size = new System.Drawing.Size(80, 20);
			this.labelColorYAxis2.TabIndex = 1;
			this.labelColorYAxis2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelColorBear
			// 
			this.labelColorBear.BackColor = System.Drawing.SystemColors.Control;
			this.labelColorBear.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.labelColorBear.Location = new System.Drawing.Point(353, 38);
			this.labelColorBear.Name = "labelColorBear";
			this.labelColorBear.Size = new System.Drawing.Size(80, 20);
			this.labelColorBear.TabIndex = 1;
			this.labelColorBear.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelColorYAxis1
			// 
			this.labelColorYAxis1.BackColor = System.Drawing.SystemColors.Control;
			this.labelColorYAxis1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.labelColorYAxis1.Location = new System.Drawing.Point(126, 38);
			this.labelColorYAxis1.Name = "labelColorYAxis1";
			this.labelColorYAxis1.Size = new System.Drawing.Size(80, 20);
			this.labelColorYAxis1.TabIndex = 1;
			this.labelColorYAxis1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelColorBull
			// 
			this.labelColorBull.BackColor = System.Drawing.SystemColors.Control;
			this.labelColorBull.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.labelColorBull.Location = new System.Drawing.Point(353, 8);
			this.labelColorBull.Name = "labelColorBull";
			this.labelColorBull.Size = new System.Drawing.Size(80, 20);
			this.labelColorBull.TabIndex = 1;
			this.labelColorBull.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelColorBack
			// 
			this.labelColorBack.BackColor = System.Drawing.SystemColors.Control;
			this.labelColorBack.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.labelColorBack.Location = new System.Drawing.Point(126, 8);
			this.labelColorBack.Name = "labelColorBack";
			this.labelColorBack.Size = new System.Drawing.Size(80, 20);
			this.labelColorBack.TabIndex = 1;
			this.labelColorBack.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// buttonFree
			// 
			this.buttonFree.Location = new System.Drawing.Point(20, 153);
			this.buttonFree.Name = "buttonFree";
			this.buttonFree.Size = new System.Drawing.Size(100, 23);
			this.buttonFree.TabIndex = 6;
			this.buttonFree.Text = "自由直線";
			this.buttonFree.UseVisualStyleBackColor = true;
			this.buttonFree.Click += new System.EventHandler(this.buttonFree_Click);
			// 
			// buttonTrack
			// 
			this.buttonTrack.Location = new System.Drawing.Point(20, 124);
			this.buttonTrack.Name = "buttonTrack";
			this.buttonTrack.Size = new System.Drawing.Size(100, 23);
			this.buttonTrack.TabIndex = 5;
			this.buttonTrack.Text = "フォーカス線";
			this.buttonTrack.UseVisualStyleBackColor = true;
			this.buttonTrack.Click += new System.EventHandler(this.buttonTrack_Click);
			// 
			// comboBoxCS
			// 
			this.comboBoxCS.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxCS.FormatString = "N0";
			this.comboBoxCS.FormattingEnabled = true;
			this.comboBoxCS.Items.AddRange(new object[] {
				"1",
				"3",
				"5",
				"10",
				"30"});
			this.comboBoxCS.Location = new System.Drawing.Point(328, 9);
			this.comboBoxCS.Name = "comboBoxCS";
			this.comboBoxCS.Size = new System.Drawing.Size(76, 20);
			this.comboBoxCS.TabIndex = 11;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.BackColor = System.Drawing.Color.Transparent;
			this.label1.Location = new System.Drawing.Point(257, 13);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(65, 12);
			this.label1.TabIndex = 3;
			this.label1.Text = "間隔初期値";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.BackColor = System.Drawing.Color.Transparent;
			this.label2.Location = new System.Drawing.Point(410, 13);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(29, 12);
			this.label2.TabIndex = 3;
			this.label2.Text = "分足";
			// 
			// label11
			// 
			this.label11.AutoSize = true;
			this.label11.BackColor = System.Drawing.Color.Transparent;
			this.label11.Location = new System.Drawing.Point(231, 13);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(17, 12);
			this.label11.TabIndex = 3;
			this.label11.Text = "本";
			// 
			// textBoxCandleCount
			// 
			this.textBoxCandleCount.Font = new System.Drawing.Font("MS UI Gothic", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.textBoxCandleCount.Location = new System.Drawing.Point(167, 8);
			this.textBoxCandleCount.Name = "textBoxCandleCount";
			this.textBoxCandleCount.Size = new System.Drawing.Size(58, 22);
			this.textBoxCandleCount.TabIndex = 10;
			this.textBoxCandleCount.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.textBoxCandleCount.Leave += new System.EventHandler(this.textBoxCandleCount_Leave);
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.BackColor = System.Drawing.Color.Transparent;
			this.label10.Location = new System.Drawing.Point(8, 13);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(153, 12);
			this.label10.TabIndex = 1;
			this.label10.Text = "画面に表示する最大ローソク数";
			// 
			// buttonOK
			// 
			this.buttonOK.Location = new System.Drawing.Point(247, 416);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(100, 25);
			this.buttonOK.TabIndex = 12;
			this.buttonOK.Text = "OK (&1)";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(367, 416);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(100, 25);
			this.buttonCancel.TabIndex = 13;
			this.buttonCancel.Text = "Cancel (&2)";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// buttonVwap
			// 
			this.buttonVwap.Location = new System.Drawing.Point(247, 153);
			this.buttonVwap.Name = "buttonVwap";
			this.buttonVwap.Size = new System.Drawing.Size(100, 23);
			this.buttonVwap.TabIndex = 9;
			this.buttonVwap.Text = "VWAP";
			this.buttonVwap.UseVisualStyleBackColor = true;
			this.buttonVwap.Click += new System.EventHandler(this.buttonVwap_Click);
			// 
			// buttonCntR
			// 
			this.buttonCntR.Location = new System.Drawing.Point(247, 124);
			this.buttonCntR.Name = "buttonCntR";
			this.buttonCntR.Size = new System.Drawing.Size(100, 23);
			this.buttonCntR.TabIndex = 8;
			this.buttonCntR.Text = "件数比率";
			this.buttonCntR.UseVisualStyleBackColor = true;
			this.buttonCntR.Click += new System.EventHandler(this.buttonCntR_Click);
			// 
			// buttonVolR
			// 
			this.buttonVolR.Location = new System.Drawing.Point(247, 95);
			this.buttonVolR.Name = "buttonVolR";
			this.buttonVolR.Size = new System.Drawing.Size(100, 23);
			this.buttonVolR.TabIndex = 7;
			this.buttonVolR.Text = "出来高比率";
			this.buttonVolR.UseVisualStyleBackColor = true;
			this.buttonVolR.Click += new System.EventHandler(this.buttonVolR_Click);
			// 
			// labelVolR
			// 
			this.labelVolR.BackColor = System.Drawing.SystemColors.Control;
			this.labelVolR.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.labelVolR.Location = new System.Drawing.Point(353, 95);
			this.labelVolR.Name = "labelVolR";
			this.labelVolR.Size = new System.Drawing.Size(80, 20);
			this.labelVolR.TabIndex = 1;
			this.labelVolR.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelCntR
			// 
			this.labelCntR.BackColor = System.Drawing.SystemColors.Control;
			this.labelCntR.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.labelCntR.Location = new System.Drawing.Point(353, 125);
			this.labelCntR.Name = "labelCntR";
			this.labelCntR.Size = new System.Drawing.Size(80, 20);
			this.labelCntR.TabIndex = 1;
			this.labelCntR.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelVwap
			// 
			this.labelVwap.BackColor = System.Drawing.SystemColors.Control;
			this.labelVwap.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.labelVwap.Location = new System.Drawing.Point(353, 154);
			this.labelVwap.Name = "labelVwap";
			this.labelVwap.Size = new System.Drawing.Size(80, 20);
			this.labelVwap.TabIndex = 1;
			this.labelVwap.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// panelFont
			// 
			this.panelFont.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelFont.Controls.Add(this.button1);
			this.panelFont.Controls.Add(this.buttonText);
			this.panelFont.Controls.Add(this.labelTextName);
			this.panelFont.Controls.Add(this.labelTextColor);
			this.panelFont.Controls.Add(this.labelTextSize);
			this.panelFont.Location = new System.Drawing.Point(3, 19);
			this.panelFont.Name = "panelFont";
			this.panelFont.Padding = new System.Windows.Forms.Padding(5);
			this.panelFont.Size = new System.Drawing.Size(459, 40);
			this.panelFont.TabIndex = 14;
			// 
			// panelBackColor
			// 
			this.panelBackColor.BackColor = System.Drawing.Color.Black;
			this.panelBackColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelBackColor.Controls.Add(this.labelColorFree);
			this.panelBackColor.Controls.Add(this.buttonBack);
			this.panelBackColor.Controls.Add(this.labelColorXAxis);
			this.panelBackColor.Controls.Add(this.buttonYAxis1);
			this.panelBackColor.Controls.Add(this.labelVwap);
			this.panelBackColor.Controls.Add(this.buttonVolume);
			this.panelBackColor.Controls.Add(this.labelColorVolume);
			this.panelBackColor.Controls.Add(this.buttonYAxis2);
			this.panelBackColor.Controls.Add(this.labelColorTrack);
			this.panelBackColor.Controls.Add(this.buttonVwap);
			this.panelBackColor.Controls.Add(this.labelColorYAxis2);
			this.panelBackColor.Controls.Add(this.buttonTrack);
			this.panelBackColor.Controls.Add(this.labelCntR);
			this.panelBackColor.Controls.Add(this.buttonBear);
			this.panelBackColor.Controls.Add(this.labelColorBear);
			this.panelBackColor.Controls.Add(this.buttonXAxis);
			this.panelBackColor.Controls.Add(this.labelColorYAxis1);
			this.panelBackColor.Controls.Add(this.buttonCntR);
			this.panelBackColor.Controls.Add(this.labelVolR);
			this.panelBackColor.Controls.Add(this.buttonFree);
			this.panelBackColor.Controls.Add(this.labelColorBull);
			this.panelBackColor.Controls.Add(this.buttonBull);
			this.panelBackColor.Controls.Add(this.labelColorBack);
			this.panelBackColor.Controls.Add(this.buttonVolR);
			this.panelBackColor.Location = new System.Drawing.Point(3, 80);
			this.panelBackColor.Name = "panelBackColor";
			this.panelBackColor.Padding = new System.Windows.Forms.Padding(5);
			this.panelBackColor.Size = new System.Drawing.Size(459, 187);
			this.panelBackColor.TabIndex = 15;
			// 
			// panelChartOther
			// 
			this.panelChartOther.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelChartOther.Controls.Add(this.comboBox1);
			this.panelChartOther.Controls.Add(this.label6);
			this.panelChartOther.Controls.Add(this.comboBoxCS);
			this.panelChartOther.Controls.Add(this.label10);
			this.panelChartOther.Controls.Add(this.label1);
			this.panelChartOther.Controls.Add(this.textBoxCandleCount);
			this.panelChartOther.Controls.Add(this.label2);
			this.panelChartOther.Controls.Add(this.label11);
			this.panelChartOther.Location = new System.Drawing.Point(3, 288);
			this.panelChartOther.Name = "panelChartOther";
			this.panelChartOther.Padding = new System.Windows.Forms.Padding(5);
			this.panelChartOther.Size = new System.Drawing.Size(459, 69);
			this.panelChartOther.TabIndex = 15;
			// 
			// comboBox1
			// 
			this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox1.FormattingEnabled = true;
			this.comboBox1.Items.AddRange(new object[] {
				"する",
				"しない"});
			this.comboBox1.Location = new System.Drawing.Point(290, 39);
			this.comboBox1.Name = "comboBox1";
			this.comboBox1.Size = new System.Drawing.Size(76, 20);
			this.comboBox1.TabIndex = 13;
			this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(8, 42);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(276, 12);
			this.label6.TabIndex = 12;
			this.label6.Text = "寄り前ローソク足の取得/表示 (変更は再起動後に有効)";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(3, 3);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(41, 12);
			this.label3.TabIndex = 16;
			this.label3.Text = "テキスト";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(3, 65);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(109, 12);
			this.label4.TabIndex = 16;
			this.label4.Text = "各ライン、ローソクの色";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(1, 273);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(94, 12);
			this.label5.TabIndex = 16;
			this.label5.Text = "ローソクの足その他";
			// 
			// checkBox1
			// 
			this.checkBox1.AutoSize = true;
			this.checkBox1.Location = new System.Drawing.Point(3, 363);
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.Size = new System.Drawing.Size(187, 16);
			this.checkBox1.TabIndex = 17;
			this.checkBox1.Text = "初期化 (変更は再起動後に有効)";
			this.checkBox1.UseVisualStyleBackColor = true;
			this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
			// 
			// tabMain
			// 
			this.tabMain.Controls.Add(this.tabChartBasic);
			this.tabMain.Controls.Add(this.tabCSV);
			this.tabMain.Controls.Add(this.tabPageOther);
			this.tabMain.Location = new System.Drawing.Point(2, 2);
			this.tabMain.Name = "tabMain";
			this.tabMain.SelectedIndex = 0;
			this.tabMain.Size = new System.Drawing.Size(477, 412);
			this.tabMain.TabIndex = 18;
			// 
			// tabChartBasic
			// 
			this.tabChartBasic.Controls.Add(this.label3);
			this.tabChartBasic.Controls.Add(this.checkBox1);
			this.tabChartBasic.Controls.Add(this.panelFont);
			this.tabChartBasic.Controls.Add(this.label5);
			this.tabChartBasic.Controls.Add(this.panelBackColor);
			this.tabChartBasic.Controls.Add(this.label4);
			this.tabChartBasic.Controls.Add(this.panelChartOther);
			this.tabChartBasic.Location = new System.Drawing.Point(4, 21);
			this.tabChartBasic.Name = "tabChartBasic";
			this.tabChartBasic.Padding = new System.Windows.Forms.Padding(3);
			this.tabChartBasic.Size = new System.Drawing.Size(469, 387);
			this.tabChartBasic.TabIndex = 0;
			this.tabChartBasic.Text = "チャート(基本)";
			this.tabChartBasic.UseVisualStyleBackColor = true;
			// 
			// tabCSV
			// 
			this.tabCSV.Controls.Add(this.label18);
			this.tabCSV.Controls.Add(this.checkBoxCSV);
			this.tabCSV.Controls.Add(this.panelCSV);
			this.tabCSV.Location = new System.Drawing.Point(4, 21);
			this.tabCSV.Name = "tabCSV";
			this.tabCSV.Padding = new System.Windows.Forms.Padding(3);
			this.tabCSV.Size = new System.Drawing.Size(469, 387);
			this.tabCSV.TabIndex = 1;
			this.tabCSV.Text = "csvデータ関係";
			this.tabCSV.UseVisualStyleBackColor = true;
			// 
			// label18
			// 
			this.label18.Location = new System.Drawing.Point(7, 315);
			this.label18.Name = "label18";
			this.label18.Size = new System.Drawing.Size(454, 69);
			this.label18.TabIndex = 2;
			this.label18.Text = resources.GetString("label18.Text");
			// 
			// checkBoxCSV
			// 
			this.checkBoxCSV.AutoSize = true;
			this.checkBoxCSV.Location = new System.Drawing.Point(6, 6);
			this.checkBoxCSV.Name = "checkBoxCSV";
			this.checkBoxCSV.Size = new System.Drawing.Size(336, 16);
			this.checkBoxCSV.TabIndex = 1;
			this.checkBoxCSV.Text = "データマージに用いるcsvファイル名の検索条件を、独自に設定する";
			this.checkBoxCSV.UseVisualStyleBackColor = true;
			this.checkBoxCSV.CheckedChanged += new System.EventHandler(this.checkBoxCSV_CheckedChanged);
			// 
			// panelCSV
			// 
			this.panelCSV.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panelCSV.Controls.Add(this.label17);
			this.panelCSV.Controls.Add(this.buttonCSVDelete);
			this.panelCSV.Controls.Add(this.buttonCSVAdd);
			this.panelCSV.Controls.Add(this.textBox8);
			this.panelCSV.Controls.Add(this.label16);
			this.panelCSV.Controls.Add(this.listView1);
			this.panelCSV.Controls.Add(this.checkBoxCSVTrans);
			this.panelCSV.Controls.Add(this.textBox6);
			this.panelCSV.Controls.Add(this.textBox4);
			this.panelCSV.Controls.Add(this.textBox2);
			this.panelCSV.Controls.Add(this.label14);
			this.panelCSV.Controls.Add(this.label12);
			this.panelCSV.Controls.Add(this.label8);
			this.panelCSV.Controls.Add(this.textBox7);
			this.panelCSV.Controls.Add(this.textBox5);
			this.panelCSV.Controls.Add(this.label15);
			this.panelCSV.Controls.Add(this.textBox3);
			this.panelCSV.Controls.Add(this.label13);
			this.panelCSV.Controls.Add(this.textBox1);
			this.panelCSV.Controls.Add(this.label9);
			this.panelCSV.Controls.Add(this.label7);
			this.panelCSV.Location = new System.Drawing.Point(6, 22);
			this.panelCSV.Name = "panelCSV";
			this.panelCSV.Size = new System.Drawing.Size(454, 290);
			this.panelCSV.TabIndex = 0;
			// 
			// label17
			// 
			this.label17.AutoSize = true;
			this.label17.Location = new System.Drawing.Point(39, 225);
			this.label17.Name = "label17";
			this.label17.Size = new System.Drawing.Size(380, 24);
			this.label17.TabIndex = 7;
			this.label17.Text = "上のテキストボックスにコードを入力して追加した後、リストの「検索csvファイル名」\r\nの該当するアイテムを、ゆっくり2回クリックorF2キー押下をして編集して下さい。";
			// 
			// buttonCSVDelete
			// 
			this.buttonCSVDelete.Location = new System.Drawing.Point(325, 98);
			this.buttonCSVDelete.Name = "buttonCSVDelete";
			this.buttonCSVDelete.Size = new System.Drawing.Size(75, 23);
			this.buttonCSVDelete.TabIndex = 10;
			this.buttonCSVDelete.Text = "削除";
			this.buttonCSVDelete.UseVisualStyleBackColor = true;
			this.buttonCSVDelete.Click += new System.EventHandler(this.buttonCSVDelete_Click);
			// 
			// buttonCSVAdd
			// 
			this.buttonCSVAdd.Location = new System.Drawing.Point(248, 98);
			this.buttonCSVAdd.Name = "buttonCSVAdd";
			this.buttonCSVAdd.Size = new System.Drawing.Size(75, 23);
			this.buttonCSVAdd.TabIndex = 9;
			this.buttonCSVAdd.Text = "追加";
			this.buttonCSVAdd.UseVisualStyleBackColor = true;
			this.buttonCSVAdd.Click += new System.EventHandler(this.buttonCSVAdd_Click);
			// 
			// textBox8
			// 
			this.textBox8.Location = new System.Drawing.Point(142, 100);
			this.textBox8.Name = "textBox8";
			this.textBox8.Size = new System.Drawing.Size(100, 19);
			this.textBox8.TabIndex = 8;
			this.textBox8.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox8_KeyDown);
			// 
			// label16
			// 
			this.label16.AutoSize = true;
			this.label16.Location = new System.Drawing.Point(42, 103);
			this.label16.Name = "label16";
			this.label16.Size = new System.Drawing.Size(94, 12);
			this.label16.TabIndex = 4;
			this.label16.Text = "個別設定 > コード";
			// 
			// listView1
			// 
			this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.columnHeader1,
				this.columnHeader2,
				this.columnHeader3});
			this.listView1.LabelEdit = true;
			this.listView1.Location = new System.Drawing.Point(41, 125);
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(359, 97);
			this.listView1.TabIndex = 3;
			this.listView1.UseCompatibleStateImageBehavior = false;
			this.listView1.View = System.Windows.Forms.View.Details;
			this.listView1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listView1_KeyDown);
			this.listView1.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.listView1_AfterLabelEdit);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "検索csvファイル名";
			this.columnHeader1.Width = 150;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "コード";
			this.columnHeader2.Width = 80;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "銘柄名";
			this.columnHeader3.Width = 120;
			// 
			// checkBoxCSVTrans
			// 
			this.checkBoxCSVTrans.Location = new System.Drawing.Point(41, 261);
			this.checkBoxCSVTrans.Name = "checkBoxCSVTrans";
			this.checkBoxCSVTrans.Size = new System.Drawing.Size(362, 28);
			this.checkBoxCSVTrans.TabIndex = 11;
			this.checkBoxCSVTrans.Text = "優先市場のデータが見つからない場合、上記7市場の全てのファイル名規則から一番大きなサイズのファイルを探す";
			this.checkBoxCSVTrans.UseVisualStyleBackColor = true;
			// 
			// textBox6
			// 
			this.textBox6.Location = new System.Drawing.Point(288, 51);
			this.textBox6.Name = "textBox6";
			this.textBox6.Size = new System.Drawing.Size(112, 19);
			this.textBox6.TabIndex = 6;
			// 
			// textBox4
			// 
			this.textBox4.Location = new System.Drawing.Point(288, 27);
			this.textBox4.Name = "textBox4";
			this.textBox4.Size = new System.Drawing.Size(112, 19);
			this.textBox4.TabIndex = 4;
			// 
			// textBox2
			// 
			this.textBox2.Location = new System.Drawing.Point(288, 4);
			this.textBox2.Name = "textBox2";
			this.textBox2.Size = new System.Drawing.Size(112, 19);
			this.textBox2.TabIndex = 2;
			// 
			// label14
			// 
			this.label14.AutoSize = true;
			this.label14.Location = new System.Drawing.Point(233, 54);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(49, 12);
			this.label14.TabIndex = 0;
			this.label14.Text = "ヘラクレス";
			// 
			// label12
			// 
			this.label12.AutoSize = true;
			this.label12.Location = new System.Drawing.Point(233, 30);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(49, 12);
			this.label12.TabIndex = 0;
			this.label12.Text = "大証２部";
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(233, 7);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(49, 12);
			this.label8.TabIndex = 0;
			this.label8.Text = "東証２部";
			// 
			// textBox7
			// 
			this.textBox7.Location = new System.Drawing.Point(94, 75);
			this.textBox7.Name = "textBox7";
			this.textBox7.Size = new System.Drawing.Size(112, 19);
			this.textBox7.TabIndex = 7;
			// 
			// textBox5
			// 
			this.textBox5.Location = new System.Drawing.Point(94, 51);
			this.textBox5.Name = "textBox5";
			this.textBox5.Size = new System.Drawing.Size(112, 19);
			this.textBox5.TabIndex = 5;
			// 
			// label15
			// 
			this.label15.AutoSize = true;
			this.label15.Location = new System.Drawing.Point(39, 78);
			this.label15.Name = "label15";
			this.label15.Size = new System.Drawing.Size(44, 12);
			this.label15.TabIndex = 0;
			this.label15.Text = "マザーズ";
			// 
			// textBox3
			// 
			this.textBox3.Location = new System.Drawing.Point(94, 27);
			this.textBox3.Name = "textBox3";
			this.textBox3.Size = new System.Drawing.Size(112, 19);
			this.textBox3.TabIndex = 3;
			// 
			// label13
			// 
			this.label13.AutoSize = true;
			this.label13.Location = new System.Drawing.Point(39, 54);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(56, 12);
			this.label13.TabIndex = 0;
			this.label13.Text = "ジャスダック";
			// 
			// textBox1
			// 
			this.textBox1.Location = new System.Drawing.Point(94, 4);
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(112, 19);
			this.textBox1.TabIndex = 1;
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(39, 30);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(49, 12);
			this.label9.TabIndex = 0;
			this.label9.Text = "大証１部";
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(39, 7);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(49, 12);
			this.label7.TabIndex = 0;
			this.label7.Text = "東証１部";
			// 
			// toolTip1
			// 
			this.toolTip1.AutomaticDelay = 100;
			this.toolTip1.ShowAlways = true;
			// 
			// toolTip2
			// 
			this.toolTip2.AutomaticDelay = 100;
			// 
			// tabPageOther
			// 
			this.tabPageOther.Controls.Add(this.checkBoxOtherLog);
			this.tabPageOther.Location = new System.Drawing.Point(4, 21);
			this.tabPageOther.Name = "tabPageOther";
			this.tabPageOther.Padding = new System.Windows.Forms.Padding(3);
			this.tabPageOther.Size = new System.Drawing.Size(469, 387);
			this.tabPageOther.TabIndex = 2;
			this.tabPageOther.Text = "その他全般";
			this.tabPageOther.UseVisualStyleBackColor = true;
			// 
			// checkBoxOtherLog
			// 
			this.checkBoxOtherLog.AutoSize = true;
			this.checkBoxOtherLog.Location = new System.Drawing.Point(18, 24);
			this.checkBoxOtherLog.Name = "checkBoxOtherLog";
			this.checkBoxOtherLog.Size = new System.Drawing.Size(413, 16);
			this.checkBoxOtherLog.TabIndex = 0;
			this.checkBoxOtherLog.Text = "ザラバ情報（リアルタイム株価情報）の記録ファイル(練習用ログファイル)を作成する。";
			this.checkBoxOtherLog.UseVisualStyleBackColor = true;
			// 
			// toolTip3
			// 
			this.toolTip3.AutomaticDelay = 100;
			// 
			// ConfigEditorForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(479, 447);
			this.Controls.Add(this.tabMain);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "ConfigEditor";
			this.Text = "各種設定 - EasyStock";
			this.panelFont.ResumeLayout(false);
			this.panelBackColor.ResumeLayout(false);
			this.panelChartOther.ResumeLayout(false);
			this.panelChartOther.PerformLayout();
			this.tabMain.ResumeLayout(false);
			this.tabChartBasic.ResumeLayout(false);
			this.tabChartBasic.PerformLayout();
			this.tabCSV.ResumeLayout(false);
			this.tabCSV.PerformLayout();
			this.panelCSV.ResumeLayout(false);
			this.panelCSV.PerformLayout();
			this.tabPageOther.ResumeLayout(false);
			this.tabPageOther.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion

		#region イベントハンドラ(設定フォーム)
		/// <summary>
		/// 本フォームが表示された直後のイベント
		/// </summary>
		private void ConfigEditor_Load(object sender, EventArgs e) {
			// カラーダイアログ
			bbColorDialog = new c.ColorPickerDialog();
			// CenterParent applies because every handler shows the dialog with this form as owner.
			bbColorDialog.StartPosition = FormStartPosition.CenterParent;
			// Each slot starts as a default Color, and all 13 are replaced by the settings values
			// that follow.
			for (int i = 0; i < 13; i++) {
				bbColors[i] = new Color();
			}
			bbColors[0] = SettingsWriter.MainConfig.FontColorSetting.Color;
			bbColors[1] = SettingsWriter.MainConfig.BackColorSetting.Color;
			bbColors[2] = SettingsWriter.MainConfig.BearColorSetting.Color;
			bbColors[3] = SettingsWriter.MainConfig.BullColorSetting.Color;
			bbColors[4] = SettingsWriter.MainConfig.VolumeColorSetting.Color;
			bbColors[5] = SettingsWriter.MainConfig.TrackingLine.Color;
			bbColors[6] = SettingsWriter.MainConfig.FLineColor;
			bbColors[7] = SettingsWriter.MainConfig.AxisXLine.Color;
			bbColors[8] = SettingsWriter.MainConfig.AxisYLine.Color;
			bbColors[9] = SettingsWriter.MainConfig.AxisY2Line.Color;
			bbColors[10] = SettingsWriter.MainConfig.VolumeRateLine.Color;
			bbColors[11] = SettingsWriter.MainConfig.CountRateLine.Color;
			bbColors[12] = SettingsWriter.MainConfig.VwapLine.Color;
				
			// Added in bbColors order from index 1, so the loop below can pair label i-1 with
			// colour i.
			colorSampleLabels.Add(labelColorBack);
			colorSampleLabels.Add(labelColorBear);
			colorSampleLabels.Add(labelColorBull);
			colorSampleLabels.Add(labelColorVolume);
			colorSampleLabels.Add(labelColorTrack);
			colorSampleLabels.Add(labelColorFree);
			colorSampleLabels.Add(labelColorXAxis);
			colorSampleLabels.Add(labelColorYAxis1);
			colorSampleLabels.Add(labelColorYAxis2);
			colorSampleLabels.Add(labelVolR);
			colorSampleLabels.Add(labelCntR);
			colorSampleLabels.Add(labelVwap);

			// 文字色を設定
			labelTextColor.BackColor = bbColors[0];
			// For a colour without a known name, Color.Name is the ARGB value in hex, and that hex
			// string is what the sample shows.
			labelTextColor.Text = bbColors[0].Name;

			// カラーを設定
			for (int i = 1; i < 13; i++) {
				// Each sample is painted in its own colour, with its name drawn in the text colour
				// and chart font, as a preview of chart text on that colour.
				colorSampleLabels[i - 1].BackColor = bbColors[i];
				colorSampleLabels[i - 1].ForeColor = bbColors[0];
				colorSampleLabels[i - 1].Font = SettingsWriter.MainConfig.Font;
				colorSampleLabels[i - 1].Text = bbColors[i].Name;
			}

			// パネルの背景色（本体背景色）
			panelBackColor.BackColor = bbColors[1];

			// フォントサンプルを設定
			labelTextName.Text = string.Format("{0} : {1}pt", SettingsWriter.MainConfig.Font.Name, SettingsWriter.MainConfig.Font.SizeInPoints);
			// labelTextSize is created hidden. Its text and Tag follow the font size together with
			// labelTextName.
			labelTextSize.Text = string.Format("{0} pt", SettingsWriter.MainConfig.Font.SizeInPoints);
			labelTextSize.Tag = SettingsWriter.MainConfig.Font.SizeInPoints;

			// Seeding these means OK with no font change re-applies the current font.
			this.bbFontName = SettingsWriter.MainConfig.Font.Name;
			this.bbFontSize = SettingsWriter.MainConfig.Font.SizeInPoints;

			// ローソク足の本数など
			textBoxCandleCount.Text = SettingsWriter.MainConfig.CandleCount.ToString();
			// Seeded from settings, so OK keeps the stored count when the box is left as it is.
			this.bbCandleCount = SettingsWriter.MainConfig.CandleCount;

			// 分足を求める comboBoxCS
			for (int i = 0; i < comboBoxCS.Items.Count; i++) {
				// Matches on the string form because the combo items are strings
				// ("1","3","5","10","30"). If the stored minutes is not among them, nothing is
				// selected and SelectedIndex stays -1; the OK handler then keeps the stored minutes.
				if (object.Equals(SettingsWriter.MainConfig.CandleSpan.ToString(), comboBoxCS.Items[i])) {
					comboBoxCS.SelectedIndex = i;
					break;
				}
			}

			// 寄り前ローソク値の収集
			if (!SettingsWriter.MainConfig.WithPreStart) {
				// Index 1 is the "しない" item and index 0 is "する". Setting SelectedIndex raises
				// comboBox1_SelectedIndexChanged, which writes the same value back to
				// WithPreStart.
				comboBox1.SelectedIndex = 1;
			} else {
				comboBox1.SelectedIndex = 0;
			}

			// 初期化
			checkBox1.Checked = SettingsWriter.MainConfig.SkipSave;

			// ファイル検索条件設定
			listView1.Items.Clear();

			// 個別パスを使うか
			panelCSV.Enabled = SettingsWriter.SettingsSection.UseCustomSearchPath;

			// When the value changes, setting Checked raises checkBoxCSV_CheckedChanged, which
			// sets panelCSV.Enabled to match the line above.
			checkBoxCSV.Checked = SettingsWriter.SettingsSection.UseCustomSearchPath;

			checkBoxCSVTrans.Checked = SettingsWriter.SettingsSection.SearchAllMarkets;

			// A new dictionary is created on each load, so the Add calls below never meet an
			// existing key.
			bbOldValuesSetting = new Dictionary<TextBox, string>();

			// パス設定
			textBox1.Text = SettingsWriter.SettingsSection.Tse1Wildcard;
			// Odd-numbered boxes sit in the left column and even-numbered ones in the right, so
			// the box-to-market pairing is not in sequence. buttonOK_Click writes them back with
			// the same pairing.
			textBox3.Text = SettingsWriter.SettingsSection.Ose1Wildcard;
			textBox5.Text = SettingsWriter.SettingsSection.JasdaqWildcard;
			textBox2.Text = SettingsWriter.SettingsSection.Tse2Wildcard;
			textBox4.Text = SettingsWriter.SettingsSection.Ose2Wildcard;
			textBox6.Text = SettingsWriter.SettingsSection.HerculesWildcard;
			textBox7.Text = SettingsWriter.SettingsSection.MothersWildcard;

			bbOldValuesSetting.Add(textBox1, textBox1.Text);
			bbOldValuesSetting.Add(textBox2, textBox2.Text);
			bbOldValuesSetting.Add(textBox3, textBox3.Text);
			bbOldValuesSetting.Add(textBox4, textBox4.Text);
			bbOldValuesSetting.Add(textBox5, textBox5.Text);
			bbOldValuesSetting.Add(textBox6, textBox6.Text);
			bbOldValuesSetting.Add(textBox7, textBox7.Text);

			// Only the seven wildcard boxes get the leave check and this hint. textBox8 and the
			// list are not keys of the dictionary.
			foreach (TextBox tb in bbOldValuesSetting.Keys) {
				tb.Leave += new EventHandler(textBox_Leave);
				toolTip1.SetToolTip(tb, AppSettings.HintMessages.StockCodeWildcardHelp);
			}

			toolTip1.SetToolTip(textBox8, AppSettings.HintMessages.CodeInputHelp);

			string[] values;

			// Builds one row per stored entry: column 0 holds the file pattern, column 1 the code
			// as four digits plus the market, column 2 the name. For example, key 123 with market
			// M shows "0123(M)".
			foreach (int key in SettingsWriter.SettingsSection.StockEntries.Keys) {
				values = new string[3];

				values[1] = key.ToString("D4") + "(" + SettingsWriter.SettingsSection.StockEntries[key].Market + ")";

				values[2] = SettingsWriter.SettingsSection.StockEntries[key].Name;

				ListViewItem lvi = new ListViewItem(values);

				// The item Name is set to the code here, as the add handler sets it to the typed
				// code text. ContainsKey looks items up by Name, so duplicate detection also
				// covers loaded entries.
				lvi.Name = key.ToString();

				// Sub-item 0 is the item's own text, which is the column the user edits in place.
				lvi.SubItems[0].Text = SettingsWriter.SettingsSection.StockEntries[key].FileWildcard;

				// The entry object rides on the Tag. OK reads it back and writes the edited
				// pattern into it.
				lvi.Tag = SettingsWriter.SettingsSection.StockEntries[key];

				listView1.Items.Add(lvi);
			}

			checkBoxOtherLog.Checked = SettingsWriter.Options.WritePracticeLog;
			// Like every control in this form, the log option is saved only if OK is pressed.
			toolTip3.SetToolTip(checkBoxOtherLog, AppSettings.HintMessages.PracticeLogHelp);
		}
		#endregion

		#region コントロールイベント いろいろ
		/// <summary>
		/// 「文字のフォント」ボタンクリック時、フォント選択を行
		/// </summary>
		private void buttonText_Click(object sender, EventArgs e) {
			// fDlg.Font is not set first. If the dialog is cancelled, neither the fields nor the
			// samples change.
			FontDialog fDlg = new FontDialog();

			if (fDlg.ShowDialog(this) == DialogResult.OK) {
				labelTextName.Text = string.Format("{0} : {1}pt", fDlg.Font.Name, fDlg.Font.SizeInPoints);
				labelTextSize.Text = string.Format("{0} pt", fDlg.Font.SizeInPoints);
				labelTextSize.Tag = fDlg.Font.SizeInPoints;

				// Only the name and size are stored for ApplyValues. The samples below get the
				// full dialog font.
				this.bbFontName = fDlg.Font.Name;
				this.bbFontSize = fDlg.Font.SizeInPoints;

				foreach (Label lb in colorSampleLabels) {
					lb.Font = fDlg.Font;
				}
			}
		}

		/// <summary>
		/// 「文字色」ボタンクリック時、色選択を行
		/// </summary>
		private void button1_Click(object sender, EventArgs e) {
			// Text colour: updates the swatch and the name text of every sample, then stores it in
			// slot 0.
			if (bbColorDialog.ShowDialog(this) == DialogResult.OK) {
				labelTextColor.BackColor = bbColorDialog.SelectedColor;
				labelTextColor.Text = bbColorDialog.SelectedColor.Name;
				// The colour samples draw their names in the text colour (see ConfigEditor_Load).
				foreach (Label lb in colorSampleLabels) {
					lb.ForeColor = bbColorDialog.SelectedColor;
				}

				bbColors[0] = bbColorDialog.SelectedColor;
			}
		}

		/// <summary>
		/// 「背景色」ボタンクリック時、色選択を行
		/// </summary>
		private void buttonBack_Click(object sender, EventArgs e) {
			if (bbColorDialog.ShowDialog(this) == DialogResult.OK) {
				labelColorBack.BackColor = bbColorDialog.SelectedColor;
				// The panel behind all the samples previews the chart background.
				panelBackColor.BackColor = bbColorDialog.SelectedColor;
				labelColorBack.Text = bbColorDialog.SelectedColor.Name;

				bbColors[1] = bbColorDialog.SelectedColor;
			}
		}

		/// <summary>
		/// 「Ｙ軸目盛」ボタンクリック時、色選択を行
		/// </summary>
		private void buttonYAxis1_Click(object sender, EventArgs e) {
			// Each colour handler below follows the same steps: update the sample, then store the
			// colour in the bbColors slot that Load filled from the matching setting. Here that is
			// slot 8, from AxisYLine.
			if (bbColorDialog.ShowDialog(this) == DialogResult.OK) {
				labelColorYAxis1.BackColor = bbColorDialog.SelectedColor;
				labelColorYAxis1.Text = bbColorDialog.SelectedColor.Name;

				bbColors[8] = bbColorDialog.SelectedColor;
			}
		}

		/// <summary>
		/// 「前日終値線」ボタンクリック時、色選択を行
		/// </summary>
		private void buttonYAxis2_Click(object sender, EventArgs e) {
			if (bbColorDialog.ShowDialog(this) == DialogResult.OK) {
				labelColorYAxis2.BackColor = bbColorDialog.SelectedColor;
				labelColorYAxis2.Text = bbColorDialog.SelectedColor.Name;

				// Slot 9, loaded from AxisY2Line.
				bbColors[9] = bbColorDialog.SelectedColor;
			}
		}

		/// <summary>
		/// 「Ｘ軸目盛」ボタンクリック時、色選択を行
		/// </summary>
		private void buttonXAxis_Click(object sender, EventArgs e) {
			if (bbColorDialog.ShowDialog(this) == DialogResult.OK) {
				labelColorXAxis.BackColor = bbColorDialog.SelectedColor;
				labelColorXAxis.Text = bbColorDialog.SelectedColor.Name;

				// Slot 7, loaded from AxisXLine.
				bbColors[7] = bbColorDialog.SelectedColor;
			}
		}

		/// <summary>
		/// 「フォーカス線」ボタンクリック時、色選択を行
		/// </summary>
		private void buttonTrack_Click(object sender, EventArgs e) {
			if (bbColorDialog.ShowDialog(this) == DialogResult.OK) {
				labelColorTrack.BackColor = bbColorDialog.SelectedColor;
				labelColorTrack.Text = bbColorDialog.SelectedColor.Name;

				// Slot 5, loaded from TrackingLine.
				bbColors[5] = bbColorDialog.SelectedColor;
			}
		}

		/// <summary>
		/// 「自由直線」ボタンクリック時、色選択を行
		/// </summary>
		private void buttonFree_Click(object sender, EventArgs e) {
			if (bbColorDialog.ShowDialog(this) == DialogResult.OK) {
				labelColorFree.BackColor = bbColorDialog.SelectedColor;
				labelColorFree.Text = bbColorDialog.SelectedColor.Name;

				// Slot 6, loaded from FLineColor.
				bbColors[6] = bbColorDialog.SelectedColor;
			}
		}

		/// <summary>
		/// 「陽線」ボタンクリック時、色選択を行
		/// </summary>
		private void buttonBull_Click(object sender, EventArgs e) {
			if (bbColorDialog.ShowDialog(this) == DialogResult.OK) {
				labelColorBull.BackColor = bbColorDialog.SelectedColor;
				labelColorBull.Text = bbColorDialog.SelectedColor.Name;

				// Slot 3, loaded from BullColorSetting.
				bbColors[3] = bbColorDialog.SelectedColor;
			}
		}

		/// <summary>
		/// 「陰線」ボタンクリック時、色選択を行
		/// </summary>
		private void buttonBear_Click(object sender, EventArgs e) {
			if (bbColorDialog.ShowDialog(this) == DialogResult.OK) {
				labelColorBear.BackColor = bbColorDialog.SelectedColor;
				labelColorBear.Text = bbColorDialog.SelectedColor.Name;

				// Slot 2, loaded from BearColorSetting.
				bbColors[2] = bbColorDialog.SelectedColor;
			}
		}

		/// <summary>
		/// 「出来高」ボタンクリック時、色選択を行
		/// </summary>
		private void buttonVolume_Click(object sender, EventArgs e) {
			if (bbColorDialog.ShowDialog(this) == DialogResult.OK) {
				labelColorVolume.BackColor = bbColorDialog.SelectedColor;
				labelColorVolume.Text = bbColorDialog.SelectedColor.Name;

				// Slot 4, loaded from VolumeColorSetting.
				bbColors[4] = bbColorDialog.SelectedColor;
			}
		}

		/// <summary>
		/// 「VWAP」ボタンクリック時、色選択を行
		///</summary>
		private void buttonVwap_Click(object sender, EventArgs e) {
			if (bbColorDialog.ShowDialog(this) == DialogResult.OK) {
				labelVwap.BackColor = bbColorDialog.SelectedColor;
				labelVwap.Text = bbColorDialog.SelectedColor.Name;

				// Slot 12, loaded from VwapLine.
				bbColors[12] = bbColorDialog.SelectedColor;
			}
		}

		/// <summary>
		/// 「出来高比率」ボタンクリック時、色選択を行う
		///</summary>
		private void buttonVolR_Click(object sender, EventArgs e) {
			if (bbColorDialog.ShowDialog(this) == DialogResult.OK) {
				labelVolR.BackColor = bbColorDialog.SelectedColor;
				labelVolR.Text = bbColorDialog.SelectedColor.Name;

				// Slot 10, loaded from VolumeRateLine.
				bbColors[10] = bbColorDialog.SelectedColor;
			}
		}

		/// <summary>
		/// 「件数比率」ボタンクリック時、色選択を行う
		///</summary>
		private void buttonCntR_Click(object sender, EventArgs e) {
			if (bbColorDialog.ShowDialog(this) == DialogResult.OK) {
				labelCntR.BackColor = bbColorDialog.SelectedColor;
				labelCntR.Text = bbColorDialog.SelectedColor.Name;

				// Slot 11, loaded from CountRateLine.
				bbColors[11] = bbColorDialog.SelectedColor;
			}
		}

		/// <summary>
		/// チャート画面のローソク足の本数が変更されているかをチェック
		///</summary>
		private void textBoxCandleCount_Leave(object sender, EventArgs e) {
			// ローソク足の本数をチェック
			if (!TrexCandleCount()) {
				// Showing the message is the only effect. The box keeps its text, bbCandleCount
				// keeps its last good value, and OK checks the box again.
				MessageBox.Show("正の整数値を入力してください");
			}
		}

		/// <summary>
		/// チャート画面のローソク足の本数が変更されているかをチェックする
		///</summary>
		private bool TrexCandleCount() {
			// ローソク足の本数をチェック
			int bktemp = 0;
			// For example, "120" stores 120 and returns true, while "0", "-3", "abc" or an empty
			// box return false and store nothing.
			if (int.TryParse(textBoxCandleCount.Text, out bktemp) && bktemp > 0) {
				bbCandleCount = bktemp;
				return true;
			} else {
				return false;
			}
		}

		/// <summary>
		/// 「OK」ボタンクリック時のイベントハンドラ
		///</summary>
		private void buttonOK_Click(object sender, EventArgs e) {
			// 分足
			bbMinutes = comboBoxCS.SelectedIndex < 0 ? SettingsWriter.MainConfig.CandleSpan : Convert.ToInt32(comboBoxCS.Items[comboBoxCS.SelectedIndex]);

			// ローソク足の本数変更の確認
			if (!TrexCandleCount()) {
				// Returning here leaves the form open and skips every save below, including the
				// minutes just computed.
				MessageBox.Show("正の整数値を入力してください");
				return;
			}

			// 設定を保存
			SettingsWriter.MainConfig.ApplyValues(bbFontName, bbFontSize, bbColors, bbCandleCount, bbMinutes);

			// チャートフォームに表示
			if (BoardPlayer.Items != null && BoardPlayer.Items.Length > 0) {
				// Each open chart recalculates its layout with the new settings and is then
				// redrawn.
				foreach (CellOverlay df in BoardPlayer.Items) {
					df.RecalculateLayout();

					df.SetRedraw(true);
				}
			}

			// パス設定
			SettingsWriter.SettingsSection.Tse1Wildcard = textBox1.Text.Trim();
			// Each pattern is trimmed before it is stored, so spaces around the typed text are
			// dropped.
			SettingsWriter.SettingsSection.Tse2Wildcard = textBox2.Text.Trim();
			SettingsWriter.SettingsSection.Ose1Wildcard = textBox3.Text.Trim();
			SettingsWriter.SettingsSection.Ose2Wildcard = textBox4.Text.Trim();
			SettingsWriter.SettingsSection.JasdaqWildcard = textBox5.Text.Trim();
			SettingsWriter.SettingsSection.HerculesWildcard = textBox6.Text.Trim();
			SettingsWriter.SettingsSection.MothersWildcard = textBox7.Text.Trim();

			// ファイル検索条件設定に登録された情報
			SettingsWriter.SettingsSection.StockEntries.Clear();
			// The stored entries are replaced by the rows now in the list, so deleted rows are
			// gone and edited patterns are copied in.
			SettingsSectionStore.StockEntry code;
			foreach (ListViewItem lvi in listView1.Items) {
				code = lvi.Tag as SettingsSectionStore.StockEntry;
				// Rows get a StockEntry tag in Load or in the add handler. The null check skips
				// any row without one.
				if (code != null) {
					code.FileWildcard = lvi.SubItems[0].Text;

					SettingsWriter.SettingsSection.StockEntries.Add(code.Code, code);
				}
			}

			// These flags and the log option take effect only here, on OK.
			SettingsWriter.SettingsSection.UseCustomSearchPath = checkBoxCSV.Checked;
			SettingsWriter.SettingsSection.SearchAllMarkets = checkBoxCSVTrans.Checked;

			SettingsWriter.Options.WritePracticeLog = checkBoxOtherLog.Checked;

			// 成功として返す
			this.DialogResult = System.Windows.Forms.DialogResult.OK;
			// The DialogResult of OK tells the caller that the settings were applied.
			this.Close();
		}

		/// <summary>
		/// チェックボックス値変更時、初期化の状態を変更する
		///</summary>
		private void checkBox1_CheckedChanged(object sender, EventArgs e) {
			// Writes straight to MainConfig on every toggle, so the change stays even if the form
			// is then cancelled.
			SettingsWriter.MainConfig.SkipSave = checkBox1.Checked;
		}

		/// <summary>
		/// コンボボックスSelectedIndexChangedイベントハンドラ
		///  寄り前ローソク値の収集状態の選択
		///</summary>
		private void comboBox1_SelectedIndexChanged(object sender, EventArgs e) {
			int index = comboBox1.SelectedIndex;
			if (index == 1) {
				// Only index 1 gives false. Index 0, or -1 with nothing selected, gives true. This
				// also writes immediately.
				SettingsWriter.MainConfig.WithPreStart = false;
			} else {
				SettingsWriter.MainConfig.WithPreStart = true;
			}
		}

		/// <summary>
		/// csvファイル検索状態を変更する
		///</summary>
		private void checkBoxCSV_CheckedChanged(object sender, EventArgs e) {
			// The per-market and per-stock controls can be used only while custom search paths are
			// switched on.
			if (checkBoxCSV.Checked) {
				panelCSV.Enabled = true;
			} else {
				panelCSV.Enabled = false;
			}
		}

		/// <summary>
		/// csvファイル検索条件の追加ボタンイベントハンドラ
		///</summary>
		private void buttonCSVAdd_Click(object sender, EventArgs e) {
			var text = textBox8.Text.Trim();
			// Blank or all-space input does nothing.
			if (text.Length == 0) {
				return;
			}

			// Items are found by Name, which is the typed text for added rows and the numeric
			// key's string for loaded rows.
			if (!listView1.Items.ContainsKey(text)) {
				string errorPath = "";
				// 検索csvファイル名、コードが存在するかつコードから取得できそうか
				WatchItem bcTmp = StockLookup.CreateItem(text, out errorPath);
				if (bcTmp == null) {
					// 存在しないファイルを入力した場合
					MessageBox.Show(errorPath);
					textBox8.Text = string.Empty;

					return;
				}

				// 一時情報格納変数
				string[] values = new string[3];
				// The order is padded to four digits, so 42 prints as "0042".
				values[1] = bcTmp.order.ToString("D4") + "(" + bcTmp.market + ")";    // column2に表示する文字列
				values[2] = bcTmp.name;    // column3に表示する文字列

				// アイテム作成
				ListViewItem lvItem = new ListViewItem(values);
				lvItem.Name = text;
				// The pattern column starts empty. The user fills it in by editing the label.
				lvItem.SubItems[0].Text = "";

				// アイテムへの登録情報はコードヘッダ内容
				SettingsSectionStore.StockEntry tag = new SettingsSectionStore.StockEntry(bcTmp.order, bcTmp.name, bcTmp.market);
				// The tag keeps order, name and market. Its FileWildcard is filled from the list
				// on OK.
				lvItem.Tag = tag;

				listView1.Items.Add(lvItem);
			} else {
				MessageBox.Show("既に登録済みの銘柄です");
			}

			// The box is cleared both after a successful add and after the duplicate message.
			textBox8.Text = string.Empty;
		}

		/// <summary>
		/// csvファイル検索条件の削除ボタンイベントハンドラ
		///</summary>
		private void buttonCSVDelete_Click(object sender, EventArgs e) {
			// Removing rows changes only the list. The stored entries are rebuilt from it on OK,
			// so Cancel keeps them.
			int cnt = listView1.SelectedItems.Count;
			if (cnt > 0) {
				foreach (ListViewItem item in listView1.SelectedItems) {
					listView1.Items.Remove(item);
				}
			}
		}

		private void textBox8_KeyDown(object sender, KeyEventArgs e) {
			if (e.KeyCode == Keys.Enter) {
				// Pressing Enter in the code box works like the add button.
				buttonCSVAdd_Click(sender, new EventArgs());
			}
		}

		private void listView1_AfterLabelEdit(object sender, LabelEditEventArgs e) {
			// Label is null when the edit ends without a new text, so there is nothing to check.
			if (e == null || e.Label == null) {
				return;
			}

			// A pattern that contains any of / : , ; ? < > | is refused, and the row keeps its old
			// text.
			if (Regex.IsMatch(e.Label, @"[\/\:\,\;\?\<\>\|]")) {
				MessageBox.Show("使用できない文字です /:,;?<>|");
				e.CancelEdit = true;
			}
		}

		private void listView1_KeyDown(object sender, KeyEventArgs e) {
			if (e.KeyCode == Keys.F2 && listView1.FocusedItem != null) {
				// F2 starts in-place editing of the focused row's first column, the pattern.
				listView1.FocusedItem.BeginEdit();
			}
		}

		private void textBox_Leave(object sender, EventArgs e) {
			if (sender is TextBox) {
				TextBox tb = sender as TextBox;
				if (Regex.IsMatch(tb.Text, @"[\/\:\,\;\?\<\>\|]")) {
					MessageBox.Show("使用できない文字です /:,;?<>|");

					// Restores the last text this box accepted.
					tb.Text = bbOldValuesSetting[tb];

					return;
				}

				// The accepted text becomes the new rollback value for this box.
				bbOldValuesSetting[tb] = tb.Text;
			}
		}

		#endregion
	}
}
