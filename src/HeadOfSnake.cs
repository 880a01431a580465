/*
 * Moves and resolves collisions for one snake head. A head counts as an enemy when its object name
 * contains "Enemy". Each frame, while it has no parent, it casts a ray 4 units down and eases its
 * height toward any "Ground" below it. A player head over "Water" and below -1.35 ends the game.
 * An enemy head stays still until canMove is set; then it advances and tracks its sensor's x.
 * Triggers end the game, free the player, or let the player eat an enemy. Coroutines glide the
 * head onto an animation positioner, lower it back to the ground, or slide it to the finish-line
 * centre.
 */
using System.Collections;
using UnityEngine;

public class HeadOfSnake : MonoBehaviour
{
    private float clampMovementOnX = 3f;

    /// <summary>
    /// Units per second along the head's local forward; in Update only enemy heads use it.
    /// </summary>
    [HideInInspector] public float forwardSpeed = 3f;
    /// <summary>
    /// Scales the lerp toward the sensor as enemyHorizontalSpeed * 0.73 * deltaTime; for example, 2
    /// at 60 fps closes about 2.4% of the x gap per frame.
    /// </summary>
    public float enemyHorizontalSpeed;
    /// <summary>
    /// Start forces this to false for enemies, and Update returns before moving an enemy while it
    /// is false.
    /// </summary>
    [HideInInspector] public bool canMove = true;
    /// <summary>
    /// While true, an enemy snaps to the sensor x plus movingOffsetOnX each frame instead of
    /// lerping toward it.
    /// </summary>
    private bool canWiggle = true;
    private bool isEnemy;
    private Transform head;

    /// <summary>
    /// Height MoveDown settles on; it keeps the start height or the last ground target when
    /// MoveDown's raycast finds no ground.
    /// </summary>
    private float tempTargetOnY;

    [SerializeField] private float movingOffsetOnX;

    [HideInInspector] public SnakeController snakeController;

    /// <summary>
    /// Only enemies use this: Update reads its position every frame, so it must be assigned before
    /// canMove is enabled.
    /// </summary>
    [HideInInspector] public Transform enemySensor;

    private void Start()
    {
        tempTargetOnY = transform.position.y;
        // Enemy status is read once from the name here, so renaming the object later does not
        // change it.
        isEnemy = gameObject.name.Contains("Enemy");
        if (isEnemy) canMove = false;
        head = transform;
        // Forced to trigger so the OnTriggerEnter contacts below fire instead of physical
        // collisions.
        GetComponent<CapsuleCollider>().isTrigger = true;
    }

    void Update()
    {
        // Once MoveTowardsTarget parents the head to a positioner, all ground following and enemy
        // movement stop here so the parent's animation drives it.
        if (transform.parent != null) return;

        Ray downwardsRay = new Ray(transform.position, Vector3.down);
        RaycastHit hit;
        float maxRaycasrDistance = 4.0f;
        // Raycast to detect ground
        if (Physics.Raycast(downwardsRay, out hit, maxRaycasrDistance))
        {
            // Target y is the hit point + half the local y scale + 0.1; the lerp factor 10 *
            // deltaTime closes about 17% of the gap per frame at 60 fps.
            if (hit.collider.gameObject.name.Contains("Ground"))
                transform.position = new Vector3(transform.position.x,
                    Mathf.Lerp(transform.position.y, hit.point.y + transform.localScale.y / 2 + 0.1f,
                        10 * Time.deltaTime),
                    transform.position.z);

            // A water hit alone is not enough: a player head must also have sunk below -1.35.
            if (hit.collider.gameObject.name.Contains("Water") && !isEnemy && transform.position.y < -1.35f)
                snakeController.GameOver();
            Debug.DrawLine(downwardsRay.origin, hit.point, Color.red);
        }
        else
        {
            Debug.DrawLine(downwardsRay.origin, downwardsRay.origin + downwardsRay.direction * maxRaycasrDistance, Color.green);
        }


        if (isEnemy)
        {
            if (!canMove) return;
            // Translate moves in local space, so the enemy advances along its own forward axis.
            head.transform.Translate(Vector3.forward * forwardSpeed * Time.deltaTime);
            if (canWiggle)
            {
                head.transform.position = new Vector3(enemySensor.position.x + movingOffsetOnX, head.position.y,
                    head.position.z);
                return;
            }

            // Enemy snake inside here...
            head.transform.position = new Vector3(
                Mathf.Lerp(transform.position.x, enemySensor.position.x, enemyHorizontalSpeed * .73f * Time.deltaTime),
                head.transform.position.y, head.transform.position.z);
            // This is a full 3D distance, so the head also has to be close in y and z before it
            // switches back to wiggling.
            if (Vector3.Distance(head.position, enemySensor.position) < .2f) SetWiggle(true);
        }
    }

