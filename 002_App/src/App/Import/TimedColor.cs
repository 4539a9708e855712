/*
 * Holds a timestamp, a 16-bit index, a colour value and the raw bytes it came from. It converts a
 * time of day to and from a packed integer and a colour to three bytes.
 */
namespace App.Import {
    using System;

    internal class TimedColor {
        private DateTime time;
        private ushort index;
        private int rgb;
        private byte[] raw;

        public TimedColor(DateTime time, int index, int rgb, byte[] raw) {
            this.time = time;
            // Indexes above 65535 keep only their low 16 bits.
            this.index = (ushort)index;
            this.rgb = rgb;
            this.raw = raw;
        }

        /// <summary>DateTimeの時刻部分を数値に変換（ms単位まで）</summary>
        public int PackedTime {
            get
            {
                // Packs the time as hour << 22 | minute << 16 | second << 10 | millisecond.
                // Example: 13:45:30.250 gives ((13 * 64 + 45) * 64 + 30) * 1024 + 250 = 57506042.
                // The date is not kept.
                int packed = this.time.Hour;
                packed <<= 6;
                packed += this.time.Minute;
                packed <<= 6;
                packed += this.time.Second;
                packed <<= 10;
                packed += this.time.Millisecond;

                return packed;
            }
        }

        /// <summary>変換した数値からDateTimeを取得</summary>
        public static DateTime UnpackTime(int packed) {
            // Reverses PackedTime with 10 bits for milliseconds and 6 each for seconds and
            // minutes, and puts the time on 1 January of year 1. Hours of 24 or more make the
            // DateTime constructor throw.
            int rest = packed;
            int millisecond = rest & 0x3ff;
            rest >>= 0xa;
            int second = rest & 0x3f;
            rest >>= 0x6;
            int minute = rest & 0x3f;
            rest >>= 0x6;

            // int型からDateTime型へ変換
            return new DateTime(1, 1, 1, rest, minute, second, millisecond);
        }

        /// <summary>色値を３バイトのバイト配列にして取得（BigEndian）</summary>
        public byte[] ToRgbBytes() {
            // Only the low 24 bits are used, so 0x12AB34 gives 0x12, 0xAB, 0x34.
            byte[] bytes = new byte[3];
            bytes[0] = (byte)((this.rgb & 0xff0000) >> 0x10);
            bytes[1] = (byte)((this.rgb & 0xff00) >> 0x8);
            bytes[2] = (byte)(this.rgb & 0xff);

            return bytes;
        }

        /// <summary>DateTimeを取得</summary>
        public DateTime Time {
            get
            {
                return this.time;
            }
        }

        /// <summary>インデックスを取得</summary>
        public ushort Index {
            get
            {
                return this.index;
            }
        }

        /// <summary>色値（下位３バイト）を取得</summary>
        public int Rgb {
            get
            {
                return this.rgb;
            }
        }

        /// <summary>元データ（バイト配列）を取得</summary>
        public byte[] Raw {
            get
            {
                return this.raw;
            }
        }

        public override string ToString() {
            // debug用
            return "";
        }
    }
}
