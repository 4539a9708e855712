/*
 * Edits one item and keeps it in one of two lists, chosen by flag1: checked uses the list for the
 * upper-limit custom key, unchecked uses the list for the _assignment key. OnCheckedChanged swaps
 * the key prefix and rewrites the name's prefix to match. When flag1 is checked, ParseFlagTokens
 * checks the formula itself. Validate, OnValueChanged, OnCommitted and OnCancelled each act on
 * whichever list flag1 selects at that moment. Remark is compared with a fresh ItemData
 * serialization to detect unsaved edits.
 */
using System;
using System.Windows.Forms;
using App.Controls;
using App.Settings;

namespace App.Items
{
	public class ConstantEditor : ItemEditPanel
	{
		private string	Index	;
		private string	Rate ;

		private ItemListManager cIndex;
		private ItemListManager cRate;

        public ConstantEditor(System.Windows.Forms.GroupBox _parent, DragListView _col, DragListView _row, string _assignment)
			: base(_parent , _assignment )
		{
			Index = _assignment;
            Rate = AppConstants.ConfigKeys.UpperLimitCustomKey;
			this.cIndex = new ItemListManager( _col , Index , this );
			this.cRate  = new ItemListManager( _row , Rate , this , true);
			this.flag1.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
		}

        public override ItemListController ListFor(string category)
        {
            // Any category other than Rate, including null, maps to the index list.
            return category == Rate ? cRate : cIndex;
        }

        public override int PrimaryFlags
        {
            // Both flag properties always read 0 and ignore assignments.
            get { return 0; }
            set { }
        }

        public override int SecondaryFlags
        {
            get { return 0; }
            set { }
        }
  

        protected void OnCheckedChanged(object sender, EventArgs e)
		{
            // Example: with Rate "ulc", the name "abc_xyz" splits into "abc" and "xyz", and
            // replacing the prefix gives "ulc_xyz"; a name without an underscore is left
            // unchanged.
            string[] detab = FirstBox.Text.Split("_".ToCharArray());
			if(	flag1.Checked )
			{
				KeyPrefix = Rate;
				EmptyLabel.Text = "ユーザ定数では系列を指定できません。";
                if(detab.Length > 1)FirstBox.Text = Rate + FirstBox.Text.Substring(detab[0].Length);
                Flags = 0;
                base.RefreshVisibility();
			}
			else
			{
				KeyPrefix = Index;
				EmptyLabel.Text = "複数系列を指定するためには、計算式の適切な箇所に、@n@と記載したパラメータを指定してください。(1<=n<=3)";
                if (detab.Length > 1) FirstBox.Text = Index + FirstBox.Text.Substring(detab[0].Length);
			}

		}

		protected override void ParseFlagTokens( object sender, EventArgs e )
		{
			if( ParameterPanelBase.Refocusing )
				return;
			if( flag1.Checked )
			{
				string basX = "";
				string addAfterX = "";
				
				// Text for which GetExprStack returns a non-empty array must pass
				// CalcWordRegexInner; any other text must parse as a double, so "1.5" passes while
				// "abc" is refocused and fully selected.
				if( Formulas.FunctionLibrary.GetExprStack( ((Control)sender).Text , ref basX , ref addAfterX).Length > 0)
				{
					if(!Formulas.FunctionLibrary.CalcWordRegexInner(((Control)sender).Text))
					{
						ParameterPanelBase.Refocus(sender, "予約定数は、数値とopen等のプリミティブ関数\n及びその組合せ以外は使用できません。");
						((HighlightRichTextBox)sender).SelectAll();
						return;
					}
				}
				else
				{			
					double val = 0;
					if( !double.TryParse( ((Control)sender).Text , out val ) )
					{
						ParameterPanelBase.Refocus(sender, "ユーザ定数は、数値以外は使用できません。");
						((HighlightRichTextBox)sender).SelectAll();
						return;
					}

				}
                Flags = 0;
                base.RefreshVisibility();
			}
			else
			{
				base.ParseFlagTokens( sender ,  e);
			}
		}

