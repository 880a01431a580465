/*
 * Pickup that grows the player's snake on contact and shows a plus text.
 */
using System;
using UnityEngine;

public class PlusBodyPart : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.GetComponent<HeadOfSnake>() && !other.gameObject.name.Contains("Enemy"))
        {
            PlusTextsManager.Instance.ActivatePlusText(transform.position);
            GetComponent<MeshRenderer>().enabled = false;
            // Hiding the mesh and disabling the collider make it vanish and stop it triggering
            // again until it is destroyed.
            GetComponent<Collider>().enabled = false;
            var hitParticle = Instantiate(Resources.Load("HitParticle") as GameObject,transform.position,
                Quaternion.identity);
            other.GetComponent<HeadOfSnake>().snakeController.Grow();
            Destroy(hitParticle,2f);
            // Destroyed 0.2 s after its particle.
            Destroy(gameObject,2.2f);
        }
    }
}
