/*
 * Watches mouse messages before dispatch and turns some of them into board actions when they land
 * over the board's browser but outside every board item. Message 522 scrolls the board, and
 * message 513 shows the floating browser controller or, while it is visible, hands off to
 * HideWhenCursorOutside. Nothing happens until SplitterHelper holds a browser, or outside the
 * Normal layout mode.
 */
namespace App.StockListEditor {
    using System.Drawing;
    using System.Windows.Forms;
    using App.Core;
    using App.Import;

    /// <summary>ボード上のマウスメッセージを先取りして操作に変換するフィルタ</summary>
    internal class HotspotMessageFilter : IMessageFilter {
        /// <summary>マウスメッセージの事前処理</summary>
        public bool PreFilterMessage(ref Message message) {
            // マウス関連のメッセージ (not before the main window has handed over its browser: its start's message box)
            if (message.Msg >= 512 && message.Msg <= 525 && SplitterHelper.WebBrowser != null) {
                if (BoardPlayer.LayoutMode == Status.Normal) {
                    if (message.Msg == 522) {
                        System.Windows.Forms.WebBrowser browser = SplitterHelper.WebBrowser;
                        // Converts the cursor to browser client coordinates and tests it
                        // inclusively against 0 to Width and 0 to Height, so a point on the right
                        // or bottom edge still counts as inside.
                        Point clientPoint = browser.PointToClient(Cursor.Position);
                        if (clientPoint.X >= 0 && clientPoint.Y >= 0 && clientPoint.X <= browser.Width && clientPoint.Y <= browser.Height && this.IsOutsideItems(clientPoint)) {
                            if (!SplitterHelper.BrowserController.Visible && SplitterHelper.FirstPanel != null && !SplitterHelper.FirstPanel.Focused) {
                                SplitterHelper.FirstPanel.Focus();
                            }

                            // Only the sign of WParam taken as a 32-bit int is used: a negative
                            // value means backward, and the size of the movement is ignored.
                            bool backward = unchecked((int)message.WParam.ToInt64()) < 0;
                            // ModifierKeys must equal Control exactly, so Ctrl with Shift or Alt
                            // scrolls horizontally.
                            if (Control.ModifierKeys == Keys.Control) {
                                BoardPlayer.ScrollVertical(backward);
                            } else {
                                BoardPlayer.ScrollHorizontal(backward);
                            }
                        }
                    } else if (message.Msg == 513) {
                        if (!SplitterHelper.BrowserController.Visible) {
                            WebBrowser clickedBrowser = SplitterHelper.WebBrowser;
                            Point screenPoint = new Point(Cursor.Position.X, Cursor.Position.Y);
                            Point point = clickedBrowser.PointToClient(screenPoint);
                            // A click opens the controller only when it lands inside the visible
                            // browser, the main form is active, SplitterHelper.IsResizing() is
                            // false and no item is hit.
                            if (clickedBrowser.Visible && point.X >= 0 && point.Y >= 0 &&
                                point.X <= clickedBrowser.Width && point.Y <= clickedBrowser.Height &&
                                Form.ActiveForm == (Form)SplitterHelper.MainForm && !SplitterHelper.IsResizing() && this.IsOutsideItems(point)) {
                                // The controller is shown before it is moved, and it is placed 75
                                // pixels left of and above the cursor.
                                SplitterHelper.BrowserController.Show();
                                SplitterHelper.BrowserController.Location = new Point(screenPoint.X - 75, screenPoint.Y - 75);
                            }
                        } else {
                            // While the controller is visible, every message 513 goes to
                            // HideWhenCursorOutside instead.
                            SplitterHelper.BrowserController.HideWhenCursorOutside();
                        }
                    }
                }
            }

            // メッセージは常にそのまま通す
            return false;
        }

        /// <summary>指定位置が項目の矩形の外にあるか</summary>
        private bool IsOutsideItems(Point point) {
            // Without items, the whole browser area counts as outside, so wheel and click handling
            // stays active.
            if (BoardPlayer.Items == null) {
                return true;
            }

            // 項目の矩形に被っていたら制御を横取りしない
            for (int col = 0; col < BoardPlayer.GridColCount; col++) {
                if (col >= BoardPlayer.Items.Length) {
                    break;
                }

                // Items are stored row by row, GridColCount per row, so the item at col and row is
                // Items[col + row * GridColCount]; with 3 columns, column 1 of row 2 is Items[7].
                // The x test uses the column's first item and the y test each row's own item, both
                // inclusive.
                int left = BoardPlayer.Items[col].Left;
                if (left <= point.X && point.X <= left + BoardPlayer.Items[col].Width) {
                    for (int row = 0; row < BoardPlayer.GridRowCount; row++) {
                        if (col + (row * BoardPlayer.GridColCount) >= BoardPlayer.Items.Length) {
                            break;
                        }

                        int top = BoardPlayer.Items[col + (row * BoardPlayer.GridColCount)].Top;
                        if (top <= point.Y && point.Y <= top + BoardPlayer.Items[col + (row * BoardPlayer.GridColCount)].Height) {
                            return false;
                        }
                    }
                }
            }

            return true;
        }
    }
}
