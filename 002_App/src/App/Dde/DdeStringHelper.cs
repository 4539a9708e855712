/*
 * Wraps DdeQueryString in two calls, one to learn the text's length and one to copy the text.
 */
using System;
using System.Text;

namespace App.Dde
{
	/// <summary>
	/// DDE文字列ハンドルの補助
	/// </summary>
	internal static class DdeStringHelper
	{
		/// <summary>文字列ハンドルの文字列を取得(DdeQueryString)</summary>
		/// <param name="instanceId">DDEインスタンス</param>
		/// <param name="hsz">文字列ハンドル</param>
		/// <returns>文字列。取得できないときは空文字列</returns>
		public static string QueryString(uint instanceId, IntPtr hsz)
		{
			// 長さを調べてから、終端文字の分を足したバッファに受け取る
			uint length = DdeNative.DdeQueryString(instanceId, hsz, null, 0u, DdeNative.CP_WINANSI);
			StringBuilder text = new StringBuilder((int)length + 1);
			// The maximum passed is length + 1 so the terminator fits; a zero length leaves an
			// empty string.
			DdeNative.DdeQueryString(instanceId, hsz, text, length + 1, DdeNative.CP_WINANSI);
			return text.ToString();
		}
	}
}
