/// <summary>The type of GUIController.neo; nothing uses a member of it.</summary>
public class CNeo3doStereo3D
{
}
