using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One in each scene: plays the clip paired with a GameAudio through its AudioSource.
/// </summary>
public class AudioController : MonoBehaviour
{
    [System.Serializable]
    public class Sound
    {
        public GameAudio Audio;
        public AudioClip Clip;
    }

    public List<Sound> Sounds = new List<Sound>();

    private static AudioController instance;
    private AudioSource source;

    private void Awake()
    {
        instance = this;
        source = GetComponent<AudioSource>();
    }

    /// <summary>
    /// A value that no entry pairs, such as 0, plays nothing.
    /// </summary>
    public static void Play(GameAudio audio)
    {
        foreach (Sound sound in instance.Sounds)
        {
            if (sound.Audio == audio)
                instance.source.PlayOneShot(sound.Clip);
        }
    }
}
