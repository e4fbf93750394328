/*
 * Keeps a snapshot of the loaded model's direct children's local positions, taken when the
 * component is enabled and taken again whenever GUIController's selected object changes. Explode
 * and implode move those children relative to the snapshot, and the exploded flag ties the two
 * together. Setting activeAction turns the tool components on and off. Taps act only in HIDE and
 * TITLES mode: HIDE deactivates the tapped object and pushes it onto CStore.HidingData, and TITLES
 * adds one screen label per part until ClearTitles removes them all.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Tool switcher on the main camera: each action mode enables its tool component here and disables
/// the others. Its own modes are HIDE and TITLES (taps) and the explode/implode of the model parts
/// (the children of the loaded model, GUIController's selected object).
/// </summary>
public class CMainController : MonoBehaviour
{
    /// <summary>
    /// CLEARTITLES acts once, when it is set, but the mode then stays CLEARTITLES, so taps do
    /// nothing until another mode is chosen. ROTATE turns off all four tool components.
    /// </summary>
    public enum ActionMode { ANALYZE, CLEARTITLES, HIDE, HIGHLIGHT, PEEL, ROTATE, TITLES, TRANSPARENT }

    /// <summary>
    /// True only between a successful OnExplode and the next MoveAllBack or Record. It stops a
    /// second explode from pushing the parts further out.
    /// </summary>
    public bool exploded = false;
    public bool toggle_ovr = false;
    /// <summary>
    /// A part's offset from the centre is multiplied by this. With the centre at (0,0,0), a part at
    /// (1,0,0) goes to (2,0,0).
    /// </summary>
    private float explodeFactor = 2f;
    public GameObject titler;

    private ActionMode mode = ActionMode.ROTATE;
    private Transform model;
    /// <summary>
    /// Recorded local position of each child. Every move back returns the part here.
    /// </summary>
    private readonly Dictionary<Transform, Vector3> origins = new Dictionary<Transform, Vector3>();
    /// <summary>
    /// One label per tapped part. A part already in here gets no second label.
    /// </summary>
    private readonly Dictionary<Transform, GameObject> titles = new Dictionary<Transform, GameObject>();

    public ActionMode activeAction
    {
        get { return mode; }
        set
        {
            mode = value;
            CAnalyzing analyzing = GetComponent<CAnalyzing>();
            // Leaving Analyze while a part is isolated brings the normal view back first.
            if (analyzing && analyzing.isInAnalyzingMode && value != ActionMode.ANALYZE)
                analyzing.goBackToMainView();
            // Each tool component enables only for its own mode. Enable skips a component the
            // camera does not have.
            Enable(GetComponent<CPeeling>(), value == ActionMode.PEEL);
            Enable(GetComponent<CTransparency>(), value == ActionMode.TRANSPARENT);
            Enable(analyzing, value == ActionMode.ANALYZE);
            Enable(GetComponent<CBoundingBoxController>(), value == ActionMode.HIGHLIGHT);
            if (value == ActionMode.CLEARTITLES)
            {
                AudioManager.PlayOneShot(AudioThemes.GetAudioClip(AudioThemes.EnumAudioType.Title_u));
                ClearTitles();
            }
        }
    }

    static void Enable(Behaviour b, bool on)
    {
        if (b) b.enabled = on;
    }

    void Awake()
    {
        // The tools keep transparent materials and hidden parts in CStore, which nothing else creates.
        CStore.Init();
    }

    void OnEnable()
    {
        // Recording here captures the positions before any explode can change them.
        Record();
        FingerGestures.OnFingerTap += OnFingerTap;
    }

    void OnDisable()
    {
        FingerGestures.OnFingerTap -= OnFingerTap;
    }

    void Record()
    {
        origins.Clear();
        // Record treats the current positions as the rest positions. If parts are out of place
        // when it runs, those displaced positions become the new origins.
        exploded = false;
        model = GUIController.Instance.GetSelectedObject();
        // With no selected object, origins stays empty, so explode, implode and resets do nothing.
        if (model == null) return;
        for (int i = 0; i < model.childCount; i++)
        {
            Transform part = model.GetChild(i);
            origins[part] = part.localPosition;
        }
    }

    Dictionary<Transform, Vector3> Parts()
    {
        // The comparison is by reference. Selecting another model re-records before its parts are
        // moved.
        if (model != GUIController.Instance.GetSelectedObject()) Record();
        return origins;
    }

    void MoveTo(Transform part, Vector3 pos)
    {
        // With tweens on, the part moves in local space over 0.5 s. With tweens off, it jumps
        // there at once.
        if (CTools.ActivityTweensEnabled())
            iTween.MoveTo(part.gameObject, iTween.Hash("position", pos, "time", 0.5f, "islocal", true));
        else
            part.localPosition = pos;
    }

    void OnExplode()
    {
        Dictionary<Transform, Vector3> parts = Parts();
        if (exploded || parts.Count == 0) return;
        // The centre is the mean of the recorded positions, not the current ones. Parts at (0,0,0)
        // and (2,0,0) give a centre of (1,0,0), and with a factor of 2 they move to (-1,0,0) and
        // (3,0,0).
        Vector3 centre = Vector3.zero;
        foreach (Vector3 p in parts.Values) centre = centre + p;
        centre = centre * (1f / parts.Count);
        AudioManager.PlayOneShot(AudioThemes.GetAudioClip(AudioThemes.EnumAudioType.Explode));
        foreach (KeyValuePair<Transform, Vector3> kv in parts)
            MoveTo(kv.Key, centre + (kv.Value - centre) * explodeFactor);
        exploded = true;
    }

    void OnImplode()
    {
        // The sound plays only when the model is exploded, but every recorded part is still moved
        // back.
        if (exploded)
            AudioManager.PlayOneShot(AudioThemes.GetAudioClip(AudioThemes.EnumAudioType.Explode_u));
        MoveAllBack();
    }

    void UndoPeel()
    {
        AudioManager.PlayOneShot(AudioThemes.GetAudioClip(AudioThemes.EnumAudioType.Peel_u));
        // Peeled parts go back to the same recorded positions as after an explode, and this also
        // clears the exploded flag.
        MoveAllBack();
    }

    void MoveAllBack()
    {
        foreach (KeyValuePair<Transform, Vector3> kv in Parts())
            MoveTo(kv.Key, kv.Value);
        exploded = false;
    }

    public void ResetChildPosition(Transform t)
    {
        Vector3 pos;
        // Only a recorded direct child is moved. Any other transform is ignored.
        if (Parts().TryGetValue(t, out pos)) MoveTo(t, pos);
    }

    void OnFingerTap(int fingerIndex, Vector2 fingerPos)
    {
        // Only the first finger counts, and drawing mode gets the taps instead.
        if (fingerIndex != 0 || GUIController.Instance.IsInDrawingMode) return;
        if (mode != ActionMode.HIDE && mode != ActionMode.TITLES) return;

        // With toggle_ovr set, the pick uses a ray along the camera's forward axis, not the tap
        // point.
        GameObject hit = toggle_ovr ? CTools.GetLaserHitObject() : CTools.GetHitObject(fingerPos);
        if (hit == null) return;

        if (mode == ActionMode.HIDE)
        {
            HelpPanelController.Instance.OnCompleteTouch("tag_hide");
            AudioManager.PlayOneShot(AudioThemes.GetAudioClip(AudioThemes.EnumAudioType.Hide));
            hit.SetActive(false);
            // Hidden objects are stacked in the order they were hidden.
            CStore.HidingData.Push(hit);
        }
        else if (!titles.ContainsKey(hit.transform))
        {
            HelpPanelController.Instance.OnCompleteTouchDrag("tag_title");
            AudioManager.PlayOneShot(AudioThemes.GetAudioClip(AudioThemes.EnumAudioType.Title));
            titler.SetActive(true);
            GameObject label = new GameObject("Title_" + hit.name);
            label.transform.parent = titler.transform;
            // The label's position is the part's screen point computed once, so it stays put when
            // the part or the camera moves.
            label.transform.position = CTools.GetActiveCamera().WorldToScreenPoint(hit.transform.position);
            // The text falls back to the part's name when the model has no title for it.
            label.AddComponent<Text>().text = LanguageManager.GetChildTitle(GUIController.Instance.SelectedTextureName, hit.name);
            titles[hit.transform] = label;
        }
    }

    public void ClearTitles()
    {
        foreach (GameObject label in titles.Values) Destroy(label);
        titles.Clear();
    }

    public void EnableTitles(bool flag)
    {
        titler.SetActive(flag);
    }

    public void DisableAll()
    {
        // Switching to ROTATE disables every tool component and ends any analyze isolation. The
        // labels are then removed.
        activeAction = ActionMode.ROTATE;
        ClearTitles();
    }
}
