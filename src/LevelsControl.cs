using System.Collections.Generic;
using NSGameData;
using UnityEngine;

/// <summary>
/// Builds the rooms of the current level from the composite level data and keeps the checkpoint
/// the bottle starts from.
/// </summary>
public class LevelsControl : MonoBehaviour
{
    public enum RoomType
    {
        Undefined,
        Bethroom,
        KidsRoom,
        Garage,
        Gym,
        Kitchen,
        LivingRoom
    }

    [SerializeField] private CompositeLevels compositeLevels;
    // Parent of the built rooms; this object's transform when unset.
    [SerializeField] private Transform roomsRoot;

    private List<CompositeLevel> levels;

    public static LevelsControl Instance { get; private set; }
    public List<LevelDef> Rooms { get; } = new List<LevelDef>();
    public Vector3 LastCheckpoint { get; private set; }
    public int RandomLevelsCount => levels.Count;
    public int RoomCount => GamePresets.ROOM_SEQUENCE.Count * GamePresets.LEVELS_TO_UNLOCK_NEXT_ROOM;

    private void Awake()
    {
        Instance = this;
        levels = CompositeLevelsData.Load();
    }

    /// <summary>
    /// Replaces the rooms with those of the composite level for ProgressLvl (cycling through the
    /// data), each room's spawn point on the previous room's end point.
    /// </summary>
    public void RefreshAll()
    {
        GameData data = GameData.Instance;
        int roomIndex = data.ProgressLvl / GamePresets.LEVELS_TO_UNLOCK_NEXT_ROOM;
        // Set first: the new rooms colour themselves from it.
        data.LastRoomType = roomIndex < GamePresets.ROOM_SEQUENCE.Count ? GamePresets.ROOM_SEQUENCE[roomIndex] : RoomType.Undefined;

        foreach (LevelDef room in Rooms)
        {
            Destroy(room.gameObject);
        }
        Rooms.Clear();

        Transform parent = roomsRoot != null ? roomsRoot : transform;
        foreach (int num in levels[data.ProgressLvl % levels.Count].levelsNums)
        {
            LevelDef room = Instantiate(compositeLevels.prefabs[num], parent);
            if (Rooms.Count > 0)
            {
                room.transform.position += Rooms[Rooms.Count - 1].EndPointPos - room.SpawnPointPos;
            }
            Rooms.Add(room);
        }
        LastCheckpoint = Rooms[0].SpawnPointPos;
    }

    /// <summary>
    /// Restarts the same rooms: re-enabling them resets their props.
    /// </summary>
    public void RefreshLevel()
    {
        foreach (LevelDef room in Rooms)
        {
            room.gameObject.SetActive(false);
            room.gameObject.SetActive(true);
        }
        LastCheckpoint = Rooms[0].SpawnPointPos;
    }

    /// <summary>
    /// Keeps the rooms and moves the checkpoint to the spawn point of the room the bottle reached.
    /// </summary>
    public void ReviveLevel()
    {
        float x = PlayerBottleManager.Instance.transform.position.x;
        LevelDef reached = Rooms.FindLast(r => r.SpawnPointPos.x <= x) ?? Rooms[0];
        LastCheckpoint = reached.SpawnPointPos;
    }
}
