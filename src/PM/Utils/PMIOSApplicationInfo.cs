using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace PM.Utils
{
	public static class PMIOSApplicationInfo
	{
		/// <summary>
		/// The MD5 of the text's UTF-8 bytes, as lower-case hex.
		/// </summary>
		public static string CreateMD5(string input)
		{
			using (MD5 md5 = MD5.Create())
			{
				return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")).ToArray());
			}
		}
	}
}
