// Stand-in for the game's Android helper plugin AndroidUtils: a device id derived from this machine, and the push token if the host gives one.
using System;
using System.Security.Cryptography;
using System.Text;

public static class AndroidUtils
{
	// No push service runs here, so the token is whatever the host sets (null when none).
	public static string CGMToken;

	public static string GetCGMToken()
	{
		return CGMToken;
	}

	public static string GetUDID()
	{
		using (MD5 md5 = MD5.Create())
			return Convert.ToHexString(md5.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant();
	}
}
