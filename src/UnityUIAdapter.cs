/// <summary>The type of GUIController.unityuiadapter; nothing uses a member of it.</summary>
public class UnityUIAdapter
{
}
