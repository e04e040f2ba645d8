/*
 * Declares an empty subclass of MD5 that adds no members.
 */
namespace MD5Helper
{
	public class MD5CryptoServiceProvider : MD5
	{
	}
}
