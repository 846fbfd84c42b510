// Stand-in for the iPhoneUDID plugin: the same machine-derived device id as AndroidUtils.
public static class iPhoneUDID
{
	public static string GetUDID()
	{
		return AndroidUtils.GetUDID();
	}
}
