/*
 * Builds room props as placeholder boxes, each with one game script whose serialized fields are
 * filled by reflection through Build.Set. Make records every requested name, builds the box
 * inactive, adds the script and the parts it drives, and only then activates the box; names it
 * does not know are destroyed and give null. Place puts fixed props into rooms 2 and 4, Near
 * positions one relative to a body, and Look reports every active object whose name Make was ever
 * given.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using static Example.Build;

namespace Example
{
    /// <summary>
    /// Room props as a room prefab holds them: a placeholder box with its script, the parts it moves
    /// and its serialized fields. Rooms 2 and 4 (levels 1 and 3) hold some where the bottle lands;
    /// the example's "prop" command places any of them (or a debug tool) with the bottle.
    /// </summary>
    public static class Props
    {
        /// <summary>
        /// The size of the props Place puts on the platforms.
        /// </summary>
        static readonly Vector3 Lid = new Vector3(1f, 0.3f, 1.5f);
        /// <summary>
        /// Every name passed to Make, unknown ones included. It is static, so it outlasts a Start.
        /// Look lists any active object whose name is in this set.
        /// </summary>
        static readonly HashSet<string> made = new HashSet<string>();

        public static void Place(Transform room, int index)
        {
            if (index == 2)
            {
                // The platforms' tops lie at y 0, so a box 0.3 high centred at 0.15 spans 0 to 0.3
                // and sits on them. The second prop stands one World.Step further, over the next
                // platform.
                Make("Microwave", room, new Vector3(0, 0.15f, 0), Lid);
                Make("WashingMachine", room, new Vector3(World.Step, 0.15f, 0), Lid);
            }
            else if (index == 4)
            {
                Make("RubberDuck", room, new Vector3(0, 0.15f, 0), Lid);
                Make("BathroomSink", room, new Vector3(World.Step, 0.15f, 0), Lid);
            }
        }

        /// <summary>
        /// Places the prop where it touches body (a 0.6 box at its left side, or on the floor for
        /// the ground sounds) under the room body is in; debug tools go on the bottle or the HUD.
        /// </summary>
        public static GameObject Near(string name, Transform body)
        {
            var bottle = PlayerBottleManager.Instance;
            // Falls back to UIController's own transform when there is no HUD.
            var hud = UIController.Instance.Hud != null ? UIController.Instance.Hud.transform : UIController.Instance.transform;
            switch (name)
            {
                // Added on the bottle itself, with no box.
                case "SelfGame": return bottle.gameObject.Add<SelfGame>().gameObject;
                case "DebugManager": return Go(name, null, typeof(DebugManager));
                case "ChinaIdTest": return Go(name, null, typeof(ChinaIdTest));
                // A size of zero gives no collider, and the prop sits at the body's own origin as
                // its child.
                case "PremiumPlayer": return Make(name, body, Vector3.zero, Vector3.zero);
                case "BottleTweaks": return Tweaks(hud, bottle);
                case "RigidBodyInfoUI":
                    // Built inactive so the label and body fields are set before the script wakes
                    // on activation.
                    var info = Inactive(Ui(name, hud));
                    info.Add<RigidBodyInfoUI>().Set("label", Screens.Label("BodyInfo", info.transform)).Set("body", bottle.GetComponent<Rigidbody>());
                    return Active(info);
            }
            bool ground = name != null && name.EndsWith("Sound");
            // For a body at (5, 1, 0), a "…Sound" prop goes to (6.2, -0.4, 0): y is fixed at -0.4
            // whatever the height. Any other prop goes to (4.55, 0.8, 0).
            var at = body.position + (ground ? new Vector3(1.2f, -0.4f - body.position.y, 0) : new Vector3(-0.45f, -0.2f, 0));
            // Takes the last room, in list order, whose spawn x is at or left of the point; if
            // there is none, the first room.
            var room = LevelsControl.Instance.Rooms.FindLast(r => r.SpawnPointPos.x <= at.x) ?? LevelsControl.Instance.Rooms[0];
            // The point is converted into the room's local space, because Box places by local
            // position.
            return Make(name, room.transform, room.transform.InverseTransformPoint(at), Vector3.one * 0.6f);
        }

        /// <summary>The prop named name at local position at under parent (null if there is no such prop); a size of zero gives no collider.</summary>
        public static GameObject Make(string name, Transform parent, Vector3 at, Vector3 size)
        {
            // The name is recorded before the switch, so unknown names are recorded too.
            made.Add(name);
            // A collider is added only when size.x is positive. The box stays inactive while its
            // fields are set.
            var go = Inactive(Box(name, parent, at, size, new Color(1, 0.9f, 0.2f), size.x > 0).gameObject);
            // Null when there is no collider. Near passes size zero only for PremiumPlayer, whose
            // case does not use box.
            var box = go.GetComponent<BoxCollider>();
            switch (name)
            {
                case "Ball": Body(go, false).gameObject.Add<Ball>(); break;
                case "Flamingo": box.isTrigger = true; go.Add<Flamingo>(); break;
                case "Tire": go.Add<Tire>(); break;
                case "PunchUp": go.Add<PunchUp>().Set("SoundName", "Trampoline"); break;
                case "RubberDuck": go.Add<RubberDuck>().Set("thisAnimator", go.Add<Animator>()); break;
                case "Sounder": go.Add<Sounder>().Set("thisAnimator", go.Add<Animator>()); break;
                case "Board":
                    box.isTrigger = true;
                    // Both blocks carry colliders and free, non-kinematic bodies.
                    go.Add<Board>().Set("block1", Body(Part("Block1", go, -0.2f, 0.4f, collider: true), false)).Set("block2", Body(Part("Block2", go, 0f, 0.4f, collider: true), false));
                    break;
                case "BathroomDor": go.Add<BathroomDor>().Set("dor", Part("Door", go, 0, 0).transform).Set("water", Part("Water", go, 0, -0.2f, false)); break;
                case "GarageCabinet": go.Add<GarageCabinet>().Set("dorLeft", Part("DoorLeft", go, -0.15f, 0).transform).Set("dorRight", Part("DoorRight", go, 0.15f, 0).transform); break;
                case "OpenPropsDoors": go.Add<OpenPropsDoors>().Set("topShelf", Part("TopShelf", go, 0, 0.15f).transform).Set("downShelf", Part("DownShelf", go, 0, -0.15f).transform); break;
                // The finish position is at minus 0.5 in y, in the same parent-local coordinates
                // that at is given in.
                case "DrillMachine": go.Add<DrillMachine>().Set("finishpos", at - new Vector3(0, 0.5f, 0)); break;
                case "TableFalling": Body(go, false); go.Add<TableFalling>().Set("legTransform", Part("Leg", go, 0.25f, -0.2f).transform); break;
                case "DropChair": Body(go, true); go.Add<DropChair>(); break;
                case "Horse": go.Add<Horse>(); break;
                // Movers get a rail holder and a kinematic body.
                case "StopRightMover": Body(Rail(go), true).gameObject.Add<StopRightMover>(); break;
                case "ForwardBackMove": Body(Rail(go), true).gameObject.Add<ForwardBackMove>(); break;
                case "TopBotMover": Body(Rail(go), true).gameObject.Add<TopBotMover>(); break;
                case "EraserMove":
                    var hand = Part("Hand", go, 0, 0.4f).transform;
                    // The hand is twice as wide as the other 0.2 parts.
                    hand.localScale = new Vector3(2, 1, 1);
                    Body(Rail(go), true).gameObject.Add<EraserMove>().Set("cleanerHand", hand);
                    break;
                case "FunRotator": Body(go, true); go.Add<FunRotator>().Set("transform", go.transform); break;
                case "Toaster":
                    box.isTrigger = true;
                    go.Add<Toaster>().Set("firstToast", Toast(go, -0.1f)).Set("secondToast", Toast(go, 0.1f));
                    break;
                case "BoxerDrop": Body(go, false); go.Add<BoxerDrop>(); break;
                case "BoxerFrame": go.Add<Animator>(); go.Add<BoxerFrame>(); break;
                case "BoxCandy": go.Add<BoxCandy>().Set("emitter", Part("Candies", go, 0, 0.4f).Add<ParticleSystem>()); break;
                case "CoolerFan":
                    box.isTrigger = true;
                    go.Add<CoolerFan>().Set("windBlowParticles", Part("Wind", go, 0.3f, 0).Add<ParticleSystem>());
                    break;
                case "BathroomSink": go.Add<BathroomSink>().Set("lightSprite", Part("Light", go, 0, 0.5f, false)); break;
                case "Microwave":
                    var mesh = go.GetComponent<MeshRenderer>();
                    // The off material is the box's own material. The on material is new, so Look
                    // shows "MicrowaveOn" once the script switches to it.
                    go.Add<Microwave>().Set("microwaveMesh", mesh).Set("microwaveOffMat", mesh.sharedMaterial)
                        .Set("microwaveOnMat", new Material(Shader.Find("Standard")) { name = "MicrowaveOn", color = Color.white });
                    break;
                case "WashingMachine": go.Add<WashingMachine>().Set("washingInsert", Part("Insert", go, 0, 0, false)); break;
                case "Toilet": go.Add<Toilet>(); break;
                case "LandSound": Body(go, false); go.Add<LandSound>().Set("soundName", "plasticDrop"); break;
                case "OnGroundSound": Body(go, false); go.Add<OnGroundSound>().Set("soundName", "Box"); break;
                case "CubesSound": Body(go, false); go.Add<CubesSound>().Set("soundName", "Anvil"); break;
                case "AnimateOnCollides": go.Add<AnimateOnCollides>().Set("animator", go.Add<Animator>()); break;
                case "AnimateOnTriggers": box.isTrigger = true; go.Add<AnimateOnTriggers>().Set("animator", go.Add<Animator>()); break;
                case "TriggerLand": box.isTrigger = true; go.Add<ParticleSystem>(); go.Add<TriggerLand>(); break;
                case "PremiumPlayer": go.Add<PremiumPlayer>().Set("particles", go.Add<ParticleSystem>()); break;
                default:
                    // Destroy takes effect later in the frame; the caller gets null right away.
                    UnityEngine.Object.Destroy(go);
                    return null;
            }
            return Active(go);
        }

        /// <summary>For look: every active prop's pose, scale, material, body and parts.</summary>
        public static string Look()
        {
            var text = new StringBuilder();
            // Looks only for active objects, and activeInHierarchy is checked again below.
            foreach (var t in UnityEngine.Object.FindObjectsOfType<Transform>())
            {
                if (!made.Contains(t.name) || !t.gameObject.activeInHierarchy)
                {
                    continue;
                }
                var body = t.GetComponent<Rigidbody>();
                var mesh = t.GetComponent<MeshRenderer>();
                text.Append("prop " + t.name + " at " + t.position + " turned " + t.eulerAngles + " scale " + t.localScale
                    + (mesh != null ? " " + mesh.sharedMaterial.name : "") + (body == null ? "" : body.isKinematic ? " kinematic" : " free " + body.velocity));
                // The true flag includes inactive parts, printed as "off". The prop itself comes
                // back too; for it only the particle state is appended.
                foreach (var part in t.GetComponentsInChildren<Transform>(true))
                {
                    var fx = part.GetComponent<ParticleSystem>();
                    if (part != t)
                    {
                        text.Append(", " + part.name + (part.gameObject.activeSelf ? " " + part.localPosition + " " + part.localRotation.eulerAngles + " " + part.localScale : " off"));
                    }
                    text.Append(fx != null ? (fx.isPlaying ? " playing" : " stopped") : "");
                }
                text.AppendLine();
            }
            return text.ToString();
        }

        static GameObject Inactive(GameObject go)
        {
            go.SetActive(false);
            return go;
        }

        static GameObject Active(GameObject go)
        {
            go.SetActive(true);
            return go;
        }

        static GameObject Part(string name, GameObject prop, float x, float y, bool active = true, bool collider = false)
        {
            // Parts are grey 0.2 cubes with no collider unless asked for one.
            var part = Box(name, prop.transform, new Vector3(x, y, 0), Vector3.one * 0.2f, new Color(0.5f, 0.5f, 0.5f), collider).gameObject;
            // Water, Light and Insert start inactive for their scripts to show.
            part.SetActive(active);
            return part;
        }

        static Rigidbody Body(GameObject go, bool kinematic)
        {
            var body = go.Add<Rigidbody>();
            body.isKinematic = kinematic;
            return body;
        }

        /// <summary>Movers move relative to their parent: a holder at the prop's place.</summary>
        static GameObject Rail(GameObject go)
        {
            // The rail takes the prop's old local position under the same parent, and the prop
            // moves to zero under it. A prop at (2, 0.3, 0) keeps its world place, now held by a
            // rail at (2, 0.3, 0).
            var rail = Go(go.name + "Rail", go.transform.parent);
            rail.transform.localPosition = go.transform.localPosition;
            go.transform.SetParent(rail.transform, false);
            go.transform.localPosition = Vector3.zero;
            return go;
        }

        static Rigidbody Toast(GameObject toaster, float x)
        {
            var toast = Box("Toast", toaster.transform, new Vector3(x, 0.35f, 0), new Vector3(0.05f, 0.3f, 0.3f), Color.white).gameObject;
            // The toasts sit on the "IgnoreCollision" layer with kinematic bodies.
            toast.layer = LayerMask.NameToLayer("IgnoreCollision");
            return Body(toast, true);
        }

        /// <summary>The debug sliders, each stored under "pp" + its name; the lows are the bottle's own values.</summary>
        static GameObject Tweaks(Transform parent, PlayerBottleManager bottle)
        {
            // Built inactive so every slider is wired before BottleTweaks wakes.
            var go = Inactive(Ui("BottleTweaks", parent));
            var view = Ui("TweaksView", go.transform);
            Screens.Label("Tweaks", view.transform, "Bottle tweaks");
            var tweaks = go.Add<BottleTweaks>().Set("_playerBottle", bottle).Set("rootView", view);
            // Five sliders. "gravity", for example, runs from 25.082 to 40.
            foreach (var (field, min, max) in new[] { ("gravity", 25.082f, 40f), ("horizontalSpeed", 2.615f, 5f), ("verticalSpeed", 11.138f, 15f), ("speedFlip", 1f, 3f), ("overshootKoeff", 1.6f, 3f) })
            {
                var slider = Ui(field, go.transform);
                // Each TweakableFloat is stored in the BottleTweaks field of the same name, and
                // its name parameter holds that name.
                tweaks.Set(field, slider.Add<TweakableFloat>().Set("slider", slider.Add<Slider>()).Set("nameParam", field)
                    .Set("label", Screens.Label("Label", slider.transform)).Set("value", Screens.Label("Value", slider.transform))
                    .Set("minValue", min).Set("maxValue", max));
            }
            return Active(go);
        }
    }
}
