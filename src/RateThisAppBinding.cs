/*
 * Wraps native rating functions linked into the iOS build. Its static methods forward their
 * arguments only when running on iPhone and do nothing on any other platform.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class RateThisAppBinding
{
	/// <summary>
	/// __Internal binds to functions linked statically into the app binary, which is how iOS native
	/// plugins are called.
	/// </summary>
	[DllImport("__Internal")]
	private static extern void _SetRatePreferences( string AppID, string Device, float TimeBeforeRating );
	
	[DllImport("__Internal")]
	private static extern void _SetRateUrl( string RateUrl );
	
	[DllImport("__Internal")]
	private static extern void _SetRateMessage( string Title, string Message );
	
	[DllImport("__Internal")]
	private static extern void _CheckAndPopupRating();
	
	[DllImport("__Internal")]
	private static extern void _ForcePopupRating();
    	
	public static void SetRatePreferences(string AppID, string Device, float TimeBeforeRating){
		
		// The platform check keeps the editor and other players from calling an entry point that
		// exists only in the iOS build.
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			_SetRatePreferences(AppID, Device, TimeBeforeRating);
		}
	}

	public static void SetRateUrl( string RateUrl ){

		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			_SetRateUrl(RateUrl);        
		}
	}

	public static void SetRateMessage(string Title, string Message){

		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			_SetRateMessage( Title, Message );        
		}
	}

	public static void CheckAndPopupRating(){

		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			_CheckAndPopupRating();        
		}
	}
	
	public static void ForcePopupRating(){

		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			_ForcePopupRating();        
		}
	}
}
