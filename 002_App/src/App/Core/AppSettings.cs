/*
 * Gathers the program's fixed text and locations in one static class: names that identify the RSS
 * and Excel processes and the Main and Config sheets, the list's column headers with matching keys
 * (eleven comma-separated entries each, in the same order), status suffixes, error and hint texts
 * in nested classes, dialog captions, file-dialog filters, and folder paths under the
 * application's base directory. Most values are const and compiled into the code that reads them.
 * Texts built with Environment.NewLine cannot be const, so they are static fields filled by field
 * initializers or static constructors before their first use. AppPaths derives every folder once
 * from the cached base directory.
 */
using System;
using System.Windows.Forms;

namespace App.Core
{
    /// <summary>
    /// このソフトウェアのアプリケーション設定
    /// </summary>
    static class AppSettings
    {

        /// <summary>
        /// RSSのプロセスを識別するための名称。変更不可
        /// </summary>
        public const string SourceRss = "RSS";
        /// <summary>
        /// Excelのプロセスを識別するための名称。変更不可
        /// </summary>
        public const string SourceExcel = "EXCEL";
        /// <summary>
        /// 分足データ収集ファイル Main シートの位置 が識別するための名称。変更不可
        /// </summary>
        public const string SheetMain = "Main";
        /// <summary>
        /// 分足データファイル Config シートの位置 が識別するための名称。変更不可
        /// </summary>
        public const string SheetConfig = "Config";
        /// <summary>
        /// アプリケーション作成時、自動生成されるファイルの識別するための名称。変更不可
        /// </summary>
        public const string TestCode = "123";
        /// <summary>
        /// アプリケーションのファイルオープンダイアログで読み込めるデータかを判別する文字列。変更不可
        /// </summary>
        public const string XmlFilePattern = "*.xml";
        /// <summary>
        /// 一覧表で表示される銘柄の項目タイトルコメント
        /// </summary>
        public const string DisplayColumnHeaders = "No,コード,名称,騰落率,現在値,始値,高値,安値,VWAP,出来高,売買高";
        /// <summary>
        /// 一覧表で表示される銘柄の項目名
        /// </summary>
        public const string ColumnKeys = "cNo,cCode,cName,cPerCh,cNow,cOpen,cHigh,cLow,cVwap,cVol,cTurnover";
        /// <summary>
        /// モニタの練習モードステータス
        /// </summary>
        public const string PracticeModeSuffix = " (練習モード中)";
        /// <summary>
        /// モニタの練習モードステータス
        /// </summary>
        public const string PracticeModePausedSuffix = " (練習モード一時停止中)";
        /// <summary>
        /// モニタの練習モードステータス
        /// </summary>
        public const string SeekingSuffix = " (シーク中)";
        /// <summary>
        /// モニタの練習モードステータス
        /// </summary>
        public const string ReinitializingSuffix = " (データの再初期化中)";

