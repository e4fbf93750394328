/*
 * Shows a loaded 3D model in one of three views: an ordinary orbit view, an augmented-reality view
 * through the Vuforia camera and image target, or a stereoscopic view (3D TV side-by-side or
 * anaglyph). It also forwards UI button messages to model tools such as peel, hide, glass effect,
 * titles, highlight, explode and drawing. Start disables the helper components and registers JSON
 * converters. A gallery click stores the model name and leads to Load3D, which opens the project's
 * .info file through OpenProjectEx. OnFinishedAllOrders then turns the main controller, panels and
 * culling mask back on. The fields selectedMode and opMode are read and written by the mode
 * switches, and many handlers are reached by name through SendMessage or Invoke, so renaming one
 * breaks its caller silently.
 */
using fastJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;
using Vuforia;
using Random = UnityEngine.Random;

/// <summary>
/// Other scripts reach the single live controller through the static Instance field, which the
/// constructor fills in.
/// </summary>
public class GUIController : MonoBehaviour
{
    /// <summary>
    /// Starts out locked. CheckInteractivityLock returns this value, and shows the product-info
    /// canvas when it is true, unless FULL_ACCESS is set.
    /// </summary>
    public static bool InteractivityLocked = true;
    public static bool STANDALONE = false;
    /// <summary>
    /// When true, this skips both the interactivity lock and each feature's HasFreeAccess check in
    /// the tool handlers.
    /// </summary>
    public static bool FULL_ACCESS = false;
    public static string ProjectAssetBundleUrl = string.Empty;
    /// <summary>
    /// The mode-switch code treats a non-null value as "a model bundle is present".
    /// OnClicked_GalleryItem sets it back to null when it leaves AR.
    /// </summary>
    public static AssetBundle ProjectAssetBundle;
    public static GUIController Instance;
    #region State Variables
    /// <summary>
    /// ARPLAYER versus DTPLAYER decides whether the drag orbit is unfrozen after loading, and
    /// whether PlayItem plays AR-only particles and converts lights for AR.
    /// </summary>
    public OperationMode opMode = OperationMode.ARPLAYER;
    public EnumSelectionMode selectedMode = EnumSelectionMode.HDMode;
    public int selectedSubjectIndex = -1;
    /// <summary>
    /// -1 means no stereo type has been picked yet, 0 is anaglyph and 1 is 3D TV side-by-side.
    /// stop_stereo_sbs resets it to -1, so the type chooser appears again the next time.
    /// </summary>
    public int sbsType = -1;
    /// <summary>
    /// Holds the model name sent by a gallery click. Load3D builds the .tub and .info file names
    /// from it.
    /// </summary>
    public string SelectedTextureName = string.Empty;
    public string SUBJECTS_BASEPATH = string.Empty;
    [HideInInspector]
    public string ModelNameToLoad = string.Empty;
    /// <summary>
    /// This is joined to the name with plain concatenation, so it must end with a separator, e.g.
    /// "C:/content/" + "heart" + ".info".
    /// </summary>
    public string ContentDir = string.Empty;
    /// <summary>
    /// OnClicked_RB_3D sets this to true and MarkerCheckHandler sets it to false. While it is true,
    /// OnClicked_RB_AR only activates the marker question and does not enter AR.
    /// </summary>
    private bool AskHaveMarkerOrNot = true;

    private const float topicBtnWidth  = 140f;
    private const float topicBtnHeight = 120f;

    private int selectedTopicIndex = -1;
    private int triggerCount = 0;
    private GUIContent[] topicContent = new GUIContent[0];
    private Vector2 topicScrollViewPos = Vector2.zero;
    private SubjectsDownloader sd;
    private bool skyboxes_enabled = true;
    #endregion

    #region Public Members
    [HideInInspector]
    public bool firsttime = true;
    public string SelectedVersion = string.Empty;

    /// <summary>
    /// Unity constructs components itself, so this constructor runs for each instance it creates,
    /// and the most recent one wins Instance.
    /// </summary>
    private GUIController()
    {
        Instance = this;
    }

    public TTGUIHandler guihandler;
    public UnityUIAdapter unityuiadapter;
    public ToggleGroup LeftPanelScrollViewToggleGroup;
    public Toggle tgl3dView;
    public Toggle tglARView;
    public Toggle tglSBSView;
    public ToggleGroup RightPanelScrollViewToggleGroup;
    public Toggle tglAnalyze;
    public Toggle tglTitles;

    public Camera mainCamera;
    public GameObject ARCamera;
    public Camera mainARCamera;

    public Transform imageTarget;
    public Transform markerObject;
    public AudioClip orderClip;
    public Transform mSelectedObject;
    public CExtra mSelectedObjectExtra;
    public CItem mSelectedItem;
    public Light mLight;

    private bool isInitialize = false;
    private bool expStepping = false;
	private CObject expObj = null;

    [HideInInspector]
    public bool isCapturing = false;
    #endregion Public Members

    #region Local UI Data
    public int MAX_ORDERNO;
    public GUISkin myGUISkin;
    #endregion Local UI Data

    #region Local Asset Info
    private CProject project = null;
    #endregion

    #region Project Info
    public int mCurrentStep;
    #endregion

    #region GUI Options
    [HideInInspector]
    public string loggingUsername = string.Empty;
    #endregion GUI Options

    #region Asset Download
    /// <summary>
    /// Looked up in Start on the object at "/Main Camera". It stays null if that object is missing.
    /// </summary>
    private AssetDownloader ad;
    #endregion

    private bool PlayerStarted;
    private GameObject currentVisibleObject;
    private bool isInARView;
    private string screenshotPath = string.Empty;
    private bool toggleValue;
    private string[] titlesArray;
    public CMainController mainController;
    public CPainter painter;
    private bool cursor_on;
    public bool IsInDrawingMode = false;
    public TouchOrbit AnalyzingZoomer;

    public CBoundingBoxController boundingBoxController;
    private COpacity opacity;

    public List<GameObject> skyboxes;
    public Vector3 cameraInitialPan;
    public Vector3 cameraInitialEulerAngles;
    private bool enableMenuController = false;

    private AudioClip prefixAudioClip;

    private bool playPrefixVideo;

    public string[] destroyChildsExclusion;
    public CBGMusicGUI bgmusicGUI;
    public bool IsRunningInOpenGL = false;
    public bool NewModelsDownloaded = false;
    public Texture2D defaultGalleryImage;

    [HideInInspector]
    public CNeo3doStereo3D neo;
    public GameObject ARShadowBase;
    public GameObject MainCamDirLight;

    [HideInInspector]
    public GameObject analyzingObject;
    public Dictionary<string, AnimationClip> animClips;
    /// <summary>
    /// Captured in Start, before any loader sets the mask to zero. LoadSelectedVersionModel and
    /// stop_stereo_sbs restore the camera from this value.
    /// </summary>
    private int master_cullingmask_maincam;
    private bool avadhiok = false;
    /// <summary>
    /// Set only at the end of Start, so LateUpdate does nothing until initialisation has completed.
    /// </summary>
    private bool start_finished;
    /// <summary>
    /// An inactive camera holding a copy of the main camera's settings. ContinueSBS refreshes it
    /// before changing the camera, and stop_stereo_sbs copies it back.
    /// </summary>
    private GameObject bakCam;
    public bool IsAnimatedModel = false;
    private CMarkerCheck MarkerCheck;
    public TBDragOrbit tbOrbit;
    public Skybox mainSkybox;
    public GUIText levelLoadProgress;
    public s3dCamera s3d_cam;
    public s3dDepthInfo s3d_depth_info;
    public s3dAutoDepth s3d_autodepth;
    public Material StereoMaterial;
    public Material sbsMat;

    /// <summary>
    /// OnGUI forwards this operation's progress to the message box whenever it is non-null.
    /// </summary>
    private AsyncOperation asyncLevelLoader;

    [HideInInspector]
    public JLic licInfo;

    /// <summary>
    /// Records whether SetFlashTorchMode(true) succeeded, so leaving AR switches the torch off only
    /// when it was actually turned on.
    /// </summary>
    private bool torchOn;

    private List<string> list_objects;
    private List<bool> list_toggles;
    private bool show_gui_option = false;
    private bool show_3d_option = false;
    private bool show_matching = false;
    public bool show_3d;

    /// <summary>
    /// The mode that was active before stereo began. stop_stereo_sbs puts selectedMode back to it.
    /// </summary>
    [HideInInspector]
    public EnumSelectionMode lastMode = EnumSelectionMode.HDMode;
    /// <summary>
    /// Saved by the loaders before they set the mask to zero to hide the scene.
    /// OnFinishedAllOrders, or a failed Load3D, puts it back.
    /// </summary>
    private int maincam_cullingmask;
    private int guicam_cullingmask;
    /// <summary>
    /// Cached result of finding or creating the iTween camera-fade object, so the lookup happens
    /// only once.
    /// </summary>
    private GameObject fadeobj;
    public Hashtable userMatTable = new Hashtable();

