/*
 * Runs an arena encounter. Start resets the UI and launches RunArena, which starts one
 * ProcessPoint coroutine per valid spawn point so their waves play in parallel. Every spawned
 * enemy raises totalEnemiesToKill, and every OnEnemyKilled call raises enemiesKilled. Once all
 * points finish spawning and kills catch up, the boss appears. Victory plays only after
 * OnBossDefeated sets arenaCompleted.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ArenaManager : MonoBehaviour
{
    [Header("Spawn Points")]
    public List<Transform> spawnPoints;

    [Header("Victory")]
    public GameObject victoryAnimationObject;

    [Header("Boss")]
    public GameObject bossPrefab;
    public Transform bossSpawnPoint;

    [Header("UI")]
    public Slider progressSlider;
    public GameObject VictoriPanel;

    [Header("Audio & Effects")]
    public AudioClip victorySound;
    public GameObject victoryEffect;

    private int totalEnemiesToKill = 0;
    private int enemiesKilled = 0;
    private bool bossSpawned = false;
    private bool arenaCompleted = false;

    void Start()
    {
        VictoriPanel.SetActive(false);
        if (progressSlider != null)
        {
            progressSlider.minValue = 0;
            progressSlider.maxValue = 100;
            progressSlider.value = 0;
        }

        // With no spawn points RunArena never starts, so neither the boss nor the victory sequence
        // can happen.
        if (spawnPoints.Count == 0)
        {
            Debug.LogError("ArenaManager: добавь точки спавна!");
            return;
        }

        StartCoroutine(RunArena());
    }

    IEnumerator RunArena()
    {
        // 1. Все SpawnPoint работают параллельно
        List<Coroutine> activeCoroutines = new List<Coroutine>();
        foreach (var spPoint in spawnPoints)
        {
            SpawnPoint sp = spPoint.GetComponent<SpawnPoint>();
            // Such points add nothing to the kill total.
            if (sp == null || sp.waveData == null)
            {
                Debug.LogWarning($"Точка {spPoint.name} не имеет SpawnPoint или WaveData");
                continue;
            }
            activeCoroutines.Add(StartCoroutine(ProcessPoint(sp)));
        }

        if (progressSlider != null)
        {
            // StartCoroutine runs each ProcessPoint only up to its first yield, so this counts
            // just the enemies spawned so far; a first entry with delay 0 and count 3 contributes
            // 1 here.
            progressSlider.maxValue = totalEnemiesToKill;
        }

        // Ждём завершения спавна во всех точках
        foreach (var coro in activeCoroutines)
        {
            yield return coro;
        }
        
        if (progressSlider != null)
        {
            // Set again here because spawning is over and totalEnemiesToKill is now final.
            progressSlider.maxValue = totalEnemiesToKill;
            progressSlider.value = enemiesKilled;
        }

        // 2. Ждём, пока все враги умрут
        while (enemiesKilled < totalEnemiesToKill)
        {
            yield return null;
        }

        // 3. Спавн босса
        if (bossPrefab != null && bossSpawnPoint != null)
        {
            Instantiate(bossPrefab, bossSpawnPoint.position, bossSpawnPoint.rotation);
            bossSpawned = true;
            Debug.Log("Босс появился!");
        }

        // 4. Ждём босса
        while (!arenaCompleted)
        {
            yield return null;
        }

        // 5. Арена завершена
        OnArenaVictory();
    }

    /// <summary>
    /// Each entry's delay is counted from the previous entry's last spawn. For entries (delay 2,
    /// count 3, interval 0.5) and (delay 1, count 1), spawns land near 2, 2.5, 3 and 4 seconds.
    /// </summary>
    IEnumerator ProcessPoint(SpawnPoint sp)
    {
        float timer = 0f;
        foreach (var entry in sp.waveData.entries)
        {
            // Ждём delay
            while (timer < entry.delay)
            {
                timer += Time.deltaTime;
                yield return null;
            }
            // Resetting to zero drops the last frame's overshoot instead of carrying it into the
            // next delay.
            timer = 0f;

            sp.PlaySpawnAnimation();

            // Спавним entry.count врагов из entry.enemyPrefab
            for (int i = 0; i < entry.count; i++)
            {
                SpawnEnemy(entry, sp.transform);

                // No wait follows the last enemy, so the next entry's delay starts at once.
                if (i < entry.count - 1)
                {
                    yield return new WaitForSeconds(entry.spawnInterval);
                }
            }
        }
    }

    void SpawnEnemy(WaveEntry entry, Transform spawnPoint)
    {
        // Returning before the increment keeps the total equal to enemies actually instantiated.
        if (entry.enemyPrefabs.Length == 0) return;

        // The integer Random.Range excludes its upper bound, so every index is valid.
        GameObject prefab = entry.enemyPrefabs[Random.Range(0, entry.enemyPrefabs.Length)];
        Instantiate(prefab, spawnPoint.position, Quaternion.identity);
        totalEnemiesToKill++; // Учитываем врага
    }

    public void OnEnemyKilled()
    {
        enemiesKilled++;
        if (progressSlider != null)
        {
            progressSlider.value = enemiesKilled;
        }
    }

    public void OnBossDefeated()
    {
        arenaCompleted = true;
    }

    void OnArenaVictory()
    {
        // 1. Звук
        if (victorySound)
        {
            // PlayClipAtPoint creates a temporary source at the main camera, so no AudioSource is
            // needed on this object.
            AudioSource.PlayClipAtPoint(victorySound, Camera.main.transform.position);
        }

        // 2. Эффект
        if (victoryAnimationObject != null)
        {
            victoryAnimationObject.SetActive(true); // Включаем GameObject с анимацией
            Animator animator = victoryAnimationObject.GetComponent<Animator>();
            if (animator != null)
            {
                animator.SetTrigger("Victory"); // Триггер в Animator контроллере
            }
        }

        // 3. Сообщение
        Debug.Log("АРЕНА ПРОЙДЕНА!");
        
        // 4. Меню победы
        VictoriPanel.SetActive(true);
    }

    // Для UI
    public bool IsArenaCompleted() => arenaCompleted;
}
