using UnityEngine;

public class ScrollingUV : MonoBehaviour
{
    public Vector2 _Velocity;

    private Material _MeshMaterial;
    private Vector2 _Offset;
    /// <summary>
    /// Awake this instance.
    /// The Awake function is always called before any Start functions.
    /// Don't set other game objects here as they won't be initialized yet. 
    /// Use it for getting or creating references or doing calculations on the instance itself.
    /// </summary>
    void Awake()
    {
        // Renderer.material gives a per-object instance, so scrolling here leaves other objects
        // that share the material unchanged.
        Renderer Rend = this.renderer;
        if (null != Rend)
        {
            _MeshMaterial = Rend.material;
        }
    }

    void OnDestroy()
    {
        // The per-object copy goes with its object.
        if (null != _MeshMaterial)
        {
            Destroy(_MeshMaterial);
        }
    }

    void Update()
    {
        // The offset grows without limit. The texture's wrap mode decides how it repeats.
        _Offset += Time.deltaTime * _Velocity;
        if (null != _MeshMaterial)
        {
            _MeshMaterial.SetTextureOffset("_MainTex", _Offset);
        }
    }
}
