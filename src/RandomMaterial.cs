/*
 * On wake, puts one random material from the list into a single slot of this object's renderer.
 */
using UnityEngine;

public class RandomMaterial : MonoBehaviour
{

    public int _elementNumber;
    public Material[] _materials;

    void Awake()
    {
        Renderer thisRenderer = this.renderer;
        if (null == thisRenderer ||
            null == _materials ||
            _materials.Length == 0 ||
            _elementNumber >= thisRenderer.materials.Length)
        {
            return;
        }

        int randomIdx = Random.Range(0, _materials.Length);
        if (null == _materials[randomIdx])
        {
            return;
        }

        // The materials array is a copy, so it must be edited and then assigned back for the
        // change to take effect.
        Material[] mats = thisRenderer.materials;
        mats[_elementNumber] = _materials[randomIdx];
        thisRenderer.materials = mats;
    }
}
