using UnityEngine;
using static Example.Build;

namespace Example
{
    /// <summary>Room props placed where the bottle meets them.</summary>
    public static class Props
    {
        public static void Place(Transform room, int index)
        {
        }
    }
}
