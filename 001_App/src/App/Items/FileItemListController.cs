/*
 * Keeps the list of items stored as .etd text files in the data folder's category subfolder, and
 * mirrors every change into the ClassEditor's class tree. The constructor reads each file and
 * registers it through RegisterItem. RegisterItem removes an entry from its old class node when
 * its GroupName changed, and adds it to the tree after the base list registration. SaveItem
 * registers the item and then writes the same line format the constructor reads, so the field
 * order in both must stay identical. DeleteItem drops the tree node only when the base deletion
 * went ahead.
 */
using System;
using System.Text;
using System.IO;
using System.Windows.Forms;
using App.Controls;
using App.Highlighting;
using App.Settings;

namespace App.Items
{
    /// <summary>
    /// 拡張クラスの操作
    /// </summary>
    public class FileItemListController : ItemListController
    {

        private OscillatorEditor editor_;
        private ClassEditor classEditor_;

        public FileItemListController( DragListView listView , String nameSpaceOfUnitAndControl , OscillatorEditor edit , ClassEditor classEditor ) : base( listView , nameSpaceOfUnitAndControl , edit ){
            editor_ = edit;
            classEditor_ = classEditor;

            // データフォルダ下にある*.etdファイルを取得
            String sourceDir = Category;
            String etdPath = AppConstants.PathSettings.EsDataFolder + "/" + sourceDir;
            // Files are sorted by full path, which sets the order in which they are registered
            // into the list and the tree.
            String[] etdFilePaths = Directory.GetFiles( etdPath , "*.etd" );
            Array.Sort( etdFilePaths );
            foreach( String path in etdFilePaths ){
                // The reader and the stream are disposed in the finally blocks even when parsing
                // throws. A non-numeric line in a numeric field raises FormatException out of the
                // constructor.
                FileStream file = new FileStream( path , System.IO.FileMode.Open , System.IO.FileAccess.Read );
                try{
                    StreamReader sr = new StreamReader( file );
                    try{
                        ExtendedResultItem item_ =  new ExtendedResultItem();
                        item_.Mode = Convert.ToInt32( sr.ReadLine() );
                        item_.Name = sr.ReadLine();
                        // The category is the part of the name before the first underscore; for
                        // example, "ab_cd" gives "ab". The file holds no category line of its own.
                        item_.Category = item_.Name.Split("_".ToCharArray())[0];
                        item_.Expression = sr.ReadLine();
                        item_.Description = sr.ReadLine();
                        item_.GroupName = sr.ReadLine();
                        item_.Level = Convert.ToInt32( sr.ReadLine() );
                        item_.Style = Convert.ToInt32( sr.ReadLine() );
                        item_.Variant = Convert.ToInt32( sr.ReadLine() );
                        item_.Precision = Convert.ToInt32( sr.ReadLine() );
                        item_.Width = Convert.ToInt32( sr.ReadLine() );
                        // Each parameter comes as a "## param" header line followed by one
                        // comma-separated line, which ParameterRecord parses and which is keyed by
                        // its row number. Only the first seven characters are compared, so "##
                        // param3" matches, while the "## pend" line written by SaveItem ends the
                        // loop and is consumed by it.
                        while( true ){
                            String itemStr = sr.ReadLine();
                            if( itemStr == null || itemStr.Length < 7 || !itemStr.Substring( 0 , 7 ).Equals( "## para" ) )
                                break;
                            String parameterStr = sr.ReadLine();
                            ParameterRecord prmtr = new ParameterRecord( parameterStr );
                            item_.Parts.Add( prmtr.RowNumber , prmtr );
                        }

                        // This read skips the "## expr" marker line; the next read is the first
                        // line of the second expression.
                        String exprStr = sr.ReadLine();
                        StringBuilder exprB = new StringBuilder();
                        exprStr = sr.ReadLine();
                        // Lines are gathered, each ending in "\n", until "## eend" or the end of
                        // the file, so a file without the end marker still loads.
                        while( exprStr != null && ( exprStr.Length < 7 || !exprStr.Substring( 0 , 7 ).Equals( "## eend" ) ) ){
                            exprB.Append( exprStr + "\n" );
                            exprStr = sr.ReadLine();
                        }
                        item_.Expression2 = exprB.ToString();
                        // TrimEnd(null) strips trailing whitespace, including the newline added
                        // after the last line.
                        if( item_.Expression2 != null && item_.Expression2.Length > 0 )
                            item_.Expression2 = item_.Expression2.TrimEnd(null);

                        // editTab is false, so loading does not push each item into the editor.
                        // The OscillatorEditor that builds this controller has not yet found its
                        // own controls at this point.
                        RegisterItem( item_ , false );
                    }finally{
                        if( sr != null ) sr.Dispose();
                    }
                }finally{
                    if( file != null ) file.Dispose();
                }
            }
        }

        public override string RegisterItem( object item , bool editTab ){
            ExtendedResultItem item_ = ( ExtendedResultItem )item;
            String itemName = item_.Name;
            
            // When the name already exists and its class has changed, the old object is taken off
            // the class tree before the base call replaces the row's Tag with the new one.
            if( ListView.Items.ContainsKey( itemName ) ){
                ExtendedResultItem existsItem = ( ( ExtendedResultItem )ListView.Items[ itemName ].Tag );
                if( !existsItem.GroupName.Equals( item_.GroupName ) ){
                    // 既存のアイテムの所属クラスと違った場合、クラスツリーから外す
                    classEditor_.ClassTree.RemoveNode( existsItem );
                }
            }

            // The base returns the item's name, and the tree is updated only when that name is not
            // empty.
            String res = base.RegisterItem( item , editTab );
            // クラスツリーに反映
            if( !string.Equals( res , string.Empty ) ){
                classEditor_.ClassTree.RegisterItem( item , editTab );
            }
            return res;
        }
        /// <summary>
        /// 指定したアイテムを削除
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public override string DeleteItem(object item){

            string res = base.DeleteItem( item );
            // The base returns an empty string when the item is absent or the user answers No; the
            // class tree is then left as it is.
            if( !String.Equals( res , string.Empty ) ){
                // 指定したアイテムをクラスツリーから削除
                classEditor_.ClassTree.RemoveNode( item );
            }
            return res;
        }

