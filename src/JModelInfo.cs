/// <summary>
/// One model record in a JModels list, with its id, title, version and paths.
/// </summary>
public class JModelInfo
{
	public int model_id;
	public string model_title;
	public string model_version_no;
	public string model_path_ar;
	public string thumb_path;
}
