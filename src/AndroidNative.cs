using UnityEngine;

/// <summary>
/// Android twin of IOSNative: opens the store page through the system.
/// </summary>
public class AndroidNative
{
	/// <summary>
	/// Takes the full address, e.g. "market://details?id=&lt;package&gt;".
	/// </summary>
	public static void RedirectToAppStoreRatingPage(string url)
	{
		Application.OpenURL(url);
	}
}
