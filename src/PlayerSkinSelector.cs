/*
 * Swaps the renderer's material to the skin whose option ID matches, once at start from the saved
 * skin and again on each SetSkin message.
 */
using UnityEngine;

public class PlayerSkinSelector : MonoBehaviour
{
    public PlayerSkinDefinitions _skinDefinitions; 
    private Renderer _renderer;

    private void Awake()
    {
        _renderer = transform.root.GetComponentInChildren<Renderer>();
    }

    private void OnEnable()
    {
        Messenger<int>.AddListener(gameObject, "SetSkin", OnSetSkin);
    }

    private void OnDisable()
    {
        Messenger<int>.RemoveListener(gameObject, "SetSkin", OnSetSkin);
    }

    private void Start()
    {
        int activeSkin = 0;
        Messenger<int>.BroadcastToAllListeners("GetSkin", ref activeSkin);
        // Zero means no skin was reported, so the renderer keeps its default material.
        if (activeSkin != 0)
        {
            OnSetSkin(ref activeSkin);
        }
    }

    private void OnSetSkin(ref int skinID)
    {
        // An unknown ID matches nothing and leaves the material as it is.
        for (int i = 0; i < _skinDefinitions.skins.Length; ++i)
        {
            if (_skinDefinitions.skins[i].optionID == skinID)
            {
                _renderer.material = _skinDefinitions.skins[i].material;
            }
        }
    }
}
