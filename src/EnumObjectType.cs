/// <summary>Kind of an object instantiated through IOManager.</summary>
public enum EnumObjectType
{
    COMMONOBJECT,
    EXPLOSIVE
}
