/*
 * Pairs each skin material with the option ID that selects it.
 */
using UnityEngine;

public class PlayerSkinDefinitions : MonoBehaviour
{
    [System.Serializable]
    public class Skin
    {
        public Material material;
        public int optionID;
    }
    public Skin[] skins;
}
