/*
 * Keeps the current watch list as one shared static list of WatchItem records and moves it to and
 * from text files. LoadFromFile reads comma-separated lines in code page 932, and LoadFromCodes
 * looks codes up in the settings' stock master. Both replace the list's contents and build each
 * entry through WatchItemFactory.get_iss_data, dropping any for which it returns a message.
 * SaveToFile writes the list back in the same field order. AddItem compares entries by reference,
 * so the list can hold two items with the same code.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

using App.Data;
using App.Core;


namespace Modes
{
    /// <summary>
    /// Plain record for one listed stock; memo is set neither by this constructor nor by
    /// SaveToFile.
    /// </summary>
    public class WatchItem
    {
        public string name; // 銘柄名称（.elf の 2 列目）
        public string code; // 銘柄コード（.elf の 1 列目、DDE のトピック）
        public int order; // 銘柄コードの数値
        public string market; // 市場名称（.elf の 3 列目）
        public string kind; // 種別（.elf の 4 列目）
        public string memo;
        public Token definition;
        public Group source;

        public WatchItem(string pName, string pCode, int pOrder, string pMarket, string pKind, Token pDefinition, Group pSource)
        {
            this.name = pName;
            this.code = pCode;
            this.order = pOrder;
            this.market = pMarket;
            this.kind = pKind;
            this.definition = pDefinition;
            this.source = pSource;
        }

    }
    public static class WatchList
    {
        //  追加された銘柄一覧
        private static List<WatchItem> IssNode = new List<WatchItem>();

        /// <summary>
        /// 指定銘柄をリストに追加します。
        /// </summary>
        /// <param name="p"></param>
        public static void AddItem(WatchItem p)
        {
            // Contains uses Equals, which WatchItem does not override, so only the very same
            // object is refused; two items built with the same code are both kept. Items stay in
            // the order they were added.
            if(!IssNode.Contains(p)){
                IssNode.Add(p);
            }
            
        }
        /// <summary>
        /// 指定銘柄をリストから削除します。
        /// </summary>
        /// <param name="p"></param>
        public static void RemoveItem(WatchItem p)
        {
            // Removes by reference; an item not in the list is ignored.
            if (IssNode.Contains(p))
            {
                IssNode.Remove(p);
            }
        }
        /// <summary>
        /// 銘柄リストを取得する
        /// </summary>
        public static List<WatchItem> Items
        {
            // The live list, not a copy: changes made through it skip AddItem's check.
            get
            {
                return IssNode;
            }
        }
        /// <summary>
        /// ファイルからリストを読み込む
        /// </summary>
        /// <param name="p">読み込むファイル名を設定します</param>
        /// <returns>成否</returns>
        public static bool LoadFromFile(string p)
        {
            // Any exception makes the result false. The list is cleared only once the file is
            // open, so a missing or locked file leaves the old list intact, while an error during
            // reading leaves the items read so far. true comes back even when no line produced an
            // item.
            try
            {
                using (FileStream fs = new FileStream(p, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // Code page 932 is Shift_JIS, the same encoding SaveToFile writes.
                    using (StreamReader r = new StreamReader(fs, Encoding.GetEncoding(932)))
                    {
                        string sBuffer="";
                        IssNode.Clear();                       
                        string[] sLine;
                                                
                        string sMsg="";
                        while (r.EndOfStream == false)
                        {

                            #region 銘柄属性取得
                            sBuffer = r.ReadLine();
                            // Splits on every comma with no quoting, and fields after the fourth
                            // are ignored; the line "1234,AAA ,M1,K" gives code 1234 and name AAA
                            // once trimmed.
                            sLine = sBuffer.Split(",".ToCharArray());
                            sMsg = "";

                            // Lines with fewer than four fields are skipped. Fields 0 to 3
                            // follow SaveToFile's order: code, name, market, kind.
                            if (sLine != null && sLine.Length > 3)
                            {
                                WatchItem tIssData = WatchItemFactory.get_iss_data(sLine[0].Trim(), sLine[1].Trim(), sLine[2].Trim(), sLine[3].Trim(), out sMsg);
                                // A non-empty message from the factory drops the entry without
                                // telling the caller.
                                if (sMsg.Length == 0)
                                {
                                    AddItem(tIssData);
                                }
                            }
                            #endregion
                        }
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 銘柄ﾏｽﾀのコードを指定してItemfileを作成する。
        /// </summary>
        /// <param name="p">銘柄ﾏｽﾀのコードのリストを設定します</param>
        /// <returns>成否</returns>
        public static bool LoadFromCodes(List<int> p)
        {
            // Clears first, so a null argument throws only after the old items are gone. Codes
            // missing from the master are skipped and the result is always true: [1234, 9999,
            // 1234] with 9999 unknown yields two separate items for 1234, since AddItem compares
            // by reference.
            IssNode.Clear();

            string sMsg = "";

            foreach (int prtCode in p)
            {
                if (SettingsWriter.BrandIndex.Stocks.ContainsKey(prtCode))
                {
                    // 銘柄データを取得する。
                    MarketInfo tClass = SettingsWriter.BrandIndex.Stocks[prtCode];
                    // Name, market and kind come from the master entry; the code text is the
                    // integer in plain decimal, so leading zeros are not kept.
                    WatchItem tData = WatchItemFactory.get_iss_data(prtCode.ToString(), tClass.name, tClass.market, tClass.kind, out sMsg);
                    if (sMsg.Length == 0){
                        AddItem(tData);
                    }                     
                }
            }
            return true;
        }


        /// <summary>
        /// リストからファイルに保存する
        /// </summary>
        /// <param name="p">保存するファイル名を設定します</param>
        /// <returns>成否</returns>
        public static bool SaveToFile(string p)
        {
            // FileMode.Create empties an existing file before writing; on any exception the method
            // returns false and the file may hold only part of the list.
            try
            {
                using (FileStream fs = new FileStream(p, FileMode.Create, FileAccess.Write))
                {
                    using (StreamWriter r = new StreamWriter(fs, Encoding.GetEncoding(932)))
                    {
                        foreach (WatchItem t in IssNode){
                            // One unquoted line per item in code, name, market, kind order, the
                            // order LoadFromFile reads back; a null field is written as an empty
                            // string, and order and memo are not saved.
                            r.Write( t.code+ ",");
                            r.Write( t.name + ",");
                            r.Write( t.market + ",");
                            r.Write(t.kind+System.Environment.NewLine );
                        }
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
    }
}
