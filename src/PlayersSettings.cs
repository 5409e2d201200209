/*
 * Asset that lists player entries, each with a type, a prefab and a group. It answers lookups by
 * type and checks whether every currency-priced entry is unlocked in the saved game data.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "PlayersSettings", menuName = "Create players")]
public class PlayersSettings : ScriptableObject
{
    public List<PlayerData> bottleList;

    public PlayerData GetPlayerData(EPlayerType type)
    {
        // Returns the first entry whose type matches, or null when none does.
        return bottleList.Find(x => x.PlayerType == type);
    }

    public EPlayerGroupType GetPlayerGroupType(EPlayerType type)
    {
        var p = bottleList.Find(x => x.PlayerType == type);
        
        if (p != null) 
        {
            return p.groupType;
        }

        // Unknown is returned when the type has no entry in the list.
        return EPlayerGroupType.Unknown;
    }

    public bool IsAllPaidPlayerUnlocked()
    {
        // With no ForCurrency entries the loop never runs, so the method returns true.
        var curPlayerList = bottleList.FindAll(x => x.groupType == EPlayerGroupType.ForCurrency);
        foreach (var p in curPlayerList)
        {
            if (!NSGameData.GameData.Instance.IsPlayerUnlocked(p.PlayerType)) { return false; }
        }

        return true;
    }
}

[System.Serializable]
public class PlayerData
{
    public EPlayerType PlayerType;
    public GameObject bottlePrefab;
    public EPlayerGroupType groupType;

    public bool isInstagram;
}