    // Use this for initialization.
    IEnumerator Start()
    {
        // Start runs as a coroutine, but every step here runs synchronously before the final
        // yield.
        CanvasManager.Instance.SetBackButtonText("Menu");
        // Clears the main camera's child objects, keeping only those whose names are listed in
        // destroyChildsExclusion.
        DestroyChilds(mainCamera.gameObject, destroyChildsExclusion);
        UnityEngine.Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Forced to false here, so activity tweens are always enabled on startup.
        IsRunningInOpenGL = false;
        CTools.SetActivityTweensEnabled(!IsRunningInOpenGL);

        mainCamera.renderingPath = RenderingPath.Forward;

        var maincamgo = GameObject.Find("/Main Camera");

        if (maincamgo != null)
        {
            ad = maincamgo.GetComponent<AssetDownloader>();
        }
        else
        {
            Debug.LogError("FAILED TO GET SUBJECTSDOWNLOADER AND ASSETDOWNLOADER");
        }

        // Taken before any model load zeroes the mask, so it holds the scene's full layer set.
        master_cullingmask_maincam = mainCamera.cullingMask;
        mainSkybox.enabled = true;

        // The helper components are all switched off until a model is ready. OnFinishedAllOrders
        // turns mainController back on, and the draw button toggles painter. Each GetComponent
        // call expects the component to exist on this object.
        mainController = gameObject.GetComponent<CMainController>();

        if (mainController.enabled)
        {
            mainController.enabled = false;
        }

        painter = gameObject.GetComponent<CPainter>();

        if (painter.enabled)
        {
            painter.enabled = false;
        }

        AnalyzingZoomer = gameObject.GetComponent<TouchOrbit>();

        if (AnalyzingZoomer.enabled)
        {
            AnalyzingZoomer.enabled = false;
        }

        boundingBoxController = gameObject.GetComponent<CBoundingBoxController>();

        if (boundingBoxController.enabled)
        {
            boundingBoxController.enabled = false;
        }

        MarkerCheck = gameObject.GetComponent<CMarkerCheck>();

        tbOrbit = gameObject.GetComponent<TBDragOrbit>();

        // The titles canvas starts hidden whenever it exists.
        GameObject canvas = GameObject.Find("/TITLER");

        if (canvas != null)
        {
            canvas.SetActive(false);
        }

        // The converters must be registered before any JSON parsing, such as CheckConfig turning
        // the license text into a JLic, or Unity value types would not round-trip.
        JSON.Instance.RegisterCustomType(typeof(Color), CTools.ColorSerializer, CTools.ColorDeserializer);
        JSON.Instance.RegisterCustomType(typeof(Vector2), CTools.Vector2Serializer, CTools.Vector2Deserializer);
        JSON.Instance.RegisterCustomType(typeof(Vector3), CTools.Vector3Serializer, CTools.Vector3Deserializer);
        JSON.Instance.RegisterCustomType(typeof(Quaternion), CTools.QuaternionSerializer, CTools.QuaternionDeserializer);

        CSettings.Init();
        CAccountManager.Init();
        HighlightManager.Init();
        LightManager.Init();
        AudioManager.Init();
        IOManager.Init();

        // Takes the first camera backup, so stop_stereo_sbs has something to copy from even if
        // ContinueSBS never ran.
        bakCam = new GameObject("__BAK_CAM", typeof(Camera));
        bakCam.GetComponent<Camera>().CopyFrom(mainCamera);
        bakCam.SetActive(false);

        // Marks initialisation as complete. LateUpdate waits for this before starting the UI.
        start_finished = true;

        yield return null;
    }

    public void BackOrExit()
    {
        // Only hides the panels canvas; it does not leave the mode or unload the model.
        CanvasManager.Instance.HidePanelsCanvas();
    }

    // Sent by CAnimationStyle.OnEndAnimation: the animated item goes back where it stood.
    void ResetItem(Transform item)
    {
        mainController.ResetChildPosition(item);
    }

    // Update is called once per frame.
    void LateUpdate()
    {
        if (!start_finished)
        {
            return;
        }

        // firsttime begins true, so StartUI runs exactly once, on the first LateUpdate after Start
        // has finished.
        if (firsttime)
        {
            firsttime = false;
            CElabController.Instance.StartUI();
        }
    }

    /// <summary>
    /// Reads the stored license config and decides whether to show the wizard or the login dialog.
    /// A missing or empty config, a device id that does not match, or an expired subscription all
    /// end in the login dialog or a message, and the coroutine stops there.
    /// </summary>
    IEnumerator CheckConfig()
    {
        guihandler.EnableBar(EnumBars.LEFT_BAR, true);
        bool config_exists = false;
        yield return StartCoroutine(CTools.ConfigExists((Value) =>
        {
            config_exists = Value;
        }));

        if (config_exists)
        {
            string config_str = string.Empty;
            yield return StartCoroutine(CTools.GetConfigContents((Value) =>
            {
                config_str = Value;
            }));

            if (!string.IsNullOrEmpty(config_str))
            {
                // The Color, Vector and Quaternion converters registered in Start must already be
                // in place for this parse.
                var lic = JSON.Instance.ToObject<JLic>(config_str);
                licInfo = lic;

                loggingUsername = lic.username;

                if (!string.IsNullOrEmpty(lic.actdate))
                {
                    // Days counted since the activation date. For example, activation 100 days ago
                    // with a stored dayspassed of 90 raises it to 100 and writes the config back.
                    var dpcalc = DateTime.Now.Subtract(DateTime.Parse(lic.actdate));

                    // The stored count only ever grows, so moving the device clock backwards does
                    // not lower it.
                    if (lic.dayspassed < dpcalc.Days)
                    {
                        lic.dayspassed = dpcalc.Days;
                        string licjson = JSON.Instance.ToJSON(lic);
                        yield return StartCoroutine(CTools.GenerateConfig(licjson));
                    }

                    // The limit is 365 days inclusive. A value of 365 passes, and 366 leads to the
                    // expiry message.
                    avadhiok = lic.dayspassed <= 365;
                }
                else
                {
                    // A license with no activation date skips the day-count limit entirely.
                    avadhiok = true;
                }

                if (!avadhiok)
                {
                    new MobileNativeMessage(string.Empty, "Your subscription expired. Please contact Gallarel 3D Support.");
                    yield break;
                }

                // Trial licenses go straight to the wizard, without the device-id or end-date
                // checks.
                if ("trial" == lic.product)
                {
                    SendMessage("ShowWizardDialog");
                    yield break;
                }

                var actuid = CTools.GetUniqueId();

                // When the stored id carries the "ANDROID_" prefix, the local id gets the same
                // prefix, so the two compare in the same form.
                if (lic.macid.StartsWith("ANDROID_"))
                {
                    actuid = actuid.Insert(0, "ANDROID_");
                }

                if (lic.macid == actuid)
                {
                    // An empty end date counts as expired for a license that is bound to this
                    // device.
                    if (string.IsNullOrEmpty(lic.edate))
                    {
                        var msg = "Subscription is expired for " + lic.username;
                        new MobileNativeMessage(string.Empty, msg);
                        guihandler.ShowLoginDialog();
                        yield break;
                    }

                    var edate = DateTime.Parse(lic.edate);

                    // The subscription counts as expired as soon as the parsed end date is earlier
                    // than the current local time.
                    if (edate.CompareTo(DateTime.Now) < 0)
                    {
                        var msg = string.Format("Subscription expired for {0}", lic.username);
                        Debug.LogError(msg);
                        new MobileNativeMessage(string.Empty, msg);
                        guihandler.ShowLoginDialog();
                        yield break;
                    }

                    // Reached only when the device ids match and the end date is still in the
                    // future.
                    guihandler.EnableBar(EnumBars.LEFT_BAR, true);
                    SendMessage("ShowWizardDialog");
                }
                else
                {
                    guihandler.ShowLoginDialog();
                    yield break;
                }
            }
            else
            {
                guihandler.ShowLoginDialog();
                yield break;
            }
        }
        else
        {
            guihandler.ShowLoginDialog();
            yield break;
        }

        yield return null;
    }

    /// <summary>
    /// Puts the main camera back at a fixed home pose: near clip 0.3, 60 degree field of view,
    /// local position (0, 1, -8.2), no rotation.
    /// </summary>
    private void resetCameraPos()
    {
        var _cam = CTools.GetMainCamera();

        if (_cam != null)
        {
            _cam.nearClipPlane = 0.3f;
            _cam.fieldOfView   = 60f;
            _cam.transform.localPosition = new Vector3(0.0f, 1f, -8.2f);
            _cam.transform.localRotation = Quaternion.identity;
        }
    }

    /// <summary>
    /// Removes every component of the given type from the named object, one per frame.
    /// DestroyImmediate is used so the next GetComponent call no longer returns the same component.
    /// An object that is not found yields nothing.
    /// </summary>
    public static IEnumerator DestroyComponent(string object_name, Type type)
    {
        GameObject go = GameObject.Find(object_name);

        if (go != null)
        {
            var comp = go.GetComponent(type);

            while (comp != null)
            {
                DestroyImmediate(comp);

                yield return null;

                comp = go.GetComponent(type);
            }
        }
    }

