/*
 * Shows a captured image and lets the user upload or share it. On enable it keeps the screen awake
 * and loads the image file whose path is stored in PlayerPrefs. The texture goes through
 * onImagePicked, which sets selectedTexture and the displayed texture. onUploadImage encodes
 * selectedTexture as JPEG, gets a student id from an Android class through JNI, and posts the
 * image with the device id and location as a form. onShareImage hands the texture to the share
 * utility. Both stop early with a message when there is no connection.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.IO;

//SINCE U PICKED THIS SCRIPT MANUALLY FOR THE included scene ATTACH this script to UICanvas ShareWindow.
public class CEditImage : MonoBehaviour {

	public Texture2D mockTexture;
	public GUITexture guitexture;
	Texture2D selectedTexture;
	string savedImagePath;

	void OnEnable () 
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		bool useMockimage = false;
		string capture_path = PlayerPrefs.GetString(Constants.KEY_CAPTURE_PATH, string.Empty);
		savedImagePath = capture_path;
		// With no saved path, or a missing file, the mock texture is used instead.
		if(!String.IsNullOrEmpty(capture_path))
		{
			if(File.Exists(capture_path))
			{
				Debug.Log("CEditImage().Start(): Loading existing image...");
				byte[] fileData = File.ReadAllBytes(capture_path);
				Texture2D tex = new Texture2D(2,2);
				tex.LoadImage(fileData);					//..this will auto-resize the texture dimensions.
				// SendMessage reaches onImagePicked on this GameObject even though the method is
				// private.
				this.SendMessage("onImagePicked", tex);
				useMockimage = false;
			}
			else
			{
				useMockimage = true;
			}
		}
		else
		{
			useMockimage = true;
		}
		if(useMockimage)
			this.SendMessage("onImagePicked", mockTexture);
	}
	
	void onImagePicked(Texture2D tex)
	{
		Debug.Log("-----------------onImagePicked()");
		if(tex != null)
		{
			selectedTexture = tex;
			guitexture.texture = selectedTexture;
		}
		else
		{
			// With a null texture, selectedTexture falls back to the mock while the displayed
			// texture keeps its previous image.
			selectedTexture = mockTexture;
		}
	}

	public void OnClick_Btn_Back()
	{
		Application.LoadLevel("AR_Animals");
	}

	public IEnumerator onUploadImage()
	{
		Debug.Log("------------------onUploadImage()");
		if(!CTools.IsInternetConnected()){
			new MobileNativeMessage("Internet Connection", "Not connected to internet. Please connect to internet and try again.");
			yield break;
		}
		
		MNP.ShowPreloader("Gallarel", "Please wait while uploading image...");
		// Encoded before any waiting, so the upload uses the texture as it was when this started.
		byte[] imagebytes = selectedTexture.EncodeToJPG();

		// Stays 0 when the JNI call throws, since GetStudentId then passes 0.
		int studid = 0 ;
		// Waits for the nested coroutine; the lambda copies the id it reports into studid.
		yield return StartCoroutine( GetStudentId((int Value) => { studid = Value; }) );

		WWWForm form = new WWWForm();
		
		form.AddBinaryData("appimage", imagebytes);
		form.AddField("stud_id", studid);
		form.AddField("device_id", CTools.GetDeviceID());
		form.AddField("latitude", CLocation.Instance.GetLatitude().ToString());
		form.AddField("longitude", CLocation.Instance.GetLongitude().ToString());
		
		WWW www = new WWW(Constants.URL_UPLOAD_IMAGE, form);
		
		// Yielding the request waits until it finishes; the response is only logged.
		yield return www;
		
		MNP.HidePreloader();
		
		Debug.Log("---------------onUploadImage()-WWW RESPONSE: " + www.text);
	}

	/// <summary>
	/// Result is called once in every case, with 0 if any step of the Java call throws.
	/// </summary>
	IEnumerator GetStudentId (System.Action<int> Result)
	{
		int studid = 0;
		
		AndroidJavaObject playerActivityContext = null;
		try
		{
			using(AndroidJavaClass actClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				playerActivityContext = actClass.GetStatic<AndroidJavaObject>("currentActivity");
			
				using(AndroidJavaClass dde = new AndroidJavaClass( Constants.DDE_CLASS))
				{
					studid = dde.CallStatic<int>("getStudentId", playerActivityContext);
				}
			}
		}
		catch(Exception ext)
		{
			Debug.LogError("Android JNI Exception in call to getStudentId ()");
			Debug.LogException(ext);
		}
		finally
		{
			// The activity reference is released in finally, so it is freed whether or not the
			// call threw.
			if(playerActivityContext != null)
				playerActivityContext.Dispose();
		}
		
		Result(studid);
		yield return null;
	}

	public IEnumerator onShareImage()
	{
		if(!CTools.IsInternetConnected()){
			new MobileNativeMessage("Internet Connection", "Not connected to internet. Please connect to internet and try again.");
			yield break;
		}
		
		UM_ShareUtility.ShareMedia("Gallarel App", "Hey! this was shared via Gallarel 3D App", selectedTexture);
		yield return null;
	}

	void onImageSaved(string path)
	{
		// The handler unsubscribes itself, so each save needs a new subscription. Storing the path
		// lets OnEnable reload this image the next time the window opens.
		ScreenshotManager.ScreenshotFinishedSaving -= onImageSaved;
		Debug.Log ("ANNOTATION SAVED to: " + path);
		savedImagePath = path;
		PlayerPrefs.SetString(Constants.KEY_CAPTURE_PATH, path);
	}
}
