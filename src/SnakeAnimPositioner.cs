/*
 * Trigger that sends a player head to glide onto this positioner.
 */
using UnityEngine;

public class SnakeAnimPositioner : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.name.Contains("Head") && !other.gameObject.name.Contains("Enemy"))
        {
            other.GetComponent<HeadOfSnake>().MoveToAnimPositioner(transform);
        }
    }
}
