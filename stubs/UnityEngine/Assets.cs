// Stand-in for the Unity engine (UnityEngine): assets, renderers, legacy animation, audio without a
// sound device, Resources over the Resources/ folder beside the program, and PlayerPrefs in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Loop = 2 }

    /// <summary>Blank art: a sprite has a name and nothing to draw.</summary>
    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AnimationClip : Object
    {
        /// <summary>
        /// A settable field that starts at one second, unlike Unity, where a clip's length is
        /// read-only and follows from its curves. IsPlaying below treats a non-looping clip as
        /// ended after this many seconds.
        /// </summary>
        public float length = 1f;
        public AnimationClip(string name) { this.name = name; }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys.OrderBy(k => k.time).ToArray(); }

        /// <summary>Hermite interpolation between the keys, held flat outside them.</summary>
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                Keyframe a = keys[i - 1], b = keys[i];
                if (time > b.time) continue;
                float dt = b.time - a.time, s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
                return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent
                    + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * dt * b.inTangent;
            }
            return keys[keys.Length - 1].value;
        }
    }

    public class Renderer : Behaviour
    {
        [SerializeField] private int m_SortingOrder;
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class MeshRenderer : Renderer { }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    /// <summary>Legacy animation: plays named clips; blank clips animate no property.</summary>
    public class Animation : Behaviour
    {
        [SerializeField] private List<AnimationClip> m_Clips = new List<AnimationClip>();
        [SerializeField] private List<string> m_ClipNames = new List<string>();
        public WrapMode wrapMode;
        private AnimationClip m_Playing;
        private string m_PlayingName;
        private float m_StartTime;

        public void AddClip(AnimationClip clip, string newName)
        {
            m_Clips.Add(clip);
            m_ClipNames.Add(newName);
        }

        public bool Play(string animation)
        {
            int index = m_ClipNames.LastIndexOf(animation);
            if (index < 0 || m_Clips[index] == null)
            {
                Debug.LogError("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            m_Playing = m_Clips[index];
            m_PlayingName = animation;
            m_StartTime = Time.time;
            return true;
        }

        public bool IsPlaying(string animation)
        {
            return m_PlayingName == animation
                && (wrapMode == WrapMode.Loop || Time.time - m_StartTime < m_Playing.length);
        }
    }

    /// <summary>No sound device: playing records the clip's name in Engine.PlayedSounds.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;

        public void Play() { Engine.PlayedSounds.Add(clip.name); }
        /// <summary>
        /// Does nothing, unlike Unity, where Stop halts the source. A name already added to
        /// Engine.PlayedSounds stays there.
        /// </summary>
        public void Stop() { }
        public void PlayOneShot(AudioClip oneShot) { Engine.PlayedSounds.Add(oneShot.name); }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

        /// <summary>A file under Resources/ gives a blank asset of its kind; a missing one gives null.</summary>
        public static Object Load(string path)
        {
            Object asset;
            if (s_Loaded.TryGetValue(path, out asset)) return asset;
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string name = Path.GetFileName(path);
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, name + ".*").FirstOrDefault() : null;
            if (file == null) return null;
            // Only .anim and .wav files give an asset. A file with any other extension leaves
            // asset null, and that null is cached for the path, unlike Unity, which also loads
            // textures, text and other kinds of asset.
            switch (Path.GetExtension(file))
            {
                case ".anim": asset = new AnimationClip(name); break;
                case ".wav": asset = new AudioClip(name); break;
            }
            return s_Loaded[path] = asset;
        }
    }

    /// <summary>Kept in memory for the life of the process.</summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, int> s_Ints = new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0)
        {
            int value;
            return s_Ints.TryGetValue(key, out value) ? value : defaultValue;
        }
        public static void SetInt(string key, int value) { s_Ints[key] = value; }
        public static bool HasKey(string key) { return s_Ints.ContainsKey(key); }
        public static void DeleteAll() { s_Ints.Clear(); }
    }
}
