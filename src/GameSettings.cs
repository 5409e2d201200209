/*
 * Holds ten on/off switches, all defaulting to true, that are set in the Unity Inspector and read
 * elsewhere through getter-only properties. Other code reaches them through a static Instance that
 * is assigned in Awake.
 */
using UnityEngine;

public class GameSettings : MonoBehaviour
{
    /// <summary>
    /// Each property only returns its serialized field, and no code in this class writes the fields
    /// after loading.
    /// </summary>
    public bool ReviveEnabled
    {
        get { return reviveEnabled; }
    }

    public bool LevelOverRewardEnabled
    {
        get { return levelOverRewardEnabled; }
    }

    public bool BannerEnabled
    {
        get { return bannerEnabled; }
    }

    public bool InterstitialEnabled
    {
        get { return interstitialEnabled; }
    }

    public bool RewardedEnabled
    {
        get { return rewardedEnabled; }
    }

    public bool VipReminderEnabled
    {
        get { return vipReminderEnabled; }
    }

    public bool NoAdsEnabled
    {
        get { return noAdsEnabled; }
    }

    public bool UserReturnIntersitital
    {
        get { return userReturnIntersitital; }
    }

    public bool VipModeEnabled
    {
        get { return vipModeEnabled; }
    }

    public bool BannerBackEnabled
    {
        get { return bannerBackEnabled; }
    }

    /// <summary>
    /// The true initializers apply only to a newly added component, because values saved in a scene
    /// or prefab replace them when the object loads.
    /// </summary>
    [SerializeField] bool reviveEnabled = true;
    [SerializeField] bool levelOverRewardEnabled = true;
    [SerializeField] bool bannerEnabled = true;
    [SerializeField] bool interstitialEnabled = true;
    [SerializeField] bool rewardedEnabled = true;
    [SerializeField] bool vipReminderEnabled = true;
    [SerializeField] bool noAdsEnabled = true;
    [SerializeField] bool userReturnIntersitital = true;
    [SerializeField] bool vipModeEnabled = true;
    [SerializeField] bool bannerBackEnabled = true;

    /// <summary>
    /// Stays null until a GameSettings runs Awake, and if there are several in a scene, the last
    /// one to wake is kept. Readers should use it in Start or later.
    /// </summary>
    public static GameSettings Instance { get; private set; }

    void Awake()
    {
        Instance = this;
    }
}
