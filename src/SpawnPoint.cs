/*
 * Holds the WaveData that ArenaManager reads for this point. It plays the point's spawn cue when
 * each entry begins: an animator trigger, an effect and a sound.
 */
using UnityEngine;

public class SpawnPoint : MonoBehaviour
{
    public WaveData waveData; // Назначается через Inspector

    [Header("Visual & Audio")]
    public Animator animator;
    public GameObject spawnEffectPrefab;
    public AudioClip spawnSound;
    
    private AudioSource audioSource;

    void Awake()
    {
        audioSource = GetComponent<AudioSource>();
        // Adding a source when none exists lets PlaySpawnAnimation play spawnSound on any point.
        if (audioSource == null)
            audioSource = gameObject.AddComponent<AudioSource>();
    }

    public void PlaySpawnAnimation()
    {
        if (animator != null)
            animator.SetTrigger("Spawn");
        
        if (spawnEffectPrefab)
            Instantiate(spawnEffectPrefab, transform.position, Quaternion.identity);
        
        if (spawnSound)
            audioSource.PlayOneShot(spawnSound);
    }
}
