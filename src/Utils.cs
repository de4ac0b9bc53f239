using UnityEngine;

public static class Utils
{
	public static bool IsPlatformPC()
	{
		return MetaManager.IsPlatformPC();
	}

	/// <summary>
	/// An Android device made by Amazon.
	/// </summary>
	public static bool IsPlatformAndroidAmazon()
	{
		return Application.platform == RuntimePlatform.Android && SystemInfo.deviceModel.StartsWith("Amazon");
	}
}
