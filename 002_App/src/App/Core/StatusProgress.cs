/*
 * Moves progress and busy updates onto the main form's thread. The public calls Invoke prebuilt
 * delegates on SplitterHelper.MainForm, and those delegates run the Apply methods that touch the
 * bar and the split container. Initialize must run before SetMaximum, Step or SetBusy, because it
 * stores the controls and creates the delegates.
 */
using System.Windows.Forms;

namespace App.Core {
    static class StatusProgress{
		static ToolStripProgressBar progressBar;
		static ToolStripStatusLabel statusLabel;
		delegate void MaximumHandler(int value);
		delegate void StepHandler();
		delegate void BusyHandler(bool value);
		static MaximumHandler maximumHandler;
		static StepHandler stepHandler;
		static BusyHandler busyHandler;

        public static void Initialize(ToolStripProgressBar e, ToolStripStatusLabel v) {
			s.AppBootstrap.LoadAppSettings();
			progressBar = e;
			// The bar's width is doubled each time Initialize runs.
			progressBar.Width *= 2;
			statusLabel = v;
			maximumHandler = new MaximumHandler(ApplyMaximum);
			stepHandler = new StepHandler(ApplyStep);
			busyHandler = new BusyHandler(ApplyBusy);
        }
		public static ToolStripProgressBar ProgressBar { get {return progressBar;} }
		public static string StatusText {
			get {
				if (statusLabel != null) {
					return statusLabel.Text;
				}
				return "";
			}
			set {
				if (statusLabel != null) {
					statusLabel.Text = value;
                }

            }
        }
        public static void SetMaximum(int e) {
			SplitterHelper.MainForm.Invoke(maximumHandler, e);
        }
        public static void Step() {
			SplitterHelper.MainForm.Invoke(stepHandler);
        }
        static void ApplyMaximum(int e) {
            // A new maximum also restarts the bar at zero, so SetMaximum starts each run and Step
            // counts up toward it.
            progressBar.Maximum = e;
            progressBar.Value = 0;
        }
		static void ApplyStep() {
			progressBar.Value += 1;
		}
		//アップデート状態で呼び出す
		public static void SetBusy(bool e) {
			SplitterHelper.MainForm.Invoke(busyHandler, e);
		}
		static void ApplyBusy(bool e) {
			if (e) {
				SplitterHelper.SplitContainer.Visible = false;
			} else {
				SplitterHelper.SplitContainer.Visible = true;
			}
		}
    }
}