    private IEnumerator OpenProjectEx(string infopath)
    {
        ProjectAssetBundleUrl = infopath;
        // Assumes the path contains ".info". Otherwise the bundle URL equals the info path.
        ProjectAssetBundleUrl = ProjectAssetBundleUrl.Replace(".info", ".unity3d");

        yield return StartCoroutine(ProjectManager.LoadProject(infopath));

        // ProjectManager.LoadProject publishes its result in CurrentProject, which is read here
        // after the coroutine finishes.
        project = ProjectManager.CurrentProject;

        if (project)
        {
            yield return StartCoroutine(project.LoadAllObjects());

            // Step counting restarts at zero for each newly loaded project.
            mCurrentStep = 0;
        }
        else
        {
            Debug.LogError("CurrentProject is NULL!");
        }

        // Set even when loading failed. Load3D checks CurrentProject separately to detect the
        // failure.
        PlayerStarted = true;

        yield return null;
    }

    /// <summary>
    /// An exception, for example from a destroyed entry, is logged and stops the loop. Entries
    /// already processed keep their new state.
    /// </summary>
    private void enable_skyboxes(bool flag)
    {
        try
        {
            foreach (var go in skyboxes)
            {
                go.SetActive(flag);
            }
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }
    private void EnableTracking()
    {
        var objectTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
        objectTracker.Start();
    }

    private void DisableTracking()
    {
        var objectTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
        objectTracker.Stop();
        // When tracking stops, the model is shown directly instead of waiting for the target to be
        // detected.
        MakeObjectVisible(true);
    }

    /// <summary>
    /// Waits one second, then reports the current screen size to the AR surface.
    /// </summary>
    private IEnumerator DelayedAndroidScreenFix()
    {
        yield return new WaitForSeconds(1.0f);

        SurfaceUtilities.OnSurfaceChanged(Screen.width, Screen.height);
    }

    /// <summary>
    /// Switches between the AR camera and the normal main camera. Entering AR also sets
    /// selectedMode to ARMode and opMode to ARPLAYER. Leaving AR does not change either field, so
    /// callers set them afterwards.
    /// </summary>
    private IEnumerator EnableARCam(bool flag)
    {
        if (flag)
        {
            mainController.ClearTitles();

            // The main camera and its light are turned off before the AR camera starts, so only
            // one camera renders the model.
            mainCamera.enabled = false;
            MainCamDirLight.SetActive(false);
            ARShadowBase.SetActive(true);
            ARCamera.SetActive(true);

            imageTarget.gameObject.SetActive(true);

            // Waits a second before fetching the instantiated project object, so AR has time to
            // start. If the object is not found, the AR GUI is not started.
            yield return new WaitForSeconds(1.0f);

            CObject co = IOManager.GetInstantiatedObject(ProjectManager.CurrentProject.ItemId);

            if (co != null)
            {
                CARGUI.Instance.StartGUI(co.gameObject.transform);
            }

            isInARView         = true;
            DrawVectorLine.Instance.OnModelUnloaded();
            selectedMode       = EnumSelectionMode.ARMode;
            opMode             = OperationMode.ARPLAYER;
            enable_skyboxes(false);

            // Touch control on the main camera and the drag orbit are both disabled while in AR.
            SetActiveFromMainCamera(typeof(TouchController), false);
            enableMenuController = true;
            tbOrbit.Freeze(true);

            torchOn = CameraDevice.Instance.SetFlashTorchMode(true);

            // With a marker, the model is parented to the image target at 0.15 scale and hidden,
            // and tracking starts one second later.
            if (CMarkerCheck.Instance.haveMarker)
            {
                markerObject.parent = imageTarget;
                markerObject.localScale = new Vector3(0.15f, 0.15f, 0.15f);

                Invoke("EnableTracking", 1.0f);
                MakeObjectVisible(false);
            }
            else
            {
                // Without a marker, the model keeps full scale and stays visible. The AR camera's
                // drag orbit is unfrozen, tracking is stopped on the next Invoke tick, and the
                // camera is aimed at the model.
                markerObject.localScale = Vector3.one;
                CTools.FreezeDragOrbit(ARCamera.gameObject, false);

                Invoke("DisableTracking", 0.0f);
                MakeObjectVisible(true);

                ARCamera.transform.LookAt(markerObject);
            }
        }
        else
        {
            if (torchOn)
            {
                CameraDevice.Instance.SetFlashTorchMode(false);
                torchOn = false;
            }

            // Detaches the model and resets its local transform, so the 3D view gets it back at
            // the origin with no rotation and unit scale.
            markerObject.parent           = null;
            markerObject.localScale       = Vector3.one;
            markerObject.localPosition    = Vector3.zero;
            markerObject.localRotation    = Quaternion.identity;
            imageTarget.gameObject.SetActive(false);

            CTools.FreezeDragOrbit(ARCamera.gameObject, true);

            if (CARGUI.Instance.IsActiveGUI())
            {
                CARGUI.Instance.StopGUI();
            }

            ARCamera.SetActive(false);

            // Turns off the background camera clone created for AR, if there is one, so it stops
            // drawing behind the main camera.
            var bgcam = GameObject.Find("/BackgroundCamera(Clone)");

            if (bgcam)
            {
                bgcam.SetActive(false);
            }

            MakeObjectVisible(true);
            mainCamera.enabled    = true;
            MainCamDirLight.SetActive(true);
            ARShadowBase.SetActive(false);
            isInARView            = false;
        }

        yield return null;
    }

    private void MakeObjectVisible(bool flag)
    {
        // Passing true also collects renderers and colliders on inactive children, so these are
        // switched as well.
        Renderer[] renderers = markerObject.gameObject.GetComponentsInChildren<Renderer>(true);
        Collider[] colliders = markerObject.gameObject.GetComponentsInChildren<Collider>(true);

        foreach (Renderer r in renderers)
        {
            r.enabled = flag;
        }

        foreach (Collider c in colliders)
        {
            c.enabled = flag;
        }
    }

    private IEnumerator LoadAR(string param)
    {
        // AR can only be entered from HD or 3D mode. A request made while already in SBS or AR is
        // logged and dropped.
        if (selectedMode == EnumSelectionMode.SBSMode || selectedMode == EnumSelectionMode.ARMode)
        {
            Debug.LogError("CANT LOAD AR, SELECTED MODE IS ALREADY SBS (OR) AR");
            yield break;
        }

        yield return StartCoroutine(EnableARCam(true));

        yield return null;
    }

    public void ReinitializeCameraDragOrbit()
    {
        // Puts the drag orbit back to the pan and Euler angles set in the inspector, then clears
        // any panning.
        tbOrbit.InitTo(cameraInitialPan, cameraInitialEulerAngles);
        tbOrbit.ResetPanning();
    }

    private IEnumerator LoadInSBS(string name)
    {
        string bundlefile = string.Empty;

        // Any previous project is closed, and its AR preview components removed, only when a
        // bundle is loaded and the current mode is not HD.
        if (selectedMode != EnumSelectionMode.HDMode && ProjectAssetBundle != null)
        {
            ProjectManager.CloseProject();

            yield return StartCoroutine(DestroyComponent("/Main Camera", typeof(ARPreview)));
        }

        AssetBundleManager.UnloadAllObjects(true);
        DrawVectorLine.Instance.OnModelUnloaded();

        LanguageManager.Instance.LoadModelResources(name);

		isInARView             = false;
        Camera _maincam        = CTools.GetMainCamera();

        if (_maincam != null)
        {
            TouchController _tc = _maincam.gameObject.GetComponent<TouchController>();
            if (_tc != null)
            {
                _tc.enabled = false;
            }
        }

        // The current mask is saved and the camera then renders nothing, which hides the scene
        // while loading. OnFinishedAllOrders restores the mask.
        maincam_cullingmask = _maincam.cullingMask;
        _maincam.cullingMask = 0;

        selectedMode           = EnumSelectionMode.SBSMode;
        opMode                 = OperationMode.DTPLAYER;

        yield return StartCoroutine(OpenProjectEx(bundlefile));

		LoadPreview.DT_Preview();

        enableMenuController = true;
        yield return null;
    }

    /// <summary>
    /// Loads the named model into the 3D view. It returns early in SBS mode. Coming from AR with a
    /// bundle loaded, it only switches the view back and keeps the current model.
    /// </summary>
    private IEnumerator Load3D(string name)
    {
        Debug.Log(string.Format("--------------------Load3D ({0})", name));

        if (selectedMode == EnumSelectionMode.SBSMode) { yield break; }

        if (selectedMode == EnumSelectionMode.ARMode && ProjectAssetBundle != null)
        {
            yield return StartCoroutine(EnableARCam(false));

            selectedMode = EnumSelectionMode.ThreeDMode;
            opMode = OperationMode.DTPLAYER;
            enableMenuController = true;
            tbOrbit.Freeze(false);
            // Returns straight away, so the model already loaded in AR is reused rather than
            // loaded again.
            mainController.activeAction = CMainController.ActionMode.ROTATE;

            yield break;
        }

        // Show preloading messagebox
        MsgBoxController.Instance.DisplayMessageBox("Please wait while preparing 3D object...", 0f, false);

        string bundlefile = "file://" + ContentDir + name + ".tub";
        string infofile   = "file://" + ContentDir + name + ".info";

        Debug.Log("Load3D(): bundlefile: " + bundlefile);
        Debug.Log("Load3D(): infofile: " + infofile);

        // Tears down the previous project only when one exists and the mode is not HD. That means
        // closing it, removing both preview components from the main camera, and disabling the
        // main controller.
        if (selectedMode != EnumSelectionMode.HDMode && ProjectAssetBundle != null)
        {
            ProjectManager.CloseProject();

            yield return StartCoroutine(DestroyComponent("/Main Camera", typeof(ARPreview)));
            yield return StartCoroutine(DestroyComponent("/Main Camera", typeof(DTPreview)));

            if (mainController.enabled)
            {
                mainController.DisableAll();
                mainController.enabled = false;
            }
        }

        AssetBundleManager.UnloadAllObjects(true);
        DrawVectorLine.Instance.OnModelUnloaded();

        LanguageManager.Instance.LoadModelResources(name);

        isInARView             = false;
        Camera _maincam        = CTools.GetMainCamera();

        if (_maincam != null)
        {
            TouchController _tc = _maincam.gameObject.GetComponent<TouchController>();
            if (_tc != null)
            {
                _tc.enabled = false;
            }
        }

        // Saves the camera mask and then blanks the camera while loading. Either
        // OnFinishedAllOrders or the failure branch below restores it.
        maincam_cullingmask    = _maincam.cullingMask;
        _maincam.cullingMask   = 0;
        ReinitializeCameraDragOrbit();
        enable_skyboxes(true);
        selectedMode           = EnumSelectionMode.ThreeDMode;
        opMode                 = OperationMode.DTPLAYER;

        yield return StartCoroutine(OpenProjectEx(infofile));

        // On failure the camera is visible again and an error replaces the waiting message.
        // enableMenuController stays false, so the UI panels are not restored.
        if (ProjectManager.CurrentProject == null)
        {
            _maincam.cullingMask = maincam_cullingmask;
            MsgBoxController.Instance.CloseMessageBox();
            MsgBoxController.Instance.DisplayMessageBox("Error loading model!");
            yield break;
        }

        LoadPreview.DT_Preview();

        // Lets the next OnFinishedAllOrders call restore the panels, the controller and the
        // culling mask.
        enableMenuController = true;


        yield return null;
    }

    private void OnGUI()
    {
        if (asyncLevelLoader != null)
        {
            MsgBoxController.Instance.SetProgressValue(asyncLevelLoader.progress);
        }
    }

	/// <summary>
	/// Called by name when a gallery thumbnail is picked. If AR is active, it leaves AR and forgets
	/// the bundle, then stores the name and opens the model in 3D on a deferred Invoke.
	/// </summary>
	void OnClicked_GalleryItem(string targetName) {
		Debug.Log("-----OnClicked_GalleryItem (" + targetName + ")");

        if (selectedMode == EnumSelectionMode.ARMode && ProjectAssetBundle != null)
        {
            StartCoroutine(EnableARCam(false));

            selectedMode = EnumSelectionMode.ThreeDMode;
            opMode = OperationMode.DTPLAYER;
            enableMenuController = true;
            tbOrbit.Freeze(false);

            ProjectAssetBundle = null;
            ProjectAssetBundleUrl = string.Empty;
        }

		SelectedTextureName = targetName;
        // A zero-delay Invoke runs OnClicked_RB_3D on a later update, not inside this call.
        Invoke("OnClicked_RB_3D", 0f);
	}

    private void DumpModels(JModels models)
    {
        for (int i = 0; i < models.models.Length; i++)
        {
            var model = models.models[i];
            Dump(model);
        }
    }
	
	private void Dump(JModelInfo model) {
		StringBuilder sb = new StringBuilder();
		// Logs each model's id, title, version, AR path and thumbnail path as a warning line.
		sb.AppendFormat("ModelID: {0}, Title: {1}, Version: {2}, Path: {3}, THUMB: {4}", model.model_id, model.model_title, model.model_version_no, model.model_path_ar, model.thumb_path);
		Debug.LogWarning(sb.ToString ());
	}

    /// <summary>
    /// Hides the panels, closes the AR preview if it is open, closes the current project and loads
    /// the model again for the chosen version string.
    /// </summary>
    private void OnModelVersionSelected(string version)
    {
        DisableBars();

        if (selectedMode == EnumSelectionMode.ARMode){
            LoadPreview.Close_AR_Preview();
        }

        SelectedVersion = version;

        ProjectManager.CloseProject ();
        LoadSelectedVersionModel();
    }

    private void OnVersionDlgCancelled()
    {
        MonoBehaviour.print("OnVersionDlgCancelled");
    }

    private void LoadSelectedVersionModel()
    {
		// Puts the full camera mask back before loading, in case an earlier step left it at zero.
		mainCamera.cullingMask = master_cullingmask_maincam;
		StartCoroutine(Load3D (SelectedTextureName));
    }

    /// <summary>
    /// Resets the option flags and makes the next AR click ask about a marker again. It then loads
    /// the "low" version, unless the same model is already in AR.
    /// </summary>
    void OnClicked_RB_3D()
    {
        AskHaveMarkerOrNot = true;
        show_gui_option = show_matching = true;
        show_3d_option = true;
        
        if (selectedMode == EnumSelectionMode.ARMode && ProjectAssetBundle != null)
        {
            Debug.LogError("IS IN ARMODE, LOADING SAME OBJECT IN 3D MODE");
            StartCoroutine(Load3D(SelectedTextureName));
            return;
        }

        OnModelVersionSelected("low");
    }

    /// <summary>
    /// Called by the marker question. It clears the ask flag and repeats the AR click after 0.2
    /// seconds, and that click then reads CMarkerCheck.Instance.haveMarker.
    /// </summary>
    void MarkerCheckHandler(bool havemarker)
    {
        AskHaveMarkerOrNot = false;
        Invoke("OnClicked_RB_AR", 0.2f);
    }

    void OnClicked_RB_AR()
    {
        if (CheckInteractivityLock())
        {
            return;
        }

        mainController.activeAction = CMainController.ActionMode.ROTATE;
        mainController.EnableTitles(false);

        // The first AR click only shows the marker question. MarkerCheckHandler brings control
        // back here with the flag cleared.
        if (AskHaveMarkerOrNot)
        {
            MarkerCheck.IsActive = true;
            return;
        }

        if (CMarkerCheck.Instance.haveMarker)
        {
            CanvasManager.Instance.ShowARHelpCanvas();

            // The help screen calls ContinueAR by name on this object when the user finishes with
            // it.
            ARHelpController.Instance.callbackTarget = this;
            ARHelpController.Instance.callbackMethod = "ContinueAR";
            ARHelpController.Instance.ShowHelpScreen();
        }
        else
        {
            CanvasManager.Instance.HideARHelpCanvas();
            ContinueAR();
        }
    }

    void ContinueAR()
    {
        show_gui_option = true;
        show_matching = false;
        show_3d_option = true;
        // AR needs a webcam. Without one, the user gets a message and the mode stays unchanged.
        if (!CTools.WebcamConnected())
        {
            new MobileNativeMessage(string.Empty, "Camera is required for AR mode to function.");
            return;
        }

        StartCoroutine(LoadAR(SelectedTextureName));
    }

    /// <summary>
    /// Toggles drawing mode. It is blocked by the lock, by animated models and by AR mode.
    /// </summary>
    public void OnClicked_RB_Draw()
    {
        if (CheckInteractivityLock())
        {
            return;
        }

        if (CheckAnimatedModel())
        {
            return;
        }

        if (selectedMode == EnumSelectionMode.ARMode)
        {
            MsgBoxController.Instance.DisplayMessageBox("This feature is not available in AR mode!\nSwitch to 3D mode and try again.");
            return;
        }

        // The painter's enabled state is the drawing flag. The paint bar is shown, and the other
        // bars hidden, exactly while drawing.
        painter.enabled = !painter.enabled;
        IsInDrawingMode = painter.enabled;
        guihandler.EnableBar(EnumBars.PAINT_BAR, IsInDrawingMode);

        // HD mode has no bottom bar to toggle, while 3D mode switches all four bars.
        if (selectedMode == EnumSelectionMode.HDMode)
        {
            guihandler.EnableBar(EnumBars.LEFT_BAR, !IsInDrawingMode);
            guihandler.EnableBar(EnumBars.TOP_BAR, !IsInDrawingMode);
            guihandler.EnableBar(EnumBars.RIGHT_BAR, !IsInDrawingMode);
        }
        else if (selectedMode == EnumSelectionMode.ThreeDMode)
        {
            guihandler.EnableBar(EnumBars.BOTTOM_BAR, !IsInDrawingMode);
            guihandler.EnableBar(EnumBars.LEFT_BAR, !IsInDrawingMode);
            guihandler.EnableBar(EnumBars.TOP_BAR, !IsInDrawingMode);
            guihandler.EnableBar(EnumBars.RIGHT_BAR, !IsInDrawingMode);
        }

        // The orbit is frozen while drawing, so drags paint instead of rotating the camera.
        tbOrbit.Freeze(IsInDrawingMode);
    }

    /// <summary>
    /// Returns true when the action should be blocked. When it is blocked, this also shows the
    /// product-info canvas and records that it was shown.
    /// </summary>
    public bool CheckInteractivityLock()
    {
        if (FULL_ACCESS)
        {
            return false;
        }

        if (InteractivityLocked)
        {
            CanvasManager.Instance.ShowProductInfoCanvas();
            CElabController.Instance.ProductInfoShown = true;
        }

        return InteractivityLocked;
    }

    public bool CheckAnimatedModel()
    {
        // Animated models block the editing tools, and the user is shown a message.
        if (IsAnimatedModel)
        {
            MsgBoxController.Instance.DisplayMessageBox("Cannot perform this action on\nAnimated Object!");
            return true;
        }

        return false;
    }

    private void OnClicked_SuggestUs()
    {
        CanvasManager.Instance.CyvilioClosePanelsCanvas();
        CanvasManager.Instance.ShowFeedbackCanvas();

        FeedbackController.Instance.SetActionType(1, "Feed Back");
        // OnClosed_SuggestUs removes itself, so each opening adds only one handler.
        FeedbackController.Instance.OnClosedDialog += OnClosed_SuggestUs;
    }

    private void OnClosed_SuggestUs()
    {
        FeedbackController.Instance.OnClosedDialog -= OnClosed_SuggestUs;
        CanvasManager.Instance.CyvilioOpenPanelsCanvas();
    }

    private void OnClicked_BB_Peel()
    {
        if (CheckAnimatedModel())
        {
            return;
        }

        // Without full access, each tool checks its own free-access tag, and a denied tool shows
        // the product info and stops.
        if (!FULL_ACCESS)
        {
            if (!HelpPanelController.Instance.HasFreeAccess("tag_peeling"))
            {
                CanvasManager.Instance.ShowProductInfoCanvas();
                CElabController.Instance.ProductInfoShown = true;
                return;
            }
        }

        // Shows the drag help for peeling and then switches the main controller into peel mode.
        HelpPanelController.Instance.ShowTouchDragHelp("tag_peeling");

        mainController.activeAction = CMainController.ActionMode.PEEL;
    }

    void OnClicked_BB_Peel_undo()
    {
        if (CheckInteractivityLock())
        {
            return;
        }

        if (CheckAnimatedModel())
        {
            return;
        }

        // Undo is sent to the main controller by message name, so that controller must have an
        // UndoPeel method.
        mainController.SendMessage("UndoPeel");
    }

    /// <summary>
    /// Resets the model in order: unhide all, make everything opaque, clear titles, lines and
    /// bounding boxes, implode, restore rotate mode and reset the camera. The 0.2 second waits
    /// space these steps apart.
    /// </summary>
    IEnumerator OnClicked_BB_Reset()
    {
        if (CheckAnimatedModel())
        {
            yield break;
        }

        AudioManager.PlayOneShot(AudioThemes.GetAudioClip(AudioThemes.EnumAudioType.Reset));

        yield return StartCoroutine(CStore.UnhideAll());

        yield return new WaitForSeconds(0.2f);

        // The opacity component is added for this reset and destroyed by DelayedDestroy two
        // seconds later.
        opacity = gameObject.AddComponent<COpacity>();
        opacity.MakeAllOpaque();

        Invoke("DelayedDestroy", 2f);
        yield return new WaitForSeconds(0.2f);

        mainController.ClearTitles();
        DrawVectorLine.Instance.ClearAll();
        CBoundingBoxController.ClearAllBoundingBoxes();

        mainController.SendMessage("OnImplode");

        yield return new WaitForSeconds(0.2f);

        // Drawing mode keeps its current action. Otherwise rotate becomes active again.
        if (!IsInDrawingMode)
        {
            mainController.activeAction = CMainController.ActionMode.ROTATE;
        }

        ReinitializeCameraDragOrbit();

        yield return null;
    }

    private void OnClicked_BB_Titles()
    {
        if (CheckAnimatedModel())
        {
            return;
        }
            
        if (!FULL_ACCESS)
        {
            if (!HelpPanelController.Instance.HasFreeAccess("tag_title"))
            {
                CanvasManager.Instance.ShowProductInfoCanvas();
                CElabController.Instance.ProductInfoShown = true;
                return;
            }
        }

        // Titles work only outside AR and only on a model that is not exploded. In any other case
        // the action falls back to rotate and the titles toggle is turned off.
        if (selectedMode != EnumSelectionMode.ARMode)
        {
            if (!mainController.exploded)
            {
                HelpPanelController.Instance.ShowTouchDragHelp("tag_title");
                mainController.activeAction = CMainController.ActionMode.TITLES;
            }
            else
            {
                MsgBoxController.Instance.DisplayMessageBox("Titles will not work on exploded model.");
                mainController.activeAction = CMainController.ActionMode.ROTATE;

                // The group is briefly allowed to have no toggle on, so the titles toggle can be
                // switched off, and then the group rule is put back.
                RightPanelScrollViewToggleGroup.allowSwitchOff = true;
                tglTitles.isOn = false;               
                RightPanelScrollViewToggleGroup.allowSwitchOff = false;
            }
        }
        else
        {
            MsgBoxController.Instance.DisplayMessageBox("This feature is not available in AR mode!");
            mainController.activeAction = CMainController.ActionMode.ROTATE;

            RightPanelScrollViewToggleGroup.allowSwitchOff = true;
            tglTitles.isOn = false;
            RightPanelScrollViewToggleGroup.allowSwitchOff = false;
        }
    }

    private void OnClicked_BB_ClearTitles()
    {
        if (CheckAnimatedModel())
        {
            return;
        }

        mainController.activeAction = CMainController.ActionMode.CLEARTITLES;
    }

    private void OnClicked_BB_Glassy()
    {
        if (CheckAnimatedModel())
        {
            return;
        }

        if (!FULL_ACCESS)
        {
            if (!HelpPanelController.Instance.HasFreeAccess("tag_glassy"))
            {
                CanvasManager.Instance.ShowProductInfoCanvas();
                CElabController.Instance.ProductInfoShown = true;
                return;
            }
        }

        HelpPanelController.Instance.ShowTouchHelp("tag_glassy");

        mainController.activeAction = CMainController.ActionMode.TRANSPARENT;
    }

    private void OnClicked_BB_Glassy_undo()
    {
        if (CheckAnimatedModel())
        {
            return;
        }

        // Restores full opacity with a temporary component, which DelayedDestroy removes two
        // seconds later.
        opacity = gameObject.AddComponent<COpacity>();
        opacity.MakeAllOpaque();
        Invoke("DelayedDestroy", 2f);
    }

    private void DelayedDestroy()
    {
        // Destroys the opacity component currently held in the field, if it still exists.
        if (opacity != null)
        {
            Destroy(opacity);
        }
    }

    private void OnClicked_BB_Explode()
    {   
        if (CheckAnimatedModel())
        {
            return;
        }

        // Explode and implode are delivered to the main controller by message name.
        mainController.SendMessage("OnExplode");
    }

    private void OnClicked_BB_Implode()
    {
        if (CheckAnimatedModel())
        {
            return;
        }

        mainController.SendMessage("OnImplode");
    }

    private void OnClicked_BB_Hide()
    {
        if (CheckAnimatedModel())
        {
            return;
        }

        if (!FULL_ACCESS)
        {
            if (!HelpPanelController.Instance.HasFreeAccess("tag_hide"))
            {
                CanvasManager.Instance.ShowProductInfoCanvas();
                CElabController.Instance.ProductInfoShown = true;
                return;
            }
        }

        HelpPanelController.Instance.ShowTouchHelp("tag_hide");

        mainController.activeAction = CMainController.ActionMode.HIDE;
    }

    private void OnClicked_BB_Unhide()
    {
        if (CheckAnimatedModel())
        {
            return;
        }

        AudioManager.PlayOneShot(AudioThemes.GetAudioClip(AudioThemes.EnumAudioType.Hide_u));

        // Unhides only when there is recorded hiding data to undo.
        if (CStore.HidingData != null && CStore.HidingData.Count > 0)
        {
            AudioManager.PlayOneShot(AudioThemes.GetAudioClip(AudioThemes.EnumAudioType.Hide_u));

            CStore.Unhide();
        }
    }

    private void OnClicked_BB_Analyze()
    {
        if (CheckAnimatedModel())
        {
            return;
        }

        if (!FULL_ACCESS)
        {
            if (!HelpPanelController.Instance.HasFreeAccess("tag_analyze"))
            {
                CanvasManager.Instance.ShowProductInfoCanvas();
                CElabController.Instance.ProductInfoShown = true;
                return;
            }
        }

        HelpPanelController.Instance.ShowTouchHelp("tag_analyze");
            
        // Analyze mode is refused in AR. In that case the action falls back to rotate and the
        // analyze toggle is turned off, using the same allowSwitchOff steps as titles.
        if (selectedMode != EnumSelectionMode.ARMode)
        {
            mainController.activeAction = CMainController.ActionMode.ANALYZE;
        }
        else
        {
            MsgBoxController.Instance.DisplayMessageBox("This feature is not available in AR mode!");
            mainController.activeAction = CMainController.ActionMode.ROTATE;

            RightPanelScrollViewToggleGroup.allowSwitchOff = true;
            tglAnalyze.isOn = false;
            RightPanelScrollViewToggleGroup.allowSwitchOff = false;
        }
    }

    private void OnClicked_BB_Rotate()
    {
        mainController.activeAction = CMainController.ActionMode.ROTATE;
    }

    private void OnClicked_BB_Highlight()
    {
        if (CheckAnimatedModel())
        {
            return;
        }

        if (!FULL_ACCESS)
        {
            if (!HelpPanelController.Instance.HasFreeAccess("tag_highlight"))
            {
                CanvasManager.Instance.ShowProductInfoCanvas();
                CElabController.Instance.ProductInfoShown = true;
                return;
            }
        }

        HelpPanelController.Instance.ShowTouchHelp("tag_highlight");

        mainController.activeAction = CMainController.ActionMode.HIGHLIGHT;
    }

    private void OnClicked_BB_Highlight_undo()
    {
        if (CheckAnimatedModel())
        {
            return;
        }

        // Removes every bounding box created by the highlight tool.
        CBoundingBoxController.ClearAllBoundingBoxes();
    }

    /// <summary>
    /// Waits 0.2 seconds after a capture starts, then removes the watermark and reopens the panels.
    /// </summary>
    IEnumerator CaptureWait()
    {
        yield return new WaitForSeconds(0.2f);
        CWaterMarkController.Instance.EnableWaterMark(false);
        CanvasManager.Instance.CyvilioOpenPanelsCanvas();
    }

    void OnQuality_Beautiful()
    {
        // Each quality handler passes a fixed quality-level name to CTools.SetQualitySetting.
        CTools.SetQualitySetting("Beautiful");
    }

    void OnQuality_Fantastic()
    {
        CTools.SetQualitySetting("Fantastic");
    }

    void OnQuality_Fast()
    {
        CTools.SetQualitySetting("Fast");
    }

    void OnQuality_Fastest()
    {
        CTools.SetQualitySetting("Fastest");
    }

    void OnQuality_Good()
    {
        CTools.SetQualitySetting("Good");
    }

    void OnQuality_Simple()
    {
        CTools.SetQualitySetting("Simple");
    }

    IEnumerator match_objects()
    {
        yield return null;
    }

    /// <summary>
    /// Moves the camera-fade object onto the named layer. It first looks for the object in the
    /// scene and creates one through iTween if none is found. If both fail, it logs an error and
    /// returns.
    /// </summary>
    private void SetFadeObjectLayer(string layer)
    {
        if (fadeobj == null) fadeobj = GameObject.Find("/iTween Camera Fade");

        if (fadeobj == null) fadeobj = iTween.CameraFadeAdd();

        if (fadeobj == null)
        {
            Debug.LogError("Failed to find and/or create iTween Camera Fade Object!");
            return;
        }

        // NameToLayer returns -1 for an unknown layer name.
        fadeobj.layer = LayerMask.NameToLayer(layer);
    }

    private void SetBars(bool flag)
    {
        // Shows or hides all four UI bars together.
        guihandler.EnableBar(EnumBars.BOTTOM_BAR, flag);
        guihandler.EnableBar(EnumBars.LEFT_BAR, flag);
        guihandler.EnableBar(EnumBars.RIGHT_BAR, flag);
        guihandler.EnableBar(EnumBars.TOP_BAR, flag);
    }

    private void DisableBars()
    {
        CanvasManager.Instance.HidePanelsCanvas();
    }

    private void EnableBars()
    {
        CanvasManager.Instance.ShowPanelsCanvas();
    }

    /// <summary>
    /// Starts stereo viewing. After the lock and permission checks, it needs 3D mode; in any other
    /// mode it turns the SBS toggle off and the AR toggle on.
    /// </summary>
    void start_stereo_sbs()
    {
        if (CheckInteractivityLock())
        {
            return;
        }

        if (!CAccountManager.HasPermission(CAccountManager.EnumPermissions.SBS))
        {
            MsgBoxController.Instance.DisplayMessageBox(Constants.NO_PERMISSION_MSG);
            return;
        }

        if (selectedMode != EnumSelectionMode.ThreeDMode)
        {
            MsgBoxController.Instance.DisplayMessageBox("This feature is not available in AR mode!\nSwitch to 3D mode and try again.");

            LeftPanelScrollViewToggleGroup.allowSwitchOff = true;           
            tglSBSView.isOn = false;
            tglARView.isOn = true;
            LeftPanelScrollViewToggleGroup.allowSwitchOff = false;            
            
            return;
        }

        ReinitializeCameraDragOrbit();

        // When no stereo type has been chosen, the type chooser is shown. Its buttons set sbsType
        // and then lead to ContinueSBS.
        if(sbsType == -1){
            CanvasManager.Instance.HidePanelsCanvas();
            CanvasManager.Instance.ShowSBSTypeCanvas();
            return;
        }
    }

    public void OnClick_SBSType_Anaglyph(){
        CanvasManager.Instance.HideSBSTypeCanvas();
        // Anaglyph goes on to ContinueSBS right away, through SendMessage on this object.
        sbsType = 0;
        SendMessage("ContinueSBS");
    }

    public void OnClick_SBSType_3DTV(){
        CanvasManager.Instance.HideSBSTypeCanvas();
        sbsType = 1;
        // 3D TV first shows a help screen, whose callback calls ContinueSBS by name.
        CanvasManager.Instance.ShowSBSHelpCanvas();

        SBSHelpController.Instance.callbackTarget = this;
        SBSHelpController.Instance.callbackMethod = "ContinueSBS";
    }

    /// <summary>
    /// Configures the stereo camera for the chosen sbsType, after saving a fresh copy of the
    /// current main camera into bakCam.
    /// </summary>
    void ContinueSBS()
    {
        GameObject goMainCam = null;
        var cam = CTools.GetMainCamera();

        if (cam != null)
        {
            goMainCam = cam.gameObject;
        }
        else
        {
            goMainCam = GameObject.Find(Constants.MAINCAM_NAME);
        }

        if (goMainCam == null)
        {
            Debug.Log("Failed to get MainCamera object!");
            return;
        }

        // The old backup is replaced, so stop_stereo_sbs restores the camera as it was right
        // before this stereo session.
        if (bakCam)
        {
            Destroy(bakCam);
        }

        bakCam = new GameObject("__BAK_CAM", typeof(Camera));
        bakCam.GetComponent<Camera>().CopyFrom(goMainCam.GetComponent<Camera>());
        bakCam.SetActive(false);

        mainController.activeAction = CMainController.ActionMode.ROTATE;

        // Remembered so stop_stereo_sbs can return to the mode used before stereo.
        lastMode = selectedMode;
        selectedMode           = EnumSelectionMode.SBSMode;

        DisableBars();

        var _depthPlane             = Resources.Load("Prefabs/DepthPlanes/basicDepthPlane", typeof(GameObject)) as GameObject;

        // 3D TV uses a squeezed side-by-side image with auto depth. The mouse is limited to the
        // right half of the screen, e.g. x from 960 to 1920 on a 1920-wide display.
        if (sbsType == 1)
        {
            Debug.LogError("Setting SBS mode for 3D TV!");
            s3dCamera _cam          = s3d_cam;
            _cam.interaxial         = 120.0f;
            _cam.zeroPrlxDist       = 3.0f;
            _cam.sideBySideSqueezed = true;
            _cam.usePhoneMask       = false;
            _cam.format3D           = mode3D.sideBySide;
            _cam.depthPlane         = _depthPlane;
            _cam.enabled            = true;

            s3d_depth_info.enabled  = true;
            s3d_autodepth.enabled   = true;

            CMouseLimit.Instance.LimitMouseMovement(new Vector2(Screen.width / 2, 0), new Vector2(Screen.width, Screen.height));

            CanvasManager.Instance.ShowSBSGUICanvas();

            // The drag orbit is unfrozen after four seconds for 3D TV and after one second for
            // anaglyph.
            Invoke("DelayEnableDragOrbit", 4f);
        }
        else if (sbsType == 0)
        {
            Debug.LogError("Setting SBS mode for ANAGLYPH!");
            // Anaglyph uses the color stereo shader with a wider interaxial of 159 and has auto
            // depth turned off. The anaglyph depth controller is given this camera.
            s3dCamera _cam          = s3d_cam;
            _cam.format3D           = mode3D.Anaglyph;
            _cam.stereoMaterial     = StereoMaterial;
            _cam.useStereoShader    = true;
            _cam.anaglyphOptions    = anaType.color;
            _cam.interaxial         = 159f;
            _cam.zeroPrlxDist       = 3.0f;
            _cam.enabled            = true;

            s3d_depth_info.enabled  = false;
            s3d_autodepth.enabled   = false;


            CanvasManager.Instance.ShowSBSGUICanvas();
            CAnaglyphDepthController.Instance.SetAnaglyphCamera(_cam);

            Invoke("DelayEnableDragOrbit", 1f);
        }
    }
    void DelayEnableDragOrbit()
    {
        // Invoked after a delay by ContinueSBS to allow camera dragging again.
        tbOrbit.Freeze(false);
    }
    void stop_stereo_sbs()
    {
        //set it to -1 every time before destroying sbs.
        sbsType = -1;

        // Does nothing unless stereo is active. sbsType has already been reset above, so the next
        // start shows the type chooser again.
        if (selectedMode != EnumSelectionMode.SBSMode)
        {
            Debug.LogError("Current mode is not SBS Mode!");
            return;
        }

        GameObject goMainCam = null;
        var cam = CTools.GetMainCamera();

        if (cam != null)
        {
            goMainCam = cam.gameObject;
        }
        else
        {
            goMainCam = GameObject.Find(Constants.MAINCAM_NAME);
        }

        if (goMainCam == null)
        {
            Debug.Log("Failed to get MainCamera object!");
            return;
        }

        CanvasManager.Instance.HideSBSGUICanvas();

        s3dCamera _cam = s3d_cam;
        GameObject _cleft = GameObject.Find("/SBSCursor(Clone)_L");
        GameObject _cright = GameObject.Find("/SBSCursor(Clone)_R");

        GameObject _depthPlane = _cam.depthPlane;

        // The stereo cursor clones are given their pointer back before being destroyed.
        if (_cleft != null)
        {
            s3dGuiCursor csr = _cleft.GetComponent<s3dGuiCursor>();
            csr.hidePointer = false;
            Destroy(_cleft);
        }

        if (_cright != null)
        {
            s3dGuiCursor csr = _cright.GetComponent<s3dGuiCursor>();
            csr.hidePointer = false;
            Destroy(_cright);
        }

        s3dAutoDepth _autodepth = s3d_autodepth;
        s3dDepthInfo _depthInfo = s3d_depth_info;

        CDepthController dc = goMainCam.GetComponent<CDepthController>();
        
        if (dc)
        {
            Destroy(dc);
        }

        // Turns the stereo components off and removes the depth controller, if there is one, from
        // the main camera.
        _autodepth.enabled = false;
        _depthInfo.enabled = false;
        _cam.enabled = false;


        // Copies the settings saved in bakCam back onto the main camera, then removes the camera's
        // child objects except the excluded names.
        goMainCam.GetComponent<Camera>().CopyFrom(bakCam.GetComponent<Camera>());
        DestroyChilds(goMainCam, destroyChildsExclusion);

        // Only the camera found through CTools is re-enabled, given the full mask and returned to
        // the orbit home pose.
        if (cam != null)
        {
            cam.enabled = true;
            cam.cullingMask = master_cullingmask_maincam;
            ReinitializeCameraDragOrbit();
        }

        if (CMouseLimit.Instance.IsLimiting)
        {
            CMouseLimit.Instance.StopMouseLimit();
        }

        EnableBars();

        CanvasManager.Instance.HideAnaglyphDepthCanvas();
        enableMenuController = true;
        // Returns to the mode saved by ContinueSBS and switches the 3D view toggle back on.
        selectedMode = lastMode;

		LeftPanelScrollViewToggleGroup.allowSwitchOff = true;
        tgl3dView.isOn = true;
        LeftPanelScrollViewToggleGroup.allowSwitchOff = false;
    }

    /// <summary>
    /// Depth-first: each child's own children are handled before the name check. An excluded child
    /// is therefore kept, but its children without excluded names are still destroyed. Destroy
    /// takes effect at the end of the frame, so childCount and the indices do not change during the
    /// loop.
    /// </summary>
    public void DestroyChilds(GameObject go, string[] exclusions)
    {
        for (var i = 0; i < go.transform.childCount; i++)
        {
            var child = go.transform.GetChild(i);

            if (child.childCount > 0)
            {
                DestroyChilds(child.gameObject, exclusions);
            }

            var del = true;

            if (exclusions != null && exclusions.Length > 0)
            {
                foreach (var name in exclusions)
                {
                    if (child.gameObject.name == name)
                    {
                        del = false;
                        break;
                    }
                }
            }

            if (del)
            {
                Destroy(child.gameObject);
            }
        }
    }

    /// <summary>
    /// Switches a component on the main camera on or off. T must be a MonoBehaviour type for the
    /// cast. A missing camera or component is ignored.
    /// </summary>
    public void SetActiveFromMainCamera(Type T, bool active)
    {
        var _cam = CTools.GetMainCamera();

        if (_cam != null)
        {
            var comp = (MonoBehaviour) _cam.gameObject.GetComponent(T);

            if (comp != null)
            {
                comp.enabled = active;
            }
        }
    }

    /// <summary>
    /// Puts the scene object named "ARObject" back at the origin with no rotation, resets the
    /// camera, enables touch control again and sets opMode to NONE.
    /// </summary>
    void goBack3DView()
    {
        isInARView = false;
        GameObject.Find("ARObject").transform.localPosition = new Vector3(0f, 0f, 0f);
        GameObject.Find("ARObject").transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));

