/*
 * Heals a collider tagged Player that enters this trigger and owns a PlayerController by
 * healAmount, then destroys the pickup.
 */
using UnityEngine;

public class HealthPickup : MonoBehaviour
{
    public float healAmount = 30f;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            PlayerController player = other.GetComponent<PlayerController>();
            if (player)
            {
                player.Heal(healAmount);
                Destroy(gameObject);
            }
        }
    }
}
