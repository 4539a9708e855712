/*
 * Cursor-based scanner over a markup string set through Text. The position moves forward through
 * the string, and PeekAt looks ahead and returns '\0' past the end. ReadWord and ReadValue read an
 * attribute name and its optional value into builders exposed as Word and ValueText. Text must be
 * set before any read, because AtEnd reads its Length.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Markup
{
	public class MarkupScanner : MarkupElement
	{
		private string text;
		private int position;
		private char quoteChar;

		public string Fragment;

		public MarkupScanner()
		{
		}

		private StringBuilder wordBuilder = new StringBuilder();
		private StringBuilder valueBuilder = new StringBuilder();

		public static bool IsWhiteSpace( char m )
		{
			return Char.IsWhiteSpace( m );
		}

		// 空白以外の文字が現るまで検索ポインタを進める
		public void SkipWhitespace()
		{
			while ( !AtEnd() )
			{
				if ( !IsWhiteSpace( PeekAt( 0 ) ) ) break;
				position++;
			}
		}

		// 検索ポインタが最後か
		public bool AtEnd()
		{
			return position >= text.Length;
		}

		// 区切り文字になるまで検索ポインタを進める
		public void ReadWord()
		{
			SkipWhitespace();

			while ( !AtEnd() )
			{
				// 空白か '=' or '>' になったら終了 -> 単語扱い
				if ( IsWhiteSpace( PeekAt( 0 ) ) || PeekAt( 0 ) == '=' || PeekAt( 0 ) == '>' )
				{
					break;
				}

				// 区切り文字になるまでループ
				System.Threading.Thread.Sleep( 0 );
				// Characters are appended without clearing the builder, so the caller must reset
				// Word before each read or the words run together.
				wordBuilder.Append( PeekAt( 0 ) );
				position++;
			}

			// 続く空白を飛ばす
			SkipWhitespace();
		}

		// '"' で囲まれた値を取得
		// 続く空白を消す
		public void ReadValue()
		{
			// Once a quoted value has been read, quoteChar stays set, so later calls do nothing
			// until QuoteChar is reset to '\0'.
			if ( quoteChar != '\0' )
			{
				return;
			}

			if ( PeekAt( 0 ) == '=' )
			{
				position++;
				SkipWhitespace();

				if ( PeekAt( 0 ) == '"' || PeekAt( 0 ) == '\'' )
				{
					// 現在の文字を記録
					quoteChar = PeekAt( 0 );

					// '"' から始まる文字列を取得
					position++;
					while ( !AtEnd() && PeekAt( 0 ) != quoteChar )
					{
						System.Threading.Thread.Sleep( 0 );
						valueBuilder.Append( PeekAt( 0 ) );
						position++;
					}
					// Skips the closing quote. On an unterminated value this moves past the end,
					// which AtEnd still treats as the end.
					position++;
				}
				else
				{
					// 空白でないなら取り出す
					while ( !AtEnd() && !IsWhiteSpace( PeekAt( 0 ) ) && !( PeekAt( 0 ) == '>' ) )
					{
						// Unquoted values end at whitespace or '>', so for a=1> the value is 1 and
						// the cursor stays on '>'.
						System.Threading.Thread.Sleep( 0 );
						valueBuilder.Append( PeekAt( 0 ) );
						position++;
					}
				}

				// 続く空白を消す
				SkipWhitespace();
			}
		}

		// 現在の文字
		public char Peek()
		{
			return PeekAt( 0 );
		}

		// 検索ポインタの位置
		public int Position
		{
			set { position = value; }
			get { return position; }
		}

		// あるところの文字を調べる
		public char PeekAt( int n )
		{
			if ( ( position + n ) < text.Length )
				return text[ position + n ];

			return '\0';
		}

		// 検索ポインタを進めて、現在の文字を取得
		public char Next()
		{
			// Unlike PeekAt, this indexes the string directly and throws IndexOutOfRangeException
			// at the end.
			return text[ position++ ];
		}

		// 検索ポインタを進める
		public void Advance()
		{
			position++;
		}

		// 保存文字列
		public string Word
		{
			set
			{
				wordBuilder.Length = 0;
				wordBuilder.Append( value );
			}
			get
			{
				return wordBuilder.ToString();
			}
		}

		// 保存文字列
		public string ValueText
		{
			set
			{
				valueBuilder.Length = 0;
				valueBuilder.Append( value );
			}
			get
			{
				return valueBuilder.ToString();
			}
		}

		// 引用符
		public char QuoteChar
		{
			set
			{
				quoteChar = value;
			}
			get
			{
				return quoteChar;
			}
		}

		// html
		public string Text
		{
			set
			{
				text = value;
			}
			get
			{
				return text;
			}
		}


	}
}
