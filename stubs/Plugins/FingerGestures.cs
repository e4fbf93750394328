// Stands in for the FingerGestures input plug-in and its toolbox TBDragOrbit (global namespace).
// FingerGestures reads Input each frame (finger 0 = left mouse button) and raises the static
// events; TBDragOrbit turns its camera round a target point with one-finger drags.
using UnityEngine;
using UnityEngine.EventSystems;

public class FingerGestures : MonoBehaviour
{
    public const int LEFT_MOUSE_BUTTON = 0;

    public delegate void TapEventHandler(Vector2 fingerPos);
    public delegate void FingerEventHandler(int fingerIndex, Vector2 fingerPos);
    public delegate void FingerDragBeginEventHandler(int fingerIndex, Vector2 fingerPos, Vector2 startPos);
    public delegate void FingerDragMoveEventHandler(int fingerIndex, Vector2 fingerPos, Vector2 delta);

    public static event FingerEventHandler OnFingerDown, OnFingerTap, OnFingerDoubleTap, OnFingerDragEnd;
    public static event TapEventHandler OnTap;
    public static event FingerDragBeginEventHandler OnFingerDragBegin;
    public static event FingerDragMoveEventHandler OnFingerDragMove;

    public float moveThreshold = 5f;     // pixels a finger may move and still tap
    public float doubleTapTime = 0.3f;   // seconds between the two taps of a double tap

    bool down, moved;
    Vector2 start, last, lastTapPos;
    float lastTapTime = -1f;

    void Update()
    {
        Vector2 p = Input.mousePosition;
        if (Input.GetMouseButtonDown(0))
        {
            down = true;
            moved = false;
            start = last = p;
            OnFingerDown?.Invoke(0, p);
        }
        if (!down) return;
        if (!moved && (p - start).magnitude > moveThreshold)
        {
            moved = true;
            OnFingerDragBegin?.Invoke(0, p, start);
        }
        if (moved && p != last)
        {
            OnFingerDragMove?.Invoke(0, p, p - last);
            last = p;
        }
        if (Input.GetMouseButton(0)) return;
        down = false;
        if (moved) OnFingerDragEnd?.Invoke(0, p);
        else if (lastTapTime >= 0f && Time.time - lastTapTime <= doubleTapTime && (p - lastTapPos).magnitude <= 4f * moveThreshold)
        {
            // The second tap is a double tap only; the first one was already reported as a tap.
            lastTapTime = -1f;
            OnFingerDoubleTap?.Invoke(0, p);
        }
        else
        {
            lastTapTime = Time.time;
            lastTapPos = p;
            OnFingerTap?.Invoke(0, p);
            OnTap?.Invoke(p);
        }
    }
}

public class TBDragOrbit : MonoBehaviour
{
    public Transform target;          // orbit centre (the origin when none)
    public float distance;            // from the centre; 0 = taken from the start pose
    public float sensitivity = 0.25f; // degrees per pixel dragged
    public float minPitch = -80f, maxPitch = 80f;
    public float yaw, pitch;
    public Vector3 pan;               // offset of the orbit centre
    Vector3 initialPan;
    bool frozen, blocked;

    void Start()
    {
        if (distance <= 0f) distance = Vector3.Distance(transform.position, Center());
        SetAngles(transform.eulerAngles);
    }

    void OnEnable()
    {
        FingerGestures.OnFingerDown += OnDown;
        FingerGestures.OnFingerDragMove += OnDragMove;
    }

    void OnDisable()
    {
        FingerGestures.OnFingerDown -= OnDown;
        FingerGestures.OnFingerDragMove -= OnDragMove;
    }

    // A drag that starts on the UI does not orbit.
    void OnDown(int finger, Vector2 pos)
    {
        blocked = EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
    }

    void OnDragMove(int finger, Vector2 pos, Vector2 delta)
    {
        if (finger != 0 || frozen || blocked) return;
        yaw += delta.x * sensitivity;
        pitch = Mathf.Clamp(pitch - delta.y * sensitivity, minPitch, maxPitch);
        Apply();
    }

    public void Freeze(bool freeze) { frozen = freeze; }

    // Puts the camera at the given pan and orbit angles; ResetPanning comes back to this pan.
    public void InitTo(Vector3 pan, Vector3 eulerAngles)
    {
        initialPan = this.pan = pan;
        SetAngles(eulerAngles);
        Apply();
    }

    public void ResetPanning()
    {
        pan = initialPan;
        Apply();
    }

    Vector3 Center() { return (target != null ? target.position : Vector3.zero) + pan; }

    void SetAngles(Vector3 euler)
    {
        yaw = euler.y;
        pitch = euler.x > 180f ? euler.x - 360f : euler.x;
    }

    void Apply()
    {
        if (distance <= 0f) distance = Vector3.Distance(transform.position, Center());
        Quaternion r = Quaternion.Euler(pitch, yaw, 0f);
        transform.rotation = r;
        transform.position = Center() + r * new Vector3(0f, 0f, -distance);
    }
}
