using UnityEngine;

/// <summary>
/// Marks an object instantiated through IOManager and holds its kind.
/// </summary>
public class CObject : MonoBehaviour
{
    public EnumObjectType ObjectType;
}
