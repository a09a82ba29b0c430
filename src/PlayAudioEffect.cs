/*
 * Holds one sound effect chosen in the inspector and plays it through AudioController whenever
 * Play is called.
 */
using UnityEngine;

public class PlayAudioEffect : MonoBehaviour
{
    public GameAudio Effect;

    public void Play()
    {
        AudioController.Play(Effect);
    }
}
