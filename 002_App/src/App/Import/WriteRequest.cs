/*
 * Pairs received bytes with their target CellBinding and a timestamp. WriteQueue passes the
 * timestamp to the sheet's trade and snapshot updates.
 */
namespace App.Import {
    using System;

    /// <summary>セルへの書き込み要求</summary>
    internal class WriteRequest {
        // セルの情報
        public CellBinding binding; // キューが値を処理するときに使用

        // 受信したデータ（バイト配列）
        public byte[] data;

        // 受信した時間
        public DateTime timestamp;

        /// <summary>コンストラクタ</summary>
        public WriteRequest(CellBinding binding, byte[] data) {
            this.data = data;
            this.binding = binding;
            // Without an explicit time, the request is stamped when it is constructed, not when
            // Run processes it.
            this.timestamp = System.DateTime.Now;
        }

        /// <summary>コンストラクタ</summary>
        public WriteRequest(CellBinding binding, byte[] data, DateTime timestamp) {
            this.binding = binding;
            this.data = data;
            this.timestamp = timestamp;
        }
    }
}
