/*
 * Gathers game-state values for level start, level end, skin unlocks, purchases and video-ad
 * events, writes each to the Unity console, and packs the same values into two dictionaries per
 * event, one string-valued and one object-valued with identical keys. LevelStart stores the scene
 * clock in a shared static field. LevelFinish and LevelFailed both go through LevelResult, which
 * subtracts that stored value to get the level duration, so LevelStart has to be called first for
 * each level.
 */
using System.Collections.Generic;
using NSGameData;

using UnityEngine;
public class AppAnalytics
{


    public enum AdType
    {
        rewarded,
        interstitial,
        banner
    }

    private string lastPlacement;

    /// <summary>
    /// Scene time saved by LevelStart; it stays 0 until LevelStart first runs, so a result logged
    /// before that measures time from scene load.
    /// </summary>
    private static float startTime;

    /// <summary>
    /// Unity invokes this once by itself at startup, after the first scene loads, since the
    /// attribute uses its default load type.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    public static void Initialize()
    {
        Debug.Log("Init App Analytics");
    }

    public static void LevelStart()
    {
        // Room type and its progress are read from GameData at call time, so they describe
        // whatever room is current when the level begins.
        LevelsControl.RoomType roomType = GameData.Instance.LastRoomType;
        int roomLevel = GameData.Instance.GetRoomProgress(roomType);
        int progressLevel = GameData.Instance.ProgressLvl;

       Debug.LogFormat("<color=purple>[AppAnalytics::LevelStart]</color> {0} {1}", roomType, roomLevel);

        {
            var eventParameters = new Dictionary<string, string>();
            eventParameters.Add("roomType", roomType.ToString());
            eventParameters.Add("level", roomLevel.ToString());
            eventParameters.Add("progressLevel", progressLevel.ToString());

            var eventParametersAppMetrica = new Dictionary<string, object>();
            eventParametersAppMetrica.Add("roomType", roomType.ToString());
            eventParametersAppMetrica.Add("level", roomLevel.ToString());
            eventParametersAppMetrica.Add("progressLevel", progressLevel.ToString());
            
        }

        // Time.timeSinceLevelLoad resets on every scene load, so the duration in LevelResult only
        // means something if no scene loads between this call and the result.
        startTime = Time.timeSinceLevelLoad;
    }

    public static void LevelFinish()
    {
        LevelResult();
    }

    private static void LogFacebookAchievement(int levelId)
    {
    }

    private static void LogFacebookEvent(string logEvent)
    {
        
        Debug.Log("LogFacebookEvent: " + logEvent);
    }

    public static void LevelFailed()
    {
        LevelResult(false);
    }

    /// <summary>
    /// Shared by LevelFinish (win true) and LevelFailed (win false); the result key holds
    /// bool.ToString, that is "True" or "False".
    /// </summary>
    private static void LevelResult(bool win = true)
    {
        // Seconds since LevelStart, for example 42.5 - 10.0 = 32.5.
        float levelTime = Time.timeSinceLevelLoad - startTime;
        LevelsControl.RoomType roomType = GameData.Instance.LastRoomType;
        int roomLevel = GameData.Instance.GetRoomProgress(roomType);
        int progressLevel = GameData.Instance.ProgressLvl;

        // Normalized progress is scaled to a percent and truncated by the int cast, so 0.456
        // becomes 45 and 0.999 becomes 99; UIController.Instance has to exist when the level ends.
        int progress = (int)(UIController.Instance.ProgressChecker.CurrentProgressNormalized*100);

        Debug.LogFormat("<color=purple>[AppAnalytics::LevelFinish]</color> {0}: {1} {2} {3}%",
            win, roomType, roomLevel, progress.ToString());

        {
            // Every Add here uses a distinct literal key, so no duplicate-key exception arises;
            // both dictionaries end up with the same keys and string values.
            var eventParameters = new Dictionary<string, string>();
            eventParameters.Add("result", win.ToString());
            eventParameters.Add("time", levelTime.ToString());
            eventParameters.Add("skin_name", GameData.Instance.CurrentPlayer.ToString());

            eventParameters.Add("roomType", roomType.ToString());
            eventParameters.Add("level", roomLevel.ToString());
            eventParameters.Add("progressLevel", progressLevel.ToString());
            eventParameters.Add("progress", progress.ToString());

            var eventParametersAppMetrica = new Dictionary<string, object>();
            eventParametersAppMetrica.Add("result", win.ToString());
            eventParametersAppMetrica.Add("time", levelTime.ToString());
            eventParametersAppMetrica.Add("skin_name", GameData.Instance.CurrentPlayer.ToString());

            eventParametersAppMetrica.Add("roomType", roomType.ToString());
            eventParametersAppMetrica.Add("level", roomLevel.ToString());
            eventParametersAppMetrica.Add("progressLevel", progressLevel.ToString());
            eventParametersAppMetrica.Add("progress", progress.ToString());
        }
    }

