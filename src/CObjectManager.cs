using UnityEngine;

/// <summary>
/// Released objects are the inactive ones; acquiring one activates it again.
/// </summary>
public static class CObjectManager
{
    public static bool IsReleased(GameObject go)
    {
        return !go.activeSelf;
    }

    public static void Acquire(GameObject go)
    {
        go.SetActive(true);
    }
}
