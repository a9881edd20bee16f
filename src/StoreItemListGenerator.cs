/*
 * Fills a scroll list with one store entry per configured icon whose option exists and is
 * available, in icon list order. Options come from a GetAllOptions broadcast. Each entry gets its
 * option ID set on its goodies component, a copy of the matching icon prefab under its icon
 * holder, and an UpdateItem broadcast to refresh its state. The list rebuilds on an OptionsLoaded
 * message, and on enable until options have loaded once. After that, enabling only recomputes
 * clipping and scrolls to the top.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class StoreItemListGenerator : MonoBehaviour {
    
    public GameObject _listEntryPrefab;

    private UIScrollList _scrollList;
    private int _itemCount;
    private bool _initialized;

    [System.Serializable]
    public class Icon
    {
        public GameObject prefab;
        public int optionID;
    }
    public Icon[] _icons;
    
    public class Item
    {
        public int index;
        public int optionID;
        public Transform iconHolder;
        public GoodiesItem goody;
        public GameObject icon;
    }
    public string _listType = "coins";
    public string _prefabNutIcon = "Nut-Icon";
    public string _prefabItemIconHolder = "Item-Icon-Holder";
    /// <summary>
    /// Maps each created list object to its entry data; it is cleared along with the list on every
    /// rebuild.
    /// </summary>
    private Dictionary<IUIListObject, Item> _items = new Dictionary<IUIListObject, Item>();

    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
        _scrollList = GetComponent<UIScrollList>();
    }

    /// <summary>
    /// Raises the enable event.
    /// </summary>
    private void OnEnable()
    {
        if (false == _initialized)
        {
            // Invoke defers the call out of OnEnable, so other objects can finish enabling before
            // options are requested.
            Invoke("OnOptionsLoaded", 0.001f);
        }
        else
        {
            Invoke("UpdateClipping", 0.001f);
        }
        
        Messenger.AddListener(gameObject, "OptionsLoaded", OnOptionsLoaded);
    }

    /// <summary>
    /// Raises the disable event.
    /// </summary>
    private void OnDisable()
    {
        Messenger.RemoveListener(gameObject, "OptionsLoaded", OnOptionsLoaded);
    }

    /// <summary>
    /// Updates the clipping.
    /// </summary>
    private void UpdateClipping()
    {
        _scrollList.CalcClippingRect();
        _scrollList.ScrollListTo(0f);
    }

    private void OnOptionsLoaded()
    {
        _items.Clear();
        _itemCount = 0;
        _scrollList.ClearList(true);
        _scrollList.clipWhenMoving = true;
        _scrollList.CalcClippingRect();

        Dictionary<int, PlayerOptionParser.Option> optionList = null;

        Messenger<Dictionary<int, PlayerOptionParser.Option>>.BroadcastToAllListeners("GetAllOptions", ref optionList);
        // _initialized turns on only when at least one option came back, so an empty or missing
        // result makes the next enable rebuild again.
        if (null != optionList)
        {
            if (optionList.Count > 0)
            {
                _initialized = true;
            }
            for (int i = 0; i < _icons.Length; ++i)
            {
                PlayerOptionParser.Option curOption;
                // Icons drive the list: options without an icon are left out, and an icon without
                // an option only logs a warning.
                if (optionList.TryGetValue(_icons[i].optionID, out curOption))
                {
                    if (!curOption.Available)
                    {
                        continue;
                    }
                    CreateNewItem(curOption.OptionID, curOption.Title, curOption.Description, curOption.Cost, curOption.CostBang);
                    //update goody state
                    Messenger<int>.BroadcastToAllListeners("UpdateItem", ref curOption.OptionID);
                }
                else
                {
                    Debug.LogWarning("Have icon for option (" + _icons[i].optionID + ") but no such option exists!");
                }
            }
        }
    }

    private void CreateNewItem(int optionID, string title, string description, int costMoney, int costNuts)
    {
        IUIListObject listItem = _scrollList.CreateItem(_listEntryPrefab);
        Item item = new Item();
        item.index = _itemCount;
        item.optionID = optionID;
        // The icon holder is found by child name; without it, no icon is created for the entry.
        item.iconHolder = GameObjectHelpers.GetComponentInSpecificChild<Transform>(listItem.gameObject, _prefabItemIconHolder);
        item.goody = listItem.gameObject.GetComponent<GoodiesItem>();
        item.icon = null;
        bool modifiedContainer = false;

        if (null != item.goody)
        {
            item.goody.m_OptionID = optionID;
        }

        // see if we can match and instance an icon to go in the holder
        if (null != item.iconHolder)
        {
            GameObject prefab = null;
            for (int i = 0; i < _icons.Length; ++i)
            {
                if (_icons[i].optionID == optionID)
                {
                    prefab = _icons[i].prefab;
                    break;
                }
            }

            if (null != prefab)
            {
                // The icon is placed at the holder's pose and then parented, so it keeps that
                // world position under the holder.
                item.icon = Instantiate(prefab, item.iconHolder.position, item.iconHolder.rotation) as GameObject;
                item.icon.transform.parent = item.iconHolder;
                modifiedContainer = true;
            }
        }

        if (modifiedContainer)
        {
            // scan children, because we moved items around into it    
            UIListItemContainer container = listItem.gameObject.GetComponent<UIListItemContainer>();
            if (null != container)
            {
                container.ScanChildren();
            }
        }

        // Add throws if the list hands back an object already in the map; the map was cleared at
        // the start of the rebuild.
        _items.Add(listItem, item);
        ++_itemCount;
    }



}