        /// <summary>
        /// 開発者が使用するメッセージです。
        /// 更新頻度が少ないメッセージをまとめて作成しています
        /// </summary>
        public static class ErrorMessages{
            #region 開発者用
            /// <summary>
            /// 多重起動はできません
            /// </summary>
            public const string DuplicateLaunchError = "多重起動はできません";
            /// <summary>
            /// 通信に失敗しました
            /// </summary>
            public const string CommunicationFailed = "通信に失敗しました";
            /// <summary>
            /// UnRegist/ ハンドルが不明です
            /// </summary>
            public const string UnregisterInvalidHandle = "UnRegist/ ハンドルが不明です";
            /// <summary>
            /// UnRegist/ アイテムが未登録です。
            /// </summary>
            public const string UnregisterItemMissing = "UnRegist/ アイテムが未登録です。";
            /// <summary>
            /// UnRegist/ トピックが未登録です。
            /// </summary>
            public const string UnregisterTopicMissing = "UnRegist/ トピックが未登録です。";
            /// <summary>
            /// UnRegist/ DDEが初期化されていません。
            /// </summary>
            public const string UnregisterDdeNotInitialized = "UnRegist/ DDEが初期化されていません。";
            /// <summary>
            /// Regist/ ハンドルが不明です
            /// </summary>
            public const string RegisterInvalidHandle = "Regist/ ハンドルが不明です";
            /// <summary>
            /// Regist/ アイテムが未登録です。
            /// </summary>
            public const string RegisterItemMissing = "Regist/ アイテムが未登録です。";
            /// <summary>
            /// Regist/ トピックが未登録です。
            /// </summary>
            public const string RegisterTopicMissing = "Regist/ トピックが未登録です。";
            /// <summary>
            /// Regist/ DDEが初期化されていません。
            /// </summary>
            public const string RegisterDdeNotInitialized = "Regist/ DDEが初期化されていません。";
            /// <summary>
            /// Request/ ハンドルが不明です
            /// </summary>
            public const string RequestInvalidHandle = "Request/ ハンドルが不明です";
            /// <summary>
            /// Request/ アイテムが未登録です。
            /// </summary>
            public const string RequestItemMissing = "Request/ アイテムが未登録です。";
            /// <summary>
            /// Request/ トピックが未登録です。
            /// </summary>
            public const string RequestTopicMissing = "Request/ トピックが未登録です。";
            /// <summary>
            /// Request/ DDEが初期化されていません。
            /// </summary>
            public const string RequestDdeNotInitialized = "Request/ DDEが初期化されていません。";
            /// <summary>
            /// RequestItemData: {0}は登録済みです。
            /// </summary>
            public const string RequestItemAlreadyRegistered = "RequestItemData: {0}は登録済みです。";
            /// <summary>
            /// RequestItemData: {0}は登録されていません。
            /// </summary>
            public const string RequestItemNotRegistered = "RequestItemData: {0}は登録されていません。";
            /// <summary>
            /// 銘柄{0}が登録できませんでした
            /// </summary>
            public const string StockRegisterFailed = "銘柄{0}が登録できませんでした";
            /// <summary>
            /// 銘柄{0}は既に登録されています
            /// </summary>
            public const string StockAlreadyRegistered = "銘柄{0}は既に登録されています";
            /// <summary>
            /// 通信の終了に失敗しました
            /// </summary>
            public const string DisconnectFailed = "通信の終了に失敗しました";

            // 分析グラフ関係

            /// <summary>
            /// エラーメッセージ
            /// オシレータ１が設定されていません
            /// </summary>
            public const string Oscillator1NotSet = "オシレータ１は設定されていません";

            /// <summary>
            /// エラーメッセージ
            /// オシレータ２が設定されていません
            /// </summary>
            public const string Oscillator2NotSet = "オシレータ２は設定されていません";

            /// <summary>
            /// データが保存出来なかったとき
            /// </summary>
            public const string DataSaveFailedDetail = "データが保存液ませんでした : ";
            /// <summary>
            /// データが保存出来なかったとき
            /// </summary>
            public const string DataSaveFailed = "データが保存液ませんでした";
            /// <summary>
            /// 既に登録済みの銘柄を追加しようとしたとき
            /// </summary>
            public const string StockAlreadyInList = "既に登録済みの銘柄です";

            /// <summary>
            /// カーソル位置がなく銘柄が取得できないとき
            /// </summary>
            public const string ListViewEmpty = "リストビューにアイテムがありません";

            /// <summary>
            /// 銘柄リストの銘柄が空の時
            /// </summary>
            public const string StockListEmpty = "銘柄リストがありません";

            /// <summary>
            /// 練習の時刻速度を不正に入力したのとき
            /// </summary>
            public const string PositiveIntegerRequired = "正の整数値を入力してください";
            /// <summary>
            /// 練習の時刻速度を不正に入力したのとき
            /// </summary>
            public const string IntegerRangeRequired = "{0}以上{1}以下の整数値を入力してください";
            /// <summary>
            /// 作成した定義ファイル参照時、間違いがあったとき
            /// </summary>
            public const string IndicatorFileLoadFailed = "ユーザインジケータファイル {0} の読込みに失敗しました。\n{1}";
            #endregion

