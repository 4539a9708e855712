/*
 * Gives the DDE layer a feed file of timed topic, item and value rows under one service name, and
 * then checks that its values reach the client. One test subscribes through an advise loop on a
 * DdeClient. The other asks for a queued item through a DdeConnection that is started after the
 * item is added.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using App.Dde;
using App.Messaging;
using Xunit;

namespace App.Tests
{
	public class DdeTests
	{
		const string Service = "TESTQUOTE";

		/// <summary>
		/// A static constructor runs before the class is first used, so DDE_FEED is set before any
		/// test asks the manager for a client.
		/// </summary>
		static DdeTests()
		{
			string feed = Path.Combine(Path.GetTempPath(), "dde_test_feed.txt");
			// The feed gives topic 7203 a price of 2500, then its name, then 2510. Topic 9984 is
			// never registered, so it must not appear in the exact list the first test expects.
			File.WriteAllText(feed, "service," + Service + "\n" +
				"09:00:00,7203,現在値,2500\n" +
				"09:00:00,7203,銘柄名称,トヨタ自動車\n" +
				"09:00:01,7203,現在値,2510\n" +
				"09:00:01,9984,現在値,6000\n");
			Environment.SetEnvironmentVariable("DDE_FEED", feed);
		}

		/// <summary>
		/// Decodes as code page 932 and trims trailing zero bytes, so the comparisons see only the
		/// text.
		/// </summary>
		static string Text(byte[] data)
		{
			return Encoding.GetEncoding(932).GetString(data).TrimEnd('\0');
		}

		[Fact]
		public void AdviseLoopsBringTheFeedsItemsToTheClient()
		{
			List<string> got = new List<string>();
			ManualResetEvent last = new ManualResetEvent(false);
			DdeClient client = DdeClientManager.Instance.GetClient(Service);
			// For the same service name the manager hands back the same client object.
			Assert.Same(client, DdeClientManager.Instance.GetClient(Service));
			client.ItemData += (sender, service, topic, item, fmt, data) =>
			{
				// The handler can run on another thread, so the list is locked here and again
				// where it is read.
				lock (got) got.Add(topic + " " + item + " " + Text(data));
				// The value 2510 is the last 7203 row in the feed, so once it arrives every
				// expected item has arrived.
				if (Text(data) == "2510") last.Set();
			};
			try
			{
				client.RegisterTopic("7203");
				client.RegisterItem("7203", "現在値");
				client.RegisterItem("7203", "銘柄名称");
				// If nothing arrives within 5 seconds the test fails. Otherwise the list must hold
				// the three rows in feed order, including the name row registered after the price.
				Assert.True(last.WaitOne(5000));
				lock (got)
				{
					Assert.Equal(new[] { "7203 現在値 2500", "7203 銘柄名称 トヨタ自動車", "7203 現在値 2510" }, got);
				}
			}
			finally
			{
				// The service is dropped from the manager even when an assertion fails.
				DdeClientManager.Instance.RemoveService(Service);
			}
		}

		[Fact]
		public void ConnectionRequestsQueuedItemsOnItsThread()
		{
			DdeConnection connection = DdeClientManager.Instance.CreateClient();
			DdeItem received = null;
			ManualResetEvent done = new ManualResetEvent(false);
			// The handler stores the answered item before setting the event, so reading it after
			// the wait sees it.
			connection.ItemChanged += (sender, item) => { received = item; done.Set(); };
			connection.AddItem(Service, "7203", "銘柄名称");
			connection.Start();
			Assert.True(done.WaitOne(5000));
			DdeClientManager.Instance.DestroyClient(connection);
			Assert.Equal("トヨタ自動車", Text(received.Data));
		}
	}
}
