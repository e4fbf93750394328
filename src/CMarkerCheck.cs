using UnityEngine;

/// <summary>
/// While IsActive, asks whether the user has the printed marker; the answer is kept in haveMarker
/// and sent to GUIController as MarkerCheckHandler(haveMarker).
/// </summary>
public class CMarkerCheck : MonoBehaviour
{
    public static CMarkerCheck Instance;

    public bool IsActive = false;
    public bool haveMarker = false;

    private CMarkerCheck()
    {
        Instance = this;
    }

    void OnGUI()
    {
        if (!IsActive) return;

        float x = Screen.width / 2 - 200, y = Screen.height / 2 - 75;
        GUI.Box(new Rect(x, y, 400, 150), "Do you have the printed marker image?");
        if (GUI.Button(new Rect(x + 40, y + 80, 140, 50), "Yes")) Answer(true);
        if (GUI.Button(new Rect(x + 220, y + 80, 140, 50), "No")) Answer(false);
    }

    void Answer(bool have)
    {
        haveMarker = have;
        IsActive = false;
        GUIController.Instance.SendMessage("MarkerCheckHandler", haveMarker);
    }
}
