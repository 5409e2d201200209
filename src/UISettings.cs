using System.Collections.Generic;
using UnityEngine;

// Настройки ui
[CreateAssetMenu(fileName = "UISettings", menuName = "Create ui settings")]
public class UISettings : ScriptableObject
{
    // ссылка на hud
    public GameObject hudPrefab;

    // ссылка на все экраны ui
    public List<UIData> screensPrefabs;
}

/// <summary>
/// One prefab per screen type. Entries sharing a type are told apart only by lookup code.
/// </summary>
[System.Serializable]
public class UIData
{
    public EUIType screenType;                       // тип экрана
    public GameObject screenPrefab;      // ссылка на префаб этого экрана
}
