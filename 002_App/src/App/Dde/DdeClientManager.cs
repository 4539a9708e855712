/*
 * Manages DDE client conversations through the native DDEML calls in DdeNative. DdeClientManager
 * is a lazily created singleton that keeps a plain list of DdeConnection objects and, for each
 * calling thread, a dictionary from service name to an initialized DdeClient. A DdeClient must be
 * initialized for one service before RegisterTopic can connect topics. Items on a connected topic
 * are then either fetched once with RequestItem or subscribed with RegisterItem; subscribed
 * updates arrive through OnDdeCallback and are raised as the ItemData and DataReceived events. The
 * topics dictionary holds each conversation handle and its subscribed item names, and the
 * unregister methods, the disconnect callback and Uninitialize all read and trim it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using App.Core;
using App.Messaging;

namespace App.Dde
{
	/// <summary>
	/// Holds two independent registries: CreateClient and DestroyClient manage the clients list,
	/// while GetClient and RemoveService manage the services dictionary, which is keyed first by
	/// Thread and then by service name.
	/// </summary>
	public sealed class DdeClientManager
	{
		/// <summary>ゲッター</summary>
		public static DdeClientManager Instance { get { return GetInstance(); } }
		/// <summary>シングルトン変数</summary>
		private static volatile DdeClientManager instance = null;

		/// <summary>ＤＤＥクライアントリスト</summary>
		private List<DdeConnection> clients = new List<DdeConnection>();
		/// <summary>DDEサービス登録辞書リスト</summary>
		private Dictionary<Thread, Dictionary<string, DdeClient>> services = new Dictionary<Thread, Dictionary<string, DdeClient>>();

		private DdeClientManager() { } //シングルトンクラスのため、インスタンス化・継承を防ぐ

		/// <summary>シングルトンオブジェクト取得</summary>
		/// <returns>DDEクライアント管理クラスのシングルトンオブジェクト</returns>
		public static DdeClientManager GetInstance()
		{
			try
			{
				// Double-checked locking: the outer test skips the lock once the instance exists,
				// and the inner test stops a thread that was waiting on the lock from creating a
				// second instance.
				if (instance == null)
				{
					lock (typeof(DdeClientManager))
					{
						if (instance == null)
						{
							instance = new DdeClientManager();
						}
					}
				}
			}
			catch
			{
				// If construction throws, the field is reset to null before rethrowing, so the
				// next call tries to create the instance again.
				instance = null;
				throw;
			}

			return instance;
		}

		/// <summary>
		/// DDEクライアントの新規作成
		/// </summary>
		/// <returns>作成クライアントのクラス</returns>
		public DdeConnection CreateClient()
		{
			// Each call creates and registers a new connection; that same object must later be
			// passed to DestroyClient.
			DdeConnection Client = new DdeConnection();
			clients.Add(Client);
			return Client;
		}

		/// <summary>
		/// DDEクライアントオブジェクトの停止・解放
		/// </summary>
		/// <param name="Client">対象DDEクライアント</param>
		public void DestroyClient(DdeConnection Client)
		{
			// A connection that was never created here, or was already destroyed, is rejected
			// before Stop is called.
			if (!clients.Contains(Client))
			{
				throw new Exception("このDDEクライアントは登録されていません。");
			}
			// Stop runs before removal, so if Stop throws, the connection stays in the list.
			Client.Stop();
			clients.Remove(Client);
		}

		/// <summary>
		/// サービスのDDEクライアント取得(このスレッドで未登録なら作成・初期化して登録)
		/// </summary>
		/// <param name="service">サービス名</param>
		/// <returns>DDEクライアント</returns>
		public DdeClient GetClient(string service)
		{
			// Clients are scoped to the calling thread. For example, thread A asking for service
			// "S" twice receives the same DdeClient both times, while thread B asking for "S" gets
			// its own separately initialized client.
			if (!services.ContainsKey(Thread.CurrentThread))
			{
				services.Add(Thread.CurrentThread, new Dictionary<string, DdeClient>());
			}
			// This local shadows the clients field and refers only to the current thread's service
			// dictionary.
			Dictionary<string, DdeClient> clients = services[Thread.CurrentThread];	// サービス辞書

			if (!clients.ContainsKey(service))
			{
				// Initialize runs before the client is added, so if it throws, nothing is
				// registered and the next call tries again.
				DdeClient client = new DdeClient();
				client.Initialize(service);
				clients.Add(service, client);
			}
			return clients[service];
		}

		/// <summary>
		/// サービスの削減
		/// </summary>
		/// <param name="service">削減サービス名</param>
		public void RemoveService(string service)
		{
			// Only the calling thread's dictionary is searched, so a service registered from
			// another thread is reported as missing.
			if (!services.ContainsKey(Thread.CurrentThread))
			{
				throw new Exception("DeleteClient: このスレッドでサービス[" + service + "]は登録されていません。");
			}

			Dictionary<string, DdeClient> clients = services[Thread.CurrentThread];	// サービス辞書

			if (!clients.ContainsKey(service))
			{
				throw new Exception("DeleteClient: サービス[" + service + "]は登録されていません。");
			}

			// DDEを終了
			clients[service].Uninitialize();
			// The entry is dropped even when Uninitialize logs a failure and returns early without
			// throwing.
			clients.Remove(service);
		}
	}

	/// <summary>
	/// DDEクライアントクラス
	/// </summary>
	public class DdeClient
	{
		#region プロパティ

		/// <summary>初期化できているとtrue。できていないとfalse</summary>
		public bool IsInitialized
		{
			get
			{
				// Zero means there is no DDEML instance. Initialize sets a non-zero id on success,
				// and Uninitialize resets it to zero only after DdeUninitialize succeeds.
				return (instanceId != 0u);
			}
		}

		#endregion

		#region デリゲート

		public delegate void ItemDataHandler(object sender, string service, string topic, string item, uint fmt, byte[] data);
		public delegate void DataHandler(object sender, DdeItem Did);
		public delegate void DisconnectHandler(object sender, string service, string topic);

		#endregion

		#region イベント

		/// <summary>
		/// For every accepted advise update, ItemData and DataReceived both fire, ItemData first.
		/// Disconnected fires when a conversation ends.
		/// </summary>
		public event ItemDataHandler ItemData;
		public event DataHandler DataReceived;
		public event DisconnectHandler Disconnected;

		#endregion

		#region メンバー

		/// <summary>
		/// DDEML instance id filled in by DdeInitialize; every string-handle, connect and data call
		/// passes it.
		/// </summary>
		private uint instanceId = 0;

		/// <summary>コールバック(GCによる解放を防ぐため保持)</summary>
		private DdeNative.DdeCallback callback;

		/// <summary>サービス名</summary>
		private string serviceName = "";

		/// <summary>銘柄リストディクショナリ。Keyに銘柄コード。Valueにトピック情報</summary>
		private Dictionary<string, TopicInfo> topics = new Dictionary<string, TopicInfo>();

		/// <summary>データフォーマット(CF_TEXT)</summary>
		public uint defaultFormat = 1u;
		/// <summary>レスポンスタイムアウト</summary>
		public uint defaultTimeout = 30000u;

		#endregion

		/// <summary>引数なし</summary>
		public DdeClient() { }

		/// <summary>
		/// 初期化。
		/// </summary>
		/// <param name="service">サービス名。</param>
		public void Initialize(string service)
		{
			// Because Uninitialize runs first, re-initializing releases any previous instance and
			// its topics, and a failure below leaves serviceName empty.
			serviceName = "";
			Uninitialize();

			callback = OnDdeCallback;
			// APPCMD_CLIENTONLY
			if (DdeNative.DdeInitialize(ref instanceId, callback, 0x10u, 0u) != 0u)
			{
				// A non-zero return means failure; the id and callback are cleared so
				// IsInitialized reports false.
				instanceId = 0;
				callback = null;
				throw new Exception("通信に失敗しました");
			}
			// A success code with no id assigned is also treated as failure.
			if (instanceId == 0)
			{
				callback = null;
				throw new Exception("通信に失敗しました");
			}
			// The name is stored only after success; RegisterTopic connects to it and every raised
			// event carries it.
			serviceName = service;
		}

		/// <summary>
		/// 通信を終了
		/// </summary>
		public void Uninitialize()
		{
			// Topics are stopped and disconnected while the instance id is still valid, because
			// each of those calls passes it.
			UnregisterAllTopics(); // 全登録解除

			// 初期化済ならば初期化解除
			if (IsInitialized)
			{
				// 通信終了
				if (!DdeNative.DdeUninitialize(instanceId))
				{
					Log2.LogMessage("通信の終了に失敗しました");
					// On failure the id is kept, so IsInitialized stays true and a later
					// Uninitialize can retry.
					return;
				}
				instanceId = 0;
			}
		}

		#region 受信

		/// <summary>
		/// 受信
		/// </summary>
		private IntPtr OnDdeCallback(uint type, uint fmt, IntPtr hconv, IntPtr hsz1, IntPtr hsz2, IntPtr hdata, IntPtr dwData1, IntPtr dwData2)
		{
			// Only advise data and disconnect notifications are handled; every other transaction
			// type returns zero.
			switch (type)
			{
				case 0x4010: // XTYP_ADVDATA
					// Any missing piece returns zero without raising events instead of the
					// acknowledgement below: no data handle, an empty topic or item name, or
					// zero-length data.
					if (hdata == IntPtr.Zero)
					{
						return new IntPtr(0);
					}
					string Topic = DdeStringHelper.QueryString(instanceId, hsz1);
					if (Topic.Length == 0)
					{
						return new IntPtr(0);
					}
					string Item = DdeStringHelper.QueryString(instanceId, hsz2);
					if (Item.Length == 0)
					{
						return new IntPtr(0);
					}

					// The data is read in two steps: a call with a null buffer returns the size,
					// then a second call copies that many bytes. For example, a 12-byte update
					// gives nSize 12, a 12-byte array and a second return of 12.
					uint nSize = DdeNative.DdeGetData(hdata, null, 0, 0);
					if (nSize == 0)
					{
						return new IntPtr(0);
					}
					byte[] buff = new byte[nSize];
					nSize = DdeNative.DdeGetData(hdata, buff, nSize, 0);
					if (nSize == 0)
					{
						return new IntPtr(0);
					}

					// Handlers run synchronously inside the callback, before the acknowledgement
					// is returned to DDEML.
					if (ItemData != null)
					{
						ItemData(this, serviceName, Topic, Item, fmt, buff);
					}
					if (DataReceived != null)
					{
						DataReceived(this, new DdeItem(serviceName, Topic, Item, fmt, buff));
					}
					return new IntPtr(0x8000); // DDE_FACK

				case 0x80C2: // XTYP_DISCONNECT
					// The topic entry is found and removed by conversation handle before handlers
					// run; an unknown handle throws from inside the callback.
					string Topic2 = RemoveTopicByHandle(hconv);
					if (Disconnected != null)
					{
						Disconnected(this, serviceName, Topic2);
					}
					return IntPtr.Zero;

				default:
					return IntPtr.Zero;
			}
		}

		#endregion

		#region 銘柄

		/// <summary>ディクショナリに登録されているか</summary>
		public bool HasTopic(string key)
		{
			return topics.ContainsKey(key);
		}

		/// <summary>DDELinkでトピック登録</summary>
		public void RegisterTopic(string key)
		{
			// Failures here are only logged, never thrown, so callers learn whether the connection
			// was made only through HasTopic.
			if (!IsInitialized)
			{
				Log2.LogMessage("Regist/ DDEが初期化されていません。");
				return;
			}

			if (topics.ContainsKey(key))
			{
				Log2.LogMessage(string.Format("銘柄{0}は既に登録されています", key));
				return;
			}

			// The topic key is used as the DDE topic name. Both string handles are freed on either
			// outcome, after DdeConnect has used them.
			IntPtr hszService = DdeNative.DdeCreateStringHandle(instanceId, serviceName, 1004);
			IntPtr hszTopic = DdeNative.DdeCreateStringHandle(instanceId, key, 1004);

			IntPtr hConv = DdeNative.DdeConnect(instanceId, hszService, hszTopic, IntPtr.Zero);
			if (hConv == IntPtr.Zero)
			{
				DdeNative.DdeFreeStringHandle(instanceId, hszService);
				DdeNative.DdeFreeStringHandle(instanceId, hszTopic);
				Log2.LogMessage(string.Format("銘柄{0}が登録できませんでした", key));
				return;
			}

			DdeNative.DdeFreeStringHandle(instanceId, hszService);
			DdeNative.DdeFreeStringHandle(instanceId, hszTopic);
			// Only a successful connection is stored, starting with an empty item dictionary.
			topics.Add(key, new TopicInfo(hConv));
		}

		/// <summary>全銘柄を削除する</summary>
		public void UnregisterAllTopics()
		{
			// Each topic is disconnected with del false, so the dictionary is not modified while
			// being enumerated. Clear then drops every entry, including any whose disconnect
			// failed.
			foreach (string Key in topics.Keys)
			{
				UnregisterAllItems(Key);
				UnregisterTopic(Key, false);
			}
			topics.Clear();
		}

		/// <summary>トピックを解除</summary>
		public void UnregisterTopic(string key)
		{
			UnregisterTopic(key, true);
		}
		/// <summary>トピックを解除</summary>
		private void UnregisterTopic(string key, bool del)
		{
			// An empty key is ignored without touching items or the conversation.
			if (key == "")
			{
				return;
			}
			UnregisterAllItems(key);
			if (topics.ContainsKey(key))
			{
				// The entry is removed only when DdeDisconnect succeeds and del is true; a failed
				// disconnect leaves the topic registered.
				if (DdeNative.DdeDisconnect(topics[key].Handle))
				{
					if (del)
					{
						topics.Remove(key);
					}
				}
			}
		}

		/// <summary>ハンドルからキー文字列を取得</summary>
		private string RemoveTopicByHandle(IntPtr handle)
		{
			// Linear search by conversation handle; returning right after Remove ends the
			// enumeration before it would see the modified dictionary.
			foreach (string tmpKey in topics.Keys)
			{
				if (topics[tmpKey].Handle == handle)
				{
					topics.Remove(tmpKey);
					return tmpKey;
				}
			}
			// 不明なアイテム変更通知が発生したらプログラムを終了する
			// （プログラムによる致命的なエラーが起こっているため）
			throw new Exception("UnRegist/ ハンドルが不明です");
		}

		#endregion

		#region 銘柄アイテム

		/// <summary>アイテムが登録済み / Tureが登録済み、Falseが非登録</summary>
		public bool IsItemRegistered(string key, string item)
		{
			return topics.ContainsKey(key) && topics[key].Items.ContainsKey(item);
		}

		/// <summary>アイテムデータのリクエスト</summary>
		/// <param name="key">銘柄</param>
		/// <param name="item">アイテム識別子</param>
		/// <returns>アイテムデータのbyte配列</returns>
		public byte[] RequestItem(string key, string item)
		{
			return RequestItem(key, item, defaultFormat, defaultTimeout);
		}
		/// <summary>アイテムデータのリクエスト</summary>
		/// <param name="key">銘柄</param>
		/// <param name="item">アイテム識別子</param>
		/// <param name="format">データフォーマット</param>
		/// <param name="responseTimeout">応答タイムアウト</param>
		/// <returns>アイテムデータのbyte配列</returns>
		public byte[] RequestItem(string key, string item, uint format, uint responseTimeout)
		{
			// An uninitialized client throws. An unknown topic, or an item already subscribed
			// through RegisterItem, only logs a message and returns null.
			if (!IsInitialized)
			{
				throw new Exception("Request/ DDEが初期化されていません。");
			}
			if (!topics.ContainsKey(key))
			{
				Log2.LogMessage(string.Format("RequestItemData: {0}は登録されていません。", key));
				return null;
			}
			if (topics[key].Items.ContainsKey(item))
			{
				Log2.LogMessage(string.Format("RequestItemData: {0}は登録済みです。", item));
				return null;
			}

			// トランザクション実行 (XTYP_REQUEST)
			IntPtr hszItem = DdeNative.DdeCreateStringHandle(instanceId, item, 1004);
			// This synchronous request waits up to responseTimeout milliseconds, 30000 by default,
			// and the item string handle is freed right after the call.
			IntPtr response = DdeNative.DdeClientTransaction(
				null, 0u, topics[key].Handle, hszItem, format, 0x20B0u, responseTimeout, IntPtr.Zero);
			DdeNative.DdeFreeStringHandle(instanceId, hszItem);

			// 返答処理
			if (response == IntPtr.Zero)
			{
				// A zero data handle, as on timeout or a refused request, throws.
				throw new Exception("Request/ ハンドルが不明です");
			}

			// Same two-step read as in the callback; the response handle is freed on every path
			// once it has been obtained.
			uint nSize = DdeNative.DdeGetData(response, null, 0, 0);
			if (nSize == 0)
			{
				DdeNative.DdeFreeDataHandle(response);
				return null;
			}
			byte[] bRetData = new byte[nSize];
			nSize = DdeNative.DdeGetData(response, bRetData, nSize, 0);
			if (nSize == 0)
			{
				DdeNative.DdeFreeDataHandle(response);
				return null;
			}

			DdeNative.DdeFreeDataHandle(response);
			return bRetData;
		}

		/// <summary>
		/// アイテムとキーを指定して、銘柄データのアイテム配列に配信を依頼。
		///  アイテム更新時にItemData・DataReceivedイベントが発生します。
		/// </summary>
		public void RegisterItem(string key, string item)
		{
			if (!IsInitialized)
			{
				throw new Exception("Regist/ DDEが初期化されていません。");
			}
			// Unlike RequestItem, a missing topic or an already registered item returns silently
			// here.
			if (!topics.ContainsKey(key))
			{
				// 最初にRegisterされていないとItemDataの配信して貰えない
				return;
			}
			if (topics[key].Items.ContainsKey(item))
			{
				return;
			}

			// Advライズ
			IntPtr hszItem = DdeNative.DdeCreateStringHandle(instanceId, item, 1004);
			// The start is asynchronous, so a non-zero result only means the transaction was
			// issued; updates then arrive as advise data in OnDdeCallback.
			IntPtr dwResult = DdeNative.DdeClientTransaction(null, 0u, topics[key].Handle, hszItem, defaultFormat, 0x1038u, uint.MaxValue, IntPtr.Zero);
				// XTYP_ADVSTART | XTYPF_ACKREQ, TIMEOUT_ASYNC
			DdeNative.DdeFreeStringHandle(instanceId, hszItem);

			// 返答処理
			if (dwResult == IntPtr.Zero)
			{
				// 不明なアイテム変更通知が発生したらプログラムを終了する
				// （プログラムによる致命的なエラーが起こっているため）
				throw new Exception("Regist/ ハンドルが不明です");
			}

			// アイテムを登録済みに
			topics[key].Items.Add(
				item, // 登録したアイテム名
				null  // dummy
				);
		}

		/// <summary>銘柄にひもづくすべてのアイテムを削除</summary>
		public void UnregisterAllItems(string key)
		{
			if (topics.ContainsKey(key))
			{
				// Items are stopped with del false so the dictionary is not changed during
				// enumeration, then cleared in one step. A stop failure throws out of the loop and
				// leaves the items in place.
				foreach (string item in topics[key].Items.Keys)
				{
					UnregisterItem(key, item, false);
				}
				topics[key].Items.Clear();
			}
		}

		/// <summary>銘柄にひもづくアイテムを削除</summary>
		public void UnregisterItem(string key, string item)
		{
			UnregisterItem(key, item, true);
		}
		/// <summary>銘柄にひもづくアイテムを削除</summary>
		private void UnregisterItem(string key, string item, bool del)
		{
			// The private overload throws on every failed precondition, unlike the registration
			// methods, which log or return quietly.
			if (!IsInitialized)
			{
				throw new Exception("UnRegist/ DDEが初期化されていません。");
			}
			if (!topics.ContainsKey(key))
			{
				throw new Exception("UnRegist/ トピックが未登録です。");
			}
			if (!topics[key].Items.ContainsKey(item))
			{
				throw new Exception("UnRegist/ アイテムが未登録です。");
			}

			// アイテム配信の解除 (XTYP_ADVSTOP, TIMEOUT_ASYNC)
			IntPtr hszItem = DdeNative.DdeCreateStringHandle(instanceId, item, 1004);
			// The stop is also sent asynchronously; only a zero result is treated as an error.
			IntPtr dwResult = DdeNative.DdeClientTransaction(
				null, 0u, topics[key].Handle, hszItem, defaultFormat, 0x8040u, uint.MaxValue, IntPtr.Zero);
			DdeNative.DdeFreeStringHandle(instanceId, hszItem);

			// 返答処理
			if (dwResult == IntPtr.Zero)
			{
				// 不明なアイテム変更通知が発生したらプログラムを終了する
				// （プログラムによる致命的なエラーが起こっているため）
				throw new Exception("UnRegist/ ハンドルが不明です");
			}

			// 登録アイテムから削除
			if (del)
			{
				// Bulk callers pass del false and clear the dictionary themselves afterwards.
				topics[key].Items.Remove(item);
			}
		}

		#endregion

		#region クラス

		/// <summary>
		/// Pairs a conversation handle from DdeConnect with the item names currently subscribed on
		/// it; the dictionary is used only as a set of keys.
		/// </summary>
		private class TopicInfo
		{
			public IntPtr Handle = IntPtr.Zero; // Conv変数

			/// <summary>アイテム辞書。Keyにアイテム番号。Valueにnull(辞書にダミーを登録しないのは、辞書破壊を避けるため)</summary>
			public Dictionary<string, string> Items = new Dictionary<string, string>();

			public TopicInfo(IntPtr handle)
			{
				Handle = handle;
			}
		}
		#endregion
	}
}
