using UnityEngine;

/// <summary>
/// Shows the watermark object while a screenshot is taken.
/// </summary>
public class CWaterMarkController : MonoBehaviour
{
    public static CWaterMarkController Instance;

    public GameObject waterMark;

    private CWaterMarkController()
    {
        Instance = this;
    }

    public void EnableWaterMark(bool flag)
    {
        waterMark.SetActive(flag);
    }
}
