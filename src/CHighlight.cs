using UnityEngine;

/// <summary>
/// Marks a part as highlightable (CProject adds it); it holds no state, since nothing turns a
/// highlight on.
/// </summary>
public class CHighlight : MonoBehaviour
{
}
