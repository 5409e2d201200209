/*
 * Drives a horizontally snapping EnhancedScroller whose pages are GroupPlayersData groups, each
 * drawn by a GroupPlayersView cell. GroupUpdate rebuilds the pages, reloads the scroller and
 * resets to the first page. A snap then updates the current index, the page dots, the tinted title
 * and onScrolled. currentCellIndsex is shared by the dot display and by the two queries that pick
 * or count not-yet-unlocked players on the visible page. Tile clicks bubble up from each cell
 * through OnPlayerClick to onBottleClick, and PlayerUpdate sends a per-player refresh to every
 * page.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

using EnhancedUI.EnhancedScroller;

public class GroupPlayersPanel : MonoBehaviour, IEnhancedScrollerDelegate
{
    [SerializeField]
    private Image bgBlurImage;

    [SerializeField]
    private Image listTitleImage;
    [SerializeField]
    private Text listTitleText;

    [SerializeField]
    protected EnhancedScroller scroller;
    [SerializeField]
    protected GroupPlayersView itemPrefab;

    [SerializeField]
    private List<Image> scrollPageDots;

    [SerializeField]
    private List<ScrollTitleData> titlesData;

    public EPlayerGroupType CurrentPlayerGroupType = EPlayerGroupType.ForCurrency;

    protected List<GroupPlayersData> curItemsData = new List<GroupPlayersData>();

    private float cellSize = 500.0f;
    private int currentCellIndsex;

    public System.Action<PlayerData> onBottleClick;
    public System.Action<EPlayerGroupType> onScrolled;

    [System.Serializable]
    private class ScrollTitleData
    {
        public EPlayerGroupType PlayerGroupType;
        public Color color;
        public Color textColor;
        public string titleStr;
    }


    private void Awake()
    {
        // Every cell is reported with this width, so the scroller's spacing and snapping follow
        // the prefab's layout rather than the 500 default.
        cellSize = itemPrefab.GetComponent<RectTransform>().rect.width;
    }

    // Start is called before the first frame update
    void Start()
    {
        scroller.Delegate = this;
        scroller.scrollerSnapped += ScrollerSnappedDelegate;
        GropsListUpdate();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public EPlayerType GetRandomPlayerToShow()
    {
        // Candidates are entries on the visible page that GameData does not report as unlocked and
        // that are not Instagram entries.
        var groupData = curItemsData[currentCellIndsex];
        List<PlayerData> notUnlockedPlayerList = new List<PlayerData>();
        foreach (var player in groupData.BottleDataList)
        {
            if (!NSGameData.GameData.Instance.IsPlayerUnlocked(player.PlayerType) && !player.isInstagram)
            {
                notUnlockedPlayerList.Add(player);
            }
        }
        // BottleDefault is the "nothing left" result, and the unlock button checks for it before
        // spending anything.
        if (notUnlockedPlayerList.Count == 0)
        {
            return EPlayerType.BottleDefault;
        }
        // The int overload of Random.Range excludes its upper bound, so with 4 candidates the
        // index is 0 to 3.
        int randomNum = Random.Range(0, notUnlockedPlayerList.Count);

        return notUnlockedPlayerList[randomNum].PlayerType;
    }

    public bool ArePlayersCurrentGroupAvailable()
    {
        var groupData = curItemsData[currentCellIndsex];
        // Only currency pages can be unlocked with gems, so an ads page always reports nothing
        // available.
        if (groupData.PlayerGroupType != EPlayerGroupType.ForCurrency)
            return false;

        int unlockCount = 0;
        foreach (var player in groupData.BottleDataList)
        {
            if (!NSGameData.GameData.Instance.IsPlayerUnlocked(player.PlayerType) && !player.isInstagram)
            {
                unlockCount++;
            }
        }
        return unlockCount > 0;
    }

    public void PlayerUpdate(EPlayerType playerType)
    {
        foreach(var groupData in curItemsData)
        {
            // Each page forwards the request to its bound view, which redraws only the tile whose
            // type matches.
            groupData.Refresh(playerType);
        }
    }

    public void ScrollerSnappedDelegate(EnhancedScroller scroller, int cellIndex, int dataIndex, EnhancedScrollerCellView cellView)
    {
        GroupPlayersView view = cellView as GroupPlayersView;
        CurrentPlayerGroupType = view.BuyGroupPlayersData.PlayerGroupType;

        // Kept in step with the snapped cell so that the dots and the two current-page queries all
        // look at the page now shown.
        currentCellIndsex = cellView.cellIndex;

        GropsListUpdate();
        MenuNameUpdate(view.BuyGroupPlayersData.PlayerGroupType);
        if(onScrolled != null)
        {
            onScrolled.Invoke(view.BuyGroupPlayersData.PlayerGroupType);
        }
    }


    public void GroupUpdate(List<PlayerData> forCurrencyBottleDataList, List<PlayerData> forAdsBottleDataList)
    {
        curItemsData.Clear();

        GroupPlayersData groupPlayersData = new GroupPlayersData();
        groupPlayersData.PlayerGroupType = EPlayerGroupType.ForCurrency;
        // GetRange throws unless the currency list has at least 18 entries. Entries 0 to 8 form
        // page 0 and entries 9 to 17 form page 1, and any entries past 17 are not shown.
        groupPlayersData.BottleDataList = forCurrencyBottleDataList.GetRange(0, 9);
        curItemsData.Add(groupPlayersData);

        groupPlayersData = new GroupPlayersData();
        groupPlayersData.PlayerGroupType = EPlayerGroupType.ForCurrency;
        groupPlayersData.BottleDataList = forCurrencyBottleDataList.GetRange(9, 9);
        curItemsData.Add(groupPlayersData);

        groupPlayersData = new GroupPlayersData();
        groupPlayersData.PlayerGroupType = EPlayerGroupType.ForAds;
        // The ads page takes the whole ads list, with no size limit.
        groupPlayersData.BottleDataList = forAdsBottleDataList;
        curItemsData.Add(groupPlayersData);

        scroller.ReloadData();

        // Resetting the index after ReloadData keeps the dots, title and current-page queries on
        // page 0, matching the ForCurrency state announced below.
        currentCellIndsex = 0;

        GropsListUpdate();
        MenuNameUpdate(EPlayerGroupType.ForCurrency);
        CurrentPlayerGroupType = EPlayerGroupType.ForCurrency;
        if (onScrolled != null)
        {
            onScrolled.Invoke(EPlayerGroupType.ForCurrency);
        }
    }

    private IEnumerator PostBegin()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        scroller.JumpToDataIndex(3, 0.5f, 0.5f, false, EnhancedScroller.TweenType.easeOutSine, 0.5f);
        currentCellIndsex = 3;
        GropsListUpdate();
    }

    private void GropsListUpdate()
    {
        // Dot i is fully opaque only when it matches the current page index, and all others are
        // set to alpha 0.35. With index 1 and three dots, the alphas are 0.35, 1 and 0.35.
        for (int i=0; i<scrollPageDots.Count; i++)
        {
            Color color = scrollPageDots[i].color;
            if (currentCellIndsex == i)
            {
                color.a = 1.0f;
                scrollPageDots[i].color = color;
            }
            else
            {
                color.a = 0.35f;
                scrollPageDots[i].color = color;
            }
        }
    }

    private void MenuNameUpdate(EPlayerGroupType playerGroupType)
    {
        // Find returns null when no entry matches, so titlesData needs an entry for every group
        // type that can be shown, or the lines below throw.
        ScrollTitleData titleData = titlesData.Find(x => x.PlayerGroupType == playerGroupType);
        listTitleImage.color = titleData.color;
        listTitleText.color = titleData.textColor;
        listTitleText.text = LocalizationManager.GetTermTranslation(titleData.titleStr);

        bgBlurImage.color = titleData.color;
    }

    private void OnPlayerClick(PlayerData playerData)
    {
        Debug.Log("[GroupPlayersPanel::OnPlayerClick] " + playerData.PlayerType.ToString() + " " + playerData.groupType.ToString());
        if(onBottleClick != null)
        {
            onBottleClick.Invoke(playerData);
        }
    }

    #region EnhancedScroller Handlers

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        // The scroller may hand back a recycled cell, and UpdateByData rebinds it to this page's
        // data.
        GroupPlayersView cellView = scroller.GetCellView(itemPrefab) as GroupPlayersView;

        cellView.name = "Cell " + dataIndex.ToString();

        // set the cell's data. This causes the cell to refresh itself
        cellView.UpdateByData(curItemsData[dataIndex]);
        cellView.onBottleClick = OnPlayerClick;

        // return the cell to the scroller
        return cellView;
    }
    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return cellSize;
    }
    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        // Three after GroupUpdate: two currency pages and one ads page.
        return curItemsData.Count;
    }

    #endregion
}
