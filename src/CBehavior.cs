using UnityEngine;

/// <summary>
/// How an item moves in: Types is a set of POSITION, ROTATION and SCALE, each with its from/to
/// values and duration.
/// </summary>
public class CBehavior
{
    public const int POSITION = 1;
    public const int ROTATION = 2;
    public const int SCALE = 4;

    public int Types;
    public iTween.EaseType Easing;
    public Vector3 FromPosition, ToPosition, FromScale, ToScale;
    public Quaternion FromRotation, ToRotation;
    public float PositionDuration, RotationDuration, ScaleDuration;

    public bool ContainsType(int type)
    {
        return (Types & type) != 0;
    }
}
