/*
 * Player group categories; Unknown is the zero value, so it is the default.
 */
namespace Runtime.Constants
{
    public enum EPlayerGroupType
    {
        Unknown = 0,
        ForCurrency = 1,
        ForAds = 2,
    }
}
