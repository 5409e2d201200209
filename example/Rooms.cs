using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using static Example.Build;

namespace Example
{
    /// <summary>
    /// The room prefabs of the CompositeLevels asset, laid out so that one tap flips the bottle
    /// from one platform to the next (a second tap in the air overshoots into the gap after it);
    /// a floor on the layer "Ground" lies below all of them. 0 is the start room (the spawn
    /// platform), 1 and 2 middle rooms (2 has a custom wallpaper), 3 ends at a FinishTrigger and 4
    /// at a Finisher with confetti.
    /// </summary>
    public static class Rooms
    {
        public static List<LevelDef> Prefabs(Transform holder)
        {
            var lava = Box("LavaFloor", holder, Vector3.zero, new Vector3(200, 0.1f, 4), Color.red, false).gameObject;
            var custom = new Material(Shader.Find("Standard")) { name = "CustomWallpaper" };
            return new List<LevelDef>
            {
                Room(holder, 0, 1, lava, null),
                Room(holder, 1, 3, lava, null),
                Room(holder, 2, 2, lava, custom),
                Room(holder, 3, 2, lava, null),
                Room(holder, 4, 2, lava, null),
            };
        }

        /// <summary>For look: each room of the level with its wall, floor and skirting (material and colour, or hidden) and any lava floor.</summary>
        public static string Look()
        {
            var text = new StringBuilder();
            foreach (var room in LevelsControl.Instance.Rooms)
            {
                text.Append("room " + room.name + " from x " + room.SpawnPointPos.x.ToString("0.00") + ":");
                foreach (var r in room.GetComponentsInChildren<MeshRenderer>().Where(r => r.name == "Wall" || r.name == "Floor" || r.name == "Plintus" || r.name.StartsWith("LavaFloor")))
                {
                    var material = r.sharedMaterial;
                    text.Append(" " + r.name + (r.enabled ? " " + material.name + " " + material.GetColor(r.name == "Wall" ? "_MainColor" : "_Color") : " hidden"));
                }
                text.AppendLine();
            }
            return text.ToString();
        }

        static LevelDef Room(Transform holder, int index, int platforms, GameObject lava, Material wallpaper)
        {
            var room = Go("Room" + index, holder);
            float length = platforms * World.Step;
            var spawn = Go("SpawnPoint", room.transform).transform;
            var end = Go("EndPoint", room.transform).At(length, 0).transform;
            var def = room.Add<LevelDef>().Set("spawnPoint", spawn).Set("endPoint", end);

            for (int i = 0; i < platforms; i++)
            {
                Box("Platform" + i, room.transform, new Vector3(i * World.Step, -0.25f, 0), new Vector3(1.2f, 0.5f, 2), Color.white);
            }
            var floor = Box("Floor", room.transform, new Vector3((length - World.Step) / 2, -1f, 0), new Vector3(length, 0.6f, 4), new Color(0.5f, 0.5f, 0.5f));
            floor.gameObject.layer = LayerMask.NameToLayer("Ground");

            var walls = Go("Walls", room.transform);
            walls.Add<RoomColorizer>()
                .Set("wallRender", Box("Wall", walls.transform, new Vector3(length / 2, 2, 2), new Vector3(length, 6, 0.1f), Color.white, false))
                .Set("floorRender", floor)
                .Set("plintusRender", Box("Plintus", walls.transform, new Vector3(length / 2, 0, 1.9f), new Vector3(length, 0.2f, 0.1f), Color.white, false))
                .Set("customMaterial", wallpaper).Set("levelDef", def).Set("lavaFloorGameObject", lava)
                .Set("plintusColor", Color.white).Set("floorColor", new Color(0.5f, 0.5f, 0.5f));

            if (index == 0)
            {
                Box("WallTitle", room.transform, new Vector3(1, 3, 1.9f), new Vector3(3, 1, 0.1f), Color.black, false).gameObject.Add<WallTitle>();
            }
            if (index >= 3)
            {
                var finish = Go("Finish", room.transform).At((platforms - 1) * World.Step, 0.6f);
                var trigger = finish.Add<BoxCollider>();
                trigger.size = new Vector3(1f, 1.2f, 2);
                trigger.isTrigger = true;
                if (index == 3)
                {
                    finish.Add<FinishTrigger>();
                }
                else
                {
                    finish.Add<Finisher>().Set("confettis", Go("Confetti", finish.transform).Add<ParticleSystem>());
                }
            }
            Props.Place(room.transform, index);
            return def;
        }
    }
}
