/*
 * Player types as bottle variants, numbered implicitly in declaration order.
 */
namespace Runtime.Constants
{
    public enum EPlayerType
    {
        /// <summary>
        /// BottleDefault is implicitly 0, so an unset EPlayerType reads as this value.
        /// </summary>
        BottleDefault,
        Bottle1,
        Bottle2,
        Bottle3,
        Bottle4,
        Bottle5,
        Bottle6,
        Bottle7,
        Bottle8,
        Bottle9,
        Bottle10,
        Bottle11,
        Bottle12,
        Bottle13,
        Bottle14,
        Bottle15,
        Bottle16,
        Bottle17,
        Bottle18,
        Bottle19,
        Bottle20,
        Bottle21,
        Bottle22,
        Bottle23,
        Bottle24,
        Bottle25,
        Bottle26,
        /// <summary>
        /// NoneBottle follows Bottle26, so its implicit value is 27.
        /// </summary>
        NoneBottle
    }
}
