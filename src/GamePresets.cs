/*
 * Global game constants: ad and VIP settings, screen ratio limit, external page links, room unlock
 * pace and the order of room types. They are mutable static fields, not const, so they can be
 * changed at runtime.
 */
using System.Collections.Generic;
using NSGameData;
using UnityEngine;


public static class GamePresets{
    public static int SHP_ADS_COUNT_FOR_UNLOCK = 2;
    public static string VIP_DEFAULT_PRICE = "0.01￥";
    public static int VIP_LEVEL_UP_REWARD_COEF = 3;
    public static float SCREEN_ASPECT_RATIO_LIMIT = 1.88f;
    public static string INSTAGRAM_URL = "";
    public static string PRIVACY_POLICY_URL = "https://privacy.publisher.example/policy.html";
    public static string SUBSCRIPTION_TERMS_URL = "https://docs.google.com/document/d/DOCUMENT_ID/edit";
    public static int LEVELS_TO_UNLOCK_NEXT_ROOM = 5;
    
    /// <summary>
    /// Room types in play order, from Bethroom to LivingRoom.
    /// </summary>
    public static List<LevelsControl.RoomType> ROOM_SEQUENCE = new List<LevelsControl.RoomType>()
    {
        LevelsControl.RoomType.Bethroom, 
        LevelsControl.RoomType.KidsRoom, 
        LevelsControl.RoomType.Garage, 
        LevelsControl.RoomType.Gym, 
        LevelsControl.RoomType.Kitchen,
        LevelsControl.RoomType.LivingRoom
    };
}
