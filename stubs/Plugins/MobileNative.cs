// Stands in for the mobile native plug-in family (Android Native / Mobile Native Popups / Ultimate
// Mobile, global namespace): native messages, dialogs and preloaders are printed; the billing
// stand-in connects but answers every purchase unpaid (only a test may make the next one succeed).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// One manager object per type, named after it, made on first use.
public static class SA_Singleton<T> where T : MonoBehaviour
{
    static T _instance;
    public static T Instance
    {
        get
        {
            if (_instance == null) _instance = new GameObject(typeof(T).Name).AddComponent<T>();
            return _instance;
        }
    }
    public static T instance { get { return Instance; } }
}

public class MobileNativeMessage
{
    public MobileNativeMessage(string title, string message) { Debug.Log("MobileNativeMessage: " + title + ": " + message); }
}

public class AndroidMessage
{
    public static AndroidMessage Create(string title, string message)
    {
        Debug.Log("AndroidMessage: " + title + ": " + message);
        return new AndroidMessage();
    }
}

public enum MNDialogResult { YES, NO }

public class MobileNativeDialog
{
    // The dialog waiting for an answer (the player's "answer yes|no" or a test calls Answer).
    public static MobileNativeDialog Pending;
    static MobileNativeDialog() { Host.Resetting += () => Pending = null; }
    public Action<MNDialogResult> OnComplete;

    public MobileNativeDialog(string title, string message, string yes, string no)
    {
        Debug.Log("MobileNativeDialog: " + title + ": " + message + " [" + yes + " / " + no + "]");
        Pending = this;
    }

    public static void Answer(bool yes)
    {
        MobileNativeDialog d = Pending;
        Pending = null;
        if (d == null) return;
        Debug.Log("MobileNativeDialog answered: " + (yes ? "YES" : "NO"));
        d.OnComplete?.Invoke(yes ? MNDialogResult.YES : MNDialogResult.NO);
    }
}

public static class MNP
{
    public static void ShowPreloader(string title, string message) { Debug.Log("MNP preloader: " + title + ": " + message); }
    public static void HidePreloader() { Debug.Log("MNP preloader hidden"); }
}

public class GooglePlayManager : MonoBehaviour
{
    public static Action<List<string>> ActionAvailableDeviceAccountsLoaded;
    // Device setting: the Google accounts on this device (none by default).
    public static List<string> DeviceAccounts = new List<string>();
    static GooglePlayManager() { Host.Resetting += () => DeviceAccounts = new List<string>(); }

    /// <summary>
    /// Answers at once, inside this call, with a copy of DeviceAccounts, where the plug-in asks
    /// Android and reports back in a later message.
    /// </summary>
    public void RetrieveDeviceGoogleAccounts()
    {
        ActionAvailableDeviceAccountsLoaded?.Invoke(new List<string>(DeviceAccounts));
    }
}

public enum GooglePurchaseState { PURCHASED, CANCELED, REFUNDED }

public class GooglePurchaseTemplate
{
    public string SKU;
    public string orderId;
    public GooglePurchaseState state;
    public long time; // ms since 1970-01-01 UTC
}

public class BillingResult
{
    public int response;
    public string message;
    public GooglePurchaseTemplate purchase;
    public bool isSuccess { get { return response == 0; } }

    public BillingResult(int response, string message, GooglePurchaseTemplate purchase = null)
    {
        this.response = response;
        this.message = message;
        this.purchase = purchase;
    }
}

public class AndroidInventory
{
    public List<GooglePurchaseTemplate> Purchases = new List<GooglePurchaseTemplate>();
}

public class AndroidInAppPurchaseManager : MonoBehaviour
{
    public static Action<BillingResult> ActionBillingSetupFinished;
    public static Action<BillingResult> ActionRetrieveProducsFinished;
    public static Action<BillingResult> ActionProductPurchased;
    public AndroidInventory Inventory = new AndroidInventory();
    static bool succeedNext;
    static AndroidInAppPurchaseManager() { Host.Resetting += () => succeedNext = false; }

    // Tests only: the next Subscribe is paid.
    internal static void SucceedNextPurchase() { succeedNext = true; }

    // The store answers on a later frame, as the device's billing service does.
    public void loadStore()
    {
        StartCoroutine(NextFrame(() => {
            Debug.Log("AndroidInAppPurchaseManager: billing connected");
            ActionBillingSetupFinished?.Invoke(new BillingResult(0, "Setup successful."));
        }));
    }

    /// <summary>
    /// Reports success on the next frame but leaves Inventory untouched, while the plug-in fills it
    /// from Google Play, so Purchases here holds only what a paid Subscribe added.
    /// </summary>
    public void retrieveProducDetails()
    {
        StartCoroutine(NextFrame(() => ActionRetrieveProducsFinished?.Invoke(new BillingResult(0, "Inventory refresh successful."))));
    }

    static IEnumerator NextFrame(Action then) { yield return null; then(); }

    public void Subscribe(string sku)
    {
        Debug.Log("AndroidInAppPurchaseManager: subscribe " + sku);
        // Response 1 is Google Play billing's user-canceled code; every Subscribe without
        // SucceedNextPurchase ends this way, and the answer comes inside the call rather than
        // after a store purchase screen.
        if (!succeedNext)
        {
            ActionProductPurchased?.Invoke(new BillingResult(1, "User canceled."));
            return;
        }
        succeedNext = false;
        var p = new GooglePurchaseTemplate
        {
            SKU = sku,
            orderId = "GPA.0000-0000-0000-" + (Inventory.Purchases.Count + 1).ToString("00000"),
            state = GooglePurchaseState.PURCHASED,
            time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
        };
        Inventory.Purchases.Add(p);
        ActionProductPurchased?.Invoke(new BillingResult(0, "Purchase successful.", p));
    }
}

public class UM_BillingConnectionResult
{
    public bool isSuccess;
}

public class UM_PushRegistrationResult
{
    public bool IsSucceeded;
    public string deviceId;
}

public class UM_InAppProduct
{
    public string id, Title, Description, ActualPrice, IOSId, AndroidId, WP8Id;
    public bool IsConsumable;
}

public class UM_InAppPurchaseManager : MonoBehaviour
{
    public static Action<UM_BillingConnectionResult> OnBillingConnectFinishedAction;
    public List<UM_InAppProduct> InAppProducts = new List<UM_InAppProduct>();
}

public static class UM_ShareUtility
{
    /// <summary>
    /// Only logs the caption, message and image size; no share sheet opens.
    /// </summary>
    public static void ShareMedia(string caption, string message, Texture2D image)
    {
        Debug.Log("UM_ShareUtility.ShareMedia: " + caption + ": " + message + " (image " +
            (image == null ? "none" : image.width + "x" + image.height) + ")");
    }
}
