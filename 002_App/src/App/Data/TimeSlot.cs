/*
 * Holds a read-only integer slot and double weight, built either from the two numbers or from a
 * colon-separated definition string.
 */
namespace App.Data {
    using System;

    /// <summary>自動更新対象の情報を保持するクラス</summary>
    internal class TimeSlot {
        private int slot;
        private double weight;

        /// <summary>スロットの取得</summary>
        public int Slot {
            get
            {
                return this.slot;
            }
        }

        /// <summary>重みの取得</summary>
        public double Weight {
            get
            {
                return this.weight;
            }
        }

        /// <summary>コンストラクタ</summary>
        public TimeSlot(int slot, double weight) {
            this.slot = slot;
            this.weight = weight;
        }

        public TimeSlot(string definition) {
            // The first field is ignored, so "A:3:0.5" gives slot 3 and weight 0.5. Fewer than
            // three fields throws, and the weight is parsed with the current culture.
            string[] parts = definition.Split(':');
            this.slot = Int32.Parse(parts[1]);
            this.weight = Double.Parse(parts[2]);
            return;
        }
    }
}
