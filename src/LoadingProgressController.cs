using UnityEngine;
using UnityEngine.UI;

/// <summary>Holds the loading progress bar image.</summary>
public class LoadingProgressController : MonoBehaviour
{
    public static LoadingProgressController Instance;

    private LoadingProgressController()
    {
        Instance = this;
    }

    public Image progressImage;
}