        /// <summary>
        /// etdファイルへ登録
        /// </summary>
        /// <param name="item"></param>
        /// <param name="dupMode"></param>
        /// <param name="editTab"></param>
        /// <returns></returns>
        public override bool SaveItem(object item , int dupMode , bool editTab ){
            object target = item;
            // Only duplicate mode (greater than 1) renames. Mode 1 saves under the current name
            // and overwrites its row and file.
            if( dupMode > 1 ){
                String name = ( ( Formula )item ).Name;
                if( ListView.Items.ContainsKey( name ) ){
                    // 同名のアイテムがあればコピー名を付ける
                    String copyName = name + "_Copy";
                    int number = 2;
                    // Copy names run name_Copy, then name_Copy2, name_Copy3 and so on. For
                    // example, if "x" and "x_Copy" both exist, the copy becomes "x_Copy2".
                    while( ListView.Items.ContainsKey( copyName ) ){
                        copyName = name + "_Copy" + number.ToString();
                        number++;
                    }
                    // A copy is made only on a name clash, so the caller's item is never renamed.
                    // Without a clash, the original object is registered and saved.
                    target = new ExtendedResultItem( ( ExtendedResultItem )item );
                    ( ( Formula )target ).Name = copyName;
                }
            }
            String res = RegisterItem( target , editTab );
            // The file is named after the name RegisterItem returns, and FileMode.Create replaces
            // an existing file of that name.
            if( !String.Equals( res , string.Empty ) ){
                // ファイル名を作成して保存
                FileStream fs = new FileStream( AppConstants.PathSettings.EsDataFolder + "/" + Category + "/" + res + ".etd", System.IO.FileMode.Create , System.IO.FileAccess.Write );
                try {
                    StreamWriter sw = new StreamWriter( fs );
                    try {
                        ExtendedResultItem item_ = ( ExtendedResultItem )target;
                        sw.WriteLine( item_.Mode.ToString() );
                        sw.WriteLine( item_.Name );
                        sw.WriteLine( item_.Expression );
                        sw.WriteLine( item_.Description );
                        sw.WriteLine( item_.GroupName );
                        sw.WriteLine( item_.Level.ToString() );
                        sw.WriteLine( item_.Style.ToString() );
                        sw.WriteLine( item_.Variant.ToString() );
                        sw.WriteLine( item_.Precision.ToString() );
                        sw.WriteLine( item_.Width.ToString() );

                        foreach( ParameterRecord ks in item_.Parts.Values ){
                            // The first seven characters of this header, "## para", are what the
                            // loader's parameter loop matches on.
                            sw.WriteLine( "## param" + ks.RowNumber.ToString() );
                            sw.Write( ks.RowNumber.ToString() + ",");
                            sw.Write( ks.FirstText.ToString() + ",");
                            sw.Write( ks.SecondText.ToString() + ",");
                            sw.Write( ks.ThirdText.ToString() + ",");
                            sw.Write( ks.StyleName + ",");
                            sw.WriteLine( ks.ColorName );
                        }
                        sw.WriteLine( "## pend" );
                        sw.WriteLine( "## expr" );
                        // Expression2 is written as it is; the loader rejoins its lines with "\n"
                        // and trims the end.
                        sw.WriteLine( item_.Expression2 );
                        sw.WriteLine( "## eend" );
                    }finally{
                        if( sw != null ) sw.Dispose();
                    }
                }finally{
                    if( fs != null ) fs.Dispose();
                }
                // With this setting on, every save that registered a name also rebuilds the script
                // through ActionButtonHolder.
                if( ConfigLoader.TertiaryOption )
                    ActionButtonHolder.CreateBuildAppScript();
            }
            // Returns true even when registration yielded an empty name and nothing was written.
            return true;
        }
        /// <summary>
        /// 入力情報の編集エディターへの反映
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public override bool LoadItem(object item){
            // Layout is suspended while the editor's fields are filled one by one, and resumed
            // after the last one.
            editor_.Group.SuspendLayout();
            ExtendedResultItem item_ = ( ExtendedResultItem )item;

            editor_.FirstValue     = item_.Name;
            editor_.KeyPrefix      = item_.Category;
            editor_.SecondValue    = item_.Expression;
            editor_.Description     = item_.Description;
            editor_.SelectedClass  = item_.GroupName;
            editor_.SingleFlag     = item_.Level;
            editor_.PrimaryFlags   = item_.Style;
            editor_.SecondaryFlags = item_.Variant;
            editor_.Expression2    = item_.Expression2;
            editor_.ChoiceIndex    = item_.Precision;
            editor_.DisplayFlags   = item_.Width;
            editor_.Rows           = item_.Parts;
            // Comment receives the item's serialized form as it was loaded.
            editor_.Comment        = item_.Serialized;
            editor_.Group.ResumeLayout();

            return true;
        }
    }
}
