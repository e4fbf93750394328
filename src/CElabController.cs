/*
 * Runs the app's startup, model download and purchase flow from one scene object. Start creates a
 * cache folder under persistent data, starts billing and asks Android for the device account.
 * StartUI then runs LoadSubjects, which waits for that account, registers the device to get
 * mDigiId and shows the home canvas. OnModelClick fetches a model description, reuses a complete
 * cached folder or downloads and unzips a zip, then passes the folder to GUIController. Purchases
 * come back through PurchaseManager into OnProcessingPurchasedProduct, which reports the order and
 * unlocks full access.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using LitJson;

using UnityEngine.UI;

using System.Net;

public class CElabController : MonoBehaviour
{
    /// <summary>
    /// Number of one-second checks LoadSubjects makes for the device account before it gives up and
    /// continues with whatever mAccountName holds.
    /// </summary>
    private const int TIMEOUT_READ_ACCOUNT = 10;

    /// <summary>
    /// Assigned when the component is constructed; PurchaseManager uses it to forward purchases and
    /// to read INAPP_SKU.
    /// </summary>
    public static CElabController Instance;

    public GameObject MenuCanvas;

    public GameObject ScrollContent;
    public GameObject SubjectPrefab;
    public Animator SubjectsPanelAnimator;

    public Animator ModelsPanelAnimator;
    public GameObject ModelScrollContent;
    public Text SelectedSubject;
    public GameObject ModelPrefab;
    public ScrollRect ModelsScrollView;



    /// <summary>
    /// Sent as app_name when the device registers in InitDevice.
    /// </summary>
    public string APP_NAME = "Heart";
    /// <summary>
    /// Sent as asset_id in every getdata request, so it selects which model description the server
    /// returns.
    /// </summary>
    public string ASSET_ID = "Sectional_View_of_Heart";
    [HideInInspector]
    public bool SubjectsLoaded = false;

    public string PRODUCT_ID = "Full Access";
    /// <summary>
    /// Sent as product_type to getdata, and used by PurchaseManager.BuyItem as the billing product
    /// to subscribe to.
    /// </summary>
    public string INAPP_SKU = "full_access_heart";
    [HideInInspector]
    public bool IsPurchased = false;
    private bool UsedRefcode = false;

  
    /// <summary>
    /// Reported as the amount, always with currency "USD", in reportPurchaseToServer; it is not
    /// read from the store.
    /// </summary>
    public string PRICE = "0.99";
    /// <summary>
    /// GetMainAppUrlForActivePlatform picks this on Android and MAINAPP_ID_IOS on iOS; on any other
    /// platform it returns an empty string.
    /// </summary>
    public string MAINAPP_URL_ANDROID = "market://details?id=com.augmented.android";
    public string MAINAPP_ID_IOS = string.Empty;

    /// <summary>
    /// The first device account on Android, or a fixed label on iOS; InitDevice sends it as the
    /// email field.
    /// </summary>
    [HideInInspector]
    public string mAccountName;
    /// <summary>
    /// The gate LoadSubjects waits on. It is set by the account callback, by the iOS branch of
    /// Start, or by the timeout.
    /// </summary>
    private bool fetchedDeviceAccounts = false;

    /// <summary>
    /// Root of the model cache. Each model gets its own subfolder, named by the MD5 of its download
    /// URL.
    /// </summary>
    [HideInInspector]
    public string BASEPATH = string.Empty;
   
    /// <summary>
    /// Stays -1 until InitDevice parses the server reply. It is sent with the getdata, activity and
    /// purchase reports.
    /// </summary>
    public int mDigiId = -1;

    private bool inited = false;
    /// <summary>
    /// Read by the Escape handling and by the purchase callback; each hides the product info canvas
    /// and clears the flag.
    /// </summary>
    [HideInInspector]
    public bool ProductInfoShown = false;

    /// <summary>
    /// Saved by PurchaseProduct so that the later purchase callback knows whether to hide the home
    /// canvas.
    /// </summary>
    private bool isCalledFromHome = false;

    public delegate void OnModelDownloaded_Action(string path);
    /// <summary>
    /// Raised by OnModelClick with the cache folder path once the model content is in place.
    /// </summary>
    public static event OnModelDownloaded_Action OnModelDownloaded;

    CElabController()
    {
        Instance = this;
    }

    void Start()
    {
        // init
        MenuCanvas.SetActive(false);

        inited = false;

        BASEPATH = Application.persistentDataPath + "/ELAB";
        if (!Directory.Exists(BASEPATH))
        {
            Directory.CreateDirectory(BASEPATH);
        }
        Debug.LogError("BASEPATH: " + BASEPATH);

        // init google billing
        PurchaseManager.init();

        fetchedDeviceAccounts = false;

        // read google account
        if (Application.platform == RuntimePlatform.Android)
        {
            Debug.LogError("Trying to read google accounts...");

            // Subscribes before the request is made, so the account list is not missed if it
            // arrives quickly.
            GooglePlayManager.ActionAvailableDeviceAccountsLoaded += ActionAvailableDeviceAccountsLoaded;

            SA_Singleton<GooglePlayManager>.instance.RetrieveDeviceGoogleAccounts();
        }

        // iOS reads no account, so the flag is set at once and LoadSubjects does not wait. On any
        // other platform neither branch runs, and LoadSubjects waits for the full timeout.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            fetchedDeviceAccounts = true;
            mAccountName = "IOS Device";
        }          
    }
   
    /// <summary>
    /// On a successful registration, sends the device token to the server; a failure is only
    /// logged.
    /// </summary>
    void OnPushIdLoaded(UM_PushRegistrationResult res)
    {
        if (res.IsSucceeded)
        {
            Debug.Log("Push notification register succeeded. Device Id: " + res.deviceId);

            StartCoroutine(SendTokenToServer(res.deviceId));
        }
        else
        {
            Debug.LogError("Push notification register FAILED!");
        }
    }

    void ActionAvailableDeviceAccountsLoaded(List<string> accounts)
    {
        foreach (string account in accounts)
        {
            Debug.LogError("ACCOUNT: " + account);
        }

        // Only the first account is used. An empty list leaves mAccountName as it was, but the
        // flag below is still set so the wait ends.
        if (accounts.Count > 0)
        {            
            mAccountName = accounts[0];
        }

        fetchedDeviceAccounts = true;
    }

    public void StartUI()
    {
        if (!CTools.IsInternetConnected())
        {
            // The handler removes itself when it runs, so pressing OK quits the app only once and
            // the subscription does not pile up.
            MsgBoxController.OnClicked_OK += MsgBox_OK_Quit_Handler;
            MsgBoxController.Instance.DisplayMessageBox("No internet connection found!\nPlease connect your mobile to internet and try again.");

            return;
        }

        StartCoroutine(LoadSubjects());
    }

    void MsgBox_OK_Quit_Handler()
    {
        MsgBoxController.OnClicked_OK -= MsgBox_OK_Quit_Handler;

        Application.Quit();
    }

    /// <summary>
    /// Escape first closes the product info canvas if it is open, and only otherwise quits. The
    /// download event handlers only set fields, and the message box progress is pushed from here on
    /// every frame while _updateProgress is set.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (ProductInfoShown)
            {
                CanvasManager.Instance.HideProductInfoCanvas();
                ProductInfoShown = false;
            }
            else
            {
                Application.Quit();
            }
        }

        if (_updateProgress)
        {
            UpdateProgress();
        }
    }

   

    void HandleOnClicked_Cancel()
    {
        // Copied into a local because the completion handler sets the field to null. Cancelling
        // makes that handler run with Cancelled set, which marks the download as cancelled.
        WebClient c = client;
        if (c != null)
        {
            c.CancelAsync();
        }
    }

    void ShowPreloader(string title, string msg)
    {
        MNP.ShowPreloader(title, msg);
    }

    void HidePreloader()
    {
        MNP.HidePreloader();
    }

    /// <summary>
    /// Returns true when the text is empty, or when it parses to a JSON object that has both "code"
    /// and "msg"; in that case msg is shown in a native dialog.
    /// </summary>
    bool CheckErrorResponse(string jsonstr)
    {
        bool ret = false;

        if (string.IsNullOrEmpty(jsonstr))
        {
            ret = true;
            Debug.LogError("SUBJECTS JSON IS EMPTY!");
        }
        else
        {
            JsonData jsondata = JsonMapper.ToObject(jsonstr);
                    
            System.Collections.IDictionary dict = jsondata as System.Collections.IDictionary;
            if (dict.Contains("code") && dict.Contains("msg"))
            {
                int code = (int)jsondata["code"];
                string msg = (string)jsondata["msg"];

                Debug.LogError(msg);

                new MobileNativeMessage("Error", msg);
                ret = true;
            }
        }

        return (ret);
    }

    #region ======= SendTokenToServer =====
    /// <summary>
    /// Posts the device id and the push token. The response is only logged.
    /// </summary>
    IEnumerator SendTokenToServer(string token)
    {
        ShowPreloader(string.Empty, string.Empty);

        string url = "http://api.example/digi/edit_tokenid.php";

        WWWForm post = new WWWForm();
        post.AddField("device_id", SystemInfo.deviceUniqueIdentifier);
        post.AddField("token_id", token);
        post.AddField("sendtoken", "yes");

        WWW www = new WWW(url, post);
        yield return www;

        HidePreloader();

        Debug.LogError("EDIT_TOKENID.PHP RESPONSE: " + www.text);
    }

    #endregion

    #region ====== InitDevice ======
    /// <summary>
    /// Posts the account, device id, location and app name; the reply body is expected to be a bare
    /// integer id.
    /// </summary>
    IEnumerator InitDevice()
    {
        ShowPreloader(string.Empty, "Loading components...");

        string lat = CLocation.Instance.GetLatitude().ToString();
        string lng = CLocation.Instance.GetLongitude().ToString();

        string url = "http://api.example/digi/get_credentials.php";
        WWWForm post = new WWWForm();
        post.AddField("email"     , mAccountName);
        post.AddField("device_id" , SystemInfo.deviceUniqueIdentifier);
        post.AddField("latitude"  , lat);
        post.AddField("longitude" , lng);
        post.AddField("app_name"  , APP_NAME);
        post.AddField("getcreden" , "yes");

        WWW www = new WWW(url, post);
        yield return www;

        HidePreloader();
        Debug.LogError("DEV-UID: " + SystemInfo.deviceUniqueIdentifier + ", DIGI_ID: " + www.text);
        // A numeric body such as "1234" gives mDigiId 1234. A non-numeric body makes TryParse
        // store 0, so the initial -1 is lost.
        int.TryParse(www.text, out mDigiId);
    }
   

    #endregion

    #region ===== LoadSubjects ===============
    IEnumerator LoadSubjects()
    {
        Debug.LogError("LoadSubject ()");

        if (!fetchedDeviceAccounts)
        {
            Handheld.StartActivityIndicator();
            yield return new WaitForSeconds(0.5f);

            int secondsWaited = 0;

            // If the account never arrives, the wait is 0.5 s plus ten one-second waits, about
            // 10.5 s, and then the flag is forced true.
            while (!fetchedDeviceAccounts)
            {
                yield return new WaitForSeconds(1.0f);

                secondsWaited++;
                if (secondsWaited >= TIMEOUT_READ_ACCOUNT)
                {
                    Debug.LogError("TIMED-OUT FETCHING GOOGLE DEVICE ACCOUNTS!");
                    fetchedDeviceAccounts = true;
                }
            }

            Handheld.StopActivityIndicator();
        }

        // Awaited so that mDigiId is set before the home canvas lets the user pick a model.
        if (!inited)
        {
            yield return StartCoroutine(InitDevice());
        }

        CanvasManager.Instance.ShowHomeCanvas();

        yield return null;
    }

    #endregion

    string GetMainAppUrlForActivePlatform()
    {
        string url = string.Empty;
        if (Application.platform == RuntimePlatform.Android)
        {
            url = MAINAPP_URL_ANDROID;
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            url = MAINAPP_ID_IOS;
        }

        Debug.LogError("GetMainAppUrl: " + url);

        return (url);
    }
    public IEnumerator OpenMainApp()
    {
        Application.OpenURL(GetMainAppUrlForActivePlatform());
        yield return null;
    }

    /// <summary>
    /// Indexing forward while destroying works because Destroy is deferred to the end of the frame,
    /// so childCount and the child indices do not change during the loop.
    /// </summary>
    void DestroyChildren(Transform parent)
    {
        for (int i = 0; i < parent.childCount; ++i)
        {
            Transform child = parent.GetChild(i);
            Destroy(child.gameObject);
        }
    }

    #region ======== Purchase ===========
    /// <summary>
    /// Records where the purchase started, then starts the billing flow. The result arrives later
    /// through PurchaseManager.OnProductPurchased.
    /// </summary>
    public void PurchaseProduct(string productId, bool calledFromHome)
    {
        isCalledFromHome = calledFromHome;
        PurchaseManager.subscribeItem(productId);
    }

    void DelayedQuit()
    {
        GC.Collect();
        Application.Quit();
    }

    #endregion

    #region ========  GETDATA.PHP ==============
    /// <summary>
    /// Coroutines cannot return values, so the result goes through setURL: the whole response text
    /// on success, or an empty string on a network, parse or URL failure.
    /// </summary>
    IEnumerator GetModelURL(Action<string> setURL)
    {
        string url = "http://api.example/digi/getdata.php";

        // Android and both editors send 1. iOS and any other platform send 0.
        int os_type = 0;

        if (Application.platform == RuntimePlatform.Android)
        {
            os_type = 1;
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            os_type = 0;
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            os_type = 1;
        }
        else if (Application.platform == RuntimePlatform.OSXEditor)
        {
            os_type = 1;
        }
        Debug.LogError("OSTYPE: " + os_type);

        WWWForm form = new WWWForm();
        form.AddField("digi_id"     , mDigiId);
        form.AddField("product_type", INAPP_SKU);
        form.AddField("asset_id"    , ASSET_ID);
        form.AddField("os_type"     , os_type);
        form.AddField("version"     , 5);
        form.AddField("get"         , "data");

        WWW www = new WWW(url,form);
        yield return www;

        Debug.LogError("getdata response: " + www.text);

        bool error = false;
        if (!string.IsNullOrEmpty(www.error))
        {
            new MobileNativeMessage("Error", "Error occurred while downloading data!\nPlease check your internet connection and try again.");
            error = true;
        }

        if (!error)
        {
            JElabModel model = null;
            try
            {
                model = JsonMapper.ToObject<JElabModel>(www.text);
            }
            catch(Exception ex)
            {
                Debug.LogException(ex);
                new MobileNativeMessage("Error", "Unknown error while parsing models!");
                setURL(string.Empty);
                yield break;
            }

            // Any url value that does not start with "http:" is treated as a message from the
            // server and shown to the user instead of being downloaded.
            if (!model.url.StartsWith("http:"))
            {
                error = true;
                new MobileNativeMessage("Error", model.url);
            }
        }

        if (!error)
        {
            setURL(www.text);
        }
        else
        {
            setURL(string.Empty);
        }

        yield return null;
    }

    #endregion

    /// <summary>
    /// Gets the model description, reuses or fills its cache folder, then hands the model to
    /// GUIController and hides the home canvas. On any failure or cancellation it stops early and
    /// the home canvas stays.
    /// </summary>
    IEnumerator OnModelClick(CModelBundle bundle)
    {
        Debug.LogError("REPORTING MODEL TRACK...");
        // Started without waiting, so the activity report runs alongside the download.
        StartCoroutine(reportModelTrack(bundle.mModelId));

        string jsoncontent = string.Empty;
        yield return StartCoroutine(GetModelURL((Value) => { jsoncontent = Value; }));
        Debug.LogError("JSON RESPONSE: " + jsoncontent);

        if (string.IsNullOrEmpty(jsoncontent))
        {
            yield break;
        }

        JElabModel model = JsonMapper.ToObject<JElabModel>(jsoncontent);      
        // The cache key is the MD5 of the URL: the same URL reuses its folder, and a changed URL
        // starts a new one.
        string urlmd5 = CTools.MD5(model.url);
        string cachedDir = BASEPATH + "/" + urlmd5;
        Debug.LogError("CacheDir: " + cachedDir);

        bool needDownload = true;
        if (System.IO.Directory.Exists(cachedDir))
        {
            string[] files = System.IO.Directory.GetFiles(cachedDir);

            bool tubexists = false;
            bool abexists = false;
            bool resexists = false;

            foreach (string file in files)
            {
                string ext = Path.GetExtension(file);
                if (ext == ".info")
                {
                    tubexists = true;
                }

                if (ext == ".unity3d")
                {
                    abexists = true;
                }

                if (ext == ".json")
                {
                    resexists = true;
                }
            }

            // The cache counts as complete only when the folder holds at least one .info, one
            // .unity3d and one .json file. If any one is missing, the whole zip is downloaded
            // again.
            needDownload = (!tubexists || !abexists || !resexists);
        }

        Debug.LogError("NEED DOWNLOAD: " + needDownload);
        // Reset so that a cancellation from an earlier click does not skip a cache hit now.
        _downloadCancelled = false;

        if (needDownload)
        {
            // The cancel button is connected only for the length of the download and is
            // disconnected just after it.
            MsgBoxController.OnClicked_Cancel += HandleOnClicked_Cancel;
            MsgBoxController.Instance.DisplayMessageBox("Downloading model...", 0.0f, true);
            yield return new WaitForSeconds(1.0f);

            yield return StartCoroutine(DownloadAndUnzip(model.url, cachedDir));
            Debug.LogError("RETURNED FROM DownloadAndUnzip()...");

            MsgBoxController.OnClicked_Cancel -= HandleOnClicked_Cancel;
            MsgBoxController.Instance.CloseMessageBox();
        }        

        if (_downloadCancelled == false)
        {
            if (OnModelDownloaded != null)
            {
                OnModelDownloaded(cachedDir);
            }

            Debug.LogError("Sending message OnClicked_GalleryItem (" + model.model_name + ")");

            // These fields are set before SendMessage so that the OnClicked_GalleryItem handler
            // can read them.
            GUIController.Instance.ModelNameToLoad = model.model_name;
            GUIController.Instance.IsAnimatedModel = model.is_animated;
            GUIController.Instance.ContentDir = (cachedDir + "/");
            GUIController.Instance.SendMessage("OnClicked_GalleryItem", model.model_name);
            GUIController.InteractivityLocked = false;

            GUIController.FULL_ACCESS = model.is_purchased;
        }
        else
        {
            yield break;
        }
       
        CanvasManager.Instance.HideHomeCanvas();

        yield return null;
    }

    string unzipLocation;
    #region ======= DOWNLOAD AND UNZIP ============
    /// <summary>
    /// Polls once a second until the completion handler marks the download finished, and unzips
    /// only if it was neither cancelled nor failed.
    /// </summary>
    IEnumerator DownloadAndUnzip(string url, string exportLocation)
    {
        unzipLocation = exportLocation;

        if (!Directory.Exists(exportLocation))
        {
            Directory.CreateDirectory(exportLocation);   
        }

        _downloadCompleted = false;
        _downloadCancelled = false;

        // Returns the temp zip path at once, while the download runs on the WebClient.
        zipfilepath = DownloadZipfileEx(url);
        
        while (_downloadCompleted == false)
        {
            yield return new WaitForSeconds(1.0f);
        }

        // if download is completed
        if (_downloadCancelled == false)
        {
            ZipUtil.Unzip(zipfilepath, exportLocation);
        }

        yield return null;
    }

    string zipfilepath;

    private WebClient client = null;
    private bool _downloadCompleted = false;
    private bool _downloadCancelled = false;
    private bool _updateProgress = false;
    private float updatedProgressValue = 0;
    /// <summary>
    /// Builds the zip path from the temp cache path and the URL's last segment, slash included; for
    /// example, a URL ending "/heart.zip" gives temporaryCachePath + "/heart.zip". If the download
    /// cannot be started, both flags are set so the wait loop ends and the unzip is skipped.
    /// </summary>
    string DownloadZipfileEx(string url)
    {
        string zippath = Application.temporaryCachePath + url.Substring(url.LastIndexOf('/'));

        Debug.LogError("zippath made: " + zippath);

        try
        {
            client = new WebClient();
            client.DownloadProgressChanged += HandleDownloadProgressChanged;
            client.DownloadFileCompleted += HandleDownloadFileCompleted;

            Uri uri = new Uri(url);
            client.DownloadFileAsync(uri, zippath);
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);

            if (client != null)
            {
                client.Dispose();
                client = null;
            }            

            _downloadCancelled = true;
            _downloadCompleted = true;
        }

        return zippath;
    }

    /// <summary>
    /// An error is treated the same as a cancellation. The completed flag is set last, so the
    /// waiting coroutine already sees the cancellation result when it wakes.
    /// </summary>
    void HandleDownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
    {
        Debug.LogError("ZIP FILE DOWNLOAD COMPLETED!");
        Debug.LogError(string.Format("Cancelled: {0}, Error: {1}", e.Cancelled, e.Error));

        _updateProgress = false;

        _downloadCancelled = (e.Cancelled || (e.Error != null));

        if (client != null)
        {
            client.Dispose();
            client = null;
        }

        _downloadCompleted = true;
    }

    void HandleDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
    {
        // Turns the percentage into a 0–1 fraction; for example, 45 gives 0.45.
        updatedProgressValue = (e.ProgressPercentage / 100.0f);
        _updateProgress = true;
    }

    void UpdateProgress()
    {
        MsgBoxController.Instance.SetProgressValue(updatedProgressValue);
    }

    #endregion

    /// <summary>
    /// When a project asset bundle is loaded, goes back to the panels canvas; otherwise returns to
    /// the subjects panel.
    /// </summary>
    public void OnClick_Close_ModelsPanel()
    {
        if (GUIController.ProjectAssetBundle != null)
        {
            CanvasManager.Instance.ShowPanelsCanvas();
        }
        else
        {
            OnClick_Back_ModelsPanel();
        }
    }

    public void OnClick_Gallery_Button()
    {
        if (GUIController.ProjectAssetBundle != null)
        {
            CanvasManager.Instance.ShowPanelsCanvas();
        }
    }

    public void OnClick_Back_ModelsPanel()
    {
        // Switches panels after 0.4 s. Invoke finds the method by name, so renaming
        // ShowSubjectsPanel breaks this without any compile error.
        Invoke("ShowSubjectsPanel", 0.4f);
    }

    void ShowSubjectsPanel()
    {
        SubjectsPanelAnimator.gameObject.SetActive(true);
        ModelsPanelAnimator.gameObject.SetActive(false);
    }

    IEnumerator reportModelTrack(int modelId)
    {
        // Editors and other platforms send -1 here, whereas GetModelURL sends 1 or 0 for them.
        int os_type = -1;
        if (Application.platform == RuntimePlatform.Android)
        {
            os_type = 1;
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            os_type = 0;
        }

        if (!CTools.IsInternetConnected())
        {
            Debug.LogError("No internet connection found. Aborting reportModelTrack!");
            yield break;
        }

        string url = "http://api.example/digi/digi_activity.php";

        WWWForm form = new WWWForm();
        form.AddField("model_id" , modelId);
        form.AddField("digi_id"  , mDigiId);
        form.AddField("os_type"  , os_type);

        WWW www = new WWW(url,form);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError("WWW error while tracking model!\n" + www.error);
        }

        yield return null;
    }

    #region ========= PURCHASING & BILLING (Native iOS Receipt Validation) ==========
    private void OnBillingConnectFinishedAction(UM_BillingConnectionResult result)
    {
        // Removes itself first, so it handles only one connection result; the product list is only
        // logged.
        UM_InAppPurchaseManager.OnBillingConnectFinishedAction -= OnBillingConnectFinishedAction;

        if (result.isSuccess)
        {
            Debug.LogError("Connected");
            Debug.LogError("InAppProducts COUNT: " + SA_Singleton<UM_InAppPurchaseManager>.instance.InAppProducts.Count);

            foreach (UM_InAppProduct tpl in SA_Singleton<UM_InAppPurchaseManager>.instance.InAppProducts)
            {
                Debug.Log("Id: " + tpl.id);
                Debug.Log("IsConsumable: " + tpl.IsConsumable);
                Debug.Log("Title: " + tpl.Title);
                Debug.Log("Description: " + tpl.Description);
                Debug.Log("Price: " + tpl.ActualPrice);
                Debug.Log("IOSId: " + tpl.IOSId);
                Debug.Log("AndroidId: " + tpl.AndroidId);
                Debug.Log("WP8Id: " + tpl.WP8Id);
            }
        }
        else
        {
            Debug.LogError("Failed to connect");
        }
    }

    /// <summary>
    /// Reached by name from PurchaseManager. Only the PURCHASED state does anything beyond closing
    /// the product info canvas.
    /// </summary>
    public IEnumerator OnProcessingPurchasedProduct(GooglePurchaseTemplate purchase)
    {
        if (ProductInfoShown)
        {
            CanvasManager.Instance.HideProductInfoCanvas();
            ProductInfoShown = false;
        }

        switch (purchase.state)
        {
            case GooglePurchaseState.PURCHASED:

                if (isCalledFromHome)
                {
                    CanvasManager.Instance.HideHomeCanvas();
                }

                DateTime purchasetime;
                try
                {
                    purchasetime = DateTime.FromBinary(purchase.time);
                }
                catch(Exception ex)
                {
                    Debug.LogException(ex);
                    purchasetime = DateTime.Now;
                }
                string ptime = string.Empty;
                try
                {
                    // Reads purchase.time as milliseconds since the Unix epoch; for example,
                    // 86,400,000 is one day after 1970-01-01 UTC, shown as a local long time.
                    DateTime time = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    DateTime purchase_time = time.AddMilliseconds((double)purchase.time);
                    ptime = purchase_time.ToLocalTime().ToLongTimeString();
                }
                catch(Exception ex)
                {
                    Debug.LogException(ex);
                    ptime = DateTime.Now.ToLongTimeString();
                }

                // The purchase report is awaited before full access is unlocked and the success
                // message is shown.
                yield return StartCoroutine(reportPurchaseToServer(purchase.SKU, PRICE, "USD", purchase.orderId, ptime));

                GUIController.FULL_ACCESS = true;
                GUIController.InteractivityLocked = false;

                AndroidMessage.Create(string.Empty, "Your purchase was successful!");

                break;
        }        
    }

    /// <summary>
    /// Removes itself from the OK event, hides the home canvas if the purchase started there, and
    /// unlocks interaction.
    /// </summary>
    void HandleOnClicked_OK()
    {
        MsgBoxController.OnClicked_OK -= HandleOnClicked_OK;

        if (isCalledFromHome)
        {
            CanvasManager.Instance.HideHomeCanvas();
        }

        GUIController.InteractivityLocked = false;
    }

    /// <summary>
    /// When there is no connection, the report is skipped without any message. The server response
    /// is only logged.
    /// </summary>
    IEnumerator reportPurchaseToServer(string productId, string amount, string currency, string order_id, string purchase_time)
    {
        Debug.Log("reportPurchaseToServer (): params: productId: "+productId+", amount="+amount+", currency: " + currency+", order_id="+order_id+", purchase_time="+purchase_time);

        string url = "http://api.example/digi/digiapp_act_n.php";

        if (CTools.IsInternetConnected())
        {
            WWWForm post = new WWWForm();
            post.AddField("activate"      , "yes");
            post.AddField("digi_id"       , mDigiId);
            post.AddField("product_type"  , productId);
            post.AddField("amount"        , amount);
            post.AddField("currency_code" , currency);
            post.AddField("order_id"      , order_id);
            post.AddField("purchase_time" , purchase_time);

            WWW www = new WWW(url, post);
            yield return www;

            Debug.LogError("DIGIAPP_ACT_N RESPONSE: " + www.text);
        }

        yield return null;
    }

    #endregion
}
