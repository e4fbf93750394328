/*
 * Switches the main camera into and out of the AR and DT preview modes, using static fields as the
 * backup. Each open method saves the camera's local position, rotation and rendering path, freezes
 * tbOrbit and adds an ARPreview or DTPreview component. The AR method also saves the GUI operation
 * mode. The matching close method removes the component and puts the saved values back. Every
 * backup is a single static field, so another open before the matching close overwrites the
 * earlier backup.
 */
using UnityEngine;
using Vectrosity;

public class LoadPreview {

    private static Vector3 camBakPos;
    private static Quaternion camBakRot;
    private static OperationMode opModeBak;
    private static GameObject maincam;
    private static Skybox sb;
    private static bool resky;
    private static RenderingPath bakRenderingPath;
	
	public static void AR_Preview () {
		
        opModeBak = GUIController.Instance.opMode;
        GUIController.Instance.opMode = OperationMode.ARPLAYER;

        Camera mainCam = CTools.GetMainCamera();
        maincam = mainCam.gameObject;
        camBakPos = maincam.transform.localPosition;
        camBakRot = maincam.transform.localRotation;
        bakRenderingPath = maincam.GetComponent<Camera>().renderingPath;

        sb = maincam.GetComponent<Skybox>();
        // The skybox is switched off only if it was enabled. resky records that, so
        // Close_AR_Preview re-enables it and then clears the flag.
        if (sb != null && sb.enabled) {
            resky = sb.enabled;
            sb.enabled = !resky;
        }

        GUIController.Instance.tbOrbit.Freeze(true);
        AudioManager.StopAll();
        GUIController.Instance.ARShadowBase.SetActive(true);

        maincam.AddComponent<ARPreview>();
    }
	
    public static void Close_AR_Preview () {

        ARPreview arp = maincam.GetComponent<ARPreview>();
        if (arp != null) {
            // destroy background plane
            Object.Destroy(GameObject.Find("/CamBGPlane"));

            Object.Destroy(arp);
        }
        maincam.GetComponent<Camera>().renderingPath = bakRenderingPath;
        maincam.transform.localPosition = camBakPos;
        maincam.transform.localRotation = camBakRot;
        // Field of view and clip planes are set to fixed values of 60, 0.3 and 1000, not to values
        // saved on open.
        maincam.GetComponent<Camera>().fieldOfView = 60;
        maincam.GetComponent<Camera>().nearClipPlane = 0.3f;
        maincam.GetComponent<Camera>().farClipPlane = 1000f;

        if (sb != null && resky) {
            sb.enabled = resky;
            resky = !resky;
        }

        GUIController.Instance.ARShadowBase.SetActive(false);

        GUIController.Instance.opMode = opModeBak;
        GUIController.Instance.tbOrbit.Freeze(false);
    }

	public static void DT_Preview () {
		
        GUIController.Instance.opMode = OperationMode.DTPLAYER;

        Camera mainCam = CTools.GetMainCamera();
        // When CTools finds no camera, DT_Preview falls back to a lookup by name; AR_Preview has
        // no such fallback.
        if (mainCam == null) 
            maincam = GameObject.Find(Constants.MAINCAM_NAME);
        else 
            maincam = mainCam.gameObject;

        camBakPos = maincam.transform.localPosition;
        camBakRot = maincam.transform.localRotation;
        bakRenderingPath = maincam.GetComponent<Camera>().renderingPath;

        GUIController.Instance.tbOrbit.Freeze(true);
        maincam.AddComponent<DTPreview>();
    }
	
    public static void Close_DT_Preview () {

        DTPreview dtp = maincam.GetComponent<DTPreview>();
        if (dtp != null) {
            Object.DestroyImmediate(dtp);
        }

        // The rendering path saved by DT_Preview is not put back here; only position and rotation
        // are.
        maincam.transform.localPosition = camBakPos;
        maincam.transform.localRotation = camBakRot;

        GUIController.Instance.tbOrbit.Freeze(false);

        // DT_Preview saves no operation mode, so closing sets NONE.
        GUIController.Instance.opMode = OperationMode.NONE;
    }
}
