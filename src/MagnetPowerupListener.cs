/*
 * Attaches a magnet object to this object while a magnet powerup is active, in response to
 * ActivateMagnet and DeactivateMagnet events. On activation it asks listeners whether the large
 * and gold magnet options are usable and picks the matching prefab. It also answers
 * DoesMagnetSupportNutType from the gold state recorded at the last activation.
 */
using UnityEngine;

public class MagnetPowerupListener : MonoBehaviour
{
	public GameObject _defaultMagnetPrefab;
	public GameObject _largeMagnetPrefab;
	public GameObject _goldMagnetPrefab;
	public GameObject _largeGoldMagnetPrefab;
	/// <summary>
	/// Option IDs passed by ref to the CanPlayerUse broadcast; listeners report through the
	/// matching bool.
	/// </summary>
	public int _largeMagnetOptionID = 121;
	public int _goldMagnetOptionID = 122;

	public BasicEffect _magnetUseEffect;

	private bool _activated = false;
	private bool _largeMagnetActive = false, _goldMagnetActive = false;
	private GameObject _magnetObj;

	void OnEnable()
	{
		Messenger.AddListener(this.gameObject, "ActivateMagnet", OnActivateMagnet);
		Messenger.AddListener(this.gameObject, "DeactivateMagnet", OnDeactivateMagnet);
		Messenger<int, bool>.AddListener(this.gameObject, "DoesMagnetSupportNutType", OnDoesMagnetSupportNutType);
	}

	void OnDisable()
	{
		Messenger.RemoveListener(this.gameObject, "ActivateMagnet", OnActivateMagnet);
		Messenger.RemoveListener(this.gameObject, "DeactivateMagnet", OnDeactivateMagnet);
		Messenger<int, bool>.RemoveListener(this.gameObject, "DoesMagnetSupportNutType", OnDoesMagnetSupportNutType);
	}

	void OnActivateMagnet()
	{
		// Repeated activations are ignored until a deactivation, so only one magnet object exists
		// at a time.
		if(_activated)
			return;
		
		_activated = true;
		_largeMagnetActive = _goldMagnetActive = false;

		// Both flags are cleared first, so they stay false unless a listener sets them.
		Messenger<int, bool>.BroadcastToAllListeners("CanPlayerUse", ref _largeMagnetOptionID, ref _largeMagnetActive);
		Messenger<int, bool>.BroadcastToAllListeners("CanPlayerUse", ref _goldMagnetOptionID, ref _goldMagnetActive);

		// which prefab version to use?
		GameObject prefabToUse = _defaultMagnetPrefab;
		// The combined prefab wins, then large, then gold; a missing prefab falls through to the
		// next choice and finally to the default.
		if(_largeMagnetActive && _goldMagnetActive && _largeGoldMagnetPrefab)
			prefabToUse = _largeGoldMagnetPrefab;
		else if(_largeMagnetActive && _largeMagnetPrefab)
			prefabToUse = _largeMagnetPrefab;
		else if(_goldMagnetActive && _goldMagnetPrefab)
			prefabToUse = _goldMagnetPrefab;

		// set up the magnet virtual pet
		_magnetObj = GameObject.Instantiate(prefabToUse) as GameObject;

		Transform magnetTransform = _magnetObj.transform;
		magnetTransform.position = transform.position;
		// Parenting keeps the magnet following this object's transform.
		magnetTransform.parent = transform;

		if(null != _magnetUseEffect)
		{
			BasicEffect.PlayEffect(this.gameObject, _magnetUseEffect);
		}
	}

	void OnDeactivateMagnet()
	{
		// discard magnet virtual pet
		if(!_activated)
			return;

		_activated = false;
		// The object is unparented before Destroy because the destruction happens later in the
		// frame.
		if(null != _magnetObj)
		{
			_magnetObj.transform.parent = null;
			GameObject.Destroy(_magnetObj);
		}
	}

	/// <summary>
	/// Every nut type except 2 is supported; for type 2 the answer is the gold flag set at the last
	/// activation.
	/// </summary>
	void OnDoesMagnetSupportNutType(ref int nutType, ref bool supports)
	{
		// If the player is picking up gold nuts, the gold magnet is required
		if(nutType == 2)
			supports = _goldMagnetActive;
		else
			supports = true;
	}
}
