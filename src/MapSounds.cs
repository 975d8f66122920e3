using UnityEngine;

/// <summary>
/// The map scene's sounds, played by name from Resources/Sounds.
/// </summary>
public class MapSounds : MonoBehaviour
{
    public static MapSounds Instance;

    private AudioSource m_Source;

    void Awake()
    {
        Instance = this;
        m_Source = gameObject.AddComponent<AudioSource>();
    }

    public void PlayAudio(string name)
    {
        m_Source.PlayOneShot((AudioClip)Resources.Load("Sounds/" + name));
    }
}
