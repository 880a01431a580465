/*
 * The first time the player's head enters this trigger, it plays the attached particle burst and
 * disables the box collider, so later entries do not replay it.
 */
using UnityEngine;

public class ConfettiSensor : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.name.Contains("Head") && !other.gameObject.name.Contains("Enemy"))
        {
            GetComponent<BoxCollider>().enabled = false;
            GetComponent<ParticleSystem>().Play();
        }
    }
}
