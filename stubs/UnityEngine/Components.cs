// Stand-in for the Unity engine (UnityEngine): blank assets (sprites, audio, animation clips, materials) and the audio, animator, renderer and camera components.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object { }

    // Blank: no samples, so it lasts no time.
    public class AudioClip : Object
    {
        public float length => 0f;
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

    // Blank: no keys, so it lasts no time.
    public class AnimationClip : Object
    {
        public float length => 0f;
    }

    // The animation clips an animator controller (made in the editor) holds.
    public class RuntimeAnimatorController : Object
    {
        readonly AnimationClip[] clips;
        public RuntimeAnimatorController(params AnimationClip[] clips) { this.clips = clips ?? new AnimationClip[0]; }
        public AnimationClip[] animationClips => (AnimationClip[])clips.Clone();
    }

    // Keeps its state: the triggers set.
    public class Animator : Behaviour
    {
        [SerializeField] RuntimeAnimatorController m_controller;
        readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();

        public RuntimeAnimatorController runtimeAnimatorController { get => m_controller; set => m_controller = value; }
        public void SetTrigger(string name) { parameters[name] = true; }
        public bool GetBool(string name) => parameters.TryGetValue(name, out bool b) && b;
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

        public void SetColor(string name, Color value) { colors[name] = value; }
        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : new Color(0f, 0f, 0f, 0f);
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) => floats.TryGetValue(name, out var f) ? f : 0f;
    }

    // `material` is this renderer's own material, made on first use.
    public class Renderer : Component
    {
        Material instance;
        public Material material => instance ??= new Material((Shader)null) { name = "Default-Material (Instance)" };
    }

    public class MeshRenderer : Renderer { }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
    }
}
