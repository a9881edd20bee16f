/*
 * Preloads the UI scenes additively when the level starts, logs a start-level metrics event, and
 * tracks which extras are active. Awake starts PreloadScenes, which starts CheckLoad with
 * asynchronous loading. CheckLoad loads the UI scene, then loads the goodies scene unless a
 * singleton record says it is already loaded. It then frees unused assets and only after that
 * broadcasts GoodiesReady. Other code activates extras and queries them through messages bound to
 * this object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameManager : MonoBehaviour
{
    public string m_UIScene;
    public string m_UIGoodiesScene = "Shop-UI";

    /// <summary>
    /// Activated extra ids. Because this is a set, activating the same id twice has no further
    /// effect.
    /// </summary>
    private HashSet<int> m_Extras = new HashSet<int>();
    /// <summary>
    /// Holds whichever asynchronous operation is currently being awaited, reused for each load in
    /// turn.
    /// </summary>
    private AsyncOperation m_BGLoad;

    private void Awake()
    {
        StartCoroutine(PreloadScenes());

        // Metrics start
        Dictionary<string,string> Params=new Dictionary<string, string>();
        MetricsInterface.logEventWithParameters("StartLevel", Params);
    }

    public void OnEnable()
    {
        Messenger<int>.AddListener(gameObject, "ActivateExtra", OnActivateExtra);
        Messenger<int, bool>.AddListener(gameObject, "HasExtra", OnHasExtra);
    }

    public void OnDisable()
    {
        Messenger<int>.RemoveListener(gameObject, "ActivateExtra", OnActivateExtra);
        Messenger<int, bool>.RemoveListener(gameObject, "HasExtra", OnHasExtra);
    }

    public void OnActivateExtra(ref int Extra)
    {
        m_Extras.Add(Extra);
    }

    public void OnHasExtra(ref int Extra, ref bool Activated)
    {
        // Writes the answer into the ref argument: true only if the id was activated earlier.
        Activated = m_Extras.Contains(Extra);
    }

    IEnumerator PreloadScenes()
    {
        bool AsyncLoad = true;
        if (false == AsyncLoad)
        {
            Application.LoadLevelAdditive(m_UIScene);
            yield return 0;
            GameObject LoadingObj = GameObject.Find("Panel-Loading");
            if (null != LoadingObj)
            {
                UIPanel WaitingPanel = LoadingObj.GetComponent<UIPanel>();
                WaitingPanel.AddTempTransitionDelegate(LoadSceneDelegate);
                WaitingPanel.BringIn();
            }
            else
            {
                StartCoroutine(CheckLoad(false));
            }
        }
        else
        {
            StartCoroutine(CheckLoad(true));
            yield return 0;
        }

        yield break;
    }

    IEnumerator CheckLoad(bool AsyncLoad)
    {
        // Decided once at the start, so the goodies scene is skipped when its name is already
        // recorded as loaded.
        bool LoadGoodies = !MakeSingleton._LoadedSingletons.Contains(m_UIGoodiesScene);

        if (AsyncLoad)
        {
            m_BGLoad = Application.LoadLevelAdditiveAsync(m_UIScene);
            while (!m_BGLoad.isDone)
            {
                // Polls four times a second instead of every frame until the load completes.
                yield return new WaitForSeconds(0.25f);
            }
        }
        else if (LoadGoodies)
        {
            Application.LoadLevelAdditive(m_UIGoodiesScene);
        }

        if (AsyncLoad && LoadGoodies)
        {
            m_BGLoad = Application.LoadLevelAdditiveAsync(m_UIGoodiesScene);
            while (!m_BGLoad.isDone)
            {
                yield return new WaitForSeconds(0.25f);
            }
        }

        yield return 0;

        if (false == AsyncLoad)
        {
            GameObject LoadingObj = GameObject.Find("Panel-Loading");
            if (null != LoadingObj)
            {
                UIPanel WaitingPanel = LoadingObj.GetComponent<UIPanel>();
                WaitingPanel.Dismiss();
            }
        }

        // Runs after the loads finish, and GoodiesReady waits for this to complete too.
        m_BGLoad = Resources.UnloadUnusedAssets();
        while (!m_BGLoad.isDone)
        {
            yield return new WaitForSeconds(0.25f);
        }

        Messenger.BroadcastToAllListeners("GoodiesReady");

        yield break;
    }

    public void LoadSceneDelegate(UIPanelBase panel, EZTransition trans)
    {
        StartCoroutine(CheckLoad(false));
    }	
}
