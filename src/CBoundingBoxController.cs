/*
 * Toggles box outlines around tapped meshes. Tap events from FingerGestures are filtered by the
 * chosen mouse button and ignored in drawing mode. A tap on an object without a CBoundingBox
 * computes its eight world-space corners, adds a CBoundingBox and draws it. A later tap or double
 * tap, depending on undoEventType, clears the box. Boxed objects are pushed on a static stack so
 * ClearAllBoundingBoxes can clear every box at once.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CBoundingBoxController : MonoBehaviour {

    public static CBoundingBoxController Instance = null;

    public Material lineMaterial;

    /// <summary>
    /// Static, so it outlives any one controller; objects stay in it after a single undo until
    /// ClearAllBoundingBoxes empties it.
    /// </summary>
    private static Stack<GameObject> boxedObjects = new Stack<GameObject>();

    public enum EnumUndoEventType
    {
        SINGLE_CLICK,
        DOUBLE_CLICK
    }
    public EnumUndoEventType undoEventType = EnumUndoEventType.SINGLE_CLICK;

    public enum EnumMouseButton
    {
        LEFT_BUTTON = 0,
        RIGHT_BUTTON = 1,
        MIDDLE_BUTTON = 2

    }
    /// <summary>
    /// Its int value is compared with the finger index of each tap.
    /// </summary>
    public EnumMouseButton activeMouseButton = EnumMouseButton.LEFT_BUTTON;

    private Vector3 topFrontRight;
    private Vector3 topFrontLeft;
    private Vector3 topBackRight;
    private Vector3 topBackLeft;
    private Vector3 bottomFrontRight;
    private Vector3 bottomFrontLeft;
    private Vector3 bottomBackRight;
    private Vector3 bottomBackLeft;

    

    /// <summary>
    /// Object under the latest tap, shared by the tap handlers, CalculateBoundingBoxPoints,
    /// DrawBoundingBox and UndoBoundingBox.
    /// </summary>
    private GameObject hitobject;

    private CBoundingBoxController()
    {
        CBoundingBoxController.Instance = this;
    }

    // Use this for initialization
    void Start()
    {
    }

    void OnEnable()
    {
        FingerGestures.OnFingerTap += FingerGestures_OnFingerTap;

        // The double-tap handler is hooked only in DOUBLE_CLICK mode, as read when the component
        // is enabled.
        if (undoEventType == EnumUndoEventType.DOUBLE_CLICK)
            FingerGestures.OnFingerDoubleTap += FingerGestures_OnFingerDoubleTap;

    }

    void OnDisable()
    {
        FingerGestures.OnFingerTap -= FingerGestures_OnFingerTap;

        if ( undoEventType == EnumUndoEventType.DOUBLE_CLICK)
            FingerGestures.OnFingerDoubleTap -= FingerGestures_OnFingerDoubleTap;
    }


    #region mouse buttons events
    void FingerGestures_OnFingerTap(int fingerIndex, Vector2 fingerPos)
    {
        if (GUIController.Instance.IsInDrawingMode )
            return;

        if (fingerIndex == (int)activeMouseButton)
        {
            SingleTapHandler(fingerPos);
        }
    }

    void FingerGestures_OnFingerDoubleTap(int fingerIndex, Vector2 fingerPos)
    {
        if (GUIController.Instance.IsInDrawingMode)
            return;

        if (fingerIndex == (int)activeMouseButton)
        {
            DoubleTapHandler(fingerPos);
        }
    }
    #endregion



    private void SingleTapHandler(Vector2 fingerPos)
    {
        hitobject = CTools.GetHitObject(fingerPos);

        if (hitobject != null)
        {
            CBoundingBox bbox = hitobject.GetComponent<CBoundingBox>();

            if (bbox != null)
            {
                // When a box is present, a single tap removes it only in SINGLE_CLICK mode; in
                // DOUBLE_CLICK mode the tap does nothing.
                if (undoEventType == EnumUndoEventType.SINGLE_CLICK && bbox.drawn == true)
                {
                    UndoBoundingBox();
                    return;
                }

            }
            else
            {
                // Objects without a CBoundingBox get a new box, and the object needs a MeshFilter.
                CalculateBoundingBoxPoints();
                DrawBoundingBox();
            }
        }
    }

    private void DoubleTapHandler(Vector2 fingerPos)
    {
        hitobject = CTools.GetHitObject(fingerPos);

        if (hitobject != null)
        {
            CBoundingBox bbox = hitobject.GetComponent<CBoundingBox>();

            if (bbox != null && undoEventType == EnumUndoEventType.DOUBLE_CLICK && bbox.drawn == true)
            {
                UndoBoundingBox();
               
            }

        }
    }

    private void CalculateBoundingBoxPoints()
    {
        MeshFilter mf = hitobject.GetComponent<MeshFilter>();

        // Uses the mesh's local bounds, so after TransformPoint the box follows the object's
        // position, rotation and scale at tap time.
        Bounds bounds = mf.mesh.bounds;
        
        // The signs pick the corner: +y is top, +z is front and +x is right. With center 0 and
        // extents (1, 2, 3), topFrontLeft is local (-1, 2, 3).
        topFrontRight = hitobject.transform.TransformPoint(bounds.center + bounds.extents);
        topFrontLeft = hitobject.transform.TransformPoint(bounds.center + Vector3.Scale(bounds.extents, new Vector3(-1, 1, 1)));
        topBackRight = hitobject.transform.TransformPoint(bounds.center + Vector3.Scale(bounds.extents, new Vector3(1, 1, -1)));
        topBackLeft = hitobject.transform.TransformPoint(bounds.center + Vector3.Scale(bounds.extents, new Vector3(-1, 1, -1)));

        bottomFrontRight = hitobject.transform.TransformPoint(bounds.center + Vector3.Scale(bounds.extents, new Vector3(1, -1, 1)));
        bottomFrontLeft = hitobject.transform.TransformPoint(bounds.center + Vector3.Scale(bounds.extents, new Vector3(-1, -1, 1)));
        bottomBackRight = hitobject.transform.TransformPoint(bounds.center + Vector3.Scale(bounds.extents, new Vector3(1, -1, -1)));
        bottomBackLeft = hitobject.transform.TransformPoint(bounds.center + Vector3.Scale(bounds.extents, new Vector3(-1, -1, -1)));
    }

    private void DrawBoundingBox()
    {
        // Reports the highlight action to the help panel as completed.
        HelpPanelController.Instance.OnCompleteTouch("tag_highlight");

        // One continuous path traces the front face, the bottom right edge from front to back, and
        // the back face; the three short lines below add the remaining three front-to-back edges.
        Vector3[] points = new Vector3[]{
            bottomFrontRight,
            bottomFrontLeft,
            topFrontLeft,
            topFrontRight,
            bottomFrontRight,
            bottomBackRight,
            bottomBackLeft,
            topBackLeft,
            topBackRight,
            bottomBackRight
        };

        Vector3[] pnts1 = new Vector3[] { topBackRight, topFrontRight };
        
        Vector3[] pnts2 = new Vector3[] { topBackLeft, topFrontLeft };

        Vector3[] pnts3 = new Vector3[] { bottomBackLeft, bottomFrontLeft };


        
        CBoundingBox bbox = hitobject.AddComponent<CBoundingBox>();
        bbox.lineMaterial = lineMaterial;
        bbox.DrawBoundingBox(points, pnts1, pnts2, pnts3);

        // Pushed even if the same object was boxed before, so it may appear in the stack more than
        // once.
        boxedObjects.Push(hitobject);
    }

    private void UndoBoundingBox()
    {
        UndoBoundingBox(hitobject);
    }

    private void UndoBoundingBox(GameObject go)
    {
        try
        {
            CBoundingBox bbox = go.GetComponent<CBoundingBox>();

            // ClearLines runs before the component is destroyed so that its Vectrosity lines are
            // removed too.
            if (bbox != null)
            {
                bbox.ClearLines();
                GameObject.Destroy(bbox);
            }

        }
        catch (Exception ex)
        {
            CTools.LogException(ex);
        }
    }

    public static void ClearAllBoundingBoxes()
    {
        // Count is read first because Pop shrinks the stack. An object pushed twice gets a second
        // undo, which clears nothing more because drawn is already false.
        int size = boxedObjects.Count;
        try
        {
            for (int i = 0; i < size; i++)
            {
                GameObject go = boxedObjects.Pop();
                CBoundingBoxController.Instance.UndoBoundingBox(go);
            }

            boxedObjects.Clear();
        }
        catch (Exception ex)
        {
            CTools.LogException(ex);
        }
    }


}
