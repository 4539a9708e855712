/*
 * Writes a small DataNode tree with NodeWriter, reads the text back with NodeReader, and checks
 * that the names, attributes and single child survive.
 */
using System.IO;
using Xml;
using Xunit;

namespace App.Tests
{
	public class XmlNodeTests
	{
		[Fact]
		public void WriterOutputReadsBackAsTheSameTree()
		{
			DataNode root = new DataNode();
			root.Name = "config";
			root["color"] = "255,0,0";
			// Spaces and equals signs inside a value must come back unchanged.
			root["formula"] = "a = b=c";
			DataNode child = new DataNode();
			child.Name = "list";
			child["width"] = "12";
			root.AddNode(child);

			StringWriter text = new StringWriter();
			new NodeWriter(text).Write(root);
			DataNode read = new NodeReader(new StringReader(text.ToString())).Read();

			// The written root is found as a child of the node that Read returns.
			DataNode config = read.FindChild("config");
			Assert.NotNull(config);
			Assert.Equal("255,0,0", config["color"]);
			Assert.Equal("a = b=c", config["formula"]);
			Assert.Equal("12", config.FindChild("list")["width"]);
			Assert.Equal(1, config.ChildCount);
		}
	}
}
