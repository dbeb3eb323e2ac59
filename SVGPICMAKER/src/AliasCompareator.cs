/*
 * Sorts alias keys by their numbers rather than as text, so "0.2" comes before "0.10".
 */
using System;
using System.Collections;

namespace SVGPICMAKER
{
	/// <summary>
	/// "scope.id" 形式のaliasキーをscope、idの順に数値として比較する
	/// </summary>
	public class AliasCompareator : IComparer
	{
		public int Compare(object x, object y)
		{
			// A key without a dot, or with a part that is not an integer, makes the comparison
			// throw instead of returning a result.
			string[] a = ((string)x).Split('.');
			string[] b = ((string)y).Split('.');
			int ret = int.Parse(a[0]).CompareTo(int.Parse(b[0]));
			if(ret != 0)return ret;
			return int.Parse(a[1]).CompareTo(int.Parse(b[1]));
		}
	}
}