            /// <summary>
            /// エラー発生時のエラーヘッダです
            /// </summary>
            public const string GenericErrorPrefix = "エラーが発生しました。\n";
            /// <summary>
            /// 野良プログラム及び実装エラー発生時エラーヘッダです
            /// </summary>
            public const string ErrorInSourcePrefix = "{0}にエラーが発生しました。\n";
            /// <summary>
            /// 本体引数実装エラー用
            /// </summary>
            public const string ArgumentCountMismatch = "{0}の引数の数は{2}でなければなりません。{2} 個指定されています";
            /// <summary>
            /// 用語、指標が未定義
            /// </summary>
            public const string UndefinedFunction = "{0}は定義されていません";
            /// <summary>
            /// 用語、指標の取得失敗
            /// </summary>
            public const string RangeUnavailable = "{0}の範囲を取得できません";
            /// <summary>
            /// 引数の数が計算式と一致しない。
            /// </summary>
            public const string ArgumentCountDiffers = "引数の数が一致しません";
            /// <summary>
            /// 引数がおかしい。
            /// </summary>
            public const string InvalidExpressionFormat = "{0} 内のexpression\n{1}\nは誤っています。\n{2}";

            /// <summary>
            /// 空白の計算式
            /// </summary>
            public const string FormulaEmpty = "計算式が空です。";

            /// <summary>
            /// 新規で指標タブ作成時にVisualststyleを選択してなかった時
            /// </summary>
            public const string VisualStyleMissing = "{0}にvisualstyleがありません。";
            /// <summary>
            /// 必須アトリビュートがなし
            /// </summary>
            public const string RequiredAttributeMissing = "{0}に必須アトリビュート{1}が見つかりません";
            /// <summary>
            /// 必須要素無し
            /// </summary>
            public const string RequiredElementMissing = "{0}に必須要素{1}が見つかりません。";

            /// <summary>
            /// 練習用のザラバ記録ファイルを指定してください。
            /// </summary>
            public const string PracticeFileSelectPrompt = "練習用のザラバ記録ファイルを指定してください。";

            /// <summary>
            /// 練習用のザラバ記録ファイルが無いため、実行できません
            /// </summary>
            public const string PracticeFileMissing = "練習用のザラバ記録ファイルが無いため、実行できません。";

            /// <summary>
            /// 練習用のザラバ記録の読込みに失敗しました
            /// </summary>
            public const string PracticeFileReadFailed = "練習用のザラバ記録ファイルの読み込みに失敗しました。";
            /// <summary>
            /// Excelエラーのダイアログ
            /// </summary>
            public static string ExcelRunningPrompt;
            /// <summary>
            /// Filled by the static constructor below rather than declared const, because the text
            /// is built with Environment.NewLine, which is not a compile-time constant; the fields
            /// are writable, so an assignment elsewhere changes the text for the rest of the run.
            /// </summary>
            public static string WorkbookNotOpenedPrompt;
            public static string InvalidSheetFormat;
            /// <summary>
            /// Runs once, before the first read of any of the three static string fields. Reading a
            /// const member of this class does not trigger it, because const values are copied into
            /// the calling code at compile time and never touch the class at run time.
            /// </summary>
            static ErrorMessages()
            {
                // Sentences and Environment.NewLine alternate, so the prompt has four lines: Excel
                // is already running and should be closed, it can be force-ended here, doing so
                // may lose data or make the system unstable, and finally the question whether to
                // force-end the process.
                string[] array = new string[] {
                "既にExcelが起動しています。一度Excelを終了してください。",
                Environment.NewLine,
                "なお、ここでExcelを強制終了させることもできます。",
                Environment.NewLine,
                "ただしその場合、データが失われたり、システムが不安定になったりするなどの、予期しない結果になることがあります。",
                Environment.NewLine,
                "プロセスを強制終了しますか？"
            };
                // string.Concat joins the pieces with no separator, so the NewLine entries are the
                // only line breaks; on Windows each one is CR LF.
                ExcelRunningPrompt = string.Concat(array);
                // Same four-line layout for the case where a cancel or similar step left no
                // workbook open, so Excel cannot close normally: explanation, offer to force-end,
                // risk warning, question.
                string[] strArray2 = new string[] {
                "キャンセルなどの操作によって、ワークブックは開かれませんでした。そのため、Excelは正しく終了されません。",
                Environment.NewLine,
                "ここでExcelを強制終了させることもできます。",
                Environment.NewLine,
                "ただしその場合、データが失われたり、システムが不安定になったりするなどの、予期しない結果になることがあります。",
                Environment.NewLine,
                "プロセスを強制終了しますか？"
            };
                WorkbookNotOpenedPrompt = string.Concat(strArray2);
                // A single line with no break; it is assigned here like the two prompts, so it is
                // set only once the constructor has run.
                InvalidSheetFormat = "Excelファイルのシートフォーマットが正しくありません";
            }
        }