        resetCameraPos();
        SetActiveFromMainCamera(typeof(TouchController), true);

        opMode = OperationMode.NONE;
    }

    void OnDisable()
    {
        // Unloads all asset-bundle objects whenever this component is disabled or destroyed.
        AssetBundleManager.UnloadAllObjects(true);
    }

    private void SetSelectedObject(Transform t)
    {
        mSelectedObject = t;
    }

	public Animator GetAnimator()
	{
		return null;
	}

    /// <summary>
    /// Clears every pending Invoke on this object, resets the trigger count and freezes the orbit
    /// before a step starts.
    /// </summary>
    public void InitStep(int pStepIndex, int pDirection)
    {
        CancelInvoke("AutoplayOrders");
        CancelInvoke();

        triggerCount      = 0;

        tbOrbit.Freeze(true);
    }

    /// <summary>
    /// Selects the project's instantiated object and, through a deferred Invoke, finishes loading
    /// with OnFinishedAllOrders. project must already be set by OpenProjectEx.
    /// </summary>
    public void PrepareStepEx()
    {
        if (opMode == OperationMode.DTPLAYER)
        {
            tbOrbit.Freeze(false);
        }

		CObject obj = IOManager.GetInstantiatedObject(project.ItemId);
		// If the project's object was not instantiated, the method stops and OnFinishedAllOrders
		// is not scheduled.
		if(obj == null)
			return;
		// A released object is acquired again before it is selected.
		if(CObjectManager.IsReleased(obj.gameObject))
			CObjectManager.Acquire( obj.gameObject);
        SetSelectedObject(obj.gameObject.transform);
        MsgBoxController.Instance.SetProgressValue(1);
        Invoke("OnFinishedAllOrders", 0f);
    }

    /// <summary>
    /// Sets up the object's position, rotation and scale from the item's behavior, using iTween
    /// animations where the behavior asks for them. It then plays the item's sound and video and
    /// applies explosion and light effects.
    /// </summary>
    private void PlayItem(CItem item, CObject obj)
    {
        if (item.behavior.ContainsType(CBehavior.POSITION))
        {
            // When the start and end positions are equal, ValueTo runs the same start and complete
            // callbacks over PositionDuration without moving the object. iTween's ValueTo needs an
            // onupdate target, hence the empty handler.
            if (item.behavior.FromPosition == item.behavior.ToPosition)
            {
                obj.gameObject.transform.localPosition = item.behavior.FromPosition;
                iTween.ValueTo(obj.gameObject, iTween.Hash(
                                                           "from", item.behavior.FromPosition,
                                                           "to", item.behavior.ToPosition,
                                                           "time", item.behavior.PositionDuration,
                                                           "onstart", "StartBehaviorAnim",
                                                           "onstarttarget", gameObject,
                                                           "onstartparams", new object[] { obj, item },
                                                           "oncomplete", "StopBehaviorAnim",
                                                           "oncompletetarget", gameObject,
                                                           "oncompleteparams", new object[] { obj, item },
                                                            "onupdate", "DummyValueToCallBack",
                                                           "onupdatetarget", gameObject));
            }
            else
            {
                // The object is placed at the start position, then moved in local space to the end
                // position using the item's easing.
                obj.gameObject.transform.localPosition = item.behavior.FromPosition;
                iTween.MoveTo(obj.gameObject, iTween.Hash(
                                                          "position", item.behavior.ToPosition,
                                                          "time", item.behavior.PositionDuration,
                                                          "easetype", item.behavior.Easing,
                                                          "islocal", true,
                                                          "onstart", "StartBehaviorAnim",
                                                          "onstarttarget", gameObject,
                                                          "onstartparams", new object[] { obj, item },
                                                          "oncomplete", "StopBehaviorAnim",
                                                          "oncompletetarget", gameObject,
                                                          "oncompleteparams", new object[] { obj, item }));
            }
        }
        else
        {
            // Without a position behavior the item's stored position and scale are applied at
            // once. A scale behavior below may still override the scale.
            obj.gameObject.transform.localPosition = item.Position;
            obj.gameObject.transform.localScale = item.Scale;
        }
        if (item.behavior.ContainsType(CBehavior.ROTATION))
        {
            // The rotation starts at FromRotation and tweens in local space to the Euler angles of
            // ToRotation.
            obj.gameObject.transform.localRotation = item.behavior.FromRotation;
            iTween.RotateTo(obj.gameObject, iTween.Hash(
                                                        "rotation", item.behavior.ToRotation.eulerAngles,
                                                        "time", item.behavior.RotationDuration,
                                                        "islocal", true));
        }
        else
        {
            obj.gameObject.transform.localRotation = item.Rotation;
        }
        if (item.behavior.ContainsType(CBehavior.SCALE))
        {
            obj.gameObject.transform.localScale = item.behavior.FromScale;
            iTween.ScaleTo(obj.gameObject, iTween.Hash(
                                                       "scale", item.behavior.ToScale,
                                                       "time", item.behavior.ScaleDuration));
        }
        else
        {
            obj.gameObject.transform.localScale = item.Scale;
        }

        // The entry sound takes priority. The exit sound plays only when there is no entry sound.
        if (item.EntrySound)
        {
            item.EntrySound.Play1(obj.gameObject.transform);
        }
        else if (item.ExitSound)
        {
            item.ExitSound.Play1(obj.gameObject.transform);
        }

        if (item.IsVideoItem())
        {
            item.PlayVideo();
        }

        //explosion effect 
        if (obj.ObjectType == EnumObjectType.EXPLOSIVE)
        {
            // The object's renderer is hidden and its FX_object child's particles play. This
            // expects both a Renderer and an FX_object child holding a ParticleSystem.
            if (!obj.gameObject.GetComponent<Renderer>().enabled)
            {
                obj.gameObject.GetComponent<Renderer>().enabled = true;
            }

            var FX_OBJ   = obj.gameObject.transform.FindChild("FX_object");
            var FX_PARTICLE = FX_OBJ.gameObject.GetComponent<ParticleSystem>();
            obj.gameObject.GetComponent<Renderer>().enabled = false;

            // Assets whose id starts with "AR_" play their particles only in the AR player, while
            // other assets always do. AssetId must have at least three characters for Substring(0,
            // 3).
            if (item.AssetId.Substring(0, 3) == "AR_")
            {
				if(opMode == OperationMode.ARPLAYER)
	                FX_PARTICLE.Play();
            }
            else
            {
                FX_PARTICLE.Play();
            }
        }

        //light object
        var light_object   = obj.gameObject.transform.FindChild("light_object");

        // An object with a light_object child has its own renderer hidden. In the AR player, the
        // child's Light is adjusted for AR through LightManager.
        if (light_object != null)
        {
            obj.gameObject.GetComponent<Renderer>().enabled = false;

            if (opMode == OperationMode.ARPLAYER)
            {
                LightManager.ARifyLight(light_object.GetComponent<Light>());
            }
        }


    }

    void DummyValueToCallBack(object param)
    {

    }

    IEnumerator TweenCamera(int stepno, int expstepno, int orderno)
    {
        // Only freezes the drag orbit; the step numbers are not read.
        tbOrbit.Freeze(true);
        yield return null;
    }

    /******************Utility Functions begin****************************************/

    public Transform GetSelectedObject()
    {
        return mSelectedObject;
    }

    public bool IsLightObject()
    {
        // Needs mSelectedObject to be set, which PrepareStepEx does through SetSelectedObject.
        return (mSelectedObject.FindChild("light_object") != null);
    }

    public bool IsCharacter()
    {
        bool flag = false;

        var anim = mSelectedObject.GetComponent<Animator>();

        if (anim != null && anim.avatar != null)
        {
            // Counts as a character only when the Animator has an avatar that is both valid and
            // humanoid.
            flag = anim.avatar.isValid && anim.avatar.isHuman;
        }

        return flag;
    }

    public bool IsGallarelCharacter()
    {
        // A humanoid character whose object name starts with "gallarel".
        return IsCharacter() && mSelectedObject.gameObject.name.StartsWith("gallarel");
    }

    public static string GetProjectDataFolder()
    {
        // The working directory with backslashes turned into forward slashes, e.g. "C:\app"
        // becomes "C:/app".
        return Directory.GetCurrentDirectory().Replace("\\", "/");
    }

    /*******************************end of ul********************************/

    private void OnFinishedAllOrders()
    {
        Debug.Log("OnFinishedAllOrders (), opMode = " + opMode.ToString());

        // Runs once per load, because the flag is cleared here and set again only by the mode
        // switches and loaders. It turns on the main controller in rotate mode, shows the panels,
        // closes the wait box and restores the mask saved by the loader.
        if (enableMenuController)
        {
            enableMenuController = false;

            mainController.enabled = true;
            mainController.activeAction = CMainController.ActionMode.ROTATE;

            CanvasManager.Instance.ShowPanelsCanvas();
            guihandler.ActivateResetButton();
            MsgBoxController.Instance.CloseMessageBox();
            CTools.GetMainCamera().cullingMask = maincam_cullingmask;
        }

        // The orbit is left frozen in the AR player, where the AR camera's own orbit is used
        // instead.
        if (opMode != OperationMode.ARPLAYER)
        {
            tbOrbit.Freeze(false);
        }
    }

    private void OnFinishedPostAction(int pId)
    {
    }

    public void OnClick_ScreenCapture()
    {
        // The screenshot coroutine starts first. CaptureWait then removes the watermark and
        // reopens the panels 0.2 seconds later.
        TakeScreenShot();
        StartCoroutine(CaptureWait());
    }

    private IEnumerator SaveImage()
    {
		// Waits for the end of the frame, so the capture includes the frame drawn with the panels
		// closed and the watermark on.
		yield return new WaitForEndOfFrame();

		// In the editor the image is written to Screenshot.png in the working directory and
		// handled at once. On devices, the screenshot manager saves it to the gallery and then
		// calls the handler through its event.
		if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
		{
			Application.CaptureScreenshot("Screenshot.png");
			string path = Directory.GetCurrentDirectory() + "/Screenshot.png";
			SaveImageHandler(path);
		}
		else
		{
			ScreenshotManager.ScreenshotFinishedSaving += SaveImageHandler;
			StartCoroutine(ScreenshotManager.Save(CElabController.Instance.APP_NAME, CElabController.Instance.APP_NAME, true));


			MNP.ShowPreloader("Saving to your Gallery", "Please wait...");
		}
    }

    private void TakeScreenShot()
    {
        CanvasManager.Instance.CyvilioClosePanelsCanvas();
        CWaterMarkController.Instance.EnableWaterMark(true);

        StartCoroutine(SaveImage());
    }

    private void SaveImageHandler(string path)
    {
        Debug.Log("IMAGE SAVED TO: " + path);

        screenshotPath = path;

        // Hide dialog after finish loading.
        MNP.HidePreloader();

        // The handler removes itself from the save event, so each capture triggers the share
        // prompt only once.
        ScreenshotManager.ScreenshotFinishedSaving -= SaveImageHandler;

        MobileNativeDialog dialog = new MobileNativeDialog("Share", "Share this image with friends?", "Share / Upload", "No Thanks");
		dialog.OnComplete += OnDialogClosed;
    }
    private void OnDialogClosed(MNDialogResult dialogResult) {
        // Only a YES answer passes the saved path to the share screen and opens it. Any other
        // answer does nothing.
        switch(dialogResult)
        {
            case MNDialogResult.YES:
                PostCaptureController.Instance.screenshotPath = screenshotPath;
                CanvasManager.Instance.ShowShareCanvas();

                break;
        }

    }

    /// <summary>
    /// The values used by selectedMode and lastMode. HDMode is the starting mode, and SBSMode is
    /// entered only through ContinueSBS.
    /// </summary>
    public enum EnumSelectionMode
    {
        NONE = 0,
        HDMode = 1,
        ThreeDMode = 2,
        ARMode = 3,
        SBSMode = 4,
    }
}
