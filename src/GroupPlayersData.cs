/*
 * Holds one scroller page of player entries with its group type, and passes a per-player refresh
 * request to whichever view currently holds onRefresh, doing nothing if none does.
 */
using System.Collections.Generic;
using UnityEngine;

public class GroupPlayersData 
{
    public EPlayerGroupType PlayerGroupType;

    public List<PlayerData> BottleDataList { get; set; }

    public System.Action<EPlayerType> onRefresh;

    public GroupPlayersData()
    {

    }
    public void Refresh(EPlayerType playerType)
    {
        if (onRefresh != null && onRefresh.GetInvocationList().Length > 0)
        {
            onRefresh.Invoke(playerType);
        }
    }
}
