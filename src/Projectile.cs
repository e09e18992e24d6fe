using UnityEngine;

/// <summary>
/// Flies at the velocity FlyingEnemy gives it; hurts the Player it touches along its flight and is
/// destroyed.
/// </summary>
public class Projectile : MonoBehaviour
{
    private Rigidbody2D rb;
    private Vector2 velocity;
    private float damage;
    private float knockbackForce;

    void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
    }

    public void Setup(Vector2 velocity, float damage, float knockbackForce)
    {
        this.velocity = velocity;
        this.damage = damage;
        this.knockbackForce = knockbackForce;
        rb.linearVelocity = velocity;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            PlayerController player = other.GetComponent<PlayerController>();
            if (player)
            {
                player.TakeDamage(damage, velocity.normalized * knockbackForce);
                Destroy(gameObject);
            }
        }
    }
}
