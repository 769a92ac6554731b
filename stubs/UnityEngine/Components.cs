// Stand-in for the Unity engine (UnityEngine): blank assets (sprites, audio, animation clips, materials) and the audio, animator, renderer and camera components.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object { }

    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
    }

    // Keeps what it was told; plays silently for the clip's length (forever when looping).
    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_clip;
        [SerializeField] float m_volume = 1f;
        [SerializeField] bool m_loop;
        bool playing;
        float startTime;

        public AudioClip clip { get => m_clip; set => m_clip = value; }
        public float volume { get => m_volume; set => m_volume = Mathf.Clamp01(value); }
        public bool loop { get => m_loop; set => m_loop = value; }
        public bool isPlaying => playing && m_clip != null && (m_loop || Time.time - startTime < m_clip.length);

        public void Play()
        {
            if (m_clip == null) return;
            playing = true;
            startTime = Time.time;
        }
        public void Stop() { playing = false; }
    }

    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys.OrderBy(k => k.time).ToArray(); }
        public int length => keys.Length;

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));

        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                {
                    Keyframe a = keys[i - 1], b = keys[i];
                    return b.time > a.time ? Mathf.Lerp(a.value, b.value, (time - a.time) / (b.time - a.time)) : b.value;
                }
            return keys[keys.Length - 1].value;
        }
    }

    // A clip lasts until its last key.
    public class AnimationClip : Object
    {
        readonly List<AnimationCurve> curves = new List<AnimationCurve>();
        public float frameRate = 60f;
        public float length => curves.Count == 0 ? 0f : curves.Max(c => c.keys.Length == 0 ? 0f : c.keys[c.keys.Length - 1].time);

        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            if (curve != null) curves.Add(curve);
        }
    }

    // The animation clips an animator controller (made in the editor) holds.
    public class RuntimeAnimatorController : Object
    {
        readonly AnimationClip[] clips;
        public RuntimeAnimatorController(params AnimationClip[] clips) { this.clips = clips ?? new AnimationClip[0]; }
        public AnimationClip[] animationClips => (AnimationClip[])clips.Clone();
    }

    public struct AnimatorStateInfo
    {
        internal string name;
        internal float stateLength;
        public bool IsName(string name) => this.name == name;
        public float length => stateLength;
    }

    // Keeps its state: the state last played and the parameters last set.
    public class Animator : Behaviour
    {
        [SerializeField] RuntimeAnimatorController m_controller;
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        string state = "";

        public RuntimeAnimatorController runtimeAnimatorController { get => m_controller; set => m_controller = value; }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { state = stateName ?? ""; }
        public void SetTrigger(string name) { parameters[name] = true; }
        public void ResetTrigger(string name) { parameters[name] = false; }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public int GetInteger(string name) => parameters.TryGetValue(name, out var v) && v is int i ? i : 0;
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) => parameters.TryGetValue(name, out var v) && v is float f ? f : 0f;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimationClip clip = m_controller == null ? null : m_controller.animationClips.FirstOrDefault(c => c != null && c.name == state);
            return new AnimatorStateInfo { name = state, stateLength = clip == null ? 0f : clip.length };
        }
    }

    public class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
    }

    // Colours and floats by property name.
    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Shader shader;
        public Material(Shader shader) { this.shader = shader; name = shader == null ? "" : shader.name; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetColor(string name, Color value) { colors[name] = value; }
        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : new Color(0f, 0f, 0f, 0f);
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) => floats.TryGetValue(name, out var f) ? f : 0f;
        public bool HasProperty(string name) => colors.ContainsKey(name) || floats.ContainsKey(name);
    }

    // `material` is this renderer's own copy of the shared material, made on first use.
    public class Renderer : Component
    {
        [SerializeField] Material m_sharedMaterial;
        [SerializeField] bool m_enabled = true;
        Material instance;

        public bool enabled { get => m_enabled; set => m_enabled = value; }
        public Material sharedMaterial { get => m_sharedMaterial; set { m_sharedMaterial = value; instance = null; } }
        public Material material
        {
            get
            {
                if (instance == null)
                {
                    instance = m_sharedMaterial != null ? new Material(m_sharedMaterial) : new Material((Shader)null) { name = "Default-Material" };
                    instance.name += " (Instance)";
                    m_sharedMaterial = instance;
                }
                return instance;
            }
            set { m_sharedMaterial = value; instance = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
    }
}
