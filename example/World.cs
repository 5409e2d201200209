/*
 * Assembles the whole game scene in code and returns its root. A Prefabs child holds the
 * templates: skin models, the shattered bottle, rooms and the screen prefabs. The root also gets a
 * Zenject scene context and installer, the manager components, the player bottle, the cameras and
 * the UI from Screens.Canvas. Shared objects are threaded through the helpers: the PlayersSettings
 * from Players goes to the bottle and the screens, and GameController, StateGameManager and
 * LevelsControl are linked once the bottle exists. Audio clips, textures and settings objects are
 * created empty in memory.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using static Example.Build;

namespace Example
{
    /// <summary>
    /// The game's scene as the scene file would hold it: managers, bottle, cameras, rooms and the
    /// settings assets. Screens come from Screens.cs.
    /// </summary>
    public static class World
    {
        /// <summary>One tap's jump on flat ground: vx 2.615 over the flight time 2 * 11.138 / 25.082, as the fixed steps land it.</summary>
        public const float Step = 2.3f;

        public static GameObject Build(string root = "Scene")
        {
            var scene = Go(root, null);
            // Components added under an inactive root get no Awake or OnEnable until the caller
            // activates it, so every field below is set before any component code runs.
            scene.SetActive(false);
            var prefabs = Go("Prefabs", scene.transform);
            // Prefabs stays inactive even when the root is activated, so its templates never run.
            prefabs.SetActive(false);

            // Made first because Bottle and Screens.Canvas both need it.
            var players = Players(prefabs.transform);
            Go("SceneContext", scene.transform).Add<SceneContext>().Installers.Add(Go("Installer", scene.transform).Add<GameInstaller>());

            var managers = Go("Managers", scene.transform);
            var settings = managers.Add<GameSettings>();
            managers.Add<RemoteSettingsProvider>();
            managers.Add<RewardVideoAds>();
            managers.Add<AdsController>();
            managers.Add<IAPManager>();
            managers.Add<InterstititaVideoAd>();
            managers.Add<InterstititalNoVideoAd>();
            managers.Add<Timer>().Set("selebrates", new List<int> { 1, 121, 274, 275, 276 });
            // These three are kept in locals so they can be linked to the bottle and to each other
            // after Bottle runs.
            var game = managers.Add<GameController>();
            var state = managers.Add<StateGameManager>();
            var levels = managers.Add<LevelsControl>();
            managers.Add<Silencer>();
            managers.Add<DarkTonic.MasterAudio.MasterAudio>();

            var bottle = Bottle(scene.transform, prefabs.transform, players);
            game.Set("_playerBottle", bottle).Set("_levels", levels);
            state.Set("gamePlay", game).Set("_playerBottle", bottle).Set("_levels", levels)
                .Set("lightLagFix", new ShaderVariantCollection())
                .Set("loudspeakerSounds", new[] { Clip("Loudspeaker_01"), Clip("Loudspeaker_02") });
            // levelColors is a public field, so it is assigned directly rather than through Set.
            state.levelColors = Palettes();

            // The room prefabs are built under Prefabs and reach LevelsControl through this
            // settings object.
            var composite = ScriptableObject.CreateInstance<CompositeLevels>();
            composite.prefabs = Rooms.Prefabs(prefabs.transform);
            levels.Set("compositeLevels", composite).Set("roomsRoot", Go("Rooms", scene.transform).transform);

            // Cameras needs the bottle to follow, and Canvas needs state and game, so both come
            // after the links above.
            Cameras(scene.transform, bottle.transform);
            Screens.Canvas(scene.transform, prefabs.transform, state, game, players);
            return scene;
        }

        /// <summary>
        /// One sample, one channel, 44100 Hz, not streamed; only the name tells the clips apart.
        /// </summary>
        static AudioClip Clip(string name)
        {
            return AudioClip.Create(name, 1, 1, 44100, false);
        }

        /// <summary>Every skin: 18 for gems (one of them the social-page skin), 8 for ads.</summary>
        static PlayersSettings Players(Transform prefabs)
        {
            var players = ScriptableObject.CreateInstance<PlayersSettings>();
            players.bottleList = new List<PlayerData>();
            // Every skin except NoneBottle gets a model and an entry. The colour comes from the
            // skin's numeric value: n = 9 gives red 1/3 and green 2/3. Values below 18 are sold
            // for gems and the rest for ads.
            foreach (EPlayerType type in System.Enum.GetValues(typeof(EPlayerType)))
            {
                if (type == EPlayerType.NoneBottle)
                {
                    continue;
                }
                int n = (int)type;
                var model = Box("Model_" + type, prefabs, Vector3.zero, new Vector3(0.4f, 1f, 0.4f), new Color(n / 27f, 1 - n / 27f, 0.6f), false).gameObject;
                players.bottleList.Add(new PlayerData
                {
                    PlayerType = type,
                    bottlePrefab = model,
                    groupType = n < 18 ? EPlayerGroupType.ForCurrency : EPlayerGroupType.ForAds,
                    isInstagram = type == EPlayerType.Bottle17,
                });
            }
            return players;
        }

        static PlayerBottleManager Bottle(Transform scene, Transform prefabs, PlayersSettings players)
        {
            var go = Go("Bottle", scene);
            go.tag = "Player";
            var body = go.Add<Rigidbody>();
            body.useGravity = false; // PlayerBottleManager.FixedUpdate applies its own gravity
            // The collider matches the skin models' 0.4 x 1 x 0.4 box and is handed to the manager
            // twice, as collider and as box.
            var box = go.Add<BoxCollider>();
            box.size = new Vector3(0.4f, 1f, 0.4f);
            var model = Go("Model", go.transform);
            var trail = Go("Trail", go.transform).Add<TrailRenderer>();

            var shattered = Go("Shattered", prefabs);
            var shards = new List<MeshRenderer>();
            var poses = new List<Vector3>();
            // Six shards placed in a column, alternating sides: i = 0 sits at (-0.1, -0.4), i = 1
            // at (0.1, -0.25), and i = 5 at (0.1, 0.35). Their start positions are kept in the
            // same order as the shards.
            for (int i = 0; i < 6; i++)
            {
                var pos = new Vector3((i % 2 - 0.5f) * 0.2f, i * 0.15f - 0.4f, 0);
                shards.Add(Box("Shard" + i, shattered.transform, pos, Vector3.one * 0.15f, Color.white));
                shards[i].gameObject.Add<Rigidbody>();
                poses.Add(pos);
            }
            // The shattered bottle is a template under Prefabs; the manager only gets a reference
            // to it.
            var shatter = shattered.Add<ShatteredBottleController>().Set("shards", shards).Set("shardsStartPositions", poses);

            return go.Add<PlayerBottleManager>().Set("body", body).Set("modelRoot", model.transform)
                .Set("ShatteredPrefab", shatter).Set("collider", box).Set("box", box)
                .Set("_playersSettings", players).Set("trail", trail);
        }

        static void Cameras(Transform scene, Transform bottle)
        {
            // CamTrack follows the bottle with a sideways offset of -1.5, adjusted for aspect
            // against a 9:16 source.
            var rig = Go("CameraRig", scene).At(0, 3, -10);
            rig.Add<CamTrack>().Set("trackingObject", bottle).Set("offset", new Vector3(-1.5f, 0, 0))
                .Set("sourceAspect", new Vector2(9, 16)).Set("offsetByAspect", true);
            var standard = Camera("StandardCamera", rig.transform);
            var vip = Camera("VipCamera", rig.transform);
            // Both cameras hang on the rig, and CamMode receives both as the standard and the VIP
            // camera.
            rig.Add<CamMode>().Set("standardCamera", standard).Set("vipCamera", vip);
        }

        static GameObject Camera(string name, Transform parent)
        {
            var go = Go(name, parent);
            // Both cameras get this tag.
            go.tag = "MainCamera";
            var cam = go.Add<Camera>();
            go.Add<CamFov>().Set("thisCamera", cam);
            return go;
        }

        /// <summary>Six room types, two colours each; the textures come from the first.</summary>
        static RoomColorData[] Palettes()
        {
            var palettes = new RoomColorData[6];
            for (int i = 0; i < palettes.Length; i++)
            {
                // For i = 3, the first colour set has wall (0.5, 0.8, 0.9) and floor (0.5, 0.5,
                // 0.4); the second is darker, with a black skirting colour instead of white.
                palettes[i] = new RoomColorData
                {
                    configColors = new[]
                    {
                        new RoomColor { wallColor = new Color(i / 6f, 0.8f, 0.9f), floorColor = new Color(0.5f, i / 6f, 0.4f), plintusColor = Color.white },
                        new RoomColor { wallColor = new Color(i / 6f, 0.6f, 0.7f), floorColor = new Color(0.4f, i / 6f, 0.3f), plintusColor = Color.black },
                    },
                    configTextures = new[] { new Texture2D(1, 1) { name = "Wallpaper" + i } },
                };
            }
            return palettes;
        }
    }
}
