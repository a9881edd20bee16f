/*
 * Holds a version string. Start pushes it to every "VersionNumberUpdate" listener, and
 * "GetVersionNumber" messages sent to this GameObject get it written into their ref argument.
 */
using UnityEngine;

public class VersionNumber : MonoBehaviour
{
	public string versionString;
	
	// Use this for initialization
	public void Start ()
	{				
		Messenger<string>.BroadcastToAllListeners("VersionNumberUpdate", ref versionString);
	}
		
	public void OnEnable()
	{
		Messenger<string>.AddListener(gameObject, "GetVersionNumber", OnGetVersionNumber);
	}
	
	public void OnDisable()
	{
		Messenger<string>.RemoveListener(gameObject, "GetVersionNumber", OnGetVersionNumber);
	}
	
	private void OnGetVersionNumber(ref string versionNumberString)
	{
		versionNumberString = versionString;
	}

}
