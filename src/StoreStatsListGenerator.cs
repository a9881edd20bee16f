/*
 * Fills a scroll list with fixed rows of player statistics, each a title and a text value. Each
 * rebuild clears the list, asks for the tracked stats through a GetStats broadcast and adds eleven
 * rows in a set order. When no stats come back, the list stays empty. Rebuilds run on a
 * GoodiesReady message, on each enable after Start, and once just after Start.
 */
using UnityEngine;

public class StoreStatsListGenerator : MonoBehaviour {
    
    public GameObject _listEntryPrefab;
    public string _prefabItemTitle = "Item-Title";
    public string _prefabItemDescription = "Item-Description";

    private UIScrollList _scrollList;
    private int _statCount;

    public class Stat
    {
        public int index;
        public SpriteText title;
        public SpriteText description;
    }
    
    bool _started;

    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
        _scrollList = GetComponent<UIScrollList>();
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {
        // _started keeps OnEnable from building before Start, so the first enable leaves the build
        // to the deferred call here.
        _started = true;
        Invoke("OnGoodiesReady", 0.001f);
    }

    /// <summary>
    /// Raises the enable event.
    /// </summary>
    private void OnEnable()
    {
        if(_started) {
            OnGoodiesReady();
        }

        Messenger.AddListener(gameObject, "GoodiesReady", OnGoodiesReady);
    }

    /// <summary>
    /// Raises the disable event.
    /// </summary>
    private void OnDisable()
    {
        Messenger.RemoveListener(gameObject, "GoodiesReady", OnGoodiesReady);
    }

    /// <summary>
    /// Raises the goodies ready event.
    /// </summary>
    private void OnGoodiesReady()
    {
        // The counter restarts with the cleared list, so row indexes run from zero on each
        // rebuild.
        _statCount = 0;
        _scrollList.ClearList(true);
        _scrollList.CalcClippingRect();

        GameModeFlight.TrackedStats stats = null;
        // stats stays null unless some listener fills it.
        Messenger<GameModeFlight.TrackedStats>.BroadcastToAllListeners("GetStats", ref stats);

        if(null != stats)
        {
            CreateNewStat("Total Nuts Grabbed", stats.m_NutsCollected.ToString());

            // Per-type counts index the array by enum value, so the array order must match the
            // enum.
            CreateNewStat("Gold Nuts Grabbed", stats.m_NutsCollectedByType[(int)EUITypes.Gold].ToString());
            CreateNewStat("Fire Nuts Grabbed", stats.m_NutsCollectedByType[(int)EUITypes.Fire].ToString());
            CreateNewStat("Bad Nuts Grabbed", stats.m_NutsCollectedByType[(int)EUITypes.Bad].ToString());
            CreateNewStat("Ice Nuts Grabbed", stats.m_NutsCollectedByType[(int)EUITypes.Ice].ToString());
            
            // Distances are rounded to whole numbers and shown with an m suffix, so 12.6 shows as
            // 13m.
            CreateNewStat("Longest Flight", Mathf.RoundToInt(stats.m_LongestFlight).ToString() + "m");
            CreateNewStat("Total Distance Flown", Mathf.RoundToInt(stats.m_TotalDistanceTraveled).ToString() + "m");

            CreateNewStat("Total Deaths", stats.m_DeathsTotal.ToString());
            CreateNewStat("Deaths By Tree", stats.m_DeathsByTree.ToString());
            CreateNewStat("Deaths By Owl", stats.m_DeathsByOwl.ToString());
            CreateNewStat("Deaths By Dynamite", stats.m_DeathsByDynamite.ToString());
        }
    }

    /// <summary>
    /// Creates the new stat.
    /// </summary>
    /// <param name="title">Title.</param>
    /// <param name="description">Description.</param>
    private void CreateNewStat(string title, string description)
    {
        IUIListObject listItem = _scrollList.CreateItem(_listEntryPrefab);
        Stat stat = new Stat();

        stat.index = _statCount;
        // Title and value text are found by child name; a missing child leaves that text unset,
        // but the row still counts.
        stat.title = GameObjectHelpers.GetComponentInSpecificChild<SpriteText>(listItem.gameObject, _prefabItemTitle);
        stat.description = GameObjectHelpers.GetComponentInSpecificChild<SpriteText>(listItem.gameObject, _prefabItemDescription);

        if (null != stat.title)
        {
            stat.title.Text = title;
        }
        if (null != stat.description)
        {
            stat.description.Text = description;
        }
        ++_statCount;
    }



}
