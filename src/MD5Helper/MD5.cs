/*
 * Hashes the text's UTF-8 bytes with MD5 and returns 32 lowercase hex digits.
 */
namespace MD5Helper
{
	public class MD5
	{
		public static string GetMd5String(string text)
		{
			byte[] hash = System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(text));
			return System.Convert.ToHexStringLower(hash);
		}
	}
}
