using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace App.Core {
	/// <summary>
	/// The main window's split between the board (FirstPanel) and the information panel
	/// (SecondPanel), and the menu items whose states are put back when a board closes. Changes to
	/// the split are kept in SettingsWriter.Options, so they are saved with the settings.
	/// </summary>
	static partial class SplitterHelper {
		/// <summary>Which side of the split holds the information panel.</summary>
		public enum SplitPanelOrder {
			InfoPanelFirst = 0,		// 左上が情報パネル
			InfoPanelSecond = 1		// 右下が情報パネル
		}

		/// <summary>A registered menu item's states at registration.</summary>
		class MenuState {
			public ToolStripItem Item;
			public bool Enabled;
			public bool Visible;
			public bool Checked;
			public bool Restore;
		}

		static List<MenuState> menuStates = new List<MenuState>();
		static SplitContainer splitContainer;
		// The designer puts the information panel in Panel1, so that is the order until Attach.
		static SplitPanelOrder panelOrder = SplitPanelOrder.InfoPanelFirst;
		static double splitRatio;
		static bool splitterMoving;
		static bool formResizing;
		static int openMenus;

		public static Form MainForm;
		public static WebBrowser WebBrowser;
		/// <summary>While set, splitter moves are not saved (the program is moving it).</summary>
		public static bool SplitterLocked;

		public static SplitContainer SplitContainer {
			get { return splitContainer; }
		}

		/// <summary>The panel that holds the board.</summary>
		public static SplitterPanel FirstPanel {
			get {
				if (splitContainer == null) {
					return null;
				}
				return panelOrder == SplitPanelOrder.InfoPanelFirst ? splitContainer.Panel2 : splitContainer.Panel1;
			}
		}

		/// <summary>The panel that holds the information panel.</summary>
		public static SplitterPanel SecondPanel {
			get {
				if (splitContainer == null) {
					return null;
				}
				return panelOrder == SplitPanelOrder.InfoPanelFirst ? splitContainer.Panel1 : splitContainer.Panel2;
			}
		}

		/// <summary>Splitter distance as a fraction of the container's length along the split.</summary>
		public static double SplitRatio {
			get { return splitRatio; }
		}

		/// <summary>
		/// Adds a menu item with the states it has while no board is open. With restore set,
		/// RestoreMenuStates puts them back when a board closes.
		/// </summary>
		public static void RegisterMenuItem(ToolStripMenuItem item, bool enabled, bool visible, bool isChecked, bool restore) {
			item.Enabled = enabled;
			item.Visible = visible;
			item.Checked = isChecked;
			MenuState state = new MenuState();
			state.Item = item;
			state.Enabled = enabled;
			state.Visible = visible;
			state.Checked = isChecked;
			state.Restore = restore;
			menuStates.Add(state);
		}

		/// <summary>
		/// Counts the menu's drop-down as open while it shows, so a click that closes it is not
		/// taken as a click on the board (IsResizing).
		/// </summary>
		public static void TrackMenuItem(ToolStripMenuItem item) {
			item.DropDownOpened += delegate(object sender, EventArgs e) { openMenus++; };
			item.DropDownClosed += delegate(object sender, EventArgs e) {
				if (openMenus > 0) {
					openMenus--;
				}
			};
		}

		public static void RestoreMenuStates() {
			foreach (MenuState state in menuStates) {
				if (state.Restore) {
					state.Item.Enabled = state.Enabled;
					state.Item.Visible = state.Visible;
					((ToolStripMenuItem)state.Item).Checked = state.Checked;
				}
			}
		}

		/// <summary>
		/// Takes over the container with the saved ratio and orientation, and follows the user's
		/// splitter drags and window resizes.
		/// </summary>
		public static void Setup(SplitContainer container, double ratio, Orientation orientation) {
			splitContainer = container;
			container.Orientation = orientation;
			SetSplitRatio(container, ratio);
			container.SplitterMoving += delegate(object sender, SplitterCancelEventArgs e) { splitterMoving = true; };
			container.SplitterMoved += delegate(object sender, SplitterEventArgs e) { splitterMoving = false; };
			if (MainForm != null) {
				MainForm.ResizeBegin += delegate(object sender, EventArgs e) { formResizing = true; };
				MainForm.ResizeEnd += delegate(object sender, EventArgs e) { formResizing = false; };
			}
		}

		/// <summary>Puts the information panel on the given side; the panels' controls stay where they are.</summary>
		public static void Attach(SplitContainer container, SplitPanelOrder order) {
			// A hidden information panel stays hidden on its new side.
			bool shown = !(container.Panel1Collapsed || container.Panel2Collapsed);
			splitContainer = container;
			panelOrder = order;
			SettingsWriter.Options.PanelOrder = order;
			ShowInfoPanel(container, shown);
		}

		/// <summary>Shows or hides the information panel, and with it the splitter.</summary>
		public static void SetSplitterEnabled(SplitContainer container, bool enabled) {
			ShowInfoPanel(container, enabled);
			SettingsWriter.Options.ShowInfoPanel = enabled;
		}

		static void ShowInfoPanel(SplitContainer container, bool shown) {
			if (panelOrder == SplitPanelOrder.InfoPanelFirst) {
				container.Panel2Collapsed = false;
				container.Panel1Collapsed = !shown;
			} else {
				container.Panel1Collapsed = false;
				container.Panel2Collapsed = !shown;
			}
		}

		public static void SetOrientation(SplitContainer container, Orientation orientation) {
			container.Orientation = orientation;
			SettingsWriter.Options.SplitOrientation = orientation;
		}

		/// <summary>Moves the splitter to the fraction ratio (0 to 1) of the container's length.</summary>
		public static void SetSplitRatio(SplitContainer container, double ratio) {
			if (ratio <= 0 || ratio >= 1) {
				return;
			}
			splitRatio = ratio;
			SettingsWriter.Options.SplitRatio = ratio;
			int length = container.Orientation == Orientation.Vertical ? container.Width : container.Height;
			int distance = (int)(length * ratio);
			if (distance > container.Panel1MinSize && distance < length - container.Panel2MinSize) {
				container.SplitterDistance = distance;
			}
		}

		/// <summary>Keeps the ratio of a splitter the user moved; moves made by the program are not kept.</summary>
		public static void SaveSplitRatio(SplitContainer container) {
			if (SplitterLocked) {
				return;
			}
			int length = container.Orientation == Orientation.Vertical ? container.Width : container.Height;
			if (length > 0) {
				splitRatio = (double)container.SplitterDistance / length;
				SettingsWriter.Options.SplitRatio = splitRatio;
			}
		}

		/// <summary>True while the splitter or the window is being resized, or a tracked menu is open.</summary>
		public static bool IsResizing() {
			return splitterMoving || formResizing || openMenus > 0;
		}
	}
}
