/*
 * Lets the user pick up a 3D object with one finger, drag it across the screen at a fixed depth,
 * and snap it back with a double tap. Finger down picks the object under the touch (or under the
 * laser in the toggle_ovr mode) and freezes camera orbiting while something is held. Drag begin
 * then records the depth and grab offset that every drag move reuses. Drag end releases the object
 * and unfreezes the camera. The handlers only run while the component is enabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CPeeling : MonoBehaviour
{
    /// <summary>
    /// Object under the finger at the last finger down, or null; non-null means a drag may run and
    /// camera orbit is frozen.
    /// </summary>
    GameObject dragObject;
    /// <summary>
    /// Screen-space position of the object at drag begin; its z is the camera depth kept for the
    /// whole drag.
    /// </summary>
    Vector3 screenPoint;
    /// <summary>
    /// World distance from the touch point to the object's pivot, so the object keeps its grab
    /// point instead of jumping its centre under the finger.
    /// </summary>
    Vector3 offset;
    Camera maincam;
    int dragFingerIndex = -1;

    /// <summary>
    /// Highlighting is allowed only while these gesture handlers are subscribed; OnDisable undoes
    /// both.
    /// </summary>
    void OnEnable()
    {
        FingerGestures.OnFingerDragBegin += FG_OnFingerDragBegin;
        FingerGestures.OnFingerDragMove += FG_OnFingerDragMove;
        FingerGestures.OnFingerDragEnd += FG_OnFingerDragEnd;
        FingerGestures.OnFingerDoubleTap += FG_OnFingerDoubleTap;
        FingerGestures.OnFingerDown += FG_OnFigerDown;

        HighlightManager.CanHighlight = true;
    }

    void OnDisable()
    {
        FingerGestures.OnFingerDragBegin -= FG_OnFingerDragBegin;
        FingerGestures.OnFingerDragMove -= FG_OnFingerDragMove;
        FingerGestures.OnFingerDragEnd -= FG_OnFingerDragEnd;
        FingerGestures.OnFingerDoubleTap -= FG_OnFingerDoubleTap;
        FingerGestures.OnFingerDown -= FG_OnFigerDown;

        HighlightManager.CanHighlight = false;
    }

    void FG_OnFingerDoubleTap(int fingerIndex, Vector2 fingerPos)
    {
        // The double tap is ignored while the left panel is shown or drawing mode is on only if
        // those checks run elsewhere; here any hit object is reset with the peel sound.
        if (fingerIndex == FingerGestures.LEFT_MOUSE_BUTTON)
        {
            GameObject Selobject = CTools.GetHitObject(fingerPos);
            if (Selobject != null)
            {
                AudioManager.PlayOneShot(AudioThemes.GetAudioClip(AudioThemes.EnumAudioType.Peel_u));
                GUIController.Instance.mainController.ResetChildPosition(Selobject.transform);
            }
        }
    }

    void FG_OnFingerDragBegin(int fingerIndex, Vector2 fingerPos, Vector2 startPos)
    {
        if (GUIController.Instance.IsInDrawingMode)
            return;

        if (fingerIndex != FingerGestures.LEFT_MOUSE_BUTTON)
            return;

        // Needs the object chosen by the earlier finger down; without one, nothing is recorded.
        if (dragObject != null)
        {
            maincam = CTools.GetActiveCamera();
            screenPoint = maincam.WorldToScreenPoint(dragObject.transform.position);
            // Example: object at (1,0,5) and start touch mapping to (0.8,0,5) give offset
            // (0.2,0,0).
            offset = dragObject.transform.position - maincam.ScreenToWorldPoint(new Vector3(startPos.x, startPos.y, screenPoint.z));

            AudioManager.PlayOneShot(AudioThemes.GetAudioClip(AudioThemes.EnumAudioType.Peel));
        }
    }

    void FG_OnFingerDragEnd(int fingerIndex, Vector2 fingerPos)
    {
        if (GUIController.Instance.IsInDrawingMode)
            return;

        if (fingerIndex != 0)
            return;

        if (dragObject == null)
            return;

        // Releases the object before unfreezing so later moves no longer reposition it.
        dragObject = null;

        if (GUIController.Instance.selectedMode != GUIController.EnumSelectionMode.ARMode)
            GUIController.Instance.tbOrbit.Freeze(false);

        // In AR mode, orbit is unfrozen only when no marker is tracked, matching the freeze in
        // finger down.
        if (GUIController.Instance.selectedMode == GUIController.EnumSelectionMode.ARMode && CMarkerCheck.Instance.haveMarker == false)
            CTools.FreezeDragOrbit(GUIController.Instance.mainARCamera.gameObject, false);
    }

    void FG_OnFingerDragMove(int fingerIndex, Vector2 fingerPos, Vector2 delta)
    {
        if (GUIController.Instance.IsInDrawingMode)
            return;

        if (fingerIndex != 0)
            return;

        if (dragObject != null)
        {
            HelpPanelController.Instance.OnCompleteTouchDrag("tag_peeling");

            // Continuing the example, a touch mapping to (2,0,5) at the stored depth places the
            // object at (2.2,0,5).
            Vector3 curScreenPoint = new Vector3(fingerPos.x, fingerPos.y, screenPoint.z);
            Vector3 curPosition = maincam.ScreenToWorldPoint(curScreenPoint) + offset;
            dragObject.transform.position = curPosition;
        }

    }

    void FG_OnFigerDown(int fingerIndex, Vector2 fingerPos)
    {

        bool notOverGUI = false;
        // Touch input checks the first touch's finger id against the UI; mouse input uses the
        // default pointer.
        if (Input.touchCount > 0)
        {
            notOverGUI = !EventSystem.current.IsPointerOverGameObject(Input.touches [0].fingerId);
        } else
        {
            notOverGUI = !EventSystem.current.IsPointerOverGameObject();
        }

        if (notOverGUI)
        {
            // Tapping outside the UI closes both side panels, even when drawing mode then stops
            // further handling.
            LeftPanelNavigator.Instance.OnHide();
            RightPanelNavigator.Instance.OnHide();
        }
            

        if (GUIController.Instance.IsInDrawingMode)
            return;

        if (fingerIndex != 0)
            return;

        
        
        GameObject tempObject = null;

        // In toggle_ovr mode the target comes from the laser, not from the touch position.
        if (GUIController.Instance.mainController.toggle_ovr)
            tempObject = CTools.GetLaserHitObject();
        else
            tempObject = CTools.GetHitObject(fingerPos);



        // Orbit is frozen while an object is held and unfrozen on a miss, so empty-space drags
        // still orbit the camera.
        if (GUIController.Instance.selectedMode != GUIController.EnumSelectionMode.ARMode)
            GUIController.Instance.tbOrbit.Freeze(tempObject != null);

        if (GUIController.Instance.selectedMode == GUIController.EnumSelectionMode.ARMode && CMarkerCheck.Instance.haveMarker == false)
            CTools.FreezeDragOrbit(GUIController.Instance.mainARCamera.gameObject, tempObject != null);

        dragObject = tempObject;


    }

    Vector3 GetWorldPos(Vector2 screenPos)
    {
        Debug.Log(screenPos);
        var finalMainCamera = CTools.GetActiveCamera();

        // Uses the held object's local z as the depth, so dragObject must be set before this is
        // called.
        return finalMainCamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, dragObject.transform.localPosition.z));
    }

}