    /// <summary>
    /// Needs an Animation component; it plays that component's default clip or stops it to match
    /// the flag.
    /// </summary>
    public void SetWiggle(bool doesWiggle)
    {
        canWiggle = doesWiggle;
        if (canWiggle)
            GetComponent<Animation>().Play();
        else
            GetComponent<Animation>().Stop();
    }

    private void OnTriggerEnter(Collider other)
    {
        // Player-only contacts are chosen by name: "Head" without "Enemy".
        if (gameObject.name.Contains("Head") && !gameObject.name.Contains("Enemy"))
        {
            if (other.gameObject.name.Contains("Obstacle"))
            {
                // Die
                snakeController.GameOver();
            }
            else if (other.gameObject.name.Contains("EndOfPipe"))
            {
                Destroy(other.gameObject);
                // Frees the player through the static SnakeController.Player, not through this
                // head's own controller.
                SnakeController.Player.SetPlayerFree();
            }
        }

        // The other collider's origin must also lie within 1 unit of this enemy head.
        if (isEnemy && Vector3.Distance(other.transform.position, transform.position) <= 1f)
        {
            if (other.gameObject.name.Contains("Head") && !other.gameObject.name.Contains("Enemy") &&
                gameObject.name.Contains("Enemy"))
            {
                // An enemy whose material name contains "Bad" cannot be eaten, and the contact is
                // ignored.
                if (GetComponent<MeshRenderer>().material.name.Contains("Bad")) return;

                Instantiate(Resources.Load("HitParticle") as GameObject, other.ClosestPoint(transform.position),
                    Quaternion.identity);
                // The player's controller grows, then this enemy's controller, its sensor and this
                // head are destroyed.
                other.gameObject.GetComponent<HeadOfSnake>().snakeController.Grow();
                Destroy(snakeController.gameObject);
                Destroy(enemySensor.gameObject);
                Destroy(gameObject);
            }
        }
    }

    public void MoveToAnimPositioner(Transform target)
    {
        // MoveDown later clears bodyPartsFollowRegardless; nothing in this class sets
        // canMoveHorizontally back.
        snakeController.bodyPartsFollowRegardless = true;
        snakeController.canMoveHorizontally = false;
        StartCoroutine(MoveTowardsTarget(target));
    }

    private IEnumerator MoveTowardsTarget(Transform targ)
    {
        // Moves at 10 units per second, so a 2-unit gap takes about 0.2 s.
        while (Vector3.Distance(transform.position, targ.position) > .1f)
        {
            transform.position = Vector3.MoveTowards(transform.position, targ.position, 10 * Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }

        transform.position = targ.position;
        // Parenting makes Update return early until something unparents the head.
        transform.parent = targ;
        // Plays the Animation found on the target or its nearest ancestor that has one.
        targ.GetComponentInParent<Animation>().Play();
    }

    public void MoveBackDown()
    {
        StartCoroutine(MoveDown());
    }

    private IEnumerator MoveDown()
    {
        // Takes a fresh ground reading, so the head settles onto the ground below its current
        // position.
        Ray downwardsRay = new Ray(transform.position, Vector3.down);
        RaycastHit hit;
        float maxRaycasrDistance = 4.0f;
        // Raycast to detect ground
        if (Physics.Raycast(downwardsRay, out hit, maxRaycasrDistance))
            if (hit.collider.gameObject.name.Contains("Ground"))
                tempTargetOnY = hit.point.y + transform.localScale.y / 2 + 0.1f;

        // Only y differs between the two points, so this is the vertical gap.
        while (Vector3.Distance(transform.position, new Vector3(transform.position.x, tempTargetOnY, transform.position.z)) >
               .1f)
        {
            transform.position = new Vector3(transform.position.x,
                Mathf.Lerp(transform.position.y, tempTargetOnY, 10 * Time.deltaTime),
                transform.position.z);
            yield return new WaitForEndOfFrame();
        }

        transform.position = new Vector3(transform.position.x, tempTargetOnY, transform.position.z);
        // Body parts stop being forced to follow only after the head has snapped to the ground.
        snakeController.bodyPartsFollowRegardless = false;
    }

    public void StartMovingToCenter(float targetPosX)
    {
        StartCoroutine(MoveToCenter(targetPosX));
    }

    private IEnumerator MoveToCenter(float posOnX)
    {
        // FinishLineMove is called once, before the slide starts.
        snakeController.FinishLineMove();
        // The lerp stops within 0.1 of the target x and is then snapped exactly.
        while (Mathf.Abs(transform.position.x - posOnX) > .1f)
        {
            transform.position = new Vector3(Mathf.Lerp(transform.position.x, posOnX, 10 * Time.deltaTime),
                transform.position.y, transform.position.z);
            yield return new WaitForEndOfFrame();
        }

        transform.position = new Vector3(posOnX, transform.position.y, transform.position.z);
    }
}
