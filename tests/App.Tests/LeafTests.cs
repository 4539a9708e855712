/*
 * Checks small parts in isolation: difference and offset series over an array, the tag scanner,
 * quote scraping, and the node analyzer's child hook. For the quote tests, the quote source is
 * subclassed so its base URL points at LocalPage. LocalPage answers one request on a background
 * thread and records the query it received.
 */
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using App.Series;
using Markup;
using PerCederberg.Grammatica.Parser;
using StockQuotes;
using Xunit;

namespace App.Tests
{
	public class LeafTests
	{
		[Fact]
		public void DiffSeriesLastIsTheFinalDifference()
		{
			// The differences of 10, 12, 9 are 2 and -3, so Last is -3; with two values the only
			// difference is 2.
			Assert.Equal(-3.0, new DiffSeries(new ArraySeries(new double[] { 10, 12, 9 })).Last);
			Assert.Equal(2.0, new DiffSeries(new ArraySeries(new double[] { 10, 12 })).Last);
		}

		[Fact]
		public void TransformedCursorWalksItsInnerSeriesToTheEnd()
		{
			// The differences 2 and -3, each offset by 1, give 3 and -2, which the cursor must
			// yield in that order.
			Series2 series = new TransformedSeries(new DiffSeries(new ArraySeries(new double[] { 10, 12, 9 })), TransformedSeries.OffsetBy(1));
			Series2.SeriesCursor cursor = series.GetCursor();
			ArrayList read = new ArrayList();
			while (cursor.HasNext)
				read.Add(cursor.Next);
			Assert.Equal(new object[] { 3.0, -2.0 }, read.ToArray());
			Assert.Equal(-2.0, series.Last);
		}

		[Fact]
		public void ScannerGivesOneNodePerTagWithTheTextAfterIt()
		{
			// Tag and attribute names come back lowercased, a valueless attribute maps to an empty
			// string, and text before the first tag belongs to a root node.
			ArrayList nodes = new TextScanner("top<A HREF=\"/q?s=1\" class=x checked>Name</a><!-- c --><br/>end").Parse();

			Assert.Equal(new[] { "root", "a", "/a", "COMMENT c", "br" }, Names(nodes));
			Assert.Equal("top", ((HtmlNode)nodes[0]).Text);
			HtmlNode link = (HtmlNode)nodes[1];
			Assert.Equal("Name", link.Text);
			Assert.Equal("/q?s=1", link.Attributes["href"]);
			Assert.Equal("x", link.Attributes["class"]);
			Assert.Equal("", link.Attributes["checked"]);
			Assert.Equal("end", ((HtmlNode)nodes[4]).Text);
		}

		[Fact]
		public void QuoteIsPickedByPositionAfterTheMarker()
		{
			// The name follows the 関連情報 marker, and the price and change are picked by td position
			// after it, so the filler cells test the counting.
			string page = "<html><body><b>関連情報</b><td>x<td>y<td>z<th>トヨタ自動車</th><td>前日比<td>5,000<td>x<td>x<td>+20<small>注</small><td>1</body></html>";
			using (LocalPage server = new LocalPage(page))
			{
				LocalQuoteSource source = new LocalQuoteSource(server.Url);
				Assert.True(source.TryFetchQuote("7203"));
				// The code is appended to a base URL ending in q?s=, so the listener sees s=7203.
				Assert.Equal("s=7203", server.Query);
				Assert.Equal("トヨタ自動車", source.StockName);
				Assert.Equal("5,000", source.LastPrice);
				Assert.Equal("+20", source.PriceChange);
			}
		}

		[Fact]
		public void PageWithoutClosingHtmlTagIsNotAQuote()
		{
			using (LocalPage server = new LocalPage("<html><body><b>関連情報</b>"))
			{
				Assert.False(new LocalQuoteSource(server.Url).TryFetchQuote("7203"));
			}
		}

		[Fact]
		public void InTagChildGoesToItsOwnHook()
		{
			RecordingAnalyzer analyzer = new RecordingAnalyzer();
			Token child = new Token(1013);
			// Production 2010 hands its child to AttachChild2010, which the subclass overrides to
			// keep the node.
			analyzer.Child(new Production(2010), child);
			Assert.Same(child, analyzer.Attached);
		}

		static string[] Names(ArrayList nodes)
		{
			string[] names = new string[nodes.Count];
			for (int i = 0; i < names.Length; i++)
				names[i] = ((HtmlNode)nodes[i]).Name;
			return names;
		}

		class RecordingAnalyzer : Codes.NodeAnalyzer
		{
			public Node Attached;

			public override void AttachChild2010(Production e, Node v)
			{
				Attached = v;
			}
		}

		class LocalQuoteSource : YahooQuoteSource
		{
			public LocalQuoteSource(string url)
			{
				// Replacing the inherited baseUrl sends requests to the local listener.
				baseUrl = url;
			}
		}

		/// <summary>Serves one page once, as Shift_JIS, on the loopback address.</summary>
		class LocalPage : System.IDisposable
		{
			HttpListener listener = new HttpListener();
			Thread thread;
			public string Url;
			public string Query;

			public LocalPage(string page)
			{
				// Binding to port 0 lets the system choose a free port, which is read back and
				// released so HttpListener can take it.
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				int port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
				Url = "http://127.0.0.1:" + port + "/q?s=";
				listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
				listener.Start();
				thread = new Thread(() =>
				{
					// GetContext blocks until the single request arrives; the thread then ends, so
					// Dispose can join it.
					HttpListenerContext context = listener.GetContext();
					Query = context.Request.Url.Query.TrimStart('?');
					byte[] body = Encoding.GetEncoding(932).GetBytes(page);
					context.Response.ContentType = "text/html; charset=Shift_JIS";
					context.Response.OutputStream.Write(body, 0, body.Length);
					context.Response.Close();
				});
				thread.IsBackground = true;
				thread.Start();
			}

			public void Dispose()
			{
				// Joining first lets the response finish before the listener closes.
				thread.Join(5000);
				listener.Close();
			}
		}
	}
}
