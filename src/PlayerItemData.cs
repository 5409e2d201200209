using UnityEngine;


/// <summary>
/// New items start blocked until told otherwise.
/// </summary>
public class PlayerItemData
{
    public PlayerData PlayerData { get; set; }

    public bool IsBlocked { get; set; }


    public PlayerItemData()
    {
        IsBlocked = true;
    }
}
