using UnityEngine;
using System.Collections;

public class ParabolicJump : MonoBehaviour
{
    private Vector3 startPosition;

    private float jumpHeight = 1.0f; // Total height of the jump
    private float jumpDuration = 1.0f; // Duration of the jump

    private float startTime;

    // Start is called before the first frame update
    void Start()
    {
        // The trigger collider is added at runtime, so the prefab needs only a Rigidbody if one is
        // required for trigger events.
        var thisCol = gameObject.AddComponent<SphereCollider>();
        thisCol.isTrigger = true;
    }

    public void StartJumping(Transform targ)
    {
        StartCoroutine(JumpToTarget(targ));
    }

    private IEnumerator JumpToTarget(Transform target)
    {
        // Store the starting position and time
        startPosition = transform.position;
        startTime = Time.time;

        // Ends only by getting within 0.13 of the target or by the trigger stopping it. time grows
        // past 1, so a missed target keeps the loop running.
        while (Vector3.Distance(transform.position, target.position) > .13f)
        {
            // Calculate the elapsed time
            float time = (Time.time - startTime) / jumpDuration;
            // Calculate the current position along the parabolic trajectory
            Vector3 currentPosition = CalculateJumpArc(startPosition, target.position, jumpHeight, time);

            // Update the object's position
            transform.position = currentPosition;

            // Wait for the next frame
            yield return null;
        }
    }

    /// <summary>
    /// time is normalised, with 0 at the start and 1 at the target. Base lerp plus sine arc plus
    /// parabolic terms, all zero at both ends. With jumpDuration 1 and height 1, the arc peaks at
    /// time 0.5 with extra height 1 + 1 = 2, minus distanceY.
    /// </summary>
    private Vector3 CalculateJumpArc(Vector3 start, Vector3 target, float height, float time)
    {
        // Calculate the horizontal position based on linear interpolation
        float x = Mathf.Lerp(start.x, target.x, time);
        
        float distanceY = target.y - start.y;
        
        // Calculate the vertical position using a sine function for the arc
        float y = Mathf.Lerp(start.y, target.y, time) + Mathf.Sin(time * Mathf.PI) * height;
        y += 4 * height / (jumpDuration * jumpDuration) * time * (jumpDuration - time);
        y -= distanceY * (4 * time * (jumpDuration - time)) / (jumpDuration * jumpDuration);
        // Calculate the horizontal position based on linear interpolation
        float z = Mathf.Lerp(start.z, target.z, time);

        // Return the new position
        return new Vector3(x, y, z);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.name.Contains("Targ"))
        {
            // Stops the jump so the snapped position below holds.
            StopAllCoroutines();

            VibrationManager.Instance.Vibr_SoftImpact();
            
            transform.position = other.transform.position;
            GetComponent<Animation>().Play("ScaleUpDown");
            
            var hitParticle = Instantiate(Resources.Load("HitParticle") as GameObject,transform.position,
                Quaternion.identity);
            Destroy(hitParticle,2.5f);
        }
    }
}
