/// <summary>The type of GUIController.sd; nothing uses a member of it.</summary>
public class SubjectsDownloader
{
}
