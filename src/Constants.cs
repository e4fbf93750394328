/// <summary>
/// String constants shared across the app: PlayerPrefs keys, a platform class name, an upload
/// endpoint, a user message and the main camera's path.
/// </summary>
public static class Constants
{
	public const string KEY_AR_HELP_DONT_SHOWAGAIN = "KEY_AR_HELP_DONT_SHOWAGAIN";
	public const string KEY_CAPTURE_PATH = "KEY_CAPTURE_PATH";
	public const string DDE_CLASS = "com.augmented.android.DDE";
	public const string URL_UPLOAD_IMAGE = "http://api.example/digi/upload_image.php";
	public const string NO_PERMISSION_MSG = "You do not have permission to use this feature.";
	public const string MAINCAM_NAME = "/Main Camera";
}
