/*
 * Plays the attached visual effect whenever a collider tagged Ground enters this trigger.
 */
using UnityEngine;

public class SmokeControl : MonoBehaviour
{
    private void OnTriggerEnter(Collider trig)
    {
        if(trig.gameObject.tag=="Ground")
            GetComponent<UnityEngine.VFX.VisualEffect>().Play();
    }
}
