using UnityEngine;

/// <summary>
/// Sits on the player. ActivateHelmet puts the helmet on; the first tree, owl or dynamite that asks
/// for it is broken through and uses the helmet up.
/// </summary>
public class HelmetPowerupListener : MonoBehaviour
{
	public BasicEffect _helmetUseEffect;

	private bool _activated = false;

	void OnEnable()
	{
		Messenger.AddListener(this.gameObject, "ActivateHelmet", OnActivateHelmet);
		Messenger<bool>.AddListener(this.gameObject, "IsHelmetActive", OnIsHelmetActive);
		Messenger<bool>.AddListener(this.gameObject, "CheckHelmet", OnCheckHelmet);
		Messenger<bool>.AddListener(this.gameObject, "CheckHelmetOwl", OnCheckHelmet);
		Messenger<bool>.AddListener(this.gameObject, "CheckHelmetDynamite", OnCheckHelmet);
	}

	void OnDisable()
	{
		Messenger.RemoveListener(this.gameObject, "ActivateHelmet", OnActivateHelmet);
		Messenger<bool>.RemoveListener(this.gameObject, "IsHelmetActive", OnIsHelmetActive);
		Messenger<bool>.RemoveListener(this.gameObject, "CheckHelmet", OnCheckHelmet);
		Messenger<bool>.RemoveListener(this.gameObject, "CheckHelmetOwl", OnCheckHelmet);
		Messenger<bool>.RemoveListener(this.gameObject, "CheckHelmetDynamite", OnCheckHelmet);
	}

	void OnActivateHelmet()
	{
		if(_activated)
			return;

		_activated = true;

		if(null != _helmetUseEffect)
		{
			BasicEffect.PlayEffect(this.gameObject, _helmetUseEffect);
		}
	}

	void OnIsHelmetActive(ref bool active)
	{
		if(_activated)
			active = true;
	}

	void OnCheckHelmet(ref bool breakThrough)
	{
		// One hit uses the helmet up
		if(!_activated)
			return;

		_activated = false;
		breakThrough = true;
	}
}
