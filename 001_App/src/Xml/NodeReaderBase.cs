/*
 * Reads and writes DataNode trees in a line-based text format: an opening "<name>" line, then "key
 * = value" lines for the node's table, then child nodes, then a closing "</name>" line. NodeReader
 * builds the tree by recursion, with one Read call per opening tag. NodeWriter emits the same
 * shape with keys sorted, padded so the '=' signs line up, and wrapped in CDATA marker lines. The
 * reader passes over those marker lines because they hold no '=' and are not whole tags.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;


namespace Xml
{
  /// <summary>
  /// テキストを受け取ってDataNodeを生成して返す
  /// </summary>
  public abstract class NodeReaderBase
  {
    public abstract DataNode Read();
    public abstract void Close();
  }

  public abstract class NodeWriterBase
  {
    public abstract void Write(DataNode rootNode);
    public abstract void Close();
  }

    /// <summary>
    /// テキストをDataNodeに格納する。ファイルから入力する。
    /// </summary>
    public class NodeReader : NodeReaderBase
    {
      TextReader _inputStream;

      public NodeReader(TextReader reader)
      {
        _inputStream = reader;
      }

      public override void Close()
      {
        _inputStream.Close();
      }

      /// <summary>
      /// Consumes lines until a closing tag or the end of input; any closing tag ends the node,
      /// whatever name it carries.
      /// </summary>
      public override DataNode Read()
      {
        DataNode oXML = new DataNode(); // 内包ハッシュ
        string nLine = ReadLine();

        //外包タグ
        while (nLine != null)
        {
          nLine = nLine.Trim();
          // The line is split at its first '=', so "expr = a=b" gives key "expr" and value "a=b".
          // Both halves are trimmed, a trailing '=' gives an empty value, and an empty key is
          // dropped.
          int v = nLine.IndexOf('=');
          //内包・内包
          if (v != -1)
          {
            string key = ReadLineConvert(nLine.Substring(0, v));
            string val = (v == nLine.Length-1 ? "" : ReadLineConvert(nLine.Substring(v + 1)));

            if ( key != null && key.Length > 0 ) {
              oXML[key] = val;
            }
            // 内包要素格納終わり
          } else
            //外包・外包の開始タグだったら
            if (nLine.StartsWith("<") && nLine.EndsWith(">"))
            {
              //自ノードを取り出す
              int nStart = nLine.IndexOf("<");
              int nEnd = nLine.IndexOf(">");
              string S = "";
              try {
                S = nLine.Substring(nStart + 1, nEnd - nStart - 1);
              } catch {
                break;
              }
              
              //ノードの終わりだったら
              if (S.StartsWith("/"))
                 break;
              if ( S.StartsWith("?xml ") )
                continue;
              //親ノードに自ノードを挿入する
              DataNode child = Read();
              child.Name = S;
              oXML.AddNode(child);
              
            }//終端タグだったら

          nLine = ReadLine();
        }//終了タグだったら
        return oXML;
      }
      
      /// <summary>
      /// 1行読み込み、前後の空白を削除する。
      /// </summary>
      /// <returns></returns>
      private string ReadLine()
      {
        string nLine = _inputStream.ReadLine();
        return ReadLineConvert(nLine);
      }

      private static string ReadLineConvert(string nLine)
      {
        if (nLine == null) return null;
        nLine = nLine.Trim();
        return nLine;
      }
}

    /// <summary>
    /// Xmlライタークラス
    /// </summary>
    public class NodeWriter : NodeWriterBase
    {
      TextWriter _outputStream;
      private int _indentValue;
      public NodeWriter(TextWriter writer)
      {
        _outputStream = writer;
        _indentValue = 0;
        // The declaration is written once, in the constructor, before any Write call.
        _outputStream.WriteLine("<?xml version=\"1.0\" encoding=\"shift_jis\"?>");
      }

      /// <summary>
      /// Writes a node and then, recursively, its children. _indentValue is raised while the node's
      /// contents are written and lowered before its closing tag, so a root opens at 0 spaces, its
      /// entries and children sit at 1, and it closes at 0.
      /// </summary>
      public override void Write(DataNode rootNode)
      {
         TextWriter w = _outputStream;

         // 外包のはじまり
         WriteOpenTag(w, _indentValue++, rootNode.Name);

         Hashtable map = rootNode.Attributes;
         ArrayList keys = new ArrayList(map.Keys);
         // Keys are sorted so the output order does not depend on Hashtable order.
         keys.Sort();
         // Padding uses MaxKeyLength, which DataNode's indexer raises whenever a longer key is
         // set.
         int morethan = rootNode.MaxKeyLength;

         // A node with no entries gets no CDATA marker lines.
         if ( keys.Count > 0) {
           int cn = 0;
           for (; cn < _indentValue; cn++) _outputStream.Write(' ');
           _outputStream.WriteLine("<![CDATA[");
           _outputStream.WriteLine();
         }
         // 内包
         foreach (string key in keys) {

           if (key == null || key.Length == 0) continue;
             //内包のはじまり
          WriteAttribute(_outputStream, _indentValue, key, (string)map[key], morethan - key.Length);
         }
         
         if (keys.Count > 0)
         {
           int cn = 0;
           for (; cn < _indentValue; cn++) _outputStream.Write(' ');
           _outputStream.WriteLine("]]>");
         }
         
         foreach (DataNode n in rootNode.Children) this.Write(n);
         
          --_indentValue; // 外包の終わり
         WriteCloseTag(w, _indentValue, rootNode.Name);
      }

      /// <summary>
      /// 外包タグの開始を書き出す
      /// </summary>
      /// <param name="writer"></param>
      /// <param name="_indentValue"></param>
      /// <param name="newStr"></param>
      public static void WriteOpenTag(TextWriter writer, int _indentValue, string newStr)
      {
        for (int cn = 0; cn < _indentValue; cn++) writer.Write(' ');
        writer.WriteLine("<" + newStr + ">");
      }

      /// <summary>
      /// 外包タグの終了を書き出す
      /// </summary>
      /// <param name="writer"></param>
      /// <param name="_indentValue"></param>
      /// <param name="newStr"></param>
      public static void WriteCloseTag(TextWriter writer, int _indentValue, string newStr)
      {
        for (int cn = 0; cn < _indentValue; cn++) writer.Write(' ');
        writer.WriteLine("</" + newStr + ">");
      }

      /// <summary>
      /// 内包要素を書き出す、" = "で区切られる。
      /// </summary>
      /// <param name="writer"></param>
      /// <param name="_indentValue"></param>
      /// <param name="strKey"></param>
      /// <param name="strVal"></param>
      public static void WriteAttribute(TextWriter writer, int _indentValue, string strKey, string strVal, int morethan)
      {
        int cn = 0;
        for (; cn < _indentValue; cn++) writer.Write(' ');
        writer.Write(strKey);
        StringBuilder sb = new StringBuilder();
        cn = 0;
        
        // With keys "a" and "name", morethan is 3 for "a", giving "a    = x" and "name = y"; a
        // negative morethan adds no padding.
        for (; cn < morethan; cn++) sb.Append(' ');
        sb.Append(" = ");
        writer.Write(sb.ToString());
        writer.WriteLine(strVal);
      }
      /// <summary>
      /// リソースの開放
      /// </summary>
      public override void Close()
      {
        _outputStream.Close();
      }
  }
}
