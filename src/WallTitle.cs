using UnityEngine;

/// <summary>
/// The game's title on the room's wall, hidden once play starts.
/// </summary>
public class WallTitle : MonoBehaviour
{
    public static WallTitle Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
