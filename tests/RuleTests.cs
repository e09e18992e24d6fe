/*
 * Checks the smaller rules the jobs rely on: default and unsaved settings, kills counted while
 * waves still run, a wave entry with no prefab, and pickups and projectiles that ignore enemies.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules and error paths that the jobs rest on.</summary>
public class RuleTests : Play
{
    [Fact]
    public void SettingsDefaultToOneAndAreNotStoredUntilClosed()
    {
        Start("MainMenu");
        Assert.Equal((1f, 1f), (Get<Slider>("VolumeSlider").value, Get<Slider>("SensitivitySlider").value));
        Run("press MainMenu OpenSettings", "slide VolumeSlider 0.3");
        // The slider was moved but CloseSettings was never pressed, so the next start shows the
        // default 1 again.
        PlayerPrefs.path = PlayerPrefs.path;
        Start("MainMenu");
        Assert.Equal(1f, Get<Slider>("VolumeSlider").value);
    }

    [Fact]
    public void TheProgressSliderKeepsTheKillsMadeWhileWavesStillSpawn()
    {
        Start("Game");
        // Everything is killed every 0.1 s until 5.5 s, then one more second passes; the bar must
        // end at 4 of 5.
        while (Time.time < 5.5f)
        {
            KillEnemies();
            Run("wait 0.1");
        }
        Run("wait 1");
        Assert.Equal((4f, 5f), (Progress.value, Progress.maxValue));
    }

    [Fact]
    public void AnEntryWithNoPrefabDoesNotHoldBackTheBoss()
    {
        Start("Game");
        // With the second entry's prefab list emptied, the boss must still come, and the bar ends
        // at 4 of 4.
        Get<SpawnPoint>("SpawnPoint1").waveData.entries[1].enemyPrefabs = new GameObject[0];
        for (int i = 0; i < 70 && Obj("Boss(Clone)") == null; i++)
        {
            KillEnemies();
            Run("wait 0.1");
        }
        Assert.NotNull(Obj("Boss(Clone)"));
        Assert.Equal((4f, 4f), (Progress.value, Progress.maxValue));
    }

    [Fact]
    public void PickupsAndProjectilesActOnThePlayerAlone()
    {
        Start("Game");
        Quiet();
        MeleeEnemy melee = MeleePrefab.GetComponent<MeleeEnemy>();
        // An enemy, a pickup and a projectile share (6, 6); 0.1 s later the pickup and the
        // projectile must both still exist.
        Spawn(MeleePrefab, 6f, 6f);
        Spawn(melee.healthPickupPrefab, 6f, 6f);
        Spawn(FlyingPrefab.GetComponent<FlyingEnemy>().projectilePrefab, 6f, 6f).GetComponent<Projectile>().Setup(Vector2.zero, 10f, 1f);
        Run("wait 0.1");
        Assert.Equal(1, Count("HealthPickup(Clone)"));
        Assert.Equal(1, Count("Projectile(Clone)"));
    }
}
