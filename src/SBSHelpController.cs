using UnityEngine;

/// <summary>
/// The 3D TV (side-by-side) help: its OK hides the help panel and sends callbackMethod to
/// callbackTarget, as ARHelpController does.
/// </summary>
public class SBSHelpController : MonoBehaviour
{
    public static SBSHelpController Instance;

    public GameObject panel;
    public MonoBehaviour callbackTarget;
    public string callbackMethod;

    private SBSHelpController()
    {
        Instance = this;
    }

    public void OnClick_OK()
    {
        panel.SetActive(false);

        if (callbackTarget != null && !string.IsNullOrEmpty(callbackMethod))
        {
            callbackTarget.SendMessage(callbackMethod);
        }
    }
}
