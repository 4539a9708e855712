/*
 * Provides a small, borderless, partly transparent pad of four arrow buttons laid out as a cross,
 * whose clicks scroll the board through BoardPlayer. The form's back color equals its
 * TransparencyKey, so the corners and center between the buttons are see-through. The pad hides
 * itself when it loses activation or when HideWhenCursorOutside finds the cursor off all four
 * buttons.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using App.Import;

namespace App.StockListEditor
{
    /**------------------------------------------------------
     * ScrollForm class
     --------------------------------------------------------
     */
    public partial class ScrollPadForm : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button buttonUp;
        private System.Windows.Forms.Button buttonRight;
        private System.Windows.Forms.Button buttonDown;
        private System.Windows.Forms.Button buttonLeft;

        public ScrollPadForm()
        {
            this.InitializeComponent();
            this.ShowInTaskbar = false;
            this.ShowIcon = false;
        }

        //カーソル位置チェック
        public void HideWhenCursorOutside()
        {
            // Returns as soon as the cursor lies strictly inside one button; edges, the center
            // square and the empty corners count as outside and hide the pad.
            Button b;
            Point point;
            b = this.buttonUp; point = b.PointToClient(Cursor.Position);
            if (point.X > 0 && point.Y > 0 && point.X < b.Width && point.Y < b.Height)
            {
                return;
            }
            b = this.buttonRight; point = b.PointToClient(Cursor.Position);
            if (point.X > 0 && point.Y > 0 && point.X < b.Width && point.Y < b.Height)
            {
                return;
            }
            b = this.buttonDown; point = b.PointToClient(Cursor.Position);
            if (point.X > 0 && point.Y > 0 && point.X < b.Width && point.Y < b.Height)
            {
                return;
            }
            b = this.buttonLeft; point = b.PointToClient(Cursor.Position);
            if (point.X > 0 && point.Y > 0 && point.X < b.Width && point.Y < b.Height)
            {
                return;
            }
            this.Hide();
        }

        /// <summary>
        /// Up and Down call ScrollHorizontal, with false for up and true for down.
        /// </summary>
        private void ButtonUp_Click( object sender, EventArgs e )
        {
            BoardPlayer.ScrollHorizontal( false );
        }

        private void ButtonDown_Click( object sender, EventArgs e )
        {
            BoardPlayer.ScrollHorizontal( true );
        }

        /// <summary>
        /// Left and Right call ScrollVertical, with false for left and true for right.
        /// </summary>
        private void ButtonLeft_Click( object sender, EventArgs e )
        {
            BoardPlayer.ScrollVertical( false );
        }

        private void ButtonRight_Click( object sender, EventArgs e )
        {
            BoardPlayer.ScrollVertical( true );
        }

        /// <summary>
        /// Hides the pad as soon as another window is activated, e.g. on a click outside it.
        /// </summary>
        private void Form_Deactivate( object sender, EventArgs e )
        {
            this.Hide();
        }

        protected override void Dispose( bool disposing )
        {
            if ( disposing && ( this.components != null ) )
            {
                this.components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Places four 50x50 buttons at the edge midpoints of a 150x150 client area, leaving the
        /// center and corners empty.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources;
            resources = new System.ComponentModel.ComponentResourceManager(typeof(ScrollPadForm));
            this.buttonUp = new System.Windows.Forms.Button();
            this.buttonRight = new System.Windows.Forms.Button();
            this.buttonDown = new System.Windows.Forms.Button();
            this.buttonLeft = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.buttonUp.Location = new System.Drawing.Point(50, 0);
            this.buttonUp.Name = "buttonUp";
            this.buttonUp.Size = new System.Drawing.Size(50, 50);
            this.buttonUp.TabIndex = 0;
            this.buttonUp.Text = "↑";
            this.buttonUp.UseVisualStyleBackColor = true;
            this.buttonUp.Click += new System.EventHandler(this.ButtonUp_Click);
            this.buttonRight.Location = new System.Drawing.Point(100, 50);
            this.buttonRight.Name = "buttonRight";
            this.buttonRight.Size = new System.Drawing.Size(50, 50);
            this.buttonRight.TabIndex = 0;
            this.buttonRight.Text = "→";
            this.buttonRight.UseVisualStyleBackColor = true;
            this.buttonRight.Click += new System.EventHandler(this.ButtonRight_Click);
            this.buttonDown.Location = new System.Drawing.Point(50, 100);
            this.buttonDown.Name = "buttonDown";
            this.buttonDown.Size = new System.Drawing.Size(50, 50);
            this.buttonDown.TabIndex = 0;
            this.buttonDown.Text = "↓";
            this.buttonDown.UseVisualStyleBackColor = true;
            this.buttonDown.Click += new System.EventHandler(this.ButtonDown_Click);
            this.buttonLeft.Location = new System.Drawing.Point(0, 50);
            this.buttonLeft.Name = "buttonLeft";
            this.buttonLeft.Size = new System.Drawing.Size(50, 50);
            this.buttonLeft.TabIndex = 0;
            this.buttonLeft.Text = "←";
            this.buttonLeft.UseVisualStyleBackColor = true;
            this.buttonLeft.Click += new System.EventHandler(this.ButtonLeft_Click);
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(192, 192, 255);
            this.ClientSize = new System.Drawing.Size(150, 150);
            this.Controls.Add(this.buttonUp);
            this.Controls.Add(this.buttonRight);
            this.Controls.Add(this.buttonDown);
            this.Controls.Add(this.buttonLeft);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Icon = (Icon)( resources.GetObject( "$this.Icon" ) );
            this.Name = "ScrollFrom";
            this.Opacity = 0.75D;
            this.Text = "EasyStock";
            this.TransparencyKey = Color.FromArgb(192, 192, 255);
            this.Deactivate += new System.EventHandler(this.Form_Deactivate);
            this.ResumeLayout(false);
        }

    }
}
