/*
 * Controls a melee enemy that picks one of three moves each frame, in priority order. It strikes
 * at close range when the cooldown allows, lunges when the player is between attackRange and
 * jumpTriggerRange, and otherwise chases inside aggroRange. Strikes and lunges run as coroutines
 * that hold isAttacking or isJumping, and knockback holds isKnockedBack; while any of these is set
 * the AI makes no new choice. The lunge deals area damage where it lands. Death stops all
 * coroutines, reports to ArenaManager and may drop a pickup.
 */
using System.Collections;
using UnityEngine;

public class MeleeEnemy : MonoBehaviour
{
    /// <summary>
    /// currentState is declared but never read or written.
    /// </summary>
    private enum State { Idle, Run, Jump, Attack, Hit, Death }

    [Header("Stats")] 
    public float maxHealth = 50f;
    public float moveSpeed = 3f;
    public float jumpForce = 10f;
    public float jumpDuration = 0.4f;
    public float jumpCooldown = 2f;
    public float attackRange = 1.8f;
    public float jumpTriggerRange = 5f;
    public float aggroRange = 8f;
    public float attackCooldown = 1.2f;
    public int damage = 15;
    public float knockbackForce = 5f;

    [Header("Loot")] 
    public GameObject healthPickupPrefab;
    [Range(0f, 1f)] public float dropChance = 0.15f;

    [Header("References")] 
    public Transform attackPoint;
    public GameObject hitParticles;
    public GameObject attackParticles;
    public GameObject jumpParticles;
    public AudioClip jumpSound;
    public AudioClip attackSound;
    public AudioClip hurtSound;
    public AudioClip deathSound;
    
    public GameObject hitEffectPrefab;

    private Rigidbody2D rb;
    private SpriteRenderer sprite;
    private Animator anim;
    private AudioSource audioSource;
    private Transform player;
    private float currentHealth;
    private float lastAttackTime;
    private float lastJumpTime;
    /// <summary>
    /// Refreshed every frame, even during busy states, so the lunge and the strike use the latest
    /// direction to the player.
    /// </summary>
    private Vector2 moveDirection;
    private bool isJumping;
    private bool isAttacking;
    private bool isDead;
    private bool isKnockedBack;
    private State currentState;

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
        // Both timers start one cooldown in the past, so the first strike or lunge is available at
        // once.
        lastAttackTime = -attackCooldown;
        lastJumpTime = -jumpCooldown;
    }

    void Update()
    {
        if (isDead || player == null) return;

        float dist = Vector2.Distance(transform.position, player.position);
        moveDirection = (player.position - transform.position).normalized;

        if (moveDirection.x != 0) sprite.flipX = moveDirection.x < 0;

        anim.SetFloat("Speed", rb.linearVelocity.magnitude);
        // Animator parameters are refreshed before the busy check, so they also track jumps and
        // knockback.
        anim.SetBool("IsJumping", isJumping);

        if (isJumping || isAttacking || isKnockedBack) return;

        if (dist <= attackRange && Time.time >= lastAttackTime + attackCooldown)
        {
            StartCoroutine(PerformAttack());
            return;
        }

        // With the defaults, at 4 units it lunges if 2 s have passed since the last lunge and
        // otherwise chases at speed 3. Inside attackRange during the strike cooldown neither
        // branch fires, and the chase below still runs.
        if (dist <= jumpTriggerRange && dist > attackRange && Time.time >= lastJumpTime + jumpCooldown)
        {
            StartCoroutine(PerformJump());
            return;
        }

        if (dist <= aggroRange)
            rb.linearVelocity = moveDirection * moveSpeed;
        else
            rb.linearVelocity = Vector2.zero;
    }

    IEnumerator PerformJump()
    {
        isJumping = true;
        lastJumpTime = Time.time;

        rb.linearVelocity = Vector2.zero;
        // A 0.1 s standstill before the launch.
        yield return new WaitForSeconds(0.1f);

        rb.linearVelocity = moveDirection * jumpForce;
        anim.SetTrigger("Jump");
        if (jumpSound) audioSource.PlayOneShot(jumpSound);
        if (jumpParticles) Instantiate(jumpParticles, transform.position, Quaternion.identity);
        yield return new WaitForSeconds(jumpDuration);
        // The landing hit uses attackRange as its radius around the landing spot, with knockback
        // along the current moveDirection.
        Collider2D[] hits = Physics2D.OverlapCircleAll(transform.position, attackRange);
        foreach (var h in hits)
        {
            if (h.CompareTag("Player"))
            {
                PlayerController pc = h.GetComponent<PlayerController>();
                if (pc != null) pc.TakeDamage(damage, knockbackForce * moveDirection);
            }
        }
        // isJumping stays set 0.5 s after landing, so a full lunge lasts 1 s with the defaults.
        yield return new WaitForSeconds(0.5f);
        isJumping = false;
    }

    IEnumerator PerformAttack()
    {
        isAttacking = true;
        lastAttackTime = Time.time;
        
        rb.linearVelocity = Vector2.zero;

        anim.SetTrigger("Attack");
        if (attackSound) audioSource.PlayOneShot(attackSound);

        // The strike lands 0.3 s after the trigger. The next two waits keep isAttacking set 0.8 s
        // more, 1.1 s in all, just under the 1.2 s cooldown.
        yield return new WaitForSeconds(0.3f);
        AttackHit();
        yield return new WaitForSeconds(0.3f);
        yield return new WaitForSeconds(0.5f);

        isAttacking = false;
    }

    public void AttackHit()
    {
        // Without attackPoint the circle sits 0.5 units toward the player; its radius is fixed at
        // 1.5 instead of attackRange.
        Vector2 point = attackPoint ? (Vector2)attackPoint.position : (Vector2)transform.position + moveDirection * 0.5f;
        Collider2D[] hits = Physics2D.OverlapCircleAll(point, 1.5f);
        foreach (var h in hits)
        {
            if (h.CompareTag("Player"))
            {
                PlayerController pc = h.GetComponent<PlayerController>();
                if (pc != null)
                {
                    Vector2 kb = (player.position - transform.position).normalized;
                    pc.TakeDamage(damage, kb * knockbackForce);
                    if (attackParticles) Instantiate(attackParticles, player.position, Quaternion.identity);
                }
            }
        }
    }

    /// <summary>
    /// Here damage names the parameter, which hides the damage field used for the enemy's own hits.
    /// </summary>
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

    /// <summary>
    /// Velocity is not reset here; once the flag clears after 0.2 s, Update sets the movement
    /// again.
    /// </summary>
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
        // Ends any jump, strike or knockback coroutine part-way; isDead keeps Update from acting
        // on their leftover flags.
        StopAllCoroutines();
        anim.SetTrigger("Death");

        ArenaManager arena = FindObjectOfType<ArenaManager>();
        if (arena != null)
        {
            arena.OnEnemyKilled();
        }
        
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

    void OnDrawGizmosSelected()
    {
        Gizmos.color = new Color(0, 0, 1, 0.4f);
        Gizmos.DrawWireSphere(transform.position, attackRange);
        // The second circle is offset along transform.right and drawn with attackRange as its
        // radius.
        Gizmos.DrawWireSphere(transform.position + transform.right * attackRange * 0.6f, attackRange);
    }
}