          /// <summary>
          /// ユーザ向けに表示するメッセージです。
          /// 更新頻度が高いメッセージをまとめて作成しています
          /// </summary>
          public static class HintMessages{
              #region Excelなどを終了される方向け

              /// <summary>
              /// データ及びログは暫く経過した後に自動セーブし、通信を終了します。
              /// </summary>
              public const string DataSaveNotice = "データ及びログは暫く経過した後に自動セーブし、通信を終了します。";
              /// <summary>
              /// 暫く経過した後に自動で終了します。
              /// </summary>
              public const string AutoExitNotice = "暫く経過した後に自動で終了します。";
              /// <summary>
              /// 取得した分足データを保存しますかと質問するメッセージボックス
              /// </summary>
              public const string SaveMinuteDataPrompt = "取得した分足データを保存しますか？";
              /// <summary>
              /// 開いているExcelブックを上書き保存しますか？と質問するダイアログ
              /// </summary>
              public const string OverwriteWorkbookPrompt = "Excelブックを上書き保存しますか？";
              /// <summary>
              /// 銘柄ファイルの上書き保存を促すダイアログ
              /// </summary>
              public const string SaveNewListPrompt = "新しい銘柄リストが作成されました。このリストを保存しますか？";

              /// <summary>
              /// 新規銘柄リストが選択されました
              /// </summary>
              public const string NewListSelected = "新規銘柄リストが選択されました";
              #endregion

              #region ヘルプ各々
              /// <summary>
              /// マウスを動かすとヒントが表示されます。
              /// </summary>
              public const string MouseHintText = "マウスを動かすとヒントが表示されます。";

              /// <summary>
              /// 練習モードボタンに設定しているヒント
              /// </summary>
              public const string PracticeFromLogHint = "ザラバ記録ファイルからザラバ情報を再現します";

              /// <summary>
              /// 開始ボタンに設定しているヒント
              /// </summary>
              public const string BuildBoardHint = "データの構築及びExcelボードへのアイテム配置を行います";

              /// <summary>
              /// Excelプロセスを終了したとき
              /// </summary>
              public static string ExcelProcessEndedNotice;

              /// <summary>
              /// 練習モードに入る前にデータの保存を促すメッセージ
              /// </summary>
              public static string SaveBeforePracticePrompt;

              /// <summary>
              /// ボード用Excelファイルの説明
              /// </summary>
              public static string BoardFileHelpText;

              /// <summary>
              /// 銘柄リストファイルの説明
              /// </summary>
              public static string ListFileHelpText;

              /// <summary>
              /// ザラバ記録ファイルの説明
              /// </summary>
              public static string LogFileHelpText;

              /// <summary>
              /// ファイル名の銘柄コード置換の説明
              /// </summary>
              public static string StockCodeWildcardHelp;

              /// <summary>
              /// 銘柄コード入力の説明
              /// </summary>
              public static string CodeInputHelp;

              /// <summary>
              /// 練習モード用記録ファイルの説明
              /// </summary>
              public static string PracticeLogHelp;
              #endregion

