/*
 * Drives a top-down player. Update reads input, updates animator directions and starts attacks and
 * rolls. FixedUpdate turns that state into Rigidbody2D velocity. PerformAttack locks movement and
 * plays the attack animation, and PerformAttackHit damages enemies in a circle around attackPoint
 * and shakes the camera. TakeDamage lowers health, which is ignored while rolling, applies
 * knockback and calls Die at zero. Die pauses time by setting timeScale to 0.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class PlayerController : MonoBehaviour
{
    // ===============================
    // ПАРАМЕТРЫ ДВИЖЕНИЯ
    // ===============================
    [Header("Movement")]
    public float moveSpeed = 5f;

    // ===============================
    // ПАРАМЕТРЫ КУВЫРКА
    // ===============================
    [Header("Roll")]
    public float rollSpeed = 12f;
    public float rollDuration = 0.3f;
    public float rollCooldown = 1f;

    // ===============================
    // ПАРАМЕТРЫ АТАКИ
    // ===============================
    [Header("Attack Visualization")]
    public Transform attackPoint;
    [Header("Attack")]
    public float attackRadius = 1.8f;
    public int attackDamage = 15;
    public float attackCooldown = 0.5f;
    public float attackOffset = 1.2f;

    // ===============================
    // ПАРАМЕТРЫ ЗДОРОВЬЯ И МАНЫ
    // ===============================
    [Header("Stats")]
    public float maxHealth = 100f;
    public float maxMana = 100f;
    public Slider healthSlider;
    public Slider manaSlider;

    // ===============================
    // ЗВУКИ И ЭФФЕКТЫ
    // ===============================
    [Header("FX & Audio")]
    public AudioClip attackSound;
    public AudioClip rollSound;
    public AudioClip hurtSound;
    public GameObject rollFX;
    public GameObject hitEffectPrefab;

    // ===============================
    // ЭФФЕКТЫ АТАКИ (ЧАЙЛДЫ)
    // ===============================
    [Header("Slash Effects")]
    public GameObject[] slashObjects;      // 4 чайлда-эффекта замаха
    public float slashActiveTime = 0.5f;   // Как долго показывается замах

    // ===============================
    // ОТТАЛКИВАНИЕ
    // ===============================
    [Header("Knockback")]
    public float knockbackForce = 8f;

    // ===============================
    // GAME OVER
    // ===============================
    [Header("Game Over")]
    public GameObject gameOverPanel;

    // ===============================
    // КОМПОНЕНТЫ
    // ===============================
    private Rigidbody2D rb;
    private Animator animator;
    private AudioSource audioSource;
    private Collider2D playerCollider;

    // ===============================
    // СОСТОЯНИЕ
    // ===============================
    private Vector2 moveInput;
    private Vector2 lastMoveDirection = Vector2.right;
    /// <summary>
    /// Index 3 is right, matching the default lastMoveDirection so idle facing starts consistent.
    /// </summary>
    private int lastDirectionIndex = 3;

    private bool isRolling;
    private float rollTimer;
    private float rollCooldownTimer;

    private bool isAttacking;
    private float lastAttackTime;

    private bool isInvincible;
    private bool isKnockedBack;
    private bool isDead;

    private int originalLayer;
    private float currentHealth;
    private float currentMana;
    private int currentAttackDir; // 0=Верх, 1=Низ, 2=Лево, 3=Право

    private void Awake()
    {
        originalLayer = gameObject.layer;
        rb = GetComponent<Rigidbody2D>();
        animator = GetComponent<Animator>();
        audioSource = GetComponent<AudioSource>();
        playerCollider = GetComponent<Collider2D>();
    }

    private void Start()
    {
        currentHealth = maxHealth;
        currentMana = maxMana;

        if (healthSlider != null)
        {
            healthSlider.minValue = 0f;
            healthSlider.maxValue = maxHealth;
            healthSlider.interactable = false;
        }
        if (manaSlider != null)
        {
            manaSlider.minValue = 0f;
            manaSlider.maxValue = maxMana;
        }
        UpdateUI();
    }

    private void Update()
    {
        // Returning here freezes input and also the cooldown countdown below. With rollDuration
        // 0.3 and rollCooldown 1, the next roll comes at least 1.3 seconds after the previous one
        // started.
        if (isRolling) return;

        moveInput.x = Input.GetAxisRaw("Horizontal");
        moveInput.y = Input.GetAxisRaw("Vertical");

        float speed = moveInput.magnitude;

        // Raw axes are −1, 0 or 1, so a diagonal gives magnitude about 1.41. That value reaches
        // both "Speed" and the velocity in FixedUpdate.
        if (speed > 0.1f)
        {
            lastMoveDirection = moveInput.normalized;
            DetermineDirectionIndex(lastMoveDirection);
            animator.SetFloat("WalkDirection", lastDirectionIndex);
        }
        else
        {
            animator.SetFloat("IdleDirection", lastDirectionIndex);
        }

        animator.SetFloat("Speed", speed);

        // Both gates must pass. Because isAttacking stays true for 0.6 seconds, that duration, not
        // attackCooldown (0.5), spaces attacks with the default values.
        if (Input.GetMouseButtonDown(0) && !isAttacking && Time.time >= lastAttackTime + attackCooldown)
        {
            StartCoroutine(PerformAttack());
        }

        if (Input.GetKeyDown(KeyCode.Space) && !isRolling && rollCooldownTimer <= 0f)
        {
            StartRoll();
        }

        if (rollCooldownTimer > 0f)
            rollCooldownTimer -= Time.deltaTime;
    }

    private void FixedUpdate()
    {
        if (isRolling)
        {
            // The roll is timed in physics steps. On the step where time runs out, EndRoll zeroes
            // velocity and the roll velocity is not reapplied.
            rollTimer -= Time.fixedDeltaTime;
            if (rollTimer <= 0f)
            {
                EndRoll();
                return;
            }
            rb.linearVelocity = lastMoveDirection * rollSpeed;
        }
        else if (!isKnockedBack)
        {
            if (isAttacking)
            {
                rb.linearVelocity = Vector2.zero;
            }
            else
            {
                rb.linearVelocity = moveInput * moveSpeed;
            }
        }
    }

    // ===============================
    // ОПРЕДЕЛЕНИЕ НАПРАВЛЕНИЯ ДЛЯ АНИМАТОРА И ЧАЙЛДОВ
    // ===============================
    private void DetermineDirectionIndex(Vector2 dir)
    {
        // Ties, such as an exact diagonal like (1, 1), go to the horizontal branch and give index
        // 3.
        if (Mathf.Abs(dir.y) > Mathf.Abs(dir.x))
        {
            lastDirectionIndex = dir.y > 0 ? 0 : 1; // 0=Верх, 1=Низ
        }
        else
        {
            lastDirectionIndex = dir.x > 0 ? 3 : 2; // 2=Лево, 3=Право
        }
    }

    /// <summary>
    /// Same mapping as DetermineDirectionIndex, but it returns the index instead of changing the
    /// remembered facing.
    /// </summary>
    private int GetDirectionIndex(Vector2 dir)
    {
        if (Mathf.Abs(dir.y) > Mathf.Abs(dir.x))
        {
            return dir.y > 0 ? 0 : 1;
        }
        else
        {
            return dir.x > 0 ? 3 : 2;
        }
    }

    // ===============================
    // БОЕВАЯ СИСТЕМА
    // ===============================
    private IEnumerator PerformAttack()
    {
        isAttacking = true;
        lastAttackTime = Time.time;

        Vector2 mouseWorldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // The direction runs from the player's position to the cursor. The Vector2 casts drop the
        // depth returned by ScreenToWorldPoint.
        Vector2 attackDir = (mouseWorldPos - (Vector2)transform.position).normalized;
        currentAttackDir = GetDirectionIndex(attackDir);

        animator.SetFloat("AttackDirection", currentAttackDir);
        animator.SetTrigger("Attack");

        if (attackSound)
        {
            audioSource.PlayOneShot(attackSound);
        }
        // This lock time is fixed and separate from attackCooldown; it also holds velocity at zero
        // in FixedUpdate.
        float attackDuration = 0.6f;

        yield return new WaitForSeconds(attackDuration);
        isAttacking = false;
    }

    /// <summary>
    /// Вызывается через Animation Event
    /// </summary>
    public void PerformAttackHit()
    {
        // Without attackPoint there is no slash, no damage and no shake.
        if (attackPoint == null) return;
        
        ShowSlash(currentAttackDir);

        Vector2 attackPos = attackPoint.position;
        Collider2D[] hitEnemies = Physics2D.OverlapCircleAll(attackPos, attackRadius);

        // Each collider is checked on its own. An enemy with several colliders in the circle is
        // damaged once per collider, and once per matching component on that object.
        foreach (Collider2D enemy in hitEnemies)
        {
            if (enemy.CompareTag("Enemy"))
            {
                MeleeEnemy enemyAI = enemy.GetComponent<MeleeEnemy>();
                if (enemyAI)
                {
                    // Knockback is the attack's axis direction times knockbackForce, for example
                    // right gives (8, 0).
                    enemyAI.TakeDamage(attackDamage, VectorFromIndex(currentAttackDir) * knockbackForce);
                }
                FlyingEnemy flyingAI = enemy.GetComponent<FlyingEnemy>();
                if (flyingAI)
                {
                    flyingAI.TakeDamage(attackDamage, VectorFromIndex(currentAttackDir) * knockbackForce);
                }
                BossController bossAI = enemy.GetComponent<BossController>();
                if (bossAI)
                {
                    bossAI.TakeDamage(attackDamage, VectorFromIndex(currentAttackDir) * knockbackForce);
                }
            }
        }

        // Тряска вызывается отсюда, один раз
        if (CameraController.Instance != null)
        {
            // The shake runs even when nothing was hit.
            CameraController.Instance.ShakeDirectional(
                CameraController.Instance.shakeDefaultDuration,
                CameraController.Instance.shakeDefaultMagnitude,
                VectorFromIndex(currentAttackDir)
            );
        }
    }

    // ===============================
    // УПРАВЛЕНИЕ ЭФФЕКТАМИ АТАКИ
    // ===============================
    private void ShowSlash(int directionIndex)
    {
        // Скрываем все
        for (int i = 0; i < slashObjects.Length; i++)
        {
            if (slashObjects[i] != null)
                slashObjects[i].SetActive(false);
        }

        // Показываем нужный
        if (directionIndex >= 0 && directionIndex < slashObjects.Length && slashObjects[directionIndex] != null)
        {
            slashObjects[directionIndex].SetActive(true);
            StartCoroutine(HideSlashAfterDelay(directionIndex, slashActiveTime));
        }
    }

    private IEnumerator HideSlashAfterDelay(int index, float delay)
    {
        yield return new WaitForSeconds(delay);
        if (slashObjects[index] != null)
            slashObjects[index].SetActive(false);
    }

    private void StartRoll()
    {
        if (lastMoveDirection == Vector2.zero)
            lastMoveDirection = Vector2.right;

        // The layer swap and isInvincible both last until EndRoll. The roll uses the last movement
        // direction, not the mouse.
        gameObject.layer = LayerMask.NameToLayer("PlayerRolling");
        isRolling = true;
        isInvincible = true;
        rollTimer = rollDuration;
        rollCooldownTimer = rollCooldown;

        animator.SetFloat("RollDirection", lastDirectionIndex);
        animator.SetTrigger("Roll");

        if (rollSound) audioSource.PlayOneShot(rollSound);
        if (rollFX) Instantiate(rollFX, transform.position, Quaternion.identity);
    }

    private void EndRoll()
    {
        // Restores the layer captured in Awake.
        gameObject.layer = originalLayer;
        isRolling = false;
        isInvincible = false;
        rb.linearVelocity = Vector2.zero;
    }

    private Vector2 VectorFromIndex(int idx)
    {
        switch (idx)
        {
            case 0: return Vector2.up;
            case 1: return Vector2.down;
            case 2: return Vector2.left;
            case 3: return Vector2.right;
            default: return Vector2.right;
        }
    }

    // ===============================
    // ПОЛУЧЕНИЕ УРОНА
    // ===============================
    public void TakeDamage(float damage, Vector2 knockback)
    {
        // Rolling sets isInvincible, so hits during a roll are ignored entirely.
        if (isInvincible || isDead) return;

        // Вычисляем урон
        currentHealth -= damage;
        // Clamping keeps health in range. For example, 20 health minus 30 damage becomes 0, which
        // leads to Die.
        currentHealth = Mathf.Clamp(currentHealth, 0f, maxHealth);
        UpdateUI();

        if (hurtSound) audioSource.PlayOneShot(hurtSound);

        // Эффект удара по игроку
        if (hitEffectPrefab != null)
        {
            GameObject effect = Instantiate(hitEffectPrefab, transform.position, Quaternion.identity);
            Destroy(effect, 0.4f);
        }

        if (knockback.magnitude > 0f)
        {
            // A zero knockback vector skips the knockback phase.
            StartCoroutine(ApplyKnockback(knockback));
        }

        if (currentHealth <= 0f)
        {
            Die();
        }
    }

    private IEnumerator ApplyKnockback(Vector2 force)
    {
        isKnockedBack = true;
        // Velocity is set once. FixedUpdate leaves it untouched for 0.2 seconds, after which
        // normal movement overwrites it.
        rb.linearVelocity = force;
        yield return new WaitForSeconds(0.2f);
        isKnockedBack = false;
    }

    // ===============================
    // ВОССТАНОВЛЕНИЕ (опционально)
    // ===============================
    public void Heal(float amount)
    {
        // Healing is capped at maxHealth.
        currentHealth = Mathf.Min(currentHealth + amount, maxHealth);
        UpdateUI();
    }

    // ===============================
    // ИНТЕРФЕЙС И ОБРАБОТКА СМЕРТИ
    // ===============================
    private void UpdateUI()
    {
        if (healthSlider) healthSlider.value = currentHealth;
        if (manaSlider) manaSlider.value = currentMana;
    }

    private void Die()
    {
        if (isDead) return;
        isDead = true;

        Debug.Log("Игрок погиб");

        // 1. Показываем панель Game Over (без Instantiate)
        if (gameOverPanel != null)
        {
            gameOverPanel.SetActive(true);
        }

        // 2. Останавливаем время (опционально)
        Time.timeScale = 0f;
    }

    private void OnDrawGizmosSelected()
    {
        if (attackPoint == null) return;

        Gizmos.color = new Color(1f, 0f, 0f, 0.3f);
        Gizmos.DrawWireSphere(attackPoint.position, attackRadius);
    }
}
