/*
 * Application-wide constants: name strings, config key prefixes that tag item categories, data
 * folder paths built from the application base directory, and the captions, file dialog filters,
 * error messages and prompts shown to the user. Several texts are static rather than const because
 * they join Environment.NewLine, which is not a compile-time constant.
 */
using System;

namespace App.Settings
{
	/// <summary>
	/// システム定数群
	/// </summary>
    static class AppConstants
    {
        public const string ExcelName	= "EXCEL";
        public const string MainName	= "Main";

        public const string ConfigName		= "Config";
        public const string DefaultPassword			= "123";

        public static class ConfigKeys
        {
            /// <summary>
            /// These keys are plain static fields, so any code can reassign them at run time. They
            /// serve as the name prefix before the first underscore, e.g. "ulc" for user constants
            /// in ConstantEditor and "ocl" as the placeholder category in ItemTreeManager.
            /// </summary>
            public static string PriceKey = "prc";
            public static string VolumeKey = "vol";
            public static string OpenCloseKey = "ocl";
            public static string OscillatorKey = "osc";
            public static string UpperLimitKey = "ul";
            public static string UpperLimitCustomKey = "ulc";
            public static string LimitKey = "l";
        }


        internal static class PathSettings
        {
            public static string BaseDirectory
            {
                get
                {
                    // The base directory is looked up on the first read and then cached; an empty
                    // cache means it has not been read yet.
                    if (baseDirectory.Length == 0)
                    {
                        baseDirectory = System.AppDomain.CurrentDomain.BaseDirectory;
                    }
                    return baseDirectory;
                }
            }

            /// <summary>
            /// This field must stay declared above the folder fields: static initializers run in
            /// textual order, and the folder initializers read BaseDirectory, which would find this
            /// field null if it were declared after them.
            /// </summary>
            private static string baseDirectory = "";

            /// <summary>
            /// Folder names are appended with no separator, so the base directory's own trailing
            /// separator is what divides them; the values are fixed at type initialization but can
            /// still be reassigned.
            /// </summary>
            public static string EsDataFolder = BaseDirectory + "EsData";

            public static string FunctionsFolder = BaseDirectory + "Functions";

            public static string ConfigFolder = BaseDirectory + "Config";
        }

        
        internal static class UiTexts		// msg表示の際に利用するキャプションリスト
        {
            public const string WarningTitle = "警告";
            public const string ConfirmTitle = "確認";

            public const string BoardFileOpenTitle = "ボード用Excelファイルを開く";
            public const string ListFileOpenTitle = "銘柄リストファイルを開く";
            public const string ListFileSaveTitle = "銘柄リストファイルの保存";
            public const string DataSaveTitle = "データの保存";


            public static string MergeFolderPrompt = "データマージ用csvデータフォルダを選択して下さい。" + Environment.NewLine +
                                            "指定フォルダ配下には、csvデータが格納されている、名前が年月日８桁の数字であるサブフォルダが必要です。";

        }

        internal static class FileFilters	//　オープンファイルダイアログで利用するフィルタリストの定義
        {
            /// <summary>
            /// Dialog filters alternate a description and a pattern separated by "|", so this one
            /// offers two choices.
            /// </summary>
            public const string BoardExcelFilter = "ボード用Excelファイル(*_ES.xls)|*_ES.xls|全てのExcelファイル(*.xls)|*.xls";
            public const string SymbolListFilter = "銘柄リストファイル(*.elf)|*.elf";

            public const string DefaultSymbolListFileName = "新規銘柄リスト.elf";
        }


        internal static class DdeMessages		// msg表示（エラー）の際に利用するメッセージリスト
        {
            public const string MultipleStartError = "多重起動はできません";
            public const string CommunicationFailed = "通信に失敗しました";

            // アイテムやトピックが初期化されていないかったり、
            // 登録されていない・・・存在が確認できない時のメッセージ
            public const string UnregistInvalidHandle = "UnRegist/ ハンドルが不明です";
            public const string UnregistItemMissing = "UnRegist/ アイテムが未登録です。";
            public const string UnregistTopicMissing = "UnRegist/ トピックが未登録です。";
            public const string UnregistNotInitialized = "UnRegist/ DDEが初期化されていません。";


            public const string RegistInvalidHandle = "Regist/ ハンドルが不明です";
            public const string RegistItemMissing = "Regist/ アイテムが未登録です。";
            public const string RegistTopicMissing = "Regist/ トピックが未登録です。";
            public const string RegistNotInitialized = "Regist/ DDEが初期化されていません。";


            public const string RequestInvalidHandle = "Request/ ハンドルが不明です";
            public const string RequestItemMissing = "Request/ アイテムが未登録です。";
            public const string RequestTopicMissing = "Request/ トピックが未登録です。";
            public const string RequestNotInitialized = "Request/ DDEが初期化されていません。";