          /// <summary>
          /// Runs once before the first read of any static string field of HintMessages; the const
          /// texts above do not wait for it. Every field it sets contains Environment.NewLine,
          /// which is why none of them can be const.
          /// </summary>
          static HintMessages()
          {
            // Two lines joined with +: the Excel process has ended, and to open an Excel file
            // again the user must click a button again.
            ExcelProcessEndedNotice = "Excelプロセスは終了されました。" + Environment.NewLine + "引き続きExcelファイルを開く場合は、再度ボタンなどをクリックして下さい";
            // Three lines: save this session's data before practice mode, unsaved data is all
            // lost, and the question whether to save now.
            string[] array = new string[] { "練習モードに入る前に、今回取得したデータを保存してください。", Environment.NewLine, "保存しない場合、今回取得したデータは全て失われます。", Environment.NewLine, "ここでデータを保存しますか？" };
            SaveBeforePracticePrompt = string.Concat(array);
            // Board file help in three lines; the second and third start with a full-width space,
            // which indents them under the first line.
            string[] strArray2 = new string[] { "株価を監視するためのボードとなります。あなたがデザインしたExcelファイルを指定してください。", Environment.NewLine, "　まだ作成していない場合は、本アプリケーションに添付の「～_ES.xls」の中にある「Config」シートを参考に作成してください。", Environment.NewLine, "　または、「～_ES.xls」をそのまま利用いただく事も可能です。" };
            BoardFileHelpText = string.Concat(strArray2);
            // List file help, same three-line indented layout; its last line says the list file is
            // not needed when only practice mode is run.
            string[] strArray3 = new string[] { "株価を監視する銘柄のリストです。", Environment.NewLine, "　銘柄リストをまだ作成していない場合、上の「作成する」ボタンから作成することも可能です。", Environment.NewLine, "　なお、練習モードのみを実行する場合、こちらのファイルは不要です。" };
            ListFileHelpText = string.Concat(strArray3);
            // Recording file help in four lines, each continuation indented with a full-width
            // space; it points to the settings option that makes the file and to the menu entry
            // that starts practice mode.
            string[] strArray4 = new string[] { "RSSとの通信によって得られた情報の記録ファイルです。", Environment.NewLine, "　本体のメニュー「設定」→「各種設定」で開くダイアログのタブ「その他全般」内の「ザラバ情報～」をチェックしたにファイルが作成されます。", Environment.NewLine, "　練習モードを使用する場合は、この記録ファイルを入手した後、本体メニュー「実行」→「練習モードの開始」より実行してください。", Environment.NewLine, "　練習モードを使用しない場合は、こちらのファイルは不要です。" };
            LogFileHelpText = string.Concat(strArray4);
            // Help text only, no replacement happens here: it tells the user that * stands for the
            // four-digit stock code, so the pattern *_T1.csv names files such as 1234_T1.csv.
            StockCodeWildcardHelp = "文字「*」は銘柄コード4桁に変換されます。" + Environment.NewLine + "東証1部の銘柄のファイル名が○○○○_T1.csvの場合は「*_T1.csv」と入力してください";
            // Three lines: enter a four-digit integer, indices and futures use special strings,
            // and a wrong entry shows a list of valid candidates.
            string[] strArray5 = new string[] { "4桁の整数値を入力します。", Environment.NewLine, "日経平均(n225)等の指数や先物は特殊文字列を入力します。", Environment.NewLine, "入力に誤った場合は、入力可能候補の一覧が表示されます" };
            CodeInputHelp = string.Concat(strArray5);
            // Its continuation lines are indented with an ASCII space, unlike the full-width space
            // used by the file help texts above.
            string[] strArray6 = new string[] { "このファイルは練習モードで使用可能です。", Environment.NewLine, " なお、ファイルはRSSとの通信終了時に作成されます。", Environment.NewLine, " 現在通信中の場合は、ここでの設定変更は通信終了後に有効になります。" };
            PracticeLogHelp = string.Concat(strArray6);
          }
        }

        /// <summary>
        /// アプリケーションが使用するフォルダ
        /// </summary>
        public static class AppPaths{
            /// <summary>
            /// ベースとなるフォルダです
            /// </summary>
            private static string mBaseDirectory = "";

            /// <summary>
            /// アプリケーションのベースディレクトリ。
            /// </summary>
            public static string BaseDirectory{get{
                // Static initializers run in text order, and mBaseDirectory is declared above the
                // folder fields, so its "" is already set when their initializers call this
                // getter; moved below them it would still be null here and Length would throw.
                if (AppPaths.mBaseDirectory.Length == 0){
                    // The empty string marks "not read yet", so the domain's base directory is
                    // fetched once and every later read returns the cached value.
                    AppPaths.mBaseDirectory=AppDomain.CurrentDomain.BaseDirectory;
                }
                // The folder fields append a name with no separator, so they rely on this value
                // ending in one, as AppDomain's base directory normally does; a base of D:\Tool\
                // gives D:\Tool\Data.
                return AppPaths.mBaseDirectory;
            }}
            /// <summary>
            /// データの出力をするフォルダ
            /// </summary>
            public static string DataDirectory = AppPaths.BaseDirectory + "Data";
            /// <summary>
            /// ユーザが自作するグラフ等を登録するフォルダ
            /// </summary>
            public static string FunctionsDirectory = AppPaths.BaseDirectory + "Functions";
            /// <summary>
            /// 本アプリケーションが使用するコンフィグの置き場
            /// </summary>
            public static string ConfigDirectory = AppPaths.BaseDirectory + "Config";
            /// <summary>
            /// 本アプリケーションのログファイルが作成される場所
            /// </summary>
            public static string LogDirectory = AppPaths.BaseDirectory + "Log";

