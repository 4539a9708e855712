/*
 * Keeps the visibility, display order and width of DataGridView columns, keyed by column name. It
 * loads them from a settings node's attributes and saves them as comma-separated text.
 * columnStates is what gets saved: ApplyOrStoreColumn pushes a stored state onto a live column, or
 * records a column it has not seen. RegisterColumn keeps each column's first-seen state in
 * savedColumns so RestoreColumn can put it back, so it has to run before stored values are
 * applied.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

using App.Charts;
using System.Collections;
using TreeNode = Xml.DataNode;

namespace App.Core {
    class ColumnLayoutSettings : SettingsBase {
        /// <summary>
        /// Column name to ColumnState, written out by SaveConfig; savedColumns holds only the
        /// states recorded by RegisterColumn.
        /// </summary>
        public Hashtable columnStates;
        public Hashtable savedColumns;
        public ColumnLayoutSettings(TreeNode e, string v) : base(e, v) {
            //項目を保持
            columnStates = new Hashtable();
            savedColumns = new Hashtable();
            if (e != null) {
                Hashtable ch = e.Attributes;
                foreach (string key in ch.Keys) {
                    string val = e[key];
                    if (val != null) {
                        // Each attribute holds one column as visible,index,width, the layout
                        // ColumnState.ToString writes; a value with no comma adds no entry.
                        string[] elm = val.Split(',');
                        // A value with exactly two parts has no width and gets the default 50.
                        if (elm.Length > 1) {
                            //Hashに名前で格納し、管理しやすいように属性クラスを作成し、
                            //その中に各属性を格納
							columnStates.Add(key, new ColumnState(ClockHelper.bnn(elm[0]), ClockHelper.bnl(elm[1], 0), ClockHelper.bnl(elm.Length > 2 ? elm[2] : null, 50)));
                        }
                    }
                }
            }
        }

        public override void SaveConfig(TreeNode e) {
            TreeNode XML = new TreeNode();
            XML.Name = SectionName;

            // Writes every tracked column, including those added at run time by
            // ApplyOrStoreColumn.
            foreach (string key in columnStates.Keys) {
                //! Hashから順次格納
                XML[key] = ((ColumnState)columnStates[key]).ToString();
            }
            e.AddNode(XML);
        }

        #region プーリック属性　値の書き換え
        //! 書き換え属性①：カラムを表示するか否か
        public void SetVisible(string str, bool isVisible) {
            if (columnStates.ContainsKey(str)) {
                ((ColumnState)columnStates[str]).Visible = isVisible;
            }
        }

        //! 書き換え属性②：カラムの配置位置はどこか
        public void SetDisplayIndex(string str, int displayIndex) {
            if (columnStates.ContainsKey(str)) {
                ((ColumnState)columnStates[str]).DisplayIndex = displayIndex;
            }
        }

        //! 書き換え属性③：カラムの幅
        public void SetWidth(string str, int width, bool test) {
            if (columnStates.ContainsKey(str)) {
                ((ColumnState)columnStates[str]).Width = width;
            }
        }

        //! 書き換え属性①②③
        //! 起動時読込部では各属性から値を代入、終了時集約時にはカラムからデータを読み込む。
        public void ApplyOrStoreColumn(DataGridViewColumn e) {
            // A stored index at or beyond the grid's column count is not applied; the column's
            // current index is stored instead. For example, a stored 12 on a 10-column grid
            // records where the column now sits. Width is applied either way, and a column with no
            // entry is recorded as it is now, so the next save includes it.
            if (columnStates.ContainsKey(e.Name)) {
                //! 名前からキーを探し出し、ColumnState指定に
                ColumnState oe = (ColumnState)columnStates[e.Name];
                //! 値を取得
                e.Visible = oe.Visible;
                //! DataGridViewの最大数を超えてきているときはe.DisplayIndexの状態。。
                if (oe.DisplayIndex >= e.DataGridView.ColumnCount) {
                    //! 終了時集約
                    oe.DisplayIndex = e.DisplayIndex;
                }
                else {
                    //! 値を適用
                    e.DisplayIndex = oe.DisplayIndex;
                }
                e.Width = oe.Width;
            }
            else {
                //! Hashテーブルに存在しない場合はHashにカラムの属性を格納
                columnStates.Add(e.Name, new ColumnState(e.Visible, e.DisplayIndex, e.Width));
            }
        }
        #endregion
        
        #region 下部ボードパネルHashTableプロパティ
        //!　新規プロパティ　外部に変数を公開
        public Hashtable ColumnStates {
            get { return columnStates; }
        }
        #endregion 

        public void RemoveColumnState(string str) {
            columnStates.Remove(str);
        }

        public void ClearColumnStates() {
            columnStates.Clear();
        }

        /// <summary>
        /// カラムの初期表示状態を記憶する（RestoreColumn で戻す先）。保存値を適用する前に呼ぶ
        /// </summary>
        public void RegisterColumn(DataGridViewColumn dce) {
            // Only the first registration of a name is kept; later calls leave the original state
            // unchanged.
            if (!savedColumns.ContainsKey(dce.Name)) {
                savedColumns.Add(dce.Name, new ColumnState(dce.Visible, dce.DisplayIndex, dce.Width));
            }
        }

        /// <summary>
        /// 起動時にパネルの表示情報を展開する
        /// </summary>
        /// <param name="dce"></param>
        public void RestoreColumn(DataGridViewColumn dce) {
            //見つかった場合のみ。
            if(savedColumns.ContainsKey(dce.Name)) {
                // Names never registered are left untouched. The stored entry is replaced with a
                // fresh copy rather than the savedColumns object, so later edits to the stored
                // entry do not change the registered initial state.
                ColumnState ex = (ColumnState)savedColumns[dce.Name];
                dce.Visible = ex.Visible;
                dce.DisplayIndex = ex.DisplayIndex;
                dce.Width = ex.Width;
                //終了時に保存される状態も戻す
                columnStates[dce.Name] = new ColumnState(ex.Visible, ex.DisplayIndex, ex.Width);
            }
        }

		
		/// <summary>
		/// Stored by reference in the tables, so SetVisible, SetDisplayIndex, SetWidth and
		/// ApplyOrStoreColumn change the entry in place.
		/// </summary>
		internal class ColumnState {
			//! カラムに影響する属性
			public bool Visible;//! カラムを表示するか否か
			public int DisplayIndex;//! カラムの配置位置はどこか
			public int Width;//! カラムの幅
			//Hasble格納用コンストラク
			public ColumnState(bool isVisible, int displayIndex, int width) {
				Visible = isVisible;
				DisplayIndex = displayIndex;
				Width = width;
			}
			//カンマ区切りで出力できるよう実装
			public override string ToString() {
				// Same visible,index,width order the constructor parses.
				return Visible.ToString()+","+DisplayIndex+","+ Width;
			}
		}
    }
}
