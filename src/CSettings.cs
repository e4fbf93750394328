using UnityEngine;

public static class CSettings
{
	// Restores the quality level saved by CTools.SetQualitySetting.
	public static void Init()
	{
		string quality = PlayerPrefs.GetString(CTools.KEY_QUALITY, string.Empty);
		if (quality.Length > 0)
		{
			CTools.SetQualitySetting(quality);
		}
	}
}
