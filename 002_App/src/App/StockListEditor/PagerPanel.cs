/*
 * Shows a strip of numbered labels, one per entry of BoardPlayer.Items, docked to the bottom of
 * SplitterHelper.MainForm, and turns a label click or a mouse-wheel step into a new
 * BoardPlayer.FirstVisibleIndex followed by BoardPlayer.ArrangeItems. ShowItems builds the grid
 * and attaches the panel, HideItems detaches it, and Panel_Resize places the labels again when the
 * panel's size changes. Labels live in a pool that only grows, so the label at position n stands
 * for item n, and selectedIndex marks the one drawn highlighted. The isArranging flag stops the
 * Resize raised by the layout's own Size change from running the layout again.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using App.Core;
using App.Import;

namespace App.StockListEditor
{
    /**------------------------------------------------------
     * 回号選択用ユーザーコントロール
     --------------------------------------------------------
     */
    public class PagerPanel : UserControl
    {
        /// <summary>
        /// Set by ShowItems and cleared by HideItems; read through IsOpen.
        /// </summary>
        private bool isOpen = false;
        /// <summary>
        /// Zero-based index of the highlighted label and of the item last passed to
        /// BoardPlayer.FirstVisibleIndex; the wheel handler wraps it within BoardPlayer.Items.
        /// </summary>
        private int selectedIndex = 0;
        /// <summary>
        /// Pool of labels created by AddLabel; entries are kept when the panel's Controls are
        /// cleared, so ShowItems can attach and reuse them again.
        /// </summary>
        List<Control> labels = new List<Control>();
        /// <summary>
        /// Row count of the last layout; Panel_Resize compares the new row count against it to
        /// decide whether the main form must be refreshed.
        /// </summary>
        int rowCount = 1;
        /// <summary>
        /// True while a layout is in progress, because assigning this.Size inside the layout raises
        /// Resize again.
        /// </summary>
        bool isArranging = false;
        private System.ComponentModel.IContainer components = null;

        /**------------------------------------------------------
         * 初期化処理
         --------------------------------------------------------
         */
        public PagerPanel()
        {
            this.InitializeComponent();

            this.BackColor = Color.FromArgb(24, 24, 24);
            // The same wheel handler is also attached to each label in AddLabel, so wheel steps
            // over a label are handled too.
            this.MouseWheel +=new MouseEventHandler( Panel_MouseWheel );
            // Hovering takes focus (see Panel_MouseMove) so that wheel messages reach this
            // control.
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Panel_MouseMove);
            this.Resize +=new EventHandler( Panel_Resize );
        }

        /**------------------------------------------------------
         * サイズ変更（ラベル配置）
         --------------------------------------------------------
         */
        private void Panel_Resize( object sender, EventArgs e )
        {
            // Returns at once during a layout, which ends the recursion started by the Size
            // assignment below.
            if ( this.Controls == null || this.isArranging )
                return;

            int i, id;
            Size size;

            // Each child control is one label, so the child count is the number of cells to place.
            id = this.Controls.Count;
            if ( id > 0 )
            {
                //スクロール位置制御
                if ( this.selectedIndex > id )
                    this.selectedIndex = 0;

                //ラベル追加
                if ( this.labels.Count < id )
                {
                    for ( i = this.labels.Count; i < id; i++ )
                    {
                        this.AddLabel();
                    }
                }

                //サイズ
                size = TextRenderer.MeasureText( id.ToString(), ( ( Label )this.labels[ 0 ] ).Font );
                // Cell size is the text size of the largest number plus padding; for example, a
                // 20x12 measurement gives 24x20 cells.
                size.Height += 8; size.Width += 4;
                // Columns that fit in the main form's width less an 8-pixel margin, minus one
                // spare column; e.g. width 808 with 24-pixel cells gives (int)(800/24) - 1 = 32
                // columns, and 120 labels then need ceil(120/32) = 4 rows.
                int width = ( int )( ( SplitterHelper.MainForm.Width - 8 ) / ( double )size.Width) - 1;
                // A very narrow form would yield zero or fewer columns, so at least one is used
                // and the row division and the modulo in the layout loop keep a positive divisor.
                if ( width < 1 ) width = 1;
                int height = Math.Max(1, (int)Math.Ceiling( (double)id / (double)width ));

                //特殊モード
                this.isArranging = true;
                // Layout is suspended so the label moves below are applied in one pass at
                // ResumeLayout.
                this.SuspendLayout();

                //サイズ求めたらリサイズ
                this.Size = new Size(SplitterHelper.MainForm.Width, height * size.Height + 6 );

                //サイズ安定してからラベル配置
                for (int l = 0; l < id; l++)
                {
                    Label label = (Label)this.labels[l];

                    // Cells fill row by row from an 8,4 pixel offset; with 32 columns, label 40
                    // lands in column 8, row 1, at x = 8*24+8 = 200 and y = 1*20+4 = 24.
                    int x = l % width * size.Width + 8;
                    int y = l / width * size.Height + 4;

                    label.Location = new Point( x, y );
                    label.BringToFront();
                }

                this.ResumeLayout();

                //サイズ変化したら再描画
                if ( height != this.rowCount )
                {
                    // A different row count changes the panel's height, so the main form is
                    // redrawn and its pending layout performed, letting its other docked controls
                    // take up the new space.
                    SplitterHelper.MainForm.Refresh();
                    SplitterHelper.MainForm.ResumeLayout( true );
                }

                //配置完了
                this.rowCount = height;
                this.isArranging = false;

            }

        }

        /**------------------------------------------------------
         * マウスムーブ
         --------------------------------------------------------
         */
        private void Panel_MouseMove( object sender, MouseEventArgs e )
        {
            // Converts the screen cursor position into panel coordinates; points on the edges
            // count as inside.
            Point point = this.PointToClient(Cursor.Position);

            if ( this.Focused == false && point.X >= 0 && point.Y >= 0 && point.X <= this.Width && point.Y <= this.Height)
            {
                this.Focus();
            }
        }

        /**------------------------------------------------------
         * ロード
         --------------------------------------------------------
         */
        private void Panel_Load( object sender, EventArgs e )
        {
        }

        /**------------------------------------------------------
         * ラベル追加
         --------------------------------------------------------
         */
        private void AddLabel()
        {
            Label label = new Label();
            label.BackColor = Color.FromArgb( 32, 32, 32 );
            label.ForeColor = Color.WhiteSmoke;
            // AutoSize is off because ShowItems sets each label's size to the measured cell.
            label.AutoSize = false;
            label.TextAlign = ContentAlignment.MiddleCenter;
            label.BorderStyle = BorderStyle.Fixed3D;
            // Click and wheel handlers are wired only here, once per created label, so reused
            // labels do not collect duplicate handlers.
            label.Click += new System.EventHandler(this.Label_Click);
            label.MouseWheel += new MouseEventHandler( Panel_MouseWheel );
            // Added to both the pool and the panel; the pool index equals the item index the label
            // will show.
            this.labels.Add(label);
            this.Controls.Add(label);
        }

        /**------------------------------------------------------
         * 初期化
         --------------------------------------------------------
         */
        public void ShowItems()
        {
            // Hidden while the labels are rebuilt, then shown again at the end.
            this.Visible = false;
            // Detaches every label; the pool keeps them, and only the first c are added back
            // below, so the child count equals the item count, which Panel_Resize relies on.
            this.Controls.Clear();

            int c = BoardPlayer.Items.Length;

            // With no items the panel is still docked and shown, but empty.
            if ( c > 0 )
            {
                int i;


                //スクロール位置制御
                if ( this.selectedIndex > c )
                    this.selectedIndex = 0;

                //ラベル追加
                if ( this.labels.Count < c )
                {
                    for ( i = this.labels.Count; i < c; i++ )
                    {
                        this.AddLabel();
                    }
                }

                //サイズ
                Size size = TextRenderer.MeasureText( c.ToString(), ( ( Label )this.labels[ 0 ] ).Font );
                size.Height += 8; size.Width += 4;
                // Same column and row arithmetic as in Panel_Resize, measured on the item count.
                int width = ( int )( ( SplitterHelper.MainForm.Width - 8 ) / ( double )size.Width) - 1;
                if ( width < 1 ) width = 1;
                int height = Math.Max(1, (int)Math.Ceiling( (double)c / (double)width ));

                // Recorded before the resize so later Panel_Resize calls compare against this
                // layout.
                this.rowCount = height;
                // Set before the Size assignment below, so the Resize it raises returns early.
                this.isArranging = true;

                //サイズ求めたらリサイズ
                this.Size = new Size(SplitterHelper.MainForm.Width, height * size.Height + 6 );

                //サイズ安定してからラベル配置
                for (int l = 0; l < c; l++)
                {
                    Label label = (Label)this.labels[l];
                    // Re-attaches the pooled label; labels beyond c stay detached.
                    this.Controls.Add(label);

                    int x = l % width * size.Width + 8;
                    int y = l / width * size.Height + 4;

                    label.Location = new Point( x, y );
                    label.Size = new Size( size.Width, size.Height );
                    // Text is one-based, while Tag holds the zero-based item index read back by
                    // Label_Click.
                    label.Text = (l + 1).ToString();
                    label.Tag = l;

                    // Every GridColCount-th label, starting with the first, gets a different
                    // color; e.g. with a column count of 4, labels 1, 5 and 9 are green.
                    if ( l % BoardPlayer.GridColCount == 0 )
                    {
                        label.ForeColor = Color.SeaGreen;
                    }
                    else
                    {
                        label.ForeColor = Color.WhiteSmoke;
                    }
                    label.BringToFront();
                    label.Visible = true;
                }

                this.isArranging = false;

            }

            // Bottom docking makes the panel's width follow the main form while its height stays
            // the computed one.
            this.Dock = DockStyle.Bottom;

            // This check keeps the panel from being added twice when ShowItems runs again while it
            // is open.
            if ( SplitterHelper.MainForm.Controls.Contains(this) == false)
            {
                SplitterHelper.MainForm.Controls.Add(this);
            }

            this.Visible = true;
            this.isOpen = true;
        }

        /**------------------------------------------------------
         * 非表示
         --------------------------------------------------------
         */
        public void HideItems()
        {
            // Labels are only detached; the pool keeps them for the next ShowItems.
            this.Controls.Clear();
            this.Visible = false;
            SplitterHelper.MainForm.Controls.Remove(this);
            this.isOpen = false;
        }



        /**------------------------------------------------------
         * 再描画
         --------------------------------------------------------
         */
        public void ForceRedraw()
        {
            // Toggling visibility makes the panel and its labels show and paint again.
            this.Visible = false;
            this.Visible = true;
        }

        /**------------------------------------------------------
         * オープンチェック
         --------------------------------------------------------
         */
        public bool IsOpen
        {
            get
            {
                return this.isOpen;
            }
        }

        /**------------------------------------------------------
         * マウスホイール
         --------------------------------------------------------
         */
        private void Panel_MouseWheel(object sender, MouseEventArgs e)
        {

            // Nothing can be selected when there are no items.
            if (BoardPlayer.Items.Length == 0)
                return;

            // Wheel up (positive Delta) moves to the previous item, wheel down to the next.
            int d = e.Delta > 0 ? -1 : 1;
            Label l;

            //選択解除
            l = ((Label)this.labels[this.selectedIndex]);
            // Restores the normal label color before the selection moves.
            l.BackColor = Color.FromArgb(32, 32, 32);


            this.selectedIndex += d;
            // The index wraps at both ends: past the last item it goes to 0, below 0 to the last
            // item; e.g. with 10 items, wheel up on index 0 gives 9.
            if (this.selectedIndex > BoardPlayer.Items.Length - 1)
            {
                this.selectedIndex = 0;
            }
            if (this.selectedIndex < 0)
            {
                this.selectedIndex = BoardPlayer.Items.Length - 1;
            }


            //選択
            l = ((Label)this.labels[this.selectedIndex]);
            l.BackColor = Color.DarkSlateBlue;

            // The board is told to start from the selected item, and ArrangeItems applies the new
            // start index.
            BoardPlayer.FirstVisibleIndex = selectedIndex;

            BoardPlayer.ArrangeItems();
        }

        /**------------------------------------------------------
         * ラベルクリック
         --------------------------------------------------------
         */
        private void Label_Click(object sender, EventArgs e)
        {
            // Tag holds the zero-based item index set in ShowItems.
            int index = (int)((Label)sender).Tag;

            Label l;

            //選択解除
            l = ((Label)this.labels[this.selectedIndex]);
            l.BackColor = Color.FromArgb(32, 32, 32);

            this.selectedIndex = index;

            //選択
            l = ((Label)this.labels[this.selectedIndex]);
            l.BackColor = Color.DarkSlateBlue;

            // Same update as the wheel handler, but jumping straight to the clicked item.
            BoardPlayer.FirstVisibleIndex = this.selectedIndex;



            BoardPlayer.ArrangeItems();
        }


        /**------------------------------------------------------
         * リソース破棄
         --------------------------------------------------------
         */
        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on explicit disposal.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer setup; the Load event is wired to an empty handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ForeColor = Color.Red;
            this.Name = "BrandChoicePanel";
            this.Size = new Size(298, 95);
            this.Load +=new EventHandler( Panel_Load );
            this.ResumeLayout(false);
        }
    }
}
