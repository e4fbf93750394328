/// <summary>
/// An asset found by AssetManager.GetObjectInfo; false when there is none.
/// </summary>
public class CObjectInfo
{
    public object _object;

    public static implicit operator bool(CObjectInfo oi)
    {
        return !ReferenceEquals(oi, null) && oi._object != null;
    }
}
