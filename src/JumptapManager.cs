/*
 * Sends a one-time conversion report to the Jumptap server using the device's unique identifier,
 * except in the Amazon store build. On first run Awake stores a first-run flag and date in
 * PlayerPrefs and starts the post. On later runs it posts again with the stored first-run date
 * until a success has set the purchase-tracked flag; otherwise it destroys its GameObject. The
 * PostToJumptap coroutine formats the URL, polls the request, and retries on error or timeout.
 */
using System;
using UnityEngine;

public class JumptapManager : MonoBehaviour
{
	public bool m_Debug = false;
	
	public string m_ApplicationID = "com.jumptap.TestApp";
	public string m_FlagKeyFirstRun = "FirstRun";
	public string m_FlagKeyFirstRunDate = "FirstRunDate";
	public string m_FlagKeyPurchaseTracked = "PurchaseTracked";
	public string m_DateFormatString = "yyyyMMddHHmmss";
	/// <summary>
	/// Placeholders are {0} hardware ID, {1} application ID and {2} the date string.
	/// </summary>
	public string m_URL = "http://a.jumptap.com/a/conversion?hid={0}&app={1}&event=Purchase&date={2}"; // uses "hid" or Hardware ID
	
	private float m_WebTimeout = 30.0f; // Timeout in seconds before HTTP connection should wait before assuming failure
	private int m_WebTries = 3; // How many times to reconnect to JumpTap server if initial connection fails
	
	private string m_DateString = string.Empty;
	protected string m_HardwareID = string.Empty;

    void Awake()
    {   
        m_DateString = System.DateTime.Now.ToString(m_DateFormatString);
        m_HardwareID = SystemInfo.deviceUniqueIdentifier;
		
		// PlayerPrefs.GetInt returns 0 for a missing key, so a fresh install takes this branch.
		// The first-run flag is set right away, so a failed post is retried on the next launch
		// through the else-if branch.
		if( !PlatformExtraInfo.IsAmazonStore() && PlayerPrefs.GetInt(m_FlagKeyFirstRun) == 0 )
		{
			StartCoroutine(PostToJumptap());
		
			PlayerPrefs.SetInt(m_FlagKeyFirstRun, 1);
			PlayerPrefs.SetString(m_FlagKeyFirstRunDate, m_DateString);
		}
		else if( !PlatformExtraInfo.IsAmazonStore() && PlayerPrefs.GetInt(m_FlagKeyPurchaseTracked) == 0 )
        {
			//Need to track the firstRunDate from the original app run
			m_DateString = PlayerPrefs.GetString(m_FlagKeyFirstRunDate, m_DateString);
			
			StartCoroutine(PostToJumptap());
		}
		else
		{
			// Amazon builds, and installs whose purchase is already tracked, remove the manager
			// entirely.
			Destroy(gameObject);
		}
    }

	public System.Collections.IEnumerator PostToJumptap()
	{
		string error = string.Empty;

	    bool InternetReachable = (UnityEngine.Application.internetReachability != UnityEngine.NetworkReachability.NotReachable);
	    if (InternetReachable)
		{
	        // The string.Format below overwrites m_URL itself. After the first run of this
	        // coroutine the placeholders are gone, and any later run on the same instance reuses
	        // the already-filled URL.
	        UnityEngine.WWW Request = null;

			//Set the proper URL
			m_URL = string.Format(m_URL, m_HardwareID, m_ApplicationID, m_DateString);
			
			if (m_Debug)
	        {
	            // Debug mode stops before any request is made, so the tracked flag is never set.
	            yield break;
	        }
	        else
	        {
	            Request = new UnityEngine.WWW(m_URL);

	            int tries = 0;
	            // With 3 tries and a 30 s timeout, each attempt is polled every 0.5 s for up to
	            // about 30 s. A failed attempt starts a new request only if another try remains,
	            // so at most three requests are made.
	            while (tries < m_WebTries)
	            {
	                float TimeStart = UnityEngine.Time.realtimeSinceStartup;
	                bool Fail = false;
	                while (!Request.isDone)
	                {
	                    // Uses realtimeSinceStartup, so the timeout is not affected by
	                    // Time.timeScale.
	                    Fail = (UnityEngine.Time.realtimeSinceStartup - TimeStart > m_WebTimeout);
	                    if (!Fail)
	                    {
	                        yield return new UnityEngine.WaitForSeconds(0.5f);
	                    }
	                    else
	                    {
	                        break;
	                    }
	                }

	                if (Request.error == null && !Fail)
	                {
	                    break;
	                }
	                else if (tries + 1 < m_WebTries)
	                {
	                    Request = new UnityEngine.WWW(m_URL);
	                }

	                tries++;
	            }

				//Set the flag so it doesnt re-request
	            if (Request.isDone && Request.error == null)
	            {
	                // Only a completed request with no error marks the purchase as tracked, which
	                // stops future launches from posting again.
	                UnityEngine.PlayerPrefs.SetInt(m_FlagKeyPurchaseTracked, 1);
	            }
	            else
	            {
					error += Request.error;
	            }
	        }
	    }
		else
		{
	    	error = "Problem communicating with JumpTap: Internet unreachable.";
		}
		
	    if (error.Length > 0)
		{
	        UnityEngine.Debug.LogError("Problem communicating with JumpTap: " + error);
	    }
	}


}
