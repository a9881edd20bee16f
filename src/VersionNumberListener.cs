/*
 * Shows the version string in the SpriteText on the same object. Start asks all "GetVersionNumber"
 * listeners for it, and later "VersionNumberUpdate" pushes replace it.
 */
using UnityEngine;

public class VersionNumberListener : MonoBehaviour
{
	SpriteText mySpriteText;

	public void Start ()
	{				
		mySpriteText = GetComponent<SpriteText>();
		
		string versionNumberString = string.Empty;
		// Covers a provider that started earlier. The text is set to whatever the broadcast
		// leaves, starting from an empty string.
		Messenger<string>.BroadcastToAllListeners("GetVersionNumber", ref versionNumberString);
		OnVersionNumberUpdate(ref versionNumberString) ;
	}
	
	public void OnEnable()
	{
		Messenger<string>.AddListener(gameObject, "VersionNumberUpdate", OnVersionNumberUpdate);
	}
	
	public void OnDisable()
	{
		Messenger<string>.RemoveListener(gameObject, "VersionNumberUpdate", OnVersionNumberUpdate);
	}

	private void OnVersionNumberUpdate(ref string versionNumberString)
	{
		// Pushes that arrive before Start has fetched the SpriteText are ignored.
		if (null != mySpriteText )
		{
			mySpriteText.Text = versionNumberString;
		}
	}
}