    public static void LogSkinUnlock(string skin_name, string skin_type)
    {
        Debug.LogFormat("<color=purple>[AppAnalytics::SkinUnlock]</color> {0}: {1} ", skin_name, skin_type);
        {
            var eventParameters = new Dictionary<string, string>();
            eventParameters.Add("skin_name", skin_name);
            eventParameters.Add("skin_type", skin_type);

            var eventParametersAppMetrica = new Dictionary<string, object>();
            eventParametersAppMetrica.Add("skin_name", skin_name);
            eventParametersAppMetrica.Add("skin_type", skin_type);
            
        }
    }

    /// <summary>
    /// Price arrives already as a string and is stored unchanged; null arguments are accepted as
    /// dictionary values, since only the keys must be non-null and those are literals.
    /// </summary>
    internal static void LogPaymentSucced(string inapp_id, string currency, string price, string inapp_type)
    {
        Debug.LogFormat("<color=purple>[AppAnalytics::LogPaymentSucced]</color> {0}: {1} {2} {3}",
            inapp_id, currency, price, inapp_type);
        {
            var eventParameters = new Dictionary<string, string>();
            eventParameters.Add("inapp_id", inapp_id);
            eventParameters.Add("currency", currency);
            eventParameters.Add("price", price);

            eventParameters.Add("inapp_type", inapp_type);
            

            var eventParametersAppMetrica = new Dictionary<string, object>();
            eventParametersAppMetrica.Add("inapp_id", inapp_id);
            eventParametersAppMetrica.Add("currency", currency);
            eventParametersAppMetrica.Add("price", price);

            eventParametersAppMetrica.Add("inapp_type", inapp_type);
            
            
        }
    }

    /// <summary>
    /// The three video-ad methods build the same four keys and log at error severity; placement and
    /// result are dereferenced by ToString, so passing null for either throws a
    /// NullReferenceException.
    /// </summary>
    public static void VideoAdsAvailable(AdType ad_type, string placement, string result)
    {
        Debug.LogErrorFormat("[AppAnalytics::VideoAdsAvailable] {0}: {1} {2}", ad_type, placement, result);
        {
            var eventParametersAppMetrica = new Dictionary<string, object>();
            eventParametersAppMetrica.Add("ad_type", ad_type.ToString());
            
            eventParametersAppMetrica.Add("placement", placement.ToString());
            eventParametersAppMetrica.Add("result", result.ToString());
            // Connection is "True" for any reachability other than NotReachable, so carrier data
            // and Wi-Fi both count as connected.
            eventParametersAppMetrica.Add("connection", (Application.internetReachability != NetworkReachability.NotReachable).ToString());
            

        }
    }
    
    public static void VideoAdsStarted(AdType ad_type, string placement, string result)
    {
        Debug.LogErrorFormat("[AppAnalytics::VideoAdsStarted]{0}: {1} {2}", ad_type, placement, result);
        {
            var eventParametersAppMetrica = new Dictionary<string, object>();
            eventParametersAppMetrica.Add("ad_type", ad_type.ToString());
            
            eventParametersAppMetrica.Add("placement", placement.ToString());
            eventParametersAppMetrica.Add("result", result.ToString());
            eventParametersAppMetrica.Add("connection", (Application.internetReachability != NetworkReachability.NotReachable).ToString());
            

        }
    }
    
    public static void VideoAdsWatch(AdType ad_type, string placement, string result)
    {
        Debug.LogErrorFormat("[AppAnalytics::VideoAdsWatch] {0}: {1} {2}", ad_type, placement, result);
        {
            var eventParametersAppMetrica = new Dictionary<string, object>();
            eventParametersAppMetrica.Add("ad_type", ad_type.ToString());
            
            eventParametersAppMetrica.Add("placement", placement.ToString());
            eventParametersAppMetrica.Add("result", result.ToString());
            eventParametersAppMetrica.Add("connection", (Application.internetReachability != NetworkReachability.NotReachable).ToString());
           
        }
    }
}
