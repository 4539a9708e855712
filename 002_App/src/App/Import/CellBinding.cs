/*
 * Ties one quote key to an Excel cell and to the QuoteSheet it updates, and carries the state
 * WriteQueue needs: the cached shown text, the region kind, an optional position inside a batch
 * array and the blink state. The constructors give a cell and keep isLinked set only when both row
 * and column are positive. The writer thread and the blink timer callbacks both use the blink
 * counters, the cell and its interior, so the properties read them under one private lock. Dispose
 * releases the cell's COM objects.
 */
namespace App.Import {
    using System;
    using System.Threading;
    using Excel;

    internal partial class CellBinding : IDisposable {
        // Data部にセルの値はない場合
        public const char NullChar = '\0';

        // キー
        public string key;

        // パフォーマンス向上のための直近の値格納用
        public string text;

        // セルの位置（行）
        public int row;

        // セルの位置（列）
        public int column;

        // 銘柄情報
        public QuoteSheet config;

        // 上限側の値を使う行かどうかを識別
        public bool usesUpperLimit;

        // 行の種類
        public Region kind;

        // 点滅後に戻す背景色
        public int baseColorIndex;

        // セルと連携しているか
        public bool isLinked;

        // データソースの識別番号
        public int sourceId;

        /// <summary>まとめて書き込む配列内の行</summary>
        public int groupRow;

        /// <summary>まとめて書き込む配列内の列</summary>
        public int groupColumn;

        // セル
        private Excel.Range range;

        // セルのバックグラウンド
        private Excel.Interior interior;
        /// <summary>
        /// blinkStep is -1 when idle, otherwise the number of colour changes already made.
        /// blinkCount is -1 until the first quote value arrives, then holds the number of changes a
        /// blink makes.
        /// </summary>
        private int blinkStep;
        private int blinkCount;

        /// <summary>タイマー</summary>
        private System.Threading.Timer timer;
        private readonly object syncRoot;

        /// <summary>コンストラクタ（キーと種類のみ指定）</summary>
        public CellBinding(string key, QuoteSheet config, Region kind) : this(key, 0, 0, config) {
            // The chained constructor receives row and column 0, so a binding made this way has no
            // cell and is not linked.
            this.kind = kind;

            // CUR処理の特殊処理
            if (kind == Region.Quote) {
                this.InitializeCell();
            }
        }

        /// <summary>コンストラクタ</summary>
        public CellBinding(string key, int row, int column, QuoteSheet config) {
            this.isLinked = true;
            this.sourceId = -1;
            this.groupRow = -1;
            this.groupColumn = -1;
            this.blinkStep = -1;
            this.blinkCount = -1;
            this.syncRoot = new Object();
            this.key = key;
            this.row = row;
            this.column = column;
            this.config = config;
            this.usesUpperLimit = false;

            this.sourceId = App.Core.SettingsWriter.RssDefinition.GetId(key);

            // The binding gets a cell only when both row and column are positive, and its kind is
            // then forced to Text.
            if ((row > 0) && (column > 0)) {
                this.kind = Region.Text;
                this.range = BoardPlayer.CellRange[(object)this.row, (object)this.column] as Excel.Range;
                return;
            } else {
                this.isLinked = false;
            }
        }

        public int BlinkStep {
            get
            {
                int value;

                // ロックする
                lock(this.syncRoot) {
                    value = this.blinkStep;
                }

                return value;
            }

            set
            {
                // ロックする
                lock(this.syncRoot) {
                    this.blinkStep = value;
                }
            }
        }

        public int BlinkCount {
            get
            {
                int value;

                // ロックする
                lock(this.syncRoot) {
                    value = this.blinkCount;
                }

                return value;
            }

            set
            {
                // ロックする
                lock(this.syncRoot) {
                    this.blinkCount = value;
                }
            }
        }

        public void StartTimer(TimerCallback callback, object state, int dueTime, int period) {
            // Each call creates a new timer and replaces the stored reference. WriteQueue passes
            // period -1, so each timer fires once.
            this.timer = new Timer(callback, state, dueTime, period);
        }

        /// <summary>セルの取得</summary>
        public Excel.Range CellRange {
            get
            {
                Excel.Range value;

                // ロックする
                lock(this.syncRoot) {
                    value = this.range;
                }

                return value;
            }
        }

        /// <summary>セルのバックグラウンドの取得</summary>
        public Excel.Interior CellInterior {
            get
            {
                Excel.Interior value;

                // ロックする
                lock(this.syncRoot) {
                    value = this.interior;
                }

                return value;
            }
        }

        /// <summary>点滅に使うセルの背景と、点滅後に戻す背景色を取得（セルのない場合は何もしない）</summary>
        public void InitializeCell() {
            // ロックする
            lock(this.syncRoot) {
                if (this.range != null) {
                    // Blink restores this colour index after each highlight, so this must run
                    // before a blink starts.
                    this.interior = this.range.Interior;
                    this.baseColorIndex = System.Convert.ToInt32(this.interior.ColorIndex);
                }
            }
        }

        /// <summary>最良気配のセルとして、値の変化で背景色を点滅させる</summary>
        public void SettingPropertyBackColor() {
            // As a Quote binding, WriteQueue compares each new value with the bid or ask price and
            // blinks the cell when the value changes.
            this.kind = Region.Quote;
            this.InitializeCell();
        }

        public void Dispose() {
            if (this.interior != null) {
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(this.interior);
            }

            if (this.range != null) {
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(this.range);
            }
        }
    }
}
