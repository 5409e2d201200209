/*
 * Turns travelled distance into level progress from 0 to 1. Init must run first to fix the
 * required distance, which UpdateProgress divides by and clamps, so 50 of 200 gives 0.25.
 */
using UnityEngine;

public class ProgressChecker
{
    public int CurrentLevel;   
    public float CurrentProgressNormalized;
    public float DistanceRequired; 
    public void Init()
    {
        CurrentLevel = NSGameData.GameData.Instance.ProgressLvl;

        var startDef = LevelsControl.Instance.Rooms[1];
        var endDef = LevelsControl.Instance.Rooms[LevelsControl.Instance.Rooms.Count -2];

        DistanceRequired = endDef.EndPointPos.x - startDef.SpawnPointPos.x;

        CurrentProgressNormalized = 0;

    }

    public void UpdateProgress(float distanceNow)
    {
        CurrentProgressNormalized = Mathf.Clamp01(distanceNow/DistanceRequired);
    }  

}
