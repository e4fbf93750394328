/// <summary>The type of CAnimationStyle.AnimationType (no member is named in src).</summary>
public enum EnumAnimationType
{
    NONE
}
