/*
 * Trigger handler on a snake segment that reacts to two kinds of contact. A non-enemy segment that
 * touches an Obstacle spawns a short hit effect and asks its own snake to drop that segment. An
 * enemy segment touched by the player's head is dropped from the enemy snake, adds one segment to
 * the player and is then hidden.
 */
using UnityEngine;

public class BodyPart : MonoBehaviour
{
    [HideInInspector]
    public SnakeController snakeController;
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.name.Contains("Obstacle") && !this.gameObject.name.Contains("Enemy"))
        {
            GameObject hitParticle = Instantiate(Resources.Load("HitParticle") as GameObject, other.ClosestPoint(transform.position), Quaternion.identity);
            Destroy(hitParticle, 2.5f);
            snakeController.Shrink(this.gameObject);
        }
        else if (other.gameObject.name.Contains("Head") && !other.gameObject.name.Contains("Enemy") && this.gameObject.name.Contains("Enemy"))
        {
            // Enemy segments tagged CannotGoThrough ignore the player's head and stay in place.
            if (gameObject.CompareTag("CannotGoThrough"))
                return;
            GameObject hitParticle = Instantiate(Resources.Load("HitParticle") as GameObject, other.ClosestPoint(transform.position), Quaternion.identity);
            Destroy(hitParticle, 2.5f);
            snakeController.Shrink(this.gameObject);
            other.GetComponent<HeadOfSnake>().snakeController.Grow();
            this.gameObject.SetActive(false);
        }
    }
}
