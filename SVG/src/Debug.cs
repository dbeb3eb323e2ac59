/*
 * Routes library messages: errors and warnings go to standard error with a prefix, while traces go
 * only to the debugger output.
 */
using System;

namespace YCommon
{
	/// <summary>
	/// ライブラリのメッセージ出力先
	/// </summary>
	public class Debug
	{
		public void Error(string msg)
		{
			Console.Error.WriteLine("[Error] " + msg);
		}

		public void Warning(string msg)
		{
			Console.Error.WriteLine("[Warning] " + msg);
		}

		public void Trace(string msg)
		{
			System.Diagnostics.Debug.WriteLine(msg);
		}
	}
}
