/*
 * Connects to a DDE service through DdeClientManager, subscribes each QuoteSheet's topic and cell
 * items, and forwards every received item to a WriteQueue started for the window handle given to
 * AttachWindow. When practice logging is enabled, received items are also kept in memory and, on
 * Shutdown, appended to a dated binary file in the log directory. AddGroup registers a topic only
 * when Connect has already set session. groups is keyed by QuoteSheet.Code, and that key is also
 * the topic name looked up in OnItemData and OnDisconnected.
 */
namespace App.Import
{
	using System;
	using System.IO;
	using System.Text;
	using System.Collections.Generic;

	using App.Core;
	using App.Dde;
	using App.Charts;
	
	/// <summary>
	/// MarketDataClient の概要の説明です。
	/// </summary>
	internal class MarketDataClient
	{
		/// <summary>
		/// Static, so it is shared by all instances, and each constructor overwrites it.
		/// </summary>
		static private string serviceName;
		protected DdeClientManager connector;
		protected DdeClient session;
		/// <summary> メインスレッドへのメッセージのポスター </summary>
		protected WriteQueue dispatcher;
		/// <summary> 終了フラグ </summary>
		protected bool disposed = false;

		/// <summary> データ保存用銘柄辞書 </summary>
		protected Dictionary<string, QuoteSheet> groups = new Dictionary<string, QuoteSheet>();

		/// <summary> 受信データログ配列 </summary>
		private List<TimedColor> marketLog = new List<TimedColor>();
		/// <summary> 市場ログの有無を記憶しておく </summary>
		protected bool logEnabled;

		///
		///  コンストラクタ
		///
		public MarketDataClient()
		{
			StringBuilder iniPath = new StringBuilder();
			serviceName = iniPath.Append( Constants.LetterCodes ).Append( s.AppBootstrap.ServiceSuffix ).ToString();

			dispatcher = new WriteQueue();
			
			logEnabled = SettingsWriter.Options.WritePracticeLog;
		}


		///
		///	ハンドル設定
		///
		public void AttachWindow(IntPtr e)
		{
			// ハンドルとタイマーを作る
			dispatcher.SetStopping(false);
			dispatcher.Start(e);
		}

		///
		///	初期化
		///
		public bool Connect()
		{
			try
			{
				connector = DdeClientManager.GetInstance();
				// On any exception session becomes null and false is returned; AddGroup and
				// OnDisconnected then skip DDE calls.
				session = connector.GetClient(serviceName);

				session.ItemData += new DdeClient.ItemDataHandler( OnItemData );
				session.Disconnected += new DdeClient.DisconnectHandler( OnDisconnected );
			}
			catch (Exception )
			{
				session = null;
				return false;
			}

			return true;
		}


