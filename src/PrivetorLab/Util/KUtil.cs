using System.Globalization;
using System.Text;

namespace PrivetorLab.Util
{
	public static class KUtil
	{
		// drops what a 3-byte UTF-8 store cannot hold (4-byte characters, i.e. surrogates) and format marks such as RTL
		public static string filterInvalidUTF83Char(string str)
		{
			if (string.IsNullOrEmpty(str))
			{
				return string.Empty;
			}
			var sb = new StringBuilder(str.Length);
			foreach (char c in str)
			{
				if (!char.IsSurrogate(c) && char.GetUnicodeCategory(c) != UnicodeCategory.Format)
				{
					sb.Append(c);
				}
			}
			return sb.ToString();
		}
	}
}
