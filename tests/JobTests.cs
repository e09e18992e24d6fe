/*
 * Drives the game through the console host's commands, one test for each job. Each test starts a
 * scene and feeds press, slide, axis, key, mouse, click and wait lines through Run. It then reads
 * object state, animator parameters, slider values and the scene name. Times are game seconds
 * moved on by wait, so most assertions bound what must have happened inside a window, such as a
 * hit landing within 0.5 s.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One test for each job of ../shared/jobs.md, numbered as there.</summary>
public class JobTests : Play
{
    [Fact]
    public void Job01_PlayLoadsTheCutscene()
    {
        Start("MainMenu");
        Run("press MainMenu PlayGame");
        // Pressing PlayGame goes to the Akt cutscene, not straight to Game; Job05 shows Akt
        // handing over to Game.
        Assert.Equal("Akt", Engine.sceneName);
    }

    [Fact]
    public void Job02_SettingsApplyAreSavedOnCloseAndShownOnTheNextStart()
    {
        Start("MainMenu");
        Assert.False(Obj("SettingsPanel").activeSelf);
        // The settings panel is opened, both sliders are moved and it is closed again; RuleTests
        // shows that closing is what stores the values.
        Run("press MainMenu OpenSettings", "slide VolumeSlider 0.4", "slide SensitivitySlider 2.5", "press MainMenu CloseSettings");
        Animator anim = Get<Animator>("MainMenu");
        // After closing, the panel object is still active; the test asks instead for both the Open
        // and Clouse animator bools to be set.
        Assert.True(Obj("SettingsPanel").activeSelf);
        Assert.True(anim.GetBool("Open") && anim.GetBool("Clouse"));
        Assert.Equal(0.4f, AudioListener.volume);

        // The path is set again to the same file before the second Start, which models a later
        // run: the values asserted next must come from what closing the settings wrote.
        PlayerPrefs.path = PlayerPrefs.path;
        Start("MainMenu");
        Assert.Equal(0.4f, Get<Slider>("VolumeSlider").value);
        Assert.Equal(0.4f, AudioListener.volume);
        Assert.Equal(2.5f, Get<Slider>("SensitivitySlider").value);
    }

    [Theory]
    [InlineData("MainMenu", "MainMenu")]
    [InlineData("Game", "SceneLoader")]
    public void Job03_QuitEndsTheProgram(string scene, string button)
    {
        // Two console lines, the quit press and then wait 1. Time.time below 0.1 afterwards shows
        // the program ended before that wait could move the clock to about 1 s.
        System.Console.SetIn(new StringReader($"press {button} QuitGame\nwait 1\n"));
        Program.Main(new[] { scene });
        Assert.True(Application.quitting);
        Assert.True(Time.time < 0.1f);
    }

    [Fact]
    public void Job04_MusicLoopsFromTheStart()
    {
        Start("MainMenu");
        // 100 game seconds in, the clip named MenuTheme must still be playing with loop set.
        Run("wait 100");
        AudioSource music = Get<AudioSource>("Music");
        Assert.True(music.loop && music.isPlaying);
        Assert.Equal("MenuTheme", music.clip.name);
    }

    [Fact]
    public void Job05_SlidesFadeInWithSubtitlesHeldForTheirVoiceoverThenTheGameLoads()
    {
        Start("Akt");
        Image slide = Get<Image>("Slide");
        TMP_Text subtitle = Get<TMP_Text>("Subtitle");
        // Timeline in game seconds: at 0.3 s Slide1 is still fading in (alpha below 0.9); at 2.5 s
        // it is fully shown with its subtitle; at 4.5 s Slide2 is up with Voice2 playing; at 6.5 s
        // Slide2 is still shown; at 8.5 s Slide3; at 10.5 s the scene is still Akt, and by 11.5 s
        // it is Game.
        Run("wait 0.3");
        Assert.True(slide.GetComponent<CanvasGroup>().alpha < 0.9f);
        Run("wait 2.2");
        Assert.Equal(("Slide1", "The old arena wakes.", 1f), (slide.sprite.name, subtitle.text, slide.GetComponent<CanvasGroup>().alpha));
        Run("wait 2");
        Assert.Equal("Slide2", slide.sprite.name);
        Assert.Contains("Voice2", Get<AudioSource>("Cutscene").playing.Select(c => c.name));
        Run("wait 2");
        Assert.Equal("Slide2", slide.sprite.name);
        Run("wait 2");
        Assert.Equal("Slide3", slide.sprite.name);
        Run("wait 2");
        Assert.Equal("Akt", Engine.sceneName);
        Run("wait 1");
        Assert.Equal("Game", Engine.sceneName);

        // A second run, where Return one second in skips the rest of the cutscene straight to
        // Game.
        Start("Akt");
        Run("wait 1", "key Return");
        Assert.Equal("Game", Engine.sceneName);
    }

    [Fact]
    public void Job06_APanelButtonLoadsASceneAndUnfreezesTime()
    {
        Start("Game");
        // 1000 damage is far above the 200 that the health bar starts at (Job08); Job10 shows that
        // it empties the bar and sets timeScale to 0.
        Obj("Player").GetComponent<PlayerController>().TakeDamage(1000f, Vector2.zero);
        Assert.Equal(0f, Time.timeScale);
        // LoadScene takes a scene name or a build index; index 1 gives Akt, and the load puts
        // timeScale back to 1.
        Run("press SceneLoader LoadScene MainMenu");
        Assert.Equal(("MainMenu", 1f), (Engine.sceneName, Time.timeScale));
        Start("Game");
        Run("press SceneLoader LoadScene 1");
        Assert.Equal("Akt", Engine.sceneName);
    }

    [Fact]
    public void Job07_AxesWalkAndSetTheDirections()
    {
        Start("Game");
        Animator anim = Get<Animator>("Player");
        // After half a second of holding right, x must lie between 2.2 and 2.6 and WalkDirection
        // must be 3.
        Run("axis Horizontal 1", "wait 0.5");
        Assert.InRange(Player.position.x, 2.2f, 2.6f);
        Assert.Equal(3f, anim.GetFloat("WalkDirection"));
        // Walking up and then stopping leaves WalkDirection, IdleDirection and Speed all at 0 a
        // tenth of a second later.
        Run("axis Horizontal 0", "axis Vertical 1", "wait 0.2", "axis Vertical 0", "wait 0.1");
        Assert.Equal((0f, 0f, 0f), (anim.GetFloat("WalkDirection"), anim.GetFloat("IdleDirection"), anim.GetFloat("Speed")));
        // Left and up together give WalkDirection 2, not the 0 that up alone gave.
        Run("axis Horizontal -1", "axis Vertical 1", "wait 0.1");
        Assert.Equal(2f, anim.GetFloat("WalkDirection"));
    }

    [Fact]
    public void Job08_SpaceRollsInvincibleOnItsLayerThenCoolsDown()
    {
        Start("Game");
        // The player walks down for a tenth of a second, then Space with no axis held starts the
        // roll at once, on the PlayerRolling layer.
        Run("axis Vertical -1", "wait 0.1", "axis Vertical 0", "key Space");
        GameObject player = Obj("Player");
        Assert.Equal(LayerMask.NameToLayer("PlayerRolling"), player.layer);
        // Damage during the roll is ignored, so health stays at the full 200.
        player.GetComponent<PlayerController>().TakeDamage(50f, Vector2.zero);
        Assert.Equal(200f, Health);
        // 0.4 s later the roll is over (layer 0) and the player is at y between -3.4 and -4.2.
        Run("wait 0.4");
        Assert.Equal(0, player.layer);
        Assert.InRange(Player.position.y, -4.2f, -3.4f);
        // Space pressed just after the roll does nothing; after one more second, Space rolls
        // again.
        Run("key Space");
        Assert.Equal(0, player.layer);
        Run("wait 1", "key Space");
        Assert.Equal(LayerMask.NameToLayer("PlayerRolling"), player.layer);
    }

    [Fact]
    public void Job09_ASwingHitsEveryEnemyInReachShowsTheSlashAndShakesTheCamera()
    {
        Start("Game");
        // With the waves stopped, only the three placed enemies exist: a melee one to the right, a
        // flyer above and the boss to the left.
        Quiet();
        Run("wait 0.5");
        GameObject[] enemies = { Spawn(MeleePrefab, 1f, 0f), Spawn(FlyingPrefab, 0f, 1.2f), Spawn(BossPrefab, -1.5f, 0f) };
        Vector3[] before = enemies.Select(e => e.transform.position).ToArray();
        // With the mouse to the right and a click, after 0.3 s the right slash is shown and the
        // camera has been shaken to positive x.
        Run("mouse 1100 360", "click", "wait 0.3");
        Assert.True(Obj("SlashRight").activeSelf);
        Assert.True(Obj("Main Camera").transform.position.x > 0.01f);
        // Each enemy, the boss to the left included, must register a hit and end at a larger x
        // than where it was placed.
        for (int i = 0; i < 3; i++)
        {
            Assert.True(enemies[i].GetComponent<Animator>().GetBool("Hit"));
            Assert.True(enemies[i].transform.position.x > before[i].x);
        }
        Assert.True(Get<Slider>("BossHealthBar").value < 1f);
    }

    [Fact]
    public void Job10_HitsHurtAndPushTheHealthPickupHealsZeroEndsTheGame()
    {
        Start("Game");
        Quiet();
        // A melee enemy one unit to the right must hit within half a second, for 15 damage (200 to
        // 185), and push the player left past x = -0.1.
        Spawn(MeleePrefab, 1f, 0f);
        Run("wait 0.5");
        Assert.Equal(185f, Health);
        Assert.True(Player.position.x < -0.1f);
        // The pickup prefab taken from the enemy, placed at the player, brings health back to 200
        // and is gone within 0.1 s.
        Spawn(Get<MeleeEnemy>("MeleeEnemy(Clone)").healthPickupPrefab, Player.position.x, 0f);
        Run("wait 0.1");
        Assert.Equal(200f, Health);
        Assert.Equal(0, Count("HealthPickup(Clone)"));
        // Health stops at 0 rather than going below it; the game over panel shows and time is
        // frozen.
        Obj("Player").GetComponent<PlayerController>().TakeDamage(1000f, Vector2.zero);
        Assert.Equal(0f, Health);
        Assert.True(Obj("GameOverPanel").activeSelf);
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void Job11_TheCameraFollowsSmoothlyLeadsToTheMouseAndShakes()
    {
        Start("Game");
        Quiet();
        Transform camera = Obj("Main Camera").transform;
        // After 0.4 s of walking right, the camera has moved (x above 0.1) but lags at least 0.3
        // behind the player.
        Run("axis Horizontal 1", "wait 0.4", "axis Horizontal 0");
        Assert.InRange(camera.position.x, 0.1f, Player.position.x - 0.3f);
        // Two more seconds without input let it settle within 0.05 of the player, and z stays at
        // -10.
        Run("wait 2");
        Assert.InRange(camera.position.x, Player.position.x - 0.05f, Player.position.x + 0.05f);
        Assert.Equal(-10f, camera.position.z);
        // The mouse at screen x 1280 pulls the camera 2.9 to 3.05 units ahead of the player.
        Run("mouse 1280 360", "wait 2");
        Assert.InRange(camera.position.x, Player.position.x + 2.9f, Player.position.x + 3.05f);
        // An upward ShakeDirectional call must lift the camera above y = 0.02 within 0.1 s.
        CameraController.Instance.ShakeDirectional(0.15f, 0.3f, Vector2.up);
        Run("wait 0.1");
        Assert.True(camera.position.y > 0.02f);
    }

    [Fact]
    public void Job12_TheMeleeEnemyChasesLeapsAttacksAndDies()
    {
        Start("Game");
        Quiet();
        // Placed at x = 7, the enemy has closed in to between 5.5 and 6.5 after 0.3 s, and by 0.9
        // s it is leaping (IsJumping).
        GameObject enemy = Spawn(MeleePrefab, 7f, 0f);
        Run("wait 0.3");
        Assert.InRange(enemy.transform.position.x, 5.5f, 6.5f);
        Run("wait 0.6");
        Assert.True(enemy.GetComponent<Animator>().GetBool("IsJumping"));
        // The first blow lands by 1.4 s (200 to 185) and the next by 2.7 s (to 170), 15 each.
        Run("wait 0.5");
        Assert.Equal(185f, Health);
        Run("wait 1.3");
        Assert.Equal(170f, Health);

        // dropChance 1 makes the death drop a pickup for certain. 20 damage with Vector2.right * 5
        // must push the enemy more than 0.3 in 0.1 s, and 30 more, 50 in all, kill it and add one
        // to Progress.
        float x = enemy.transform.position.x;
        enemy.GetComponent<MeleeEnemy>().dropChance = 1f;
        enemy.GetComponent<MeleeEnemy>().TakeDamage(20f, Vector2.right * 5f);
        Run("wait 0.1");
        Assert.True(enemy.transform.position.x > x + 0.3f);
        enemy.GetComponent<MeleeEnemy>().TakeDamage(30f, Vector2.zero);
        Assert.True(enemy.GetComponent<Animator>().GetBool("Death"));
        Assert.Equal(1f, Progress.value);
        Assert.Equal(1, Count("HealthPickup(Clone)"));
        // 2.1 s after its death the object has been destroyed, so it compares equal to null.
        Run("wait 2.1");
        Assert.True(enemy == null);

        // Killed in an attack's windup or in a leap, it hurts no more.
        Spawn(MeleePrefab, Player.position.x + 1f, Player.position.y);
        // One enemy is placed a unit away and one 2.5 away, and both are killed 0.15 s later;
        // health must still be 170 a second after that.
        Spawn(MeleePrefab, Player.position.x - 2.5f, Player.position.y);
        Run("wait 0.15");
        KillEnemies();
        Run("wait 1");
        Assert.Equal(170f, Health);
    }

    [Fact]
    public void Job13_TheFlyingEnemyKeepsItsDistanceShootsAndDies()
    {
        Start("Game");
        Quiet();
        // A flyer 4 units to the right fires within 0.35 s. Within the next second the shot hits
        // for 12 (200 to 188) and is removed, while the shooter stays at exactly x = 4.
        GameObject shooter = Spawn(FlyingPrefab, 4f, 0f);
        Run("wait 0.35");
        Assert.Equal(1, Count("Projectile(Clone)"));
        Run("wait 1");
        Assert.Equal(188f, Health);
        Assert.Equal(0, Count("Projectile(Clone)"));
        Assert.Equal(4f, shooter.transform.position.x);
        // A second flyer placed 2 units above the player must back off to beyond 2.5 units within
        // 0.3 s.
        GameObject close = Spawn(FlyingPrefab, Player.position.x, Player.position.y + 2f);
        Run("wait 0.3");
        Assert.True(Vector2.Distance(close.transform.position, Player.position) > 2.5f);

        // 40 damage kills the flyer; the kill counts once on Progress, and the object is destroyed
        // within 2.1 s.
        shooter.GetComponent<FlyingEnemy>().TakeDamage(40f, Vector2.zero);
        Assert.True(shooter.GetComponent<Animator>().GetBool("Death"));
        Assert.Equal(1f, Progress.value);
        Run("wait 2.1");
        Assert.True(shooter == null);
    }

    [Fact]
    public void Job14_TheBossAlternatesAttacksShowsHealthResistsKnockbackAndDies()
    {
        Start("Game");
        Quiet();
        GameObject boss = Spawn(BossPrefab, 2f, 0f);
        Animator anim = boss.GetComponent<Animator>();
        // The AttackType read at 1.3 s must differ from the one at 4.5 s, and by then the boss has
        // dealt 55 damage (200 to 145).
        Run("wait 1.3");
        float first = anim.GetFloat("AttackType");
        Run("wait 3.2");
        Assert.NotEqual(first, anim.GetFloat("AttackType"));
        Assert.Equal(145f, Health);

        BossController controller = boss.GetComponent<BossController>();
        float x = boss.transform.position.x;
        // 75 damage halves the bar, so the boss has 150 health. Pushed with Vector2.right * 10 it
        // moves only 1.1 to 1.3 in 0.2 s; the next 75 kill it and complete the arena.
        controller.TakeDamage(75f, Vector2.right * 10f);
        Assert.Equal(0.5f, Get<Slider>("BossHealthBar").value);
        Run("wait 0.2");
        Assert.InRange(boss.transform.position.x - x, 1.1f, 1.3f);
        controller.TakeDamage(75f, Vector2.zero);
        Assert.True(anim.GetBool("Death"));
        Assert.True(Get<ArenaManager>("Arena").IsArenaCompleted());
    }

    [Fact]
    public void Job15_WavesSpawnTheBossFollowsAndItsDeathWinsTheArena()
    {
        Start("Game");
        // Without Quiet, the first wave begins by 1.1 s at SpawnPoint1, with its Spawn bool set,
        // SpawnHowl playing and one SpawnEffect.
        Run("wait 1.1");
        Assert.True(Get<Animator>("SpawnPoint1").GetBool("Spawn"));
        Assert.Contains("SpawnHowl", Get<AudioSource>("SpawnPoint1").playing.Select(c => c.name));
        Assert.Equal(1, Count("SpawnEffect(Clone)"));
        // Every enemy is killed each 0.1 s, for at most 70 rounds (7 game seconds), until the boss
        // appears.
        for (int i = 0; i < 70 && Obj("Boss(Clone)") == null; i++)
        {
            KillEnemies();
            Run("wait 0.1");
        }
        // By then five kills fill the bar (5 of 5), SpawnPoint2 has spawned, three spawn effects
        // exist in all, and victory still waits for the boss.
        Assert.Equal((5f, 5f), (Progress.value, Progress.maxValue));
        Assert.True(Get<Animator>("SpawnPoint2").GetBool("Spawn"));
        Assert.Equal(3, Count("SpawnEffect(Clone)"));
        Assert.False(Obj("VictoryPanel").activeSelf);

        // Killing the boss shows the victory panel and animation and plays VictoryFanfare on the
        // object named One shot audio.
        KillEnemies();
        Run("wait 0.1");
        Assert.True(Obj("VictoryPanel").activeSelf);
        Assert.True(Obj("VictoryAnimation").activeSelf && Get<Animator>("VictoryAnimation").GetBool("Victory"));
        Assert.Contains("VictoryFanfare", Get<AudioSource>("One shot audio").playing.Select(c => c.name));
    }
}