            /// <summary>
            /// 銘柄コードの分足データファイル（DataDirectory 内の コード.dat）。フォルダが無ければ作る
            /// </summary>
            public static string DayFilePath(int code){
                // CreateDirectory does nothing when the folder already exists and also creates
                // missing parents, so it is cheap to repeat on every call; if the folder cannot be
                // created it throws before any path is returned.
                System.IO.Directory.CreateDirectory(AppPaths.DataDirectory);
                // Path.Combine supplies the separator: code 1234 gives DataDirectory\1234.dat and
                // a negative code gives a name such as -5.dat. DataDirectory is read on each call,
                // so assigning that writable field redirects every later file.
                return System.IO.Path.Combine(AppPaths.DataDirectory, code.ToString() + ".dat");
            }
        }

        /// <summary>
        /// Window and dialog captions; all are const except SelectMergeFolder, a static field
        /// because its two lines are joined with Environment.NewLine. That text tells the user the
        /// chosen folder must contain subfolders named with eight-digit dates that hold the csv
        /// data.
        /// </summary>
        public static class DialogCaptions{
            /// <summary>
            /// 警告を意味する文字列
            /// </summary>
            public const string Warning = "警告";
            /// <summary>
            /// 確認を意味する文字列
            /// </summary>
            public const string Confirm = "確認";
            /// <summary>
            /// エラーを意味する文字列
            /// </summary>
            public const string Error = "エラー";
            /// <summary>
            /// ボード用Excelファイルを開くときに使用するダイアログタイトル
            /// </summary>
            public const string OpenBoardFile = "ボード用Excelファイルを開く";
            /// <summary>
            /// 銘柄リストファイルを開く ときに使用するダイアログタイトル
            /// </summary>
            public const string OpenListFile = "銘柄リストファイルを開く";
            /// <summary>
            /// 銘柄リストファイルを保存するときに使用するダイアログタイトル
            /// </summary>
            public const string SaveListFile = "銘柄リストファイルの保存";
            /// <summary>
            /// 練習用ザラバ記録ファイルを読み込み時のダイアログタイトル
            /// </summary>
            public const string SelectLogFile = "ザラバ記録ファイルを指定する";
            /// <summary>
            /// 記録データを保存するときに使用するダイアログタイトル
            /// </summary>
            public const string SaveData = "データの保存";

            /// <summary>
            /// データマージ用のダイアログタイトル
            /// </summary>
            public static string SelectMergeFolder = "データマージ用csvデータフォルダを選択して下さい。" + Environment.NewLine + "指定フォルダ配下には、csvデータが格納されている、名前が年月日８桁の数字であるサブフォルダが必要です。";
        }

        /// <summary>
        /// Filters use the file dialog format of description and pattern pairs separated by |:
        /// BoardFile offers two choices, *_ES.xls first and every .xls second, while ListFile and
        /// LogFile offer one each. NewListFileName carries the .elf extension that ListFile
        /// matches.
        /// </summary>
        public static class FileFilters{
            /// <summary>
            /// ツール用Excelファイルを開く ときに使用するフィルター (Excelファイルだけにするために使用する)
            /// </summary>
            public const string BoardFile = "ボード用Excelファイル(*_ES.xls)|*_ES.xls|全てのExcelファイル(*.xls)|*.xls";
            /// <summary>
            /// 銘柄リストファイルを開く ときに使用するフィルター (特定の拡張子だけにするために使用する)
            /// </summary>
            public const string ListFile = "銘柄リストファイル(*.elf)|*.elf";
            /// <summary>
            /// ザラバ記録ファイルを読み込むときに使用するフィルター (特定の拡張子だけにするために使用する)
            /// </summary>
            public const string LogFile = "ザラバ記録ファイル(*.esb)|*.esb";

            /// <summary>
            /// 新規で銘柄リスト作っている時、何も対策しないで
            /// ファイル上書き保存するときに使用する名前
            /// </summary>
            public const string NewListFileName = "新規銘柄リスト.elf";
        }
    }
}
