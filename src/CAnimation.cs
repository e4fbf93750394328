/// <summary>The parameter type of CAnimationStyle.ApplyAnimation; nothing uses a member of it.</summary>
public class CAnimation
{
}
