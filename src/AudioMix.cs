using UnityEngine;

/// <summary>
/// A named mix setting (its object's name) that the AudioMixer applies while it is active.
/// </summary>
public class AudioMix : MonoBehaviour
{
}
