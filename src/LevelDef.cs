using UnityEngine;

/// <summary>
/// A room prefab: the bottle starts on its spawn point and the next room starts at its end point.
/// </summary>
public class LevelDef : MonoBehaviour
{
    public Transform spawnPoint;
    public Transform endPoint;

    public Vector3 SpawnPointPos => spawnPoint.position;
    public Vector3 EndPointPos => endPoint.position;
}
