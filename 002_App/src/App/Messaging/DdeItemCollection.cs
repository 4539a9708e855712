/*
 * Named, serializable ordered list of DdeItem objects backed by an untyped ArrayList. Add returns
 * the new index. Lookups scan linearly, compare service, topic and item with string equality, and
 * return the first match or -1. The copy constructor creates a new DdeItem for each element, but
 * those still share each source item's byte array.
 */
using System;
using System.Collections;

// マルチデータアイテム定義クラス
namespace App.Messaging
{
	// マルチデータアイテム構造体
	[Serializable]
	public class DdeItemCollection
	{
		#region プロパティ

		/// <summary>マルチデータアイテム数</summary>
		public int Count
		{
			get
			{
				return indexdata.Count;
			}
		}

		public DdeItem this[int index]
		{
			get
			{
				// The as cast yields null for a stored null instead of throwing; an out-of-range
				// index throws from ArrayList.
				return indexdata[index] as DdeItem;
			}
			set
			{
				indexdata[index] = value;
			}
		}
		#endregion

		#region メンバー
		/// <summary>マルチデータ名</summary>
		public string Name = "";

		/// <summary>マルチデータアイテム配列</summary>
		private ArrayList indexdata = new ArrayList();
		#endregion

		#region コンストラクタ
		/// <summary>引数なしコンストラクタ</summary>
		public DdeItemCollection() { }
		/// <summary>マルチデータ名指定</summary>
		/// <param name="multiDataName">マルチデータ名</param>
		public DdeItemCollection(string multiDataName)
		{
			Name = multiDataName;
		}
		/// <summary>コピーコンストラクタ</summary>
		/// <param name="cpItem">マルチデータ</param>
		public DdeItemCollection(DdeItemCollection cpItem)
		{
			// These resets are overwritten right after. Each element is rebuilt through DdeItem's
			// copy constructor, so a null element in cpItem throws.
			Name = "";
			indexdata = new ArrayList();

			Name = cpItem.Name;

			for (int i = 0; i < cpItem.Count; i++)
			{
				indexdata.Add(new DdeItem(cpItem[i]));
			}
		}
		#endregion

		#region メソッド

		/// <summary>マルチデータアイテム追加</summary>
		/// <param name="item">データアイテム</param>
		/// <returns>追加位置</returns>
		public int Add(DdeItem item)
		{
			// Returns the zero-based position of the appended item; for example, the first Add on
			// an empty collection returns 0.
			return indexdata.Add(item);
		}

		/// <summary>マルチデータアイテム追加(キーのみ)</summary>
		public int Add(string service, string topic, string item)
		{
			// Appends a key-only item with format 0 and null data.
			return indexdata.Add(new DdeItem(service, topic, item));
		}

		/// <summary>マルチデータアイテム追加</summary>
		public int Add(string service, string topic, string item, uint format, byte[] data)
		{
			return indexdata.Add(new DdeItem(service, topic, item, format, data));
		}

		/// <summary>マルチデータアイテム挿入</summary>
		/// <param name="index">挿入位置</param>
		/// <param name="item">データアイテム</param>
		public void Insert(int index, DdeItem item)
		{
			// Later items shift up by one, so indices returned by earlier Add calls can change.
			indexdata.Insert(index, item);
		}

		/// <summary>マルチデータアイテム削除</summary>
		/// <param name="index">削除アイテム位置</param>
		public void RemoveAt(int index)
		{
			indexdata.RemoveAt(index);
		}

		/// <summary>マルチデータアイテムクリア</summary>
		public void Clear()
		{
			indexdata.Clear();
		}

		/// <summary>マルチデータアイテム検索</summary>
		/// <param name="service">サービス</param>
		/// <param name="topic">トピック</param>
		/// <param name="item">アイテム</param>
		/// <returns>位置(検索値なしは負)</returns>
		public int IndexOf(string service, string topic, string item)
		{
			DdeItem tmp;
			// Returns the first match in list order. For example, with items keyed S/T/I at
			// indices 1 and 3, the result is 1.
			for (int i = 0; i < indexdata.Count; i++)
			{
				tmp = indexdata[i] as DdeItem;
				if (tmp.Service == service && tmp.Topic == topic && tmp.Item == item)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// 存在チェック
		/// </summary>
		/// <param name="service">サービス名</param>
		/// <returns>存在:true、非存在:false</returns>
		public bool Contains(string service)
		{
			DdeItem tmp;
			for (int i = 0; i < indexdata.Count; i++)
			{
				tmp = indexdata[i] as DdeItem;
				// True as soon as any item has this service, whatever its topic and item.
				if (tmp.Service == service)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 存在チェック
		/// </summary>
		/// <param name="service">サービス名</param>
		/// <param name="topic">トピック名</param>
		/// <returns>存在:true、非存在:false</returns>
		public bool Contains(string service, string topic)
		{
			DdeItem tmp;
			for (int i = 0; i < indexdata.Count; i++)
			{
				tmp = indexdata[i] as DdeItem;
				if (tmp.Service == service && tmp.Topic == topic)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 存在チェック
		/// </summary>
		/// <param name="service">サービス名</param>
		/// <param name="topic">トピック名</param>
		/// <param name="item">アイテム名</param>
		/// <returns>存在:true、非存在:false</returns>
		public bool Contains(string service, string topic, string item)
		{
			DdeItem tmp;
			for (int i = 0; i < indexdata.Count; i++)
			{
				tmp = indexdata[i] as DdeItem;
				// Same three-part test as IndexOf, reduced to found or not found.
				if (tmp.Service == service && tmp.Topic == topic && tmp.Item == item)
				{
					return true;
				}
			}
			return false;
		}
		#endregion
	}
}
