using UnityEngine;


/// <summary>
/// This just allows us to read in at any time what bundle ID we're supposed to be in
/// Not pretty, but avoids duplication in externals.txt and in code
/// </summary>
public class PlatformExtraInfo : MonoBehaviour
{
	public string m_BundleID = string.Empty;
	
	private static string _sBundleID = string.Empty;
	/// <summary>
	/// Bundle ID ends in "am" means the Amazon store; it stays empty until some PlatformExtraInfo
	/// has run Awake.
	/// </summary>
	public static bool IsAmazonStore()
	{
		// this should be done more robustly actually in something like config but ok for now		
		return _sBundleID.EndsWith("am");
	}
	
	public static string GetBundleID()
	{
		return _sBundleID;	
	}
	
	void Awake()
	{
		// Static copy; if several instances exist, the last one to wake wins.
		_sBundleID = m_BundleID;	
	}
}
