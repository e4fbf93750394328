// Stands in for the Vuforia AR SDK (namespace Vuforia): an object tracker that can be started and
// stopped, a camera device without a flash torch, and the surface-change notice.
using UnityEngine;

namespace Vuforia
{
    public class TrackerManager
    {
        public static TrackerManager Instance { get; private set; } = new TrackerManager();
        static TrackerManager() { Host.Resetting += () => Instance = new TrackerManager(); }
        readonly ObjectTracker objectTracker = new ObjectTracker();
        public T GetTracker<T>() where T : class { return objectTracker as T; }
    }

    public class ObjectTracker
    {
        public bool IsActive { get; private set; }
        public bool Start() { IsActive = true; Debug.Log("Vuforia: object tracking started"); return true; }
        public void Stop() { IsActive = false; Debug.Log("Vuforia: object tracking stopped"); }
    }

    public class CameraDevice
    {
        public static CameraDevice Instance { get; } = new CameraDevice();
        // This device has no torch, so switching it always fails.
        public bool SetFlashTorchMode(bool on) { Debug.Log("Vuforia: no flash torch on this device"); return false; }
    }

    public static class SurfaceUtilities
    {
        public static void OnSurfaceChanged(int width, int height) { }
    }
}
