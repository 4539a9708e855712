/*
 * Keeps one ConfigEditorForm in a static field so other code can ask whether it is showing and
 * dispose it; nothing here creates the form, and each SetChartForm call replaces the stored
 * reference.
 */
using System.Windows.Forms;

using App.Dialogs;

namespace App.StockListEditor
{
    /// <summary>
    /// 設定編集用のフォームを保持します
    /// </summary>
    static class ChartFormHolder
    {
        private static ConfigEditorForm mColorSelectForm;
        /// <summary>
        /// フォームをセットします。
        /// </summary>
        /// <param name="p"></param>
        public static void SetChartForm(ConfigEditorForm p)
        {
            mColorSelectForm = p;
        }
        /// <summary>
        /// フォームを破棄
        /// </summary>
        public static void CloseChartForm()
        {
            if (mColorSelectForm != null)
            {
                mColorSelectForm.Dispose();
            }
        }
        /// <summary>
        /// 表示状態を返します
        /// </summary>
        public static bool IsChartFormVisible
        {
            get
            {
                // Reports false until SetChartForm has stored a form.
                if (mColorSelectForm == null)
                {
                    return false;
                }
                return mColorSelectForm.Visible;
            }
        }
    }
}
