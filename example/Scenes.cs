// The three scenes, built in code as their Unity scenes would hold them, with the values a designer
// would set in the Inspector. Art and sound are blank placeholders.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Scenes take build indices in this order, so LoadScene(0) opens MainMenu, 1 opens Akt and 2
    /// opens Game.
    /// </summary>
    public static void Register()
    {
        Engine.AddScene("MainMenu", MainMenu);
        Engine.AddScene("Akt", Akt);
        Engine.AddScene("Game", Game);
    }

    static void MainMenu()
    {
        GameObject menu = Make("MainMenu");
        MainMenuManager manager = menu.AddComponent<MainMenuManager>();
        manager.anim = menu.AddComponent<Animator>();
        manager.settingsPanel = Make("SettingsPanel");
        manager.volumeSlider = UiSlider("VolumeSlider", 0f, 1f, manager.settingsPanel);
        manager.sensitivitySlider = UiSlider("SensitivitySlider", 0.1f, 5f, manager.settingsPanel);
        manager.menuMusic = Clip("MenuTheme", 90f);
        // The menu music clip is shared by the manager and a separate MusicPlayer object.
        Make("Music").AddComponent<MusicPlayer>().musicClip = manager.menuMusic;
    }

    static void Akt()
    {
        GameObject cutscene = Make("Cutscene");
        CutscenePlayer player = cutscene.AddComponent<CutscenePlayer>();
        cutscene.AddComponent<AudioSource>();
        player.backgroundImage = Make("Background").AddComponent<Image>();
        player.backgroundImage.sprite = new Sprite { name = "BackgroundArt" };
        player.slideImage = Make("Slide").AddComponent<Image>();
        player.subtitleText = Make("Subtitle").AddComponent<TMP_Text>();
        // Only the second slide has a voiceover clip; the others leave it null.
        player.slides = new[]
        {
            new Slide { image = new Sprite { name = "Slide1" }, subtitle = "The old arena wakes." },
            new Slide { image = new Sprite { name = "Slide2" }, subtitle = "Hold out until the last wave falls.", voiceover = Clip("Voice2", 3f) },
            new Slide { image = new Sprite { name = "Slide3" }, subtitle = "Then face its keeper." },
        };
        player.nextSceneName = "Game";
    }

    /// <summary>
    /// Prefabs are built and set up first, each handed to Engine.Prefab once its children exist, so
    /// the children leave the scene with it and get no messages. The pickup comes first because
    /// every enemy points at it.
    /// </summary>
    static void Game()
    {
        // Pickup and projectile are triggers, while enemies and the player are solid. Two solid
        // colliders raise no trigger message, so contact between an enemy and the player sends
        // none.
        GameObject pickup = Body("HealthPickup", "Untagged", 0.5f, true);
        pickup.AddComponent<HealthPickup>();
        Engine.Prefab(pickup);

        GameObject projectile = Body("Projectile", "Untagged", 0.25f, true);
        projectile.AddComponent<Projectile>();
        Engine.Prefab(projectile);

        GameObject meleeObject = Enemy("MeleeEnemy", 0.5f);
        MeleeEnemy melee = meleeObject.AddComponent<MeleeEnemy>();
        melee.healthPickupPrefab = pickup;
        melee.dropChance = 0.25f;
        melee.attackSound = Clip("Bite", 0.4f);
        melee.deathSound = Clip("MeleeDeath", 1f);
        Engine.Prefab(meleeObject);

        GameObject flyingObject = Enemy("FlyingEnemy", 0.5f);
        FlyingEnemy flying = flyingObject.AddComponent<FlyingEnemy>();
        flying.projectilePrefab = projectile;
        // The fire point is a child half a unit below the enemy, so it moves with it and leaves
        // the scene with the prefab.
        flying.firePoint = Make("FirePoint", 0f, -0.5f, flyingObject).transform;
        flying.healthPickupPrefab = pickup;
        flying.dropChance = 0.25f;
        flying.shootSound = Clip("Shot", 0.3f);
        Engine.Prefab(flyingObject);

        GameObject bossObject = Enemy("Boss", 1f);
        BossController boss = bossObject.AddComponent<BossController>();
        // Setting the boss's Attack trigger calls AttackHit 0.4 s later; the Animator comes from
        // Enemy.
        bossObject.GetComponent<Animator>().AddEvent("Attack", "AttackHit", 0.4f);
        // The health bar is a child of the boss, so each spawned copy gets its own bar and its
        // healthBarSlider points at that copy.
        boss.healthBarSlider = UiSlider("BossHealthBar", 0f, 1f, bossObject);
        boss.attackVariants = 2;
        boss.healthPickupPrefab = pickup;
        boss.deathSound = Clip("BossDeath", 2f);
        Engine.Prefab(bossObject);

        GameObject spawnEffect = Make("SpawnEffect");
        Engine.Prefab(spawnEffect);

        GameObject playerObject = Body("Player", "Player", 0.5f);
        PlayerController player = playerObject.AddComponent<PlayerController>();
        player.maxHealth = 200f;
        player.attackDamage = 25;
        playerObject.AddComponent<SpriteRenderer>();
        // Setting Attack on the player calls PerformAttackHit 0.2 s later.
        playerObject.AddComponent<Animator>().AddEvent("Attack", "PerformAttackHit", 0.2f);
        playerObject.AddComponent<AudioSource>();
        player.attackPoint = Make("AttackPoint", 0f, 0f, playerObject).transform;
        // Inactive children one unit up, down, left and right, in that order in the array.
        player.slashObjects = new[]
        {
            Hidden(Make("SlashUp", 0f, 1f, playerObject)), Hidden(Make("SlashDown", 0f, -1f, playerObject)),
            Hidden(Make("SlashLeft", -1f, 0f, playerObject)), Hidden(Make("SlashRight", 1f, 0f, playerObject)),
        };
        player.healthSlider = UiSlider("HealthBar", 0f, 1f);
        player.manaSlider = UiSlider("ManaBar", 0f, 1f);
        player.gameOverPanel = Hidden(Make("GameOverPanel"));
        player.attackSound = Clip("Swing", 0.3f);
        player.rollSound = Clip("Roll", 0.3f);
        player.hurtSound = Clip("Hurt", 0.3f);

        // Camera.main finds this object by its MainCamera tag.
        GameObject cameraObject = Make("Main Camera");
        cameraObject.tag = "MainCamera";
        cameraObject.transform.position = new Vector3(0f, 0f, -10f);
        cameraObject.AddComponent<Camera>();
        cameraObject.AddComponent<CameraController>();

        ArenaManager arena = Make("Arena").AddComponent<ArenaManager>();
        // SpawnPoint1 at (-7, 4) holds two entries and SpawnPoint2 at (7, -4) holds one; each
        // point gets its own WaveData.
        arena.spawnPoints = new List<Transform>
        {
            SpawnPoint("SpawnPoint1", -7f, 4f, spawnEffect,
                new WaveEntry { delay = 1f, enemyPrefabs = new[] { meleeObject }, count = 2, spawnInterval = 1f },
                new WaveEntry { delay = 4f, enemyPrefabs = new[] { flyingObject } }),
            SpawnPoint("SpawnPoint2", 7f, -4f, spawnEffect,
                new WaveEntry { delay = 2f, enemyPrefabs = new[] { meleeObject, flyingObject }, count = 2, spawnInterval = 2f }),
        };
        arena.progressSlider = UiSlider("ProgressBar", 0f, 1f);
        // The victory panel stays active, while the victory animation object starts hidden.
        arena.VictoriPanel = Make("VictoryPanel");
        arena.victoryAnimationObject = Hidden(Make("VictoryAnimation"));
        arena.victoryAnimationObject.AddComponent<Animator>();
        arena.victorySound = Clip("VictoryFanfare", 4f);
        arena.bossPrefab = bossObject;
        arena.bossSpawnPoint = Make("BossSpawnPoint", 0f, 6f).transform;

        Make("SceneLoader").AddComponent<SceneLoader>();
        Make("Music").AddComponent<MusicPlayer>().musicClip = Clip("BattleTheme", 120f);
    }

    /// <summary>
    /// Builds a spawn point with its own WaveData asset holding the given entries, its own Animator
    /// and a fresh SpawnHowl clip, and returns its transform for the arena's list.
    /// </summary>
    static Transform SpawnPoint(string name, float x, float y, GameObject effect, params WaveEntry[] entries)
    {
        GameObject g = Make(name, x, y);
        SpawnPoint point = g.AddComponent<SpawnPoint>();
        point.waveData = ScriptableObject.CreateInstance<WaveData>();
        point.waveData.entries.AddRange(entries);
        point.animator = g.AddComponent<Animator>();
        point.spawnEffectPrefab = effect;
        point.spawnSound = Clip("SpawnHowl", 1f);
        return g.transform;
    }

    /// <summary>
    /// Position is set after parenting, so x and y are relative to the parent when one is given and
    /// are world values otherwise; z is always 0.
    /// </summary>
    static GameObject Make(string name, float x = 0f, float y = 0f, GameObject parent = null)
    {
        var g = new GameObject(name);
        if (parent) g.transform.parent = parent.transform;
        g.transform.localPosition = new Vector3(x, y, 0f);
        return g;
    }

    /// <summary>
    /// Deactivates and returns the same object so it can wrap a Make call.
    /// </summary>
    static GameObject Hidden(GameObject g)
    {
        g.SetActive(false);
        return g;
    }

    /// <summary>
    /// Adds a Rigidbody2D at rest and a circle collider of the given radius, solid unless trigger
    /// is true.
    /// </summary>
    static GameObject Body(string name, string tag, float radius, bool trigger = false)
    {
        GameObject g = Make(name);
        g.tag = tag;
        g.AddComponent<Rigidbody2D>();
        CircleCollider2D collider = g.AddComponent<CircleCollider2D>();
        collider.radius = radius;
        collider.isTrigger = trigger;
        return g;
    }

    /// <summary>
    /// Tagged Enemy and solid, with the renderer, Animator and AudioSource each enemy prefab gets.
    /// </summary>
    static GameObject Enemy(string name, float radius)
    {
        GameObject g = Body(name, "Enemy", radius);
        g.AddComponent<SpriteRenderer>();
        g.AddComponent<Animator>();
        g.AddComponent<AudioSource>();
        return g;
    }

    /// <summary>
    /// minValue is set before maxValue, and each re-clamps the value, which starts at 0: for 0..1
    /// it stays 0, and for 0.1..5 it becomes 0.1, with no listener attached yet to hear it.
    /// </summary>
    static Slider UiSlider(string name, float min, float max, GameObject parent = null)
    {
        Slider slider = Make(name, 0f, 0f, parent).AddComponent<Slider>();
        slider.minValue = min;
        slider.maxValue = max;
        return slider;
    }

    /// <summary>
    /// The length is how long an AudioSource reports the clip as playing.
    /// </summary>
    static AudioClip Clip(string name, float length) => new AudioClip { name = name, length = length };
}