		//
		//	使い終わったときのリリース
		//
		public virtual void Shutdown ()
		{
			// The flag is set first, so a disconnect raised during teardown does not register
			// topics again.
			disposed = true;
			dispatcher.SetStopping( true );
			dispatcher.Stop();

			// ハンドル通知を終了しておく
			if( session != null )
			{	session.UnregisterAllTopics();	}

			if ( connector != null )
			{
				connector.RemoveService( serviceName );
				
				connector = null;
				session = null;
			}

			if( logEnabled && marketLog.Count > 0 )
			{
				DateTime date = DateTime.Now;
				String fileDate = date.ToString("yyyyMMdd");


				if (!Directory.Exists(App.Core.AppSettings.AppPaths.LogDirectory))
				{
					Directory.CreateDirectory(App.Core.AppSettings.AppPaths.LogDirectory);
				}

				//	今日のログファイルがなければ、銘柄情報のみヘッダを書く
				bool isExist = File.Exists(Path.Combine(App.Core.AppSettings.AppPaths.LogDirectory, "marketlog_" + fileDate + ".esb"));

				
				using (System.IO.FileStream fs = new System.IO.FileStream(Path.Combine(App.Core.AppSettings.AppPaths.LogDirectory, "marketlog_" + fileDate + ".esb"), FileMode.Append, FileAccess.Write))
				using (System.IO.BinaryWriter sw = new System.IO.BinaryWriter(fs))
				{
					// The header is written only when the file is new: the date value, the group
					// count and each group's MarketCode. Later runs on the same day append records
					// only.
					if( !isExist )
					{
						sw.Write(ClockHelper.bmv(date));
						sw.Write(groups.Count);
						foreach( QuoteSheet brand in groups.Values)
						{
							sw.Write(brand.MarketCode);
						}
					}
					
					foreach(TimedColor market in marketLog)
					{
						// The length is stored in one byte, so a payload over 255 bytes, for
						// example 300, is written to error.log (decoded as code page 932) and left
						// out of the file.
						if(market.Raw.Length > 255)
						{
							Log2.LogMessage(string.Format("データオーバー{0} {1}",
								SettingsWriter.RssDefinition.Codes[market.Rgb],
								System.Text.Encoding.GetEncoding(932).GetString(market.Raw)));
							continue;
						}
						
						Byte len = (Byte)market.Raw.Length;
						// Record layout: PackedTime, Index, the RGB bytes, a one-byte length, then
						// the raw bytes.
						sw.Write(market.PackedTime);
						sw.Write(market.Index);
						sw.Write(market.ToRgbBytes());
						sw.Write(len);
						sw.Write(market.Raw);
					}
				}

				marketLog.Clear();
			}

			// Disposes every CellBinding and QuoteSheet; the groups dictionary itself is not
			// cleared.
			foreach(string meigaraCode in groups.Keys)
			{
				QuoteSheet meigara = groups[meigaraCode];

				foreach(string bamedaiString in meigara.Cells.Keys)
				{
					CellBinding qhandle = meigara.Cells[bamedaiString];
					qhandle.Dispose();
				}
				meigara.Dispose();
			}

			BoardPlayer.Paused = true;

		}

		///
		///	銘柄リストに追加する
		///
		public void AddGroup( QuoteSheet e )
		{
			// A sheet is added only while groups.Count is below the value ClockHelper.bnc returns.
			// A repeated Code makes Dictionary.Add throw after RegisterTopic and Initialize have
			// already run.
			if ( groups.Count < ClockHelper.bnc( ClockHelper.bms(), groups.Count ) )
			{
				if ( session != null )
				{
					session.RegisterTopic( e.Code );
				}
				e.Initialize(session);
				groups.Add( e.Code, e );
			}
		}

		///
		///	市場情報を受信する
		///
		private void OnItemData( object sender, string e, string f, string g, uint h, byte[] data )
		{
			try
			{
				// An unknown topic or item throws KeyNotFoundException; it and any other failure
				// are caught, and the data is dropped.
				QuoteSheet meigara = groups[f];
				CellBinding qHandle = meigara.Cells[g];

				if (logEnabled)
				{
					marketLog.Add( new TimedColor( DateTime.Now, meigara.MarketCode, qHandle.sourceId, data ) );
				}

				// Handling is queued through dispatcher, which the field comment describes as
				// posting to the main thread.
				dispatcher.Enqueue( new WriteRequest( qHandle, data ) );
			}
			catch (Exception )
			{
			}
		}

		private void OnDisconnected( object e, string f, string g )
		{
			if ( disposed == false )
			{
				// g is the topic name; the topic and then each of its item keys are registered
				// again.
				if ( groups.ContainsKey( g ) && session != null )
				{
					StatusProgress.StatusText = g + @"の再接続を行います";

					QuoteSheet r = groups[g];
					session.RegisterTopic(r.Code);
					foreach ( string s in r.Cells.Keys )
					{
						session.RegisterItem( r.Code, s );
					}
					
				}
			}
		}

	}
}
