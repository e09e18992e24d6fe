/*
 * Controls a ranged flying enemy that keeps a distance band from the player within aggroRange. It
 * backs off inside retreatDistance, closes in beyond optimalDistance and hovers in between. It
 * fires a projectile whenever the cooldown has passed, aiming at the player's position after a
 * short wind-up. Damage applies a halved, short knockback. At zero health it stops its coroutines,
 * reports to ArenaManager and may drop a pickup.
 */
using System.Collections;
using UnityEngine;

public class FlyingEnemy : MonoBehaviour
{
    [Header("Stats")]
    public float maxHealth = 40f;
    public float moveSpeed = 2.5f;
    public float optimalDistance = 5f;
    public float retreatDistance = 3f;
    public float aggroRange = 10f;
    public float attackCooldown = 2f;
    public float projectileForce = 5f;
    public float attackDamage = 12f;
    public float knockbackForce = 4f;

    [Header("Ranged Attack")]
    public GameObject projectilePrefab;
    public Transform firePoint;

    [Header("Loot")]
    public GameObject healthPickupPrefab;
    [Range(0f, 1f)] public float dropChance = 0.15f;

    [Header("Audio & Effects")]
    public AudioClip shootSound;
    public AudioClip hurtSound;
    public AudioClip deathSound;
    public GameObject shootParticles;
    public GameObject hitParticles;
    
    public GameObject hitEffectPrefab;

    private Rigidbody2D rb;
    private SpriteRenderer sprite;
    private Animator anim;
    private AudioSource audioSource;
    private Transform player;
    private float currentHealth;
    private float lastAttackTime;
    private bool isDead;
    private bool isAttacking;

    void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        sprite = GetComponent<SpriteRenderer>();
        anim = GetComponent<Animator>();
        audioSource = GetComponent<AudioSource>();
    }

    void Start()
    {
        currentHealth = maxHealth;
        player = GameObject.FindGameObjectWithTag("Player")?.transform;
        // Backdating by one cooldown lets the first shot fire as soon as the player is in range.
        lastAttackTime = -attackCooldown;
    }

    void Update()
    {
        if (isDead || player == null) return;

        float dist = Vector2.Distance(transform.position, player.position);
        Vector2 dir = (player.position - transform.position).normalized;

        if (dir.x != 0) sprite.flipX = dir.x < 0;
        // Set before this frame's velocity change, so the animator sees last frame's speed.
        anim.SetFloat("Speed", rb.linearVelocity.magnitude);

        if (dist <= aggroRange)
        {
            // With the defaults it retreats under 3 units, approaches over 5 and holds still
            // between 3 and 5.
            if (dist < retreatDistance)
                rb.linearVelocity = -dir * moveSpeed;
            else if (dist > optimalDistance)
                rb.linearVelocity = dir * moveSpeed;
            else
                rb.linearVelocity = Vector2.zero;

            // Fires at any distance inside aggroRange. The cooldown counts from the shot's start,
            // so with the defaults a new shot can begin every 2 s.
            if (Time.time >= lastAttackTime + attackCooldown)
                StartCoroutine(RangedAttack());
        }
        else
        {
            rb.linearVelocity = Vector2.zero;
        }
    }

    IEnumerator RangedAttack()
    {
        isAttacking = true;
        lastAttackTime = Time.time;
        rb.linearVelocity = Vector2.zero;

        anim.SetTrigger("Attack");
        if (shootSound) audioSource.PlayOneShot(shootSound);
        if (shootParticles && firePoint) Instantiate(shootParticles, firePoint.position, Quaternion.identity);

        // Wind-up between the attack trigger and the projectile spawn.
        yield return new WaitForSeconds(0.3f);

        if (projectilePrefab && firePoint)
        {
            GameObject proj = Instantiate(projectilePrefab, firePoint.position, Quaternion.identity);
            Projectile p = proj.GetComponent<Projectile>();
            if (p != null)
            {
                // Aim is taken now, after the wind-up, not when the attack began.
                Vector2 dir = (player.position - firePoint.position).normalized;
                // The velocity's magnitude equals projectileForce because dir is normalized.
                p.Setup(dir * projectileForce, attackDamage, knockbackForce);
            }
        }

        yield return new WaitForSeconds(0.4f);
        isAttacking = false;
    }

    public void TakeDamage(float damage, Vector2 knockback)
    {
        if (isDead) return;

        currentHealth -= damage;
        if (hurtSound) audioSource.PlayOneShot(hurtSound);
        if (hitParticles) Instantiate(hitParticles, transform.position, Quaternion.identity);
        StartCoroutine(ApplyKnockback(knockback));

        if (currentHealth <= 0f) Die();
        else anim.SetTrigger("Hit");
    }

    IEnumerator ApplyKnockback(Vector2 force)
    {
        // Only half the incoming knockback is applied, and the velocity is zeroed after 0.15 s.
        rb.linearVelocity = force * 0.5f;
        yield return new WaitForSeconds(0.15f);
        rb.linearVelocity = Vector2.zero;
    }

    void Die()
    {
        isDead = true;
        // Stops any pending knockback reset and any shot still in its wind-up, so a dying enemy
        // spawns no projectile.
        StopAllCoroutines();
        anim.SetTrigger("Death");
        
        ArenaManager arena = FindObjectOfType<ArenaManager>();
        if (arena != null) arena.OnEnemyKilled();
        
        if (deathSound) audioSource.PlayOneShot(deathSound);
        GetComponent<Collider2D>().enabled = false;
        rb.linearVelocity = Vector2.zero;
        rb.isKinematic = true;
        if (Random.value < dropChance && healthPickupPrefab)
        {
            Instantiate(healthPickupPrefab, transform.position, Quaternion.identity);
        }
        Destroy(gameObject, 2f);
    }
}
