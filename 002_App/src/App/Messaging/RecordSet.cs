/*
 * Keeps an ordered list of TopicMessage entries beside a DdeItemCollection keyed by this set's
 * name, topic and item. Every add or insert also registers the topic and item in the store unless
 * that key exists, so the list may hold repeats while the store keeps one entry per key. RemoveAt
 * drops the store entry only once no remaining message shares the removed topic and item. Because
 * Name is part of the store key, renaming after adding leaves earlier entries under the old name.
 */
using System;
using System.Xml.Serialization;
using System.Collections;

namespace App.Messaging
{
    [Serializable]
    public class RecordSet
    {
        public RecordSet()
        {
        }

        public RecordSet(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Copies each entry of kd under the new name, registering it in a fresh store.
        /// </summary>
        public RecordSet(string name, RecordSet kd)
        {
            Name = "";
            Store = new DdeItemCollection();
            Items = new ArrayList();

            Name = name;

            for(int i = 0;i < kd.Count;i++)
            {
                AddStockToDataset(kd[i].TopicName, kd[i].ItemName, kd[i].Sequence, kd[i].Payload );
                Items.Add( new TopicMessage(kd[i]) );
            }
        }

        #region routins
        /// <summary>
        /// 添加一只股票
        /// </summary>
        public int Add(TopicMessage message)
        {
            AddStockToDataset(message.TopicName, message.ItemName, message.Sequence, message.Payload);
            return Items.Add(message);
        }

        public int Add(int iType, string sCode, string sName, System.UInt32 lType, byte[] bblock)
        {
            AddStockToDataset(sCode, sName, lType, bblock);
            return Items.Add(new TopicMessage(iType, sCode, sName, lType, bblock));
        }

        public void Insert(int index, TopicMessage message)
        {
            AddStockToDataset(message.TopicName, message.ItemName, message.Sequence, message.Payload);
            Items.Insert(index, message);
        }

        public void RemoveAt(int index)
        {
            // A copy is taken before removal so its topic and item can still be compared
            // afterwards.
            TopicMessage z = new TopicMessage((TopicMessage)Items[index]);
            
            Items.RemoveAt(index);

            int j = 0;
            for (int i = 0; i < Items.Count; i++)
            {
                if (((TopicMessage)Items[i]).TopicName == z.TopicName && ((TopicMessage)Items[i]).ItemName == z.ItemName)
                {
                    return;
                }
            }

            j = Store.IndexOf(Name, z.TopicName, z.ItemName);
            if (j != -1)
                Store.RemoveAt(j);
        }

        public void Clear()
        {
            // The name is reset too, so set it again before adding entries.
            Name = ""; ;
            Store.Clear();
            Items.Clear();
        }

        private void AddStockToDataset(string sCode, string sName, uint lType, byte[] bBlock) 
        {
            int j = Store.IndexOf(this.Name, sCode, sName );
            if (j == -1) 
            {
                Store.Add(this.Name, sCode, sName, lType, bBlock);    
            }
        }

        

        #endregion

        /// <summary>
        /// The setter replaces only the list entry; the store is not updated.
        /// </summary>
        public TopicMessage this[int i] { get{ return Items[i] as TopicMessage; } set{ Items[i] = value; } }

        public int Count
        {
            get{ return Items.Count; }
        }

        public string Name = "";
        public DdeItemCollection Store = new DdeItemCollection();

        protected ArrayList Items = new ArrayList();
    }

}
