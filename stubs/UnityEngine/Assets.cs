// Stand-in for UnityEngine's rendering-side components and assets (engine not available here): Camera
// (perspective projection maths), Renderer/MeshRenderer/TrailRenderer and Material (data only, nothing is
// drawn), plain named assets (Shader, Texture2D, Sprite, Font, AudioClip, ShaderVariantCollection), Animator
// (records and prints its triggers; there is no controller asset to evaluate) and ParticleSystem (particles
// at its position, living a fixed lifetime; no rendering).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;


        // Pixels from the bottom-left of the screen; z is the distance in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var p = Transform.Rotate(Transform.Inverse(transform.rotation), position - transform.position);
            float h = MathF.Tan(fieldOfView * MathF.PI / 360f) * p.z;
            return new Vector3((p.x * Screen.height / (h * Screen.width) + 1f) * 0.5f * Screen.width, (p.y / h + 1f) * 0.5f * Screen.height, p.z);
        }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_Material;
        bool ownMaterial;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled && !value && go.live) Engine.Notify(go, "OnBecameInvisible");
                m_Enabled = value;
            }
        }

        public Material sharedMaterial { get => m_Material; set => (m_Material, ownMaterial) = (value, false); }

        // The first access gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (!ownMaterial && m_Material)
                {
                    m_Material = new Material(m_Material) { name = m_Material.name + " (Instance)" };
                    ownMaterial = true;
                }
                return m_Material;
            }
            set => sharedMaterial = value;
        }
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
        // No trail points are recorded here, so there is nothing to remove.
        public void Clear() { }
    }

    public class Material : Object
    {
        Dictionary<string, Color> colors = new Dictionary<string, Color> { ["_Color"] = Color.white };
        public Shader shader;
        public Texture mainTexture;
        public Vector2 mainTextureScale = new Vector2(1f, 1f);

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            (name, shader, mainTexture, mainTextureScale) = (source.name, source.shader, source.mainTexture, source.mainTextureScale);
            colors = new Dictionary<string, Color>(source.colors);
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : default;
        public void SetColor(string name, Color value) => colors[name] = value;
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here, never null, whereas Unity's Shader.Find returns null
        /// for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { (this.width, this.height) = (width, height); }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        Sprite() { }
        /// <summary>
        /// The pivot argument is ignored here, whereas Unity stores it as the sprite's pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, name = texture?.name ?? "" };
    }

    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
    }

    public class AudioClip : Object
    {
        AudioClip() { }
        /// <summary>
        /// Length, channels, frequency and stream are ignored here, so the clip holds only its
        /// name, unlike Unity, where they set the clip's samples, channels and frequency.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) => new AudioClip { name = name };
    }

    public class ShaderVariantCollection : Object
    {
        public bool isWarmedUp { get; private set; }
        /// <summary>
        /// Only a flag is set here, whereas Unity compiles the collection's shader variants.
        /// </summary>
        public void WarmUp() => isWarmedUp = true;
    }

    public class Animator : Behaviour
    {
        static readonly Dictionary<int, string> hashNames = new Dictionary<int, string>();

        // Every trigger set on this animator, in order (host-side record).
        public List<string> Triggers { get; } = new List<string>();

        public static int StringToHash(string name)
        {
            int h = name.Aggregate(unchecked((int)2166136261), (a, ch) => unchecked((a ^ ch) * 16777619));
            hashNames[h] = name;
            return h;
        }

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));

        public void SetTrigger(int id)
        {
            var trigger = hashNames.TryGetValue(id, out var n) ? n : id.ToString();
            Triggers.Add(trigger);
            // The console line belongs to this stub; Unity's SetTrigger writes no log.
            Console.WriteLine($"Animator {name}: trigger {trigger}");
        }

        // Without a controller asset there is no state machine to advance.
        public void Update(float deltaTime) { }
    }

    public class ParticleSystem : Component
    {
        [SerializeField] float duration = 1f, startLifetime = 1f;
        readonly List<(Vector3 position, double death)> alive = new List<(Vector3, double)>();
        bool playing;
        double playStart;

        public struct Particle
        {
            public Vector3 position;
            public float remainingLifetime;
        }

        // How often Play was called (host-side record).
        public int PlayCount { get; private set; }

        public bool isPlaying
        {
            get
            {
                if (playing && Time.now >= playStart + duration && Alive().Count == 0) playing = false;
                return playing;
            }
        }

        public void Play()
        {
            PlayCount++;
            if (!isPlaying) (playing, playStart) = (true, Time.now);
        }

        public void Stop() => playing = false;

        // Emitting also starts the system.
        public void Emit(int count)
        {
            if (!isPlaying) (playing, playStart) = (true, Time.now);
            // Particles stay at the emitter's position until they die, whereas Unity's particles
            // move with their start speed and emission shape.
            for (int i = 0; i < count; i++) alive.Add((transform.position, Time.now + startLifetime));
        }

        public int GetParticles(Particle[] particles)
        {
            int n = Math.Min(particles.Length, Alive().Count);
            for (int i = 0; i < n; i++)
                particles[i] = new Particle { position = alive[i].position, remainingLifetime = (float)(alive[i].death - Time.now) };
            return n;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            alive.Clear();
            foreach (var p in particles.Take(size).Where(p => p.remainingLifetime > 0f))
                alive.Add((p.position, Time.now + p.remainingLifetime));
        }

        List<(Vector3 position, double death)> Alive()
        {
            alive.RemoveAll(p => p.death <= Time.now);
            return alive;
        }
    }
}
