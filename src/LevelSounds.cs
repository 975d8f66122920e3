using UnityEngine;
using System.Collections;

/// <summary>
/// The level scene's sounds: each is played by name from Resources/Sounds; a tagged one loops
/// until it is stopped by its tag.
/// </summary>
public class LevelSounds : MonoBehaviour
{
    public static LevelSounds Instance;

    private AudioSource m_Source;
    private Hashtable m_TagSources = new Hashtable();

    void Awake()
    {
        Instance = this;
        m_Source = gameObject.AddComponent<AudioSource>();
    }

    public void PlayAudio(string name)
    {
        m_Source.PlayOneShot((AudioClip)Resources.Load("Sounds/" + name));
    }

    public void PlayAudio(string name, string tag)
    {
        AudioSource source = gameObject.AddComponent<AudioSource>();
        source.clip = (AudioClip)Resources.Load("Sounds/" + name);
        source.loop = true;
        source.Play();
        m_TagSources[tag] = source;
    }

    public void StopTagAudio(string tag)
    {
        if (m_TagSources.ContainsKey(tag))
        {
            AudioSource source = (AudioSource)m_TagSources[tag];
            source.Stop();
            Destroy(source);
            m_TagSources.Remove(tag);
        }
    }
}
