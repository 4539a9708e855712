/*
 * Writes timestamped entries to error.log in the working directory, updates the status text, shows
 * warning dialogs and, in DEBUG builds, appends lines to a text box docked on a form.
 * AttachDebugWindow must run before AppendDebugLine or AppendDebugLineInvoke, because both use the
 * debugBox and appendHandler it sets. Calls to the Conditional("DEBUG") methods are removed
 * entirely from non-DEBUG builds.
 */
namespace App.Core
{
	using System;
	using System.IO;
	using System.Windows.Forms;
	using System.Diagnostics;

	
	
	internal static partial class Log2
	{
		private static TextBox debugBox;
		private static LogTextHandler appendHandler;
		

		///
		///	エラーログを保存する
		///
		public static void LogMessage( string s )
		{
			// Any failure, such as a locked or unwritable file, is swallowed so that logging never
			// throws back to the caller.
			try
			{
				StatusProgress.StatusText = s;
				// FileMode.Append creates the file if it is missing, and FileShare.Read lets other
				// readers open it while this entry is written.
				using (FileStream fs = new System.IO.FileStream(@"error.log", System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.Read ))
				{
					using( StreamWriter sw = new StreamWriter( fs ) )
					{
						sw.WriteLine(System.DateTime.Now.ToString());
						sw.WriteLine(s);
						sw.WriteLine();
					}
				}
			}
			catch {}
		}

		///
		///	エラーログを保存する
		///
		public static void LogException( string s, Exception e )
		{
			try
			{
				// Unlike LogMessage, the status text is set only when StatusProgress.ProgressBar
				// is non-null.
				if (StatusProgress.ProgressBar!=null)
					StatusProgress.StatusText = s;
				using (FileStream fs = new System.IO.FileStream(@"error.log", System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.Read ))
				{
					using( StreamWriter sw = new StreamWriter( fs ) )
					{
						sw.WriteLine(System.DateTime.Now.ToString());
						sw.WriteLine(s);
						// Only the stack trace is written, after the caller's message.
						sw.WriteLine(e.StackTrace);
						sw.WriteLine();
					}
				}
			}
			catch {}
		}


		///
		///	デバッグ用表示ボックスを作る
		///
		[Conditional("DEBUG")]
		public static void AttachDebugWindow( Form f )
		{
			debugBox = new System.Windows.Forms.TextBox();
			f.Controls.Add( debugBox );
			
			debugBox.Dock = DockStyle.Left;
			debugBox.Size = new System.Drawing.Size( 300, debugBox.Size.Height);
			debugBox.Multiline = true;

			// The delegate lets AppendDebugLineInvoke marshal the append onto the box's UI thread
			// through Control.Invoke.
			appendHandler = new LogTextHandler( bin );
		}

		///
		///	警告ダイアログ
		///
		public static void ShowWarning( string title )
		{
			MessageBox.Show( title, @"警告", MessageBoxButtons.OK, MessageBoxIcon.Warning );
		}

		///
		///	デバッグ用表示ボックスに追加する
		///
		[Conditional("DEBUG")]
		public static void AppendDebugLine( string txt )
		{
			// Touches the control directly, so it must be called on the thread that created
			// debugBox.
			debugBox.AppendText(txt + System.Environment.NewLine);
		}

		///
		///	デバッグ用表示ボックスに追加する
		///
		[Conditional("DEBUG")]
		public static void AppendDebugLineInvoke( string txt, bool p )
		{
			// Invoke runs bin on the thread that owns debugBox and blocks until it returns, so
			// this variant is the one for other threads.
			debugBox.Invoke( appendHandler, new object[] { txt } );
		}

		private delegate void LogTextHandler( string txt );

		///
		///	デバッグ用表示ボックスに追加する（appendHandler の本体）
		///
		private static void bin( string txt )
		{
			debugBox.AppendText(txt + System.Environment.NewLine);
		}

	}
}
