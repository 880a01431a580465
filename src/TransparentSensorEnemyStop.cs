/*
 * Invisible trigger that stops an enemy head passing through it by clearing its canMove. Its mesh
 * is hidden on Awake, and only objects named with both "Enemy" and "Head" count.
 */
using UnityEngine;

public class TransparentSensorEnemyStop : MonoBehaviour
{
    private void Awake()
    {
        GetComponent<MeshRenderer>().enabled = false;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.name.Contains("Enemy") && other.gameObject.name.Contains("Head"))
        {
            other.GetComponent<HeadOfSnake>().canMove = false;
        }
    }
}
