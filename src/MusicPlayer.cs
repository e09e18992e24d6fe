/*
 * Adds an AudioSource at start and loops musicClip on it; with no clip assigned, nothing is added.
 */
using UnityEngine;

public class MusicPlayer : MonoBehaviour
{
    public AudioClip musicClip;

    void Start()
    {
        if (musicClip != null)
        {
            AudioSource src = gameObject.AddComponent<AudioSource>();
            src.clip = musicClip;
            src.loop = true;
            src.Play();
        }
    }
}
