/*
 * Holds public static strings: an app id, ad position ids for banner, interstitial, reward video,
 * native express and splash ads, and a log tag.
 */
using UnityEngine;
using UnityEngine.UI;
using GDTSDKGenaral;

public class Constants
{
    public static string appid = "YOUR_APP_ID";
    public static string bannerPosId = "YOUR_BANNER_POS_ID";
    public static string intersititialNoVideoPosId = "YOUR_INTERSTITIAL_POS_ID";
    public static string intersititialVideoPosId = "YOUR_INTERSTITIAL_POS_ID";
    public static string intersititialFullScreenVideoPosId = "YOUR_INTERSTITIAL_POS_ID";
    public static string rewardVideoPosId = "YOUR_REWARD_VIDEO_POS_ID";
    public static string nativeExpressPosId= "YOUR_NATIVE_EXPRESS_POS_ID";
    public static string nativeExpressVideoPosId = "YOUR_NATIVE_EXPRESS_VIDEO_POS_ID";
    public static string splashPosId= "YOUR_SPLASH_POS_ID";
    public static string splashVideoPosId = "YOUR_SPLASH_VIDEO_POS_ID";
    /// <summary>
    /// Like every field here, this is static and not readonly, so any assignment changes the value
    /// for all readers.
    /// </summary>
    public static string tagForLog = "GDT_UNITY_LOG";
}
