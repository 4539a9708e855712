/*
 * Serializable holder for one DDE value: service, topic and item name form its key, alongside a
 * format code and a raw byte payload. The three name setters throw on null, and every constructor
 * and method that sets a name goes through those setters, so each fails the same way on a null
 * name. Format and data accept any value, including null data.
 */
using System;

namespace App.Messaging
{
    [Serializable]
    public class DdeItem
    {
        private uint format = 0;
        private byte[] data = null;
        private string service = "";
        public string Service
        {
            get
            {
                return service;
            }
            set
            {
                // Null is refused but an empty string is allowed; each name defaults to empty.
                if (value == null)
                {
                    throw new NullReferenceException("サービス名がnullに設定されています。");
                }
                service = value;
            }
        }
        private string topic = "";
        public string Topic
        {
            get
            {
                return topic;
            }
            set
            {
                if (value == null)
                {
                    throw new NullReferenceException("トピック名がnullに設定されています。");
                }
                topic = value;
            }
        }
        private string item = "";
        public string Item
        {
            get
            {
                return item;
            }
            set
            {
                if (value == null)
                {
                    throw new NullReferenceException("アイテム名がnullに設定されています。");
                }
                item = value;
            }
        }
        public uint Format
        {
            get
            {
                return format;
            }
            set
            {
                format = value;
            }
        }
        public byte[] Data
        {
            get
            {
                return data;
            }
            set
            {
                // The array reference is stored as given, so the item shares the array with the
                // caller.
                data = value;
            }
        }
        public DdeItem() { }
        public DdeItem(DdeItem source)
        {
            // Only the reference to source.data is copied, so the copy and the source share one
            // byte array.
            Assign(source.service, source.topic, source.item, source.format, source.data);
        }
        public DdeItem(string service, string topic, string item, uint format, byte[] data)
        {
            Assign(service, topic, item, format, data);
        }
        public DdeItem(string service, string topic, string item)
        {
            // The key-only form leaves format 0 and data null.
            AssignKey(service, topic, item);
        }
        public void CopyFrom(DdeItem source)
        {
            // Same effect as the copy constructor, but applied to an existing object; the byte
            // array is shared, not duplicated.
            Service = source.Service;
            Topic = source.Topic;
            Item = source.Item;
            Format = source.Format;
            Data = source.Data;
        }
        public void Assign(string service, string topic, string item, uint format, byte[] data)
        {
            Service = service;
            Topic = topic;
            Item = item;
            Format = format;
            Data = data;
        }
        public void AssignKey(string service, string topic, string item)
        {
            Service = service;
            Topic = topic;
            Item = item;
        }
        public void AssignFormatData(uint format, byte[] data)
        {
            // Replaces only the payload and format; the key is left untouched.
            Data = data;
            Format = format;
        }
    }
}
