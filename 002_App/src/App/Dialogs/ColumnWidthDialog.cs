/*
 * A small modal form asks for a bar width within bounds given by SetRange, offering multiples of
 * 10 from 10 to 150 in an editable combo box. OK parses the text and, only for an integer inside
 * the range, stores it in the combo box Tag and closes with DialogResult.OK. Any other input shows
 * a message and leaves the dialog open. SelectedWidth reads the Tag, which holds 10 until a valid
 * entry is accepted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace App.Dialogs
{
    /// <summary>
    /// 列幅(バー1本のサイズ)を入力させるフォーム
    /// </summary>
    public class ColumnWidthDialog : Form
    {
        //入力を受け付ける最低値
        private int minWidth;

        //入力を受け付ける最高値
        private int maxWidth;

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// 入力コンボボックス
        /// </summary>
        private System.Windows.Forms.ComboBox comboBox;

        /// <summary>
        /// 確定ボタン
        /// </summary>
        private System.Windows.Forms.Button okButton;

        /// <summary>
        /// キャンセルボタン
        /// </summary>
        private System.Windows.Forms.Button cancelButton;

        public ColumnWidthDialog()
        {
            //デザイナーで編集した部分
            InitializeComponent();

            //初期値
            comboBox.Tag = 10;
        }

        /// <summary>
        /// 任意の列幅
        /// </summary>
        public int SelectedWidth
        {
            get
            {
                return (int)this.comboBox.Tag;
            }
        }

        /// <summary>
        /// 開く前の前処理入力範囲
        /// </summary>
        public void SetRange(int min, int max)
        {
            //最低
            minWidth = min;
            //最高
            maxWidth = max;
        }

        private void OkButton_Click(object sender, System.EventArgs e)
        {
            int ix;

            // Both bounds are inclusive and default to 0, so without a SetRange call only 0 is
            // accepted.
            if (int.TryParse(comboBox.Text, out ix) && minWidth <= ix && ix <= maxWidth)
            {
                this.comboBox.Tag = ix;
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            else
            {
                MessageBox.Show(string.Format("{0}以上{1}以下の整数値を入力してください", minWidth, maxWidth));
                this.comboBox.Select();
            }
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            // The Escape key ends here too, because this button is the form's CancelButton.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ColumnWidthDialog));
            this.comboBox = new System.Windows.Forms.ComboBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // comboBox1
            // 
            this.comboBox.FormattingEnabled = true;
            this.comboBox.Items.AddRange(new object[] {
            "10",
            "20",
            "30",
            "40",
            "50",
            "60",
            "70",
            "80",
            "90",
            "100",
            "110",
            "120",
            "130",
            "140",
            "150"});
            this.comboBox.Location = new System.Drawing.Point(12, 22);
            this.comboBox.Name = "comboBox1";
            this.comboBox.Size = new System.Drawing.Size(121, 20);
            this.comboBox.TabIndex = 0;
            // 
            // button1
            // 
            this.okButton.Location = new System.Drawing.Point(139, 6);
            this.okButton.Name = "button1";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // button2
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(139, 34);
            this.cancelButton.Name = "button2";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // ColumnWidthDialog
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(224, 69);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.comboBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Form4";
            this.Text = "列幅の入力";
            this.ResumeLayout(false);
        }
    }
}
