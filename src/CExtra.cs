/// <summary>The type of GUIController.mSelectedObjectExtra; nothing uses a member of it.</summary>
public class CExtra
{
}
