/*
 * Singleton holding the current user name and a set of permission flags. Instance finds an
 * existing component, or creates a persistent one on demand, and the static helpers read its
 * state.
 */
using UnityEngine;

public class CAccountManager : MonoBehaviour {

	/// <summary>
	/// Each value is its own bit, so permissions can be combined with bitwise or.
	/// </summary>
	[System.Flags]
	public enum EnumPermissions {
		NONE		 = 0,
		HD			= (1 << 0),
		THREED		= (1 << 1),
		AR			= (1 << 2),
		SBS			= (1 << 3),
		VIDCAPTURE	= (1 << 4)
	}

	public string username = string.Empty;

	public EnumPermissions permissions = EnumPermissions.NONE;
	
	private static CAccountManager _instance;
	
	private bool validated = false;

	private CAccountManager() {}

	public static CAccountManager Instance {
		get {
			if(_instance == null) {
				_instance = (CAccountManager)FindObjectOfType(typeof(CAccountManager));
				if(!_instance) {
					GameObject go = new GameObject();
					go.name = "__AccountManager";
					_instance = go.AddComponent<CAccountManager>();
					DontDestroyOnLoad(go);
			        _instance.Initialize();
				}	
			}
			return _instance;
		}
	}

	public static bool Init()
	{
		CAccountManager manager = CAccountManager.Instance;		
		return manager != null;
	}

	private void Initialize()
	{

	}


	public void OnApplicationQuit() {
		Destroy(_instance);
		_instance = null;
	}

	void Start()
	{
		// Start resets the flags and then grants each of the five permissions.
		username = "admin@studio.example";
		permissions = EnumPermissions.NONE;
		AddPermission(EnumPermissions.THREED);
		AddPermission(EnumPermissions.SBS);
		AddPermission(EnumPermissions.VIDCAPTURE);
		AddPermission(EnumPermissions.HD);
		AddPermission(EnumPermissions.AR);
	}

	void AddPermission(EnumPermissions permission)
	{
		this.permissions |= permission;
	}

	public static bool UserValidated()
	{
		return CAccountManager.Instance.validated;
	}

	public static EnumPermissions GetPermissions() {
		return CAccountManager.Instance.permissions;
	}

	public static bool HasPermission(EnumPermissions permission) {
		// True only if every requested bit is set. With HD and AR held (5), asking for HD with SBS
		// (9) gives 5 & 9 = 1, so the result is false; NONE is always true.
		return (CAccountManager.Instance.permissions & permission) == permission;
	}

} 
