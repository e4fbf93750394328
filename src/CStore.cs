/*
 * Keeps one persistent CStore and static storage: a material dictionary and a stack of hidden
 * objects. The stack lets objects be re-shown one at a time (latest first) or all at once, either
 * instantly or with an iTween scale animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CStore : MonoBehaviour
{
	private static CStore _instance;
	private static GameObject m_container;
	/// <summary>
	/// Created only when Instance builds a new CStore; a CStore already in the scene does not
	/// create these.
	/// </summary>
	public static Dictionary<object, object> MaterialData;
	/// <summary>
	/// Stack of hidden objects; pops always return the most recently pushed one first.
	/// </summary>
	public static Stack<GameObject> HidingData;
	#region Singleton Members
    public static CStore Instance
	{
		get
		{
            // Reuses a CStore found in the scene; otherwise creates "__CStore", keeps it across
            // scene loads, and initializes the collections.
            if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(CStore)) as CStore;
				if (!_instance)
				{
					m_container = new GameObject("__CStore");
                    _instance = m_container.AddComponent<CStore>();
					DontDestroyOnLoad (m_container);
					_instance.Initialize();
				}
			}
			return _instance;
		}
	}
	private CStore()
	{
	}
	void Start()
	{
		Init ();
	}
	/// <summary>
	/// Returns true whenever Instance resolves, which also forces creation on first call.
	/// </summary>
	public static bool Init()
	{
		if (Instance != null)
           {
               return true;
			}
           return false;
	}
	#endregion
	#region Private Members
    void Initialize()
	{
		MaterialData = new Dictionary<object, object>();
		HidingData = new Stack<GameObject>();
	}
    public void OnApplicationQuit()
    {
		Destroy(_instance);
		_instance = null;
    }

    #endregion

    public static void Unhide()
    {
	    // Pops one entry; a null entry is still removed and only logs an error.
	    if (HidingData != null) 
	    {
			if (HidingData.Count > 0) 
			{
				GameObject objToUnHide = HidingData.Pop();
				if(objToUnHide!= null)
				{
					Debug.Log("UNHIDING: "+objToUnHide.name);
					objToUnHide.SetActive(true);
				    if(CTools.ActivityTweensEnabled()) {
					   // Scales from zero up to the object's current scale over 0.4 seconds.
					   iTween.ScaleFrom(objToUnHide, iTween.Hash("scale", Vector3.zero, "time", 0.4f, "easetype", iTween.EaseType.easeOutBack));
				    }
				}
				else
				{
					Debug.LogError("Popped Object is NULL");
				}
			}
		    else
		    {
				Debug.LogError("HidingData.Count = "+HidingData.Count);
		    }
		}
        else
        {
			Debug.LogError("HidingData is NULL");
        }
    }

	public static void UnhideAllImmediate()
	{
		if (HidingData != null && HidingData.Count > 0) 
		{
			do {
				GameObject objToUnHide = HidingData.Pop();
				if (objToUnHide != null) 
				{
					objToUnHide.SetActive (true);
					// Resets scale to one, since a pending tween may have left it smaller.
					objToUnHide.transform.localScale = Vector3.one;
				}
			} while (HidingData.Count > 0);
		}
	}

    /// <summary>
    /// Pops and reactivates every entry in the same frame, then ends at once; tweens finish
    /// afterwards.
    /// </summary>
    public static IEnumerator UnhideAll()
    {
        if (HidingData != null && HidingData.Count > 0) 
        {
            do
            {
                GameObject target = HidingData.Pop();
                if(target != null)
                {
                    target.SetActive(true);
                    if(CTools.ActivityTweensEnabled())
                        iTween.ScaleTo(target, iTween.Hash("scale", Vector3.one, "time", 1.0f, "easetype", iTween.EaseType.easeOutBack));
                }
            } while (HidingData.Count > 0);
        }
        yield break;
    }
}
