/*
 * Base class for the test classes. The constructor seeds Random with 7 and points PlayerPrefs at a
 * new temporary file; tests then drive the static Program host through Start and Run and find
 * objects by name.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the host's scenes and gives them input through its commands, as a player would.</summary>
public abstract class Play
{
    protected Play()
    {
        // The fixed seed makes Random-driven behaviour repeat on every run, and the GUID file name
        // keeps settings saved by one test out of the next.
        Random.InitState(7);
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), $"arena-prefs-{System.Guid.NewGuid()}.txt");
    }

    protected static void Start(string scene) => Program.Start(scene);

    protected static void Run(params string[] lines)
    {
        foreach (string line in lines) Program.Run(line);
    }

    /// <summary>Any object in the scene by name, hidden ones included.</summary>
    protected static GameObject Obj(string name) => Engine.Objects.FirstOrDefault(g => g.name == name);
    protected static T Get<T>(string name) => Obj(name).GetComponent<T>();
    /// <summary>
    /// Matching is by full name, so copies of a prefab are counted under their "(Clone)" name.
    /// </summary>
    protected static int Count(string name) => Engine.Objects.Count(g => g.name == name);
    protected static Transform Player => Obj("Player").transform;
    protected static float Health => Get<Slider>("HealthBar").value;
    protected static Slider Progress => Get<Slider>("ProgressBar");

    protected static GameObject Spawn(GameObject prefab, float x, float y) =>
        Object.Instantiate(prefab, new Vector3(x, y, 0f), Quaternion.identity);
    /// <summary>
    /// The first prefabs of SpawnPoint1's first and second wave entries serve as the melee and
    /// flying enemy.
    /// </summary>
    protected static GameObject MeleePrefab => Get<SpawnPoint>("SpawnPoint1").waveData.entries[0].enemyPrefabs[0];
    protected static GameObject FlyingPrefab => Get<SpawnPoint>("SpawnPoint1").waveData.entries[1].enemyPrefabs[0];
    protected static GameObject BossPrefab => Get<ArenaManager>("Arena").bossPrefab;

    /// <summary>Stops the arena's waves, so that only the enemies a test places are there.</summary>
    protected static void Quiet()
    {
        ArenaManager arena = Get<ArenaManager>("Arena");
        arena.StopAllCoroutines();
        // The progress maximum goes up to 10, above the 5 that the waves set (Job15).
        arena.progressSlider.maxValue = 10;
    }

    protected static void KillEnemies()
    {
        // A copy is walked because deaths can create objects, such as pickups, while the loop
        // runs; 1000 damage is well above the boss's 150 health.
        foreach (GameObject g in Engine.Objects.ToArray())
        {
            g.GetComponent<MeleeEnemy>()?.TakeDamage(1000f, Vector2.zero);
            g.GetComponent<FlyingEnemy>()?.TakeDamage(1000f, Vector2.zero);
            g.GetComponent<BossController>()?.TakeDamage(1000f, Vector2.zero);
        }
    }
}
