/*
 * Trigger that starts a player head sliding to this object's x, then destroys itself so it fires
 * once.
 */
using System;
using UnityEngine;

public class MakePlayerMoveToCenter : MonoBehaviour
{
    
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.name.Contains("Head"))
        {
            if (!other.gameObject.name.Contains("Enemy"))
            {
                other.GetComponent<HeadOfSnake>().StartMovingToCenter(transform.position.x);
                Destroy(gameObject);
            }
        }
    }
}
