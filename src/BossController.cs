/*
 * Drives a 2D boss that chases the player inside aggroRange, stops within attackRange and starts a
 * timed attack coroutine once the cooldown has passed. With attackVariants set to 2 it alternates
 * between two attack stat sets, starting on a random one. The damage check lives in AttackHit,
 * which reads the variant chosen by the running attack. Damage updates an optional health bar and
 * applies scaled knockback that briefly pauses the AI. At zero health the boss reports to
 * ArenaManager, disables its collider and may drop a pickup.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BossController : MonoBehaviour
{
    [Header("Stats")]
    public float maxHealth = 150f;
    public Slider healthBarSlider; 
    public float moveSpeed = 3f;
    public float aggroRange = 10f;
    public float attackRange = 2.5f;
    public float knockbackResistance = 0.6f;
    /// <summary>
    /// Only the value 2 turns on alternation; any other value keeps every attack on variant 1.
    /// </summary>
    public int attackVariants = 1;

    [Header("Attack Variant 1")]
    public float attack1Damage = 20f;
    public float attack1Radius = 1.8f;
    public float attack1Cooldown = 1.2f;
    public float attack1Duration = 0.9f;

    [Header("Attack Variant 2 (если attackVariants = 2)")]
    public float attack2Damage = 35f;
    public float attack2Radius = 2.2f;
    public float attack2Cooldown = 2.5f;
    public float attack2Duration = 1.2f;

    [Header("Loot")]
    public GameObject healthPickupPrefab;
    [Range(0f, 1f)] public float dropChance = 0.15f;

    public GameObject attack1Effect;
    public AudioClip attack1Sound;
    public GameObject attack2Effect;
    public AudioClip attack2Sound;

    [Header("Take Damage")]
    public GameObject hurtEffect;
    public AudioClip hurtSound;

    [Header("Death")]
    public GameObject deathEffect;
    public AudioClip deathSound;

    private Rigidbody2D rb;
    private SpriteRenderer sprite;
    private Animator anim;
    private AudioSource audioSource;
    private Collider2D col;
    private Transform player;
    private float currentHealth;
    /// <summary>
    /// Starts at 0, so the first attack can't begin before Time.time reaches the current variant's
    /// cooldown.
    /// </summary>
    private float lastAttackTime;
    private bool isDead;
    private bool isAttacking;
    private bool isKnockedBack;
    /// <summary>
    /// 0 selects the attack1 fields and 1 the attack2 fields; Update, PerformAttack and AttackHit
    /// all read it.
    /// </summary>
    private int currentAttackIndex; 

    void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        sprite = GetComponent<SpriteRenderer>();
        anim = GetComponent<Animator>();
        audioSource = GetComponent<AudioSource>();
        col = GetComponent<Collider2D>();
    }

    void Start()
    {
        currentHealth = maxHealth;

        if (healthBarSlider)
        {
            healthBarSlider.value = currentHealth / maxHealth;
        }

        currentHealth = maxHealth;
        GameObject playerObj = GameObject.FindGameObjectWithTag("Player");
        if (playerObj) player = playerObj.transform;
        
        // Random.Range with int bounds excludes the maximum, so this picks 0 or 1.
        if (attackVariants == 2)
            currentAttackIndex = Random.Range(0, 2);
        else
            currentAttackIndex = 0;
    }

    void Update()
    {
        if (isDead || player == null) return;
        // Busy states freeze the AI without touching velocity, so a knockback keeps its push until
        // ApplyKnockback clears the flag.
        if (isAttacking || isKnockedBack) return;

        float dist = Vector2.Distance(transform.position, player.position);
        Vector2 dir = (player.position - transform.position).normalized;

        // Skipping dir.x == 0 keeps the last facing when the player is straight above or below.
        if (dir.x != 0) sprite.flipX = dir.x < 0;

        if (dist > attackRange && dist <= aggroRange)
        {
            rb.linearVelocity = dir * moveSpeed;
            anim.SetFloat("Speed", rb.linearVelocity.magnitude);
        }
        else if (dist <= attackRange)
        {
            rb.linearVelocity = Vector2.zero;
            anim.SetFloat("Speed", 0);

            // The cooldown belongs to the variant about to be used and counts from the previous
            // attack's start. After attack 1 at t=0 with two variants, the index has flipped to 1,
            // so the next attack waits for attack2Cooldown, 2.5 s.
            float cooldown = currentAttackIndex == 0 ? attack1Cooldown : attack2Cooldown;
            if (Time.time >= lastAttackTime + cooldown)
            {
                StartCoroutine(PerformAttack(currentAttackIndex));
            }
        }
        else
        {
            rb.linearVelocity = Vector2.zero;
            anim.SetFloat("Speed", 0);
        }
    }

    IEnumerator PerformAttack(int attackIndex)
    {
        isAttacking = true;
        lastAttackTime = Time.time;
        currentAttackIndex = attackIndex;

        anim.SetFloat("AttackType", attackIndex);
        anim.SetTrigger("Attack");

        if (attackIndex == 0)
        {
            if (attack1Sound) audioSource.PlayOneShot(attack1Sound);
            if (attack1Effect) Instantiate(attack1Effect, transform.position, Quaternion.identity);
        }
        else
        {
            if (attack2Sound) audioSource.PlayOneShot(attack2Sound);
            if (attack2Effect) Instantiate(attack2Effect, transform.position, Quaternion.identity);
        }

        // isAttacking stays set for this long: 0.9 s for variant 1 and 1.2 s for variant 2 with
        // the defaults.
        float duration = attackIndex == 0 ? attack1Duration : attack2Duration;
        yield return new WaitForSeconds(duration);

        isAttacking = false;
        // The flip happens only after the wait, so AttackHit calls during the attack still see the
        // variant that is playing.
        if (attackVariants == 2) currentAttackIndex = 1 - attackIndex;
    }

    /// <summary>
    /// Not called within this class; it hits with the stats of currentAttackIndex.
    /// </summary>
    public void AttackHit()
    {
        float dmg = currentAttackIndex == 0 ? attack1Damage : attack2Damage;
        float rad = currentAttackIndex == 0 ? attack1Radius : attack2Radius;

        Vector2 forward = sprite.flipX ? Vector2.left : Vector2.right;
        // The circle centre sits attackRange * 0.6 ahead of the facing side. With attackRange 2.5
        // that is 1.5 units left or right, with radius 1.8 or 2.2.
        Collider2D[] hits = Physics2D.OverlapCircleAll(
            (Vector2)transform.position + forward * (attackRange * 0.6f), rad
        );

        foreach (var h in hits)
        {
            if (h.CompareTag("Player"))
            {
                PlayerController pc = h.GetComponent<PlayerController>();
                if (pc != null)
                {
                    // Knockback points from boss to player and has length 5 whatever the variant.
                    Vector2 kb = (player.position - transform.position).normalized;
                    pc.TakeDamage(dmg, kb * 5f);
                }
            }
        }
    }

    public void TakeDamage(float damage, Vector2 knockback)
    {
        if (isDead) return;

        currentHealth -= damage;

        // Overkill leaves health negative; the slider clamps the value to its own range.
        if (healthBarSlider)
            healthBarSlider.value = currentHealth / maxHealth;

        if (hurtSound) audioSource.PlayOneShot(hurtSound);
        if (hurtEffect) Instantiate(hurtEffect, transform.position, Quaternion.identity);
        
        // Knockback is scaled first, so (10, 0) with resistance 0.6 becomes (6, 0). The coroutine
        // runs up to its first yield inside this call, so Die below overrides that velocity with
        // zero.
        StartCoroutine(ApplyKnockback(knockback * knockbackResistance));

        if (currentHealth <= 0f) Die();
        else anim.SetTrigger("Hit");
    }

    IEnumerator ApplyKnockback(Vector2 force)
    {
        isKnockedBack = true;
        rb.linearVelocity = force;
        yield return new WaitForSeconds(0.2f);
        isKnockedBack = false;
    }

    void Die()
    {
        isDead = true;
        anim.SetTrigger("Death");

        var arena = FindObjectOfType<ArenaManager>();

        if (arena != null)
        {
            arena.OnBossDefeated();
        }

        if (deathSound) audioSource.PlayOneShot(deathSound);
        if (deathEffect) Instantiate(deathEffect, transform.position, Quaternion.identity);
        // With the collider off and the body kinematic, the corpse stays inert for the 3 s before
        // Destroy removes it.
        col.enabled = false;
        rb.linearVelocity = Vector2.zero;
        rb.isKinematic = true;
        
        // dropChance 0 never drops; 0.15 drops about 15 percent of the time.
        if (Random.value < dropChance && healthPickupPrefab)
        {
            Instantiate(healthPickupPrefab, transform.position, Quaternion.identity);
        }

        Destroy(gameObject, 3f);
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = new Color(1, 0, 0, 0.4f);
        Gizmos.DrawWireSphere(transform.position, attackRange);
        // Draws the attackRange circle and a hit circle offset along transform.right, using
        // attack1Radius when attackVariants is at least 1 and radius 1 otherwise.
        float r = attackVariants >= 1 ? attack1Radius : 1f;
        Gizmos.DrawWireSphere(transform.position + transform.right * attackRange * 0.6f, r);
    }
}
