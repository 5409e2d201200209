/*
 * Colors and textures a room's wall, floor and plinth from StateGameManager.levelColors, chosen by
 * the saved room type and level. Instances share static state: a room with a custom wall material
 * sets an override that makes other rooms hide their renderers until the override is cleared on
 * disable or destroy. Static chroma flags hide the wall, the floor or both. The same method can
 * also spawn one lava floor per bonus roll. OnValidate sizes and places the room in the editor
 * when a custom material is used.
 */
using NSGameData;
using UnityEngine;

public class RoomColorizer : MonoBehaviour
{
    [SerializeField]
    private Renderer wallRender;
    [SerializeField]
    private Renderer floorRender;
    [SerializeField]
    private Renderer plintusRender;
    private StateGameManager manager;
    [SerializeField]
    private Material customMaterial;
    [SerializeField]
    private Color plintusColor;
    [SerializeField]
    private Color floorColor;
    /// <summary>
    /// Static flags are shared by every instance, not kept per room.
    /// </summary>
    private static bool overrideWallpaper;
    private static Material overrideMaterial;
    [SerializeField]
    private LevelDef levelDef;

    [SerializeField]
    private GameObject lavaFloorGameObject;
    public static bool ChromaFloor;
    public static bool ChromaWall;
    public static bool ChromaKey;

    private float estimatedScale = 1f;

    /// <summary>
    /// The manager is set only here, so SetRoomCols does nothing in the first OnEnable, which runs
    /// before Start.
    /// </summary>
    private void Start()
    {
        manager = StateGameManager.Instance;
        if (customMaterial != null)
        {
            overrideWallpaper = false;
        }

        if(ChromaWall || ChromaKey) {
            wallRender.enabled = false;
            plintusRender.enabled = false;
        }
        if(ChromaFloor || ChromaKey) {
            floorRender.enabled = false;
        }
        SetRoomCols();
    }

    public void OnEnable()
    {
        SetRoomCols();
    }

    public void SetRoomCols()
    {
        if (manager == null)
        {
            return;
        }

        // Maps each room type to an index into levelColors: Bethroom 0, KidsRoom 1, Garage 2,
        // Kitchen 3, Gym 4, LivingRoom 5. Undefined and any other type use 0.
        int roomNumber = 0;
        if (GameData.Instance.LastRoomType == LevelsControl.RoomType.Bethroom )
        {
            roomNumber = 0;
        }
        else if (GameData.Instance.LastRoomType == LevelsControl.RoomType.KidsRoom)
        {
            roomNumber = 1;
        }
        else if (GameData.Instance.LastRoomType == LevelsControl.RoomType.Garage)
        {
            roomNumber = 2;
        }
        else if (GameData.Instance.LastRoomType == LevelsControl.RoomType.Kitchen)
        {
            roomNumber = 3;
        }
        else if (GameData.Instance.LastRoomType == LevelsControl.RoomType.Gym)
        {
            roomNumber = 4;
        }
        else if (GameData.Instance.LastRoomType == LevelsControl.RoomType.LivingRoom)
        {
            roomNumber = 5;
        }
        else if (GameData.Instance.LastRoomType == LevelsControl.RoomType.Undefined)
        {
            roomNumber = 0;
        }

        int levelIndex = GameData.Instance.ProgressLvl;
        RoomColor[] colors = manager.levelColors[roomNumber].configColors;
        Texture2D[] textures = manager.levelColors[0].configTextures;
        // The level wraps over the palette: level 7 with 5 colors uses index 2.
        RoomColor roomColor = colors[levelIndex % colors.Length];
        Texture2D texture = textures[levelIndex % textures.Length];

        // The custom material branch sets the override, so the final block below is skipped and
        // the floor and plinth keep their serialized colors.
        if (customMaterial != null)
        {
            wallRender.material = customMaterial;
            overrideWallpaper = true;
            overrideMaterial = customMaterial;
            floorRender.material.color = floorColor;
            plintusRender.material.color = plintusColor;
        }
        else if (overrideWallpaper && overrideMaterial != null)
        {
            // Another room holds the override, so this one hides all its renderers.
            wallRender.enabled = false;
            floorRender.enabled = false;
            plintusRender.enabled = false;
        }
        else
        {
            // Shows again what an override hid, except what the chroma flags hide.
            wallRender.enabled = plintusRender.enabled = !(ChromaWall || ChromaKey);
            floorRender.enabled = !(ChromaFloor || ChromaKey);
            wallRender.material.SetColor("_MainColor", roomColor.wallColor);
            wallRender.material.mainTexture = texture;
            if (levelDef == null)
            {
                levelDef = GetComponentInParent<LevelDef>();
            }
            // The texture repeats twice per unit of endPoint x; an endpoint at 30 gives 60
            // horizontal repeats and 3.5 vertical.
            var estimatedRooomLength = levelDef.endPoint.localPosition.x * 2;
            wallRender.material.mainTextureScale = new Vector2(estimatedRooomLength, 3.5f);
        }

        // LavaPlaced limits placement to one lava floor until BonusLevels resets it.
        if(BonusLevels.IsLava && lavaFloorGameObject != null && !BonusLevels.LavaPlaced) {
            BonusLevels.LavaPlaced = true;
            GameObject go = Instantiate(lavaFloorGameObject, gameObject.transform);
            // Places the lava 70 units right when progress is past the room count, otherwise 70
            // units left.
            if (GameData.Instance.progressLvl > LevelsControl.Instance.RoomCount)
            {
                go.transform.position = gameObject.transform.position + Vector3.right * 70;
            }
            else
            {
                go.transform.position = gameObject.transform.position + Vector3.left * 70;
            }
        }

        if (!overrideWallpaper)
        {
            floorRender.material.color = roomColor.floorColor;
            if (plintusRender != null)
            {
                plintusRender.material.color = roomColor.plintusColor;
            }else if(InitPlintusRenderer())
            {
                plintusRender.material.color = roomColor.plintusColor;
            }
        }
    }

    private void OnValidate()
    {
        InitPlintusRenderer();
        if (levelDef == null)
        {
            levelDef = GetComponentInParent<LevelDef>();
        }

        if (customMaterial != null)
        {
            wallRender.sharedMaterial = customMaterial;
            if (levelDef != null)
            {
                // An endpoint at 40 gives a scale of 1.5, so the room is stretched to 3 on x.
                estimatedScale = 1 + 20 / levelDef.endPoint.localPosition.x;
            }
            gameObject.transform.localScale = new Vector3(estimatedScale * 2, 1, 1);
            gameObject.transform.localPosition = Vector3.left * 10;
        }
        else
        {
            gameObject.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Falls back to the first Renderer found on this object or its children. It returns whether a
    /// plinth renderer is now set.
    /// </summary>
    bool InitPlintusRenderer()
    {
        if (plintusRender == null)
        {
            plintusRender = GetComponentInChildren<Renderer>();
        }
        return plintusRender != null;
    }

    private void OnDestroy()
    {
        if (customMaterial != null)
        {
            overrideWallpaper = false;
        }
    }

    /// <summary>
    /// Only the instance that owns a custom material clears the shared override.
    /// </summary>
    private void OnDisable()
    {
        if (customMaterial != null)
        {
            overrideWallpaper = false;
        }
    }
}
