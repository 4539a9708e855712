/*
 * A serializable message carrying an elapsed time in milliseconds, a topic name, an item name, a
 * sequence number and a byte payload. The setters enforce that the elapsed time is non-negative
 * and that both names are non-null. Both names start as "", so a fresh message never holds null
 * names. The copy constructor goes through CopyFrom and the full constructor goes through Assign,
 * and both route every value through the property setters so the same checks apply.
 */
using System;

namespace App.Messaging
{
    [Serializable]
    public class TopicMessage
    {
        private int m_ElapsedMs;

        public int ElapsedMs
        {
            get
            {
                return this.m_ElapsedMs;
            }
            set
            {
                // Zero is allowed; only negative values throw.
                if (value < 0)
                {
                    throw new System.Exception ("経過時刻がマイナスに設定されています。");
                }
                this.m_ElapsedMs = value;
            }
        }

        private System.String m_TopicName = "";
        public string TopicName
        {
            get
            {
                return this.m_TopicName;
            }
            set
            {
                if (value == null)
                {
                    // The exception type is NullReferenceException rather than an argument
                    // exception, so callers catching by type must match it.
                    throw new System.NullReferenceException (
                        "トピック名がnullに設定されています。");
                }
                this.m_TopicName = value;
            }
        }

        private System.String m_ItemName = "";
        public string ItemName
        {
            get
            {
                return this.m_ItemName;
            }
            set
            {
                if (value == null)
                {
                    throw new System.NullReferenceException (
                        "アイテム名がnullに設定されています。");
                }
                this.m_ItemName = value;
            }
        }

        private System.UInt32 m_Sequence;
        public System.UInt32 Sequence
        {
            get
            {
                return this.m_Sequence;
            }
            set
            {
                // Sequence accepts any value, including wraparound from UInt32.MaxValue to 0.
                this.m_Sequence = value;
            }
        }

        private byte[] m_Payload;
        public byte[] Payload
        {
            get
            {
                return this.m_Payload;
            }
            set
            {
                // The array is stored by reference and may be null.
                this.m_Payload = value;
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public TopicMessage ()
        {
        }

        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="source"></param>
        public TopicMessage (TopicMessage source)
        {
            // A null source throws on its first property read.
            this.CopyFrom (source);
        }

        public TopicMessage (System.Int32 elapsedMs, System.String topicName, System.String
            itemName, System.UInt32 sequence, byte[] payload)
        {
            this.Assign (elapsedMs, topicName, itemName, sequence, payload);
        }

        public void CopyFrom (TopicMessage source)
        {
            // Payload is assigned by reference, so both messages share one byte array after the
            // copy.
            this.ElapsedMs = source.ElapsedMs;
            this.TopicName = source.TopicName;
            this.ItemName = source.ItemName;
            this.Sequence = source.Sequence;
            this.Payload = source.Payload;
        }

        public void Assign (System.Int32 elapsedMs, System.String topicName, System.String itemName,
            System.UInt32 sequence, byte[] payload)
        {
            // The elapsed time is checked first, so a negative elapsedMs throws before either name
            // is assigned.
            this.ElapsedMs = elapsedMs;
            this.TopicName = topicName;
            this.ItemName = itemName;
            this.Sequence = sequence;
            this.Payload = payload;
        }
    }
}
