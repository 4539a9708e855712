/*
 * Reads a whole markup file and hands each top-level definition element to a parser that appends
 * results to one shared list. ParseFile decodes the file with code page 932 and walks it with a
 * MarkupReader. For an indicator, user-function or oscillator-class tag, it passes that same
 * reader to ItemParser, NodeBinder or AttributeMapper, which consume input up to the element's end
 * before the loop continues. Other tags are passed over.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using App.Settings;
using AppContext = App.Settings.AppContext;
using Markup;

namespace Conversion
{
	public class MarkupFileReader
	{
		string _text = "";

		ArrayList[] lst=new ArrayList[2];
		bool bInitLst = false;

		string currdir = Directory.GetCurrentDirectory();


    public MarkupFileReader()
		{
			// タグ名の設定が未読込みなら読み込む（エディタ以外から使われる場合）
			if (AppContext.Host == null) AppContext.LoadEditorConfig();
		}

		public ArrayList ParseFile( string xmlname )
		{	
			ArrayList lstRet = new ArrayList();

			_text = "";
    
			// The file is read completely and closed before parsing starts; a missing file makes
			// FileStream throw before anything is parsed.
			using( FileStream fs = new FileStream( xmlname, FileMode.Open, FileAccess.Read ) )
			using( StreamReader sr = new StreamReader( fs, System.Text.Encoding.GetEncoding(932) ) )
			{
				_text = sr.ReadToEnd();
			}

			MarkupReader p = new MarkupReader();
			p.Text = _text;
			StringBuilder sb = new StringBuilder();

			while( !p.AtEnd() )
			{
				// Sleep(0) gives up the rest of the time slice on each iteration, letting other
				// threads run during long files.
				System.Threading.Thread.Sleep(0);
				string data = p.ReadText();
				
				if( data == null ) {
					
					MarkupElement xe = p.ReadElement();
					if (xe.Name.ToLower() == AppContext.Host.IndicatorTag)
					{ 
						ItemParser td = new ItemParser(p);
						td.ParseItem(xe,lstRet);
					}
					else if (xe.Name.ToLower() == AppContext.Host.UserFunctionTag)
					{
						NodeBinder fe = new NodeBinder(p);
						fe.Bind(xe,lstRet);
					}
					else if (xe.Name.ToLower() == AppContext.Host.OscillatorClassTag)
					{
						AttributeMapper fc = new AttributeMapper(p);
						fc.MapAttributes(xe,lstRet);
					}

					string s = sb.ToString();
					s = System.Text.RegularExpressions.Regex.Replace(s, Environment.NewLine, " "); //改行は置き換える。spaceに変換。
					s = s.Trim(); // 前後のspaceを削除
					s = System.Text.RegularExpressions.Regex.Replace(s, @"\s+", " ");
					

					sb.Length = 0;
				
				} else {
					sb.Append(data);
				}
			}
      
			return lstRet;
		}
	}
}
