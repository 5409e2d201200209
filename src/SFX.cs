/*
 * Gives each game sound its own static method, which asks MasterAudio to play a sound group by its
 * name string and then forget it. Callers get nothing back to track the sound, and a name must
 * match a group set up in MasterAudio for anything to play.
 */
using DarkTonic.MasterAudio;

public static class SFX
{
    internal static void Toaster() => MasterAudio.PlaySoundAndForget("Toaster");

    internal static void LevelDone() => MasterAudio.PlaySoundAndForget("LevelDone");

    internal static void LevelLose() => MasterAudio.PlaySoundAndForget("LevelLose");

    internal static void LightOn() => MasterAudio.PlaySoundAndForget("LightOn");

    internal static void Jump() => MasterAudio.PlaySoundAndForget("Jump");

    /// <summary>
    /// The method and group names differ here (Shelf_2 versus Shelf_02), so renaming the group
    /// means editing this string, not the method.
    /// </summary>
    internal static void Shelf_2() => MasterAudio.PlaySoundAndForget("Shelf_02");

    internal static void Duck() => MasterAudio.PlaySoundAndForget("Duck");

    internal static void Toilet() => MasterAudio.PlaySoundAndForget("Toilet");

    internal static void Skate() => MasterAudio.PlaySoundAndForget("Skateboard");

    internal static void Vacuum() => MasterAudio.PlaySoundAndForget("Vacuum");

    internal static void Anvil() => MasterAudio.PlaySoundAndForget("Anvil");

    internal static void Box() => MasterAudio.PlaySoundAndForget("Box");

    internal static void Creack() => MasterAudio.PlaySoundAndForget("Creack");

    internal static void Cupboard() => MasterAudio.PlaySoundAndForget("Cupboard");

    internal static void Tire() => MasterAudio.PlaySoundAndForget("Tire");

    /// <summary>
    /// Flamingo reuses the Duck group, so changing that group's clips changes both sounds.
    /// </summary>
    internal static void Flamingo() => MasterAudio.PlaySoundAndForget("Duck");

    internal static void Ball() => MasterAudio.PlaySoundAndForget("Ball");

    /// <summary>
    /// Bike plays the Bell group.
    /// </summary>
    internal static void Bike() => MasterAudio.PlaySoundAndForget("Bell");

    internal static void CollectCoin() => MasterAudio.PlaySoundAndForget("Coin");

    internal static void Chopper() => MasterAudio.PlaySoundAndForget("Chopper");

    internal static void SportBike() => MasterAudio.PlaySoundAndForget("SportBike");

    internal static void Car() => MasterAudio.PlaySoundAndForget("Car");

    /// <summary>
    /// The group names from here on are written in lowercase and passed exactly as written.
    /// </summary>
    internal static void Water() => MasterAudio.PlaySoundAndForget("water");

    internal static void Valve() => MasterAudio.PlaySoundAndForget("valve");

    internal static void SandDrop() => MasterAudio.PlaySoundAndForget("sandDrop");

    internal static void PlasticDrop() => MasterAudio.PlaySoundAndForget("plasticDrop");

    /// <summary>
    /// GlassBreak passes the prefixed group name SFX_GlassBreak.
    /// </summary>
    internal static void GlassBreak() => MasterAudio.PlaySoundAndForget("SFX_GlassBreak");
}