            // 情報を取得するかどうかの判定の際の確認メッセージ
            public const string RequestItemAlreadyRegistered = "RequestItemData: {0}は登録済みです。";
            public const string RequestItemNotRegistered = "RequestItemData: {0}は登録されていません。";


            // 銘柄が登録されているかを確認する際のチェック処理時の確認メッセージ
            public const string RegisterSymbolFailed = "銘柄{0}が登録できませんでした";
            public const string SymbolAlreadyRegistered = "銘柄{0}は既に登録されています";


            public const string CloseCommunicationFailed = "通信の終了に失敗しました";
            public const string Oscillator1NotSet = "オシレータ１は設定されていません";
            public const string Oscillator2NotSet = "オシレータ２は設定されていません";


            public const string DataSaveFailedPrefix = "データが保存液ませんでした : ";
            public const string DataSaveFailed = "データが保存液ませんでした";
            public const string AlreadyRegisteredSymbol = "既に登録済みの銘柄です";


            public const string ListViewEmpty = "リストビューにアイテムがありません";
            public const string SymbolListEmpty = "銘柄リストがありません";


            /// <summary>
            /// Yes/No prompt asking whether to force-terminate an Excel process that is already
            /// running.
            /// </summary>
            public static string ExcelRunningPrompt	= "既にExcelが起動しています。一度Excelを終了してください。"+System.Environment.NewLine +
								"なお、ここでExcelを強制終了させることもできます。"+System.Environment.NewLine +
								"ただしその場合、データが失われたり、システムが不安定になったりするなどの、予期しない結果になることがあります。"+System.Environment.NewLine +
								"プロセスを強制終了しますか？";

            public const string PositiveIntegerRequired = "正の整数値を入力してください";
            /// <summary>
            /// Takes the lower bound as {0} and the upper bound as {1}.
            /// </summary>
            public const string IntegerRangeRequired = "{0}以上{1}以下の整数値を入力してください";
            public const string ErrorOccurredFormat = "{0}にエラーが発生しました。\n";
            /// <summary>
            /// Refers to {0} and {2}, so string.Format needs at least three arguments here or
            /// throws FormatException.
            /// </summary>
            public const string ArgumentCountMismatchFormat = "{0}の引数の数は{2}でなければなりません。{2} 個指定されています";
            public const string UndefinedFormat = "{0}は定義されていません";
            public const string RangeUnavailableFormat = "{0}の範囲を取得できません";
            public const string ArgumentCountMismatch = "引数の数が一致しません";

            public static string ExcelNotClosedPrompt	= "キャンセルなどの操作によって、ワークブックは開かれませんでした。そのため、Excelは正しく終了されません。"+System.Environment.NewLine +
                                    "ここでExcelを強制終了させることもできます。"+System.Environment.NewLine +
                                    "ただしその場合、データが失われたり、システムが不安定になったりするなどの、予期しない結果になることがあります。"+System.Environment.NewLine +
                                    "プロセスを強制終了しますか？";

            public static string ExcelSheetFormatError = "Excelファイルのシートフォーマットが正しくありません";


        }

        
        internal static class PromptTexts		// msg表示（情報）の際に利用するメッセージリスト
        {
            /// <summary>
            /// Informational prompts, kept separate from the error messages above.
            /// </summary>
            public const string SaveFetchedMinuteDataPrompt = "取得した分足データを保存しますか？";
            public const string OverwriteWorkbookPrompt = "Excelブックを上書き保存しますか？";
            public const string SaveNewListPrompt = "新しい銘柄リストが作成されました。このリストを保存しますか？";
            public const string NewListSelected = "新規銘柄リストが選択されました";
            public const string MouseHintText = "マウスを動かすとヒントが表示されます。";
            
                								// excelプロセスが終了のメッセージ
            public static string ExcelTerminatedMessage     = "Excelプロセスは終了されました。" + System.Environment.NewLine + "引き続きExcelファイルを開く場合は、再度ボタンなどをクリックして下さい";

                                            //　ボード用excelの登録（参照）ボタンのヒントメッセージ
            public static string BoardFileHelp  = "株価を監視するためのボードとなります。ユーザーがデザインしたxlsファイルを指定してください。" + System.Environment.NewLine +
                                        "まだ作成していない場合は、本アプリケーションに添付の「sanmple.xls」の中にある「Config」シートを参考に作成してください。" + System.Environment.NewLine +
                                        "または、「sanmple.xls」をそのまま利用いただく事も可能です。";

                                            // （登録）ボタンのヒントメッセージ
            public static string SymbolListHelp     = "株価を監視する銘柄のリストです。" + System.Environment.NewLine +
                                        "銘柄リストをまだ作成していない場合、上の「作成する」ボタンから作成することも可能です。" + System.Environment.NewLine +
                                        "（インターネットから銘柄情報を検索し、自動的に楽天ＲＳＳの銘柄コードリストを作成します。）";

        }


    }

}
