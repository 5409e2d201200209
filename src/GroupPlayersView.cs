/*
 * A scroller cell that shows one page of players as a row of tiles, built from a prefab for each
 * entry in the bound GroupPlayersData. While bound, the cell holds the data's onRefresh, so a
 * per-player refresh redraws only the matching tile. Tile clicks go out through onBottleClick.
 */
using System.Collections.Generic;
using UnityEngine;

using EnhancedUI.EnhancedScroller;

public class GroupPlayersView : EnhancedScrollerCellView
{
    [SerializeField]
    private Transform bottlesRoot;
    [SerializeField]
    private Transform bottlesVipRoot;
    [SerializeField]
    private VitrinePlayerItemView bottleItemViewPrefab;
    [SerializeField]
    private VitrinePlayerItemView bottleItemViewEmpPrefab;

    private GroupPlayersData _buyGroupPlayersData;

    private List<VitrinePlayerItemView> bottleItems = new List<VitrinePlayerItemView>();

    public System.Action<PlayerData> onBottleClick;

    public GroupPlayersData BuyGroupPlayersData
    {
        get { return _buyGroupPlayersData; }
    }

    public virtual void UpdateByData(GroupPlayersData data)
    {
        // Unhooks the previous data only if its onRefresh still points here, so a cell that has
        // since taken that data over keeps its hook.
        if(bottleItems != null && _buyGroupPlayersData != null && _buyGroupPlayersData.onRefresh == OnDataRefreshed)
        {
            _buyGroupPlayersData.onRefresh = null;
        }
        _buyGroupPlayersData = data;

        RefreshCellView();
    }

    public override void RefreshCellView()
    {
        if (_buyGroupPlayersData == null)
            return;

        // Assignment replaces any earlier subscriber, so only the most recently bound cell
        // receives refreshes for this data.
        _buyGroupPlayersData.onRefresh = OnDataRefreshed;

        foreach (VitrinePlayerItemView item in bottleItems)
        {
            Destroy(item.gameObject);
        }
        bottleItems.Clear();

        foreach (var haveBottle in _buyGroupPlayersData.BottleDataList)
        {
            VitrinePlayerItemView bottleItem = Instantiate(bottleItemViewPrefab, bottlesRoot, false);
            bottleItem.transform.SetParent(bottlesRoot);
            bottleItem.Init(haveBottle);
            bottleItem.onClick = OnPlayerClick;
            bottleItems.Add(bottleItem);
        }
    }
    private void OnPlayerClick(PlayerData playerData)
    {
        if (onBottleClick != null)
        {
            onBottleClick.Invoke(playerData);
        }
    }

    private void OnDataRefreshed(EPlayerType playerType)
    {
        // Finds the first tile for that type. If this page has none, nothing is redrawn.
        var itemToRefresh = bottleItems.Find(x => x.PlayerData.PlayerType == playerType);
        if (itemToRefresh != null)
        {
            itemToRefresh.UpdateView(false);
        }
    }
}
