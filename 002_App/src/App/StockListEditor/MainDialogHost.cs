/*
 * Routes calls to one StockListEditorForm held in a static field and created when the class is
 * first used; every member forwards to that same instance, so loads and the modal dialog share its
 * state.
 */
using System;
using System.Windows.Forms;

namespace App.StockListEditor
{
    static class MainDialogHost
    {
        private static StockListEditorForm mHelpForm=new StockListEditorForm();

        internal static DialogResult ShowSettingsDialog()
        {
            // Blocks until the form closes; a modal WinForms form is hidden, not disposed, when
            // closed, so the same instance can be shown again.
            return mHelpForm.ShowDialog();
        }
        public static void ImportList(object pSender, System.EventArgs pEvent)
        {
            // Forwards the call straight to the form's open handler, using the same sender and
            // arguments.
            mHelpForm.OpenListFile_Click(pSender, pEvent);
        }
        public static void LoadList(string pPath)
        {
            mHelpForm.LoadListFromPath(pPath);
        }
        public static void SelectSymbols(System.Collections.Generic.List<int> pCodes)
        {
            mHelpForm.LoadListFromCodes(pCodes);
        }
        public static bool IsVisible
        {
            get
            {
                return mHelpForm.Visible;
            }
        }
    }
}