		public override bool	Validate()
		{
        // Every branch returns true, so leaving the item is never blocked; the Yes answer only
        // decides whether the edit is saved first.
        ItemData expr = new  ItemData(this);
		string newRevData = expr.Serialized;
        if( false == string.Equals( Remark , newRevData ) )
        {
            if(DialogResult.Yes == MessageBox.Show( "現在編集中のアイテムは変更されています。保存しますか？" + System.Environment.NewLine + "なお、ここで保存しないと編集した内容は破棄されます。",
                                                "確認",
                                                MessageBoxButtons.YesNo , 
                                                MessageBoxIcon.Question , 
                                                MessageBoxDefaultButton.Button1 )
            )
            {
                Remark = newRevData;
                if( flag1.Checked )
                {
                    // Saves with mode 1 and false as the last argument, whereas OnValueChanged
                    // passes true.
                    cRate.SaveItem( expr , 1 , false);

                }
                else
                {
                    cIndex.SaveItem( expr , 1 , false);
                }

                return true;	// 保存
            }
            else
            {
                return true;	// 保存せずに処理遷移
            }
        }
        return true;	// 保存済なので、許可する
		}

		public override void OnValueChanged( object sender , EventArgs e )
		{
			// The name, display name, description and formula must all be non-empty before
			// anything is saved.
			if( FirstValue.Length == 0 ||
				SecondValue.Length == 0 ||
				((ParameterPanelBase)this).Description.Length == 0  ||
				Expression2.Length == 0  )
			{
				MessageBox.Show("必須入力項目が入力されていません。\n" +
					"[名前,表示名,説明,計算式]のどれか");
			}
			else
			{
				ItemData expr = new  ItemData(this);
				string newRevData = expr.Serialized;
                // Unchanged data only shows a message; changed data updates Remark before saving,
                // so a later Validate sees no pending edit.
                if( false == string.Equals( Remark , newRevData ) )
                { 
                    Remark = newRevData;
					if( flag1.Checked )
					{
						cRate.SaveItem( expr , 1 , true);
					}
					else
					{
						cIndex.SaveItem( expr , 1 , true);
					}
				}
				else
				{
					MessageBox.Show( "各項目が変更されていません" );
				}
			}
		}

        public override void OnCommitted(object sender, EventArgs e)
        {
			if( FirstValue.Length == 0 ||
				SecondValue.Length == 0 ||
				((ParameterPanelBase)this).Description.Length == 0  ||
				Expression2.Length == 0  )
			{
				MessageBox.Show("必須入力項目が入力されていません。\n" +
					"[名前,表示名,説明,計算式]のどれか");
			}
			else
			{
				// Unlike OnValueChanged, this neither compares with Remark nor updates it, and it
				// saves with mode 2.
				ItemData expr = new  ItemData(this);
				if( flag1.Checked )
				{
					cRate.SaveItem( expr , 2 , true);
				}
				else
				{
					cIndex.SaveItem( expr , 2 , true);
				}
			}
        }

        public override void OnCancelled(object sender, EventArgs e)
        {
            ItemData expr = new ItemData(this);
            ItemListManager list;

			if( flag1.Checked )
			{
				list = cRate;
			}
			else
			{
				list = cIndex;
			}

            // The position is read before archiving so that a neighbour can be selected
            // afterwards; e.g. archiving the last of 5 items at index 4 clamps to 3, and -1 (key
            // not found or list now empty) selects nothing.
            int index = list.ListControl.Items.IndexOfKey(FirstValue);
            list.ArchiveItem(expr);

            if (index > list.ListControl.Items.Count - 1) index = list.ListControl.Items.Count - 1;
            if (index > -1) list.ListControl.Items[index].Selected = true;
        }
 	}

}
