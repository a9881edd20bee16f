/*
 * On Awake, keeps this GameObject across scene loads and sets the persistence flag of every
 * SpriteText, UIProgressBar and UIButton on it or its active descendants.
 */
using UnityEngine;


public class Persistent : MonoBehaviour
{
    public void Awake( )
    {
        DontDestroyOnLoad( gameObject );
        var spriteTexts = GetComponentsInChildren<SpriteText>();
        foreach( var spriteText in spriteTexts )
        {
            spriteText.Persistent = true;
        }
        var progressBars = GetComponentsInChildren<UIProgressBar>();
        foreach( var progressBar in progressBars )
        {
            progressBar.persistent = true;
        }
        var buttons = GetComponentsInChildren<UIButton>();
        foreach( var button in buttons )
        {
            button.persistent = true;
        }
    }
}
