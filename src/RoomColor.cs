/*
 * Serializable room color presets, each giving wall, plintus and floor colors, grouped with
 * textures in RoomColorData.
 */
using UnityEngine;

[System.Serializable]
public class RoomColorData
{
    public RoomColor[] configColors;

    public Texture2D[] configTextures;
}

[System.Serializable]
public class RoomColor
{
    public Color wallColor = Color.blue;
    public Color plintusColor = Color.red;
    public Color floorColor = Color.white;
}
