/*
 * Drives one snake, either the player or an enemy depending on whether its GameObject name
 * contains "Enemy". Start spawns a separate head object and a chain of body segments behind it,
 * and Update steers the player's head from horizontal mouse drag while every segment chases the
 * part ahead of it. The static Player reference lets enemies compare lengths: whenever a snake
 * grows or shrinks, ColorEnemies makes every enemy recolor itself and tag itself as blocking when
 * it has more segments than the player. ShootHead passes the head role down the chain one segment
 * at a time and ends the level when none remain, while GameOver and Shrink react to hits reported
 * from outside. Segment counts exclude the head, and each update of the count text shows the head
 * plus the segments.
 */
using UnityEngine;

using UnityEngine.SceneManagement;

using System.Collections.Generic;

using TMPro;

using UnityEngine.UI;

public class SnakeController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake by the controller whose name lacks "Enemy". Enemies read it to compare lengths,
    /// and other scripts reach the player through it.
    /// </summary>
    public static SnakeController Player;

    #region SERIALIZED_VARIABLES
    /// <summary>
    /// Created from enemySensorPrefab in Start for enemies only, and also handed to the head.
    /// </summary>
    [HideInInspector]
    public Transform enemySensor;
    public GameObject enemySensorPrefab;

    [Space]
    [Header("Player AND Enemy Specific")]
    public GameObject segmentPrefab;
    public GameObject headPrefab;

    /// <summary>
    /// When true, Update skips the player's touch gate so segments keep following without input.
    /// FinishLineMove sets it.
    /// </summary>
    [HideInInspector]
    public bool bodyPartsFollowRegardless;

    [Header("Enemy Specific Variables - Set It Only For Enemy")]
    public int bodyPartCountsAtStart = 10;
    /// <summary>
    /// Delay before StopEnemy clears the enemy head's canMove.
    /// </summary>
    public float stopEnemyAfterSeconds = 10f;

    [Space]
    [Header("Enemy Colors - Set It Only For Enemy")]
    public Color badColor;

    public Color badColorDark;
    public Color goodColor;
    public Color goodColorDark;

    public Material enemyGoodColor;
    public Material enemyBadColor;

    [Space]
    [Header("Panels - Set It Only For Player")]
    public GameObject startPanel;
    public GameObject completedPanel;
    public GameObject failedPanel;

    [Space]
    [Header("Movement Speed and Dragging Variables")]
    public float segmentDistance = 1f;
    public float forwardSpeed = 3f;
    public float speedHorizontal = 4f;

    public float speedHorizontalMobile = 2.3f;
    /// <summary>
    /// Lerp rate for segments chasing the part ahead: the fraction of the gap covered per frame is
    /// Time.deltaTime * delayedOnX, e.g. 0.016 * 10 = 0.16.
    /// </summary>
    public float delayedOnX = 10f;
    public float delayedOnX_Android = 3f;
    /// <summary>
    /// Largest x offset a segment may have from the part ahead. For segments after the first it
    /// also caps the y offset.
    /// </summary>
    public float maxDistanceOnXBetweenParts = 0.6f;
    /// <summary>
    /// Head x is clamped to the range -clampMovementOnX..clampMovementOnX.
    /// </summary>
    public float clampMovementOnX = 3f;

    /// <summary>
    /// SetPlayerFree sets this back to true.
    /// </summary>
    [HideInInspector]
    public bool canMoveHorizontally = true;
    #endregion

    #region PRIVATE VARIABLES

    /// <summary>
    /// Body parts behind the head, nearest first. The head itself is held separately in head.
    /// </summary>
    private List<GameObject> segments;
    private GameObject head;

    /// <summary>
    /// Set by FinishLineMove. It makes Update move the head forward at 1.7 times forwardSpeed
    /// without a touch, and it blocks sideways steps.
    /// </summary>
    private bool isMovingForwardAutomatically;

    [Space]
    private bool canGoForward;
    [Space]
    private bool canGoLeft;
    [Space]
    private bool canGoRight;

    /// <summary>
    /// Set once ShootHead starts, and blocks left and right steering.
    /// </summary>
    private bool isShootingHead;

    /// <summary>
    /// False until the first real drag made while lives remain. Until then, player input only tries
    /// to start the run.
    /// </summary>
    private bool canMove;
    private bool isEnemy;

    private BodyCountTextSnake bodyCountText;

    #endregion

    private void Awake()
    {
        // The role is decided by name alone, so renaming the object in the scene changes its
        // behaviour.
        isEnemy = gameObject.name.Contains("Enemy");
        if (!isEnemy)
        {
            Player = this;
        }
    }

    private void Start()
    {
        // Android builds switch to the slower drag speed and the looser follow rate.
        if (Application.platform == RuntimePlatform.Android)
        {
            speedHorizontal = speedHorizontalMobile;
            delayedOnX = delayedOnX_Android;
        }

        // The head is a separate root object, not a child, so it moves on its own and segments
        // follow it by position.
        head = Instantiate(headPrefab, transform.position, transform.rotation);
        head.GetComponent<HeadOfSnake>().snakeController = this;
        head.GetComponent<HeadOfSnake>().forwardSpeed = forwardSpeed;

        if (isEnemy)
        {
            Invoke("StopEnemy", stopEnemyAfterSeconds);
            // Enemy heads get "_Enemy" added to their name, which sensors check together with
            // "Head" to tell them from the player's head.
            head.name += "_Enemy";
            enemySensor = Instantiate(enemySensorPrefab, transform.position, Quaternion.identity).transform;
            enemySensor.GetComponent<EnemySensor>().head = head.transform;
            enemySensor.GetComponent<EnemySensor>().snakeController = this;
            head.GetComponent<HeadOfSnake>().enemySensor = enemySensor;
            // A single TutorialBoxSensor child is moved onto the head so it travels with the
            // enemy.
            if (transform.childCount == 1)
            {
                if (transform.GetChild(0).gameObject.name.Contains("TutorialBoxSensor"))
                {
                    transform.GetChild(0).parent = head.transform;
                }
            }
        }
        else
        {
            FollowHead.Instance.AssignHead(head.transform);
            // The saved length defaults to 1, which yields a head and no segments.
            bodyPartCountsAtStart = PlayerPrefs.GetInt("Length", 1);
        }

        bodyCountText = head.GetComponentInChildren<BodyCountTextSnake>();

        segments = new List<GameObject>();
        // Example: a start count of 5 runs i = 0..3, giving four segments placed 1, 2, 3 and 4
        // segmentDistance behind along this object's forward.
        for (int i = 0; i < bodyPartCountsAtStart - 1; i++)
        {
            GameObject o = Instantiate(segmentPrefab, transform.position, transform.rotation);
            if (isEnemy)
            {
                o.name += "EnemyPart";
            }
            o.GetComponent<BodyPart>().snakeController = this;
            segments.Add(o);

            o.transform.position = transform.position - transform.forward * segmentDistance * (i + 1);
        }

        bodyCountText.UpdateBodyCountText(segments.Count + 1);

        // Delayed so that every controller has run Start and built its segments list. ColorEnemy
        // reads both its own list and the one on Player.
        Invoke("ColorEnemies", 0.5f);
    }

    void Update()
    {

        // R reloads the active scene.
        if (Input.GetKeyDown(KeyCode.R))
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        }

        // While the screen is not pressed and the head has no parent, the player's whole Update
        // pauses, segment following included. Enemies always pass this check.
        if (!bodyPartsFollowRegardless && !Input.GetMouseButton(0) && head.transform.parent == null && this == Player) return;
        // An open shop dialog or a pointer over UI stops this Update for every controller, enemies
        // included.
        if (PaymentCtrl.instance.shopDialog.activeSelf || PaymentCtrl.instance.shopHeartDialog.activeSelf) return;
        if (PaymentCtrl.instance.IsPointerOverUI()) return;

        if (!isEnemy)
        {
            #region HORIZONTAL_MOVEMENT
            // Parsed as (pressed and canMoveHorizontally) or isMovingForwardAutomatically, so
            // automatic movement runs even when horizontal movement is disabled.
            if (Input.GetMouseButton(0) && canMoveHorizontally || isMovingForwardAutomatically)
            {

                // Drag distance this frame, e.g. Mouse X 2 * 0.016 * 4 = 0.128 units.
                float val = (Input.GetAxis("Mouse X") * Time.deltaTime) * speedHorizontal;

                // The first drag larger than 0.01 starts the run if a life remains: it hides the
                // start panel and sets canMove on every head in the scene. With no lives, it opens
                // the no-lives dialog unless a shop is open.
                if (!canMove)
                {
                    if (Mathf.Abs(val) > 0.01f)
                    {
                        if (LifeManager.Instance.tempLife > 0)
                        {
                            canMove = true;

                            startPanel.SetActive(false);
                            foreach (HeadOfSnake head in FindObjectsOfType<HeadOfSnake>())
                            {
                                head.canMove = true;
                            }
                        }
                        else
                        {
                            if (!PaymentCtrl.instance.shopDialog.activeSelf && !PaymentCtrl.instance.shopHeartDialog.activeSelf)
                            {
                                PaymentCtrl.instance.noLivesDialog.SetActive(true);
                            }
                            return;
                        }
                    }
                    else
                    {
                        return;
                    }

                }


                // Reset each frame, then narrowed by the state flags and the raycasts below.
                canGoForward = canGoLeft = canGoRight = true;

                if (isShootingHead || isMovingForwardAutomatically)
                {
                    canGoLeft = false;
                    canGoRight = false;
                }

                RaycastHit hit;

                Ray ray = new Ray(head.transform.position, Vector3.forward);
                // Probe length scales with the head, e.g. a scale of 1.5 gives 1 unit.
                float distToCheck = head.transform.lossyScale.x / 1.5f;
                if (Physics.Raycast(ray, out hit, distToCheck))
                {
                    if (hit.collider.gameObject.CompareTag("CannotGoThrough"))
                    {
                        canGoForward = false;
                    }
                }

                // Each side is probed twice, from the head and from 0.15 ahead of it, so an
                // obstacle just in front still blocks the sideways step.
                Ray ray2 = new Ray(head.transform.position, Vector3.left);
                if (Physics.Raycast(ray2, out hit, distToCheck))
                {
                    if (hit.collider.gameObject.CompareTag("CannotGoThrough"))
                    {
                        canGoLeft = false;
                    }
                }

                Ray ray3 = new Ray(head.transform.position + Vector3.forward * 0.15f, Vector3.left);
                if (Physics.Raycast(ray3, out hit, distToCheck))
                {
                    if (hit.collider.gameObject.CompareTag("CannotGoThrough"))
                    {
                        canGoLeft = false;
                    }
                }

                Ray ray4 = new Ray(head.transform.position, Vector3.right);
                if (Physics.Raycast(ray4, out hit, distToCheck))
                {
                    if (hit.collider.gameObject.CompareTag("CannotGoThrough"))
                    {
                        canGoRight = false;
                    }
                }

                Ray ray5 = new Ray(head.transform.position + Vector3.forward * 0.15f, Vector3.right);
                if (Physics.Raycast(ray5, out hit, distToCheck))
                {
                    if (hit.collider.gameObject.CompareTag("CannotGoThrough"))
                    {
                        canGoRight = false;
                    }
                }

                // A step toward a blocked side is dropped entirely, not shortened.
                if ((val > 0 && canGoRight) || (val < 0 && canGoLeft))
                {
                    head.transform.position += head.transform.right * val;
                }

                // The clamp runs even on frames with no sideways step.
                head.transform.position = new Vector3(Mathf.Clamp(head.transform.position.x, -clampMovementOnX, clampMovementOnX), head.transform.position.y, head.transform.position.z);

                if (canGoForward)
                {
                    // Translate works in the head's local space, so forward follows its rotation.
                    // Automatic mode scales the speed by 1.7, turning 3 into 5.1 units per second.
                    if (isMovingForwardAutomatically)
                    {
                        head.transform.Translate(Vector3.forward * forwardSpeed * 1.7f * Time.deltaTime);
                    }
                    else
                    {
                        head.transform.Translate(Vector3.forward * forwardSpeed * Time.deltaTime);
                    }
                }
            }
            #endregion
        }

        #region SNAKE_GENERAL_MOVEMENT

        // A snake with no segments has nothing to follow.
        if (segments.Count <= 0) return;

        segments[0].transform.position = Vector3.Lerp(segments[0].transform.position,
                                                      head.transform.position,
                                                      Time.deltaTime * delayedOnX);

        // x stays within maxDistanceOnXBetweenParts of the head, and z is set directly to head z -
        // segmentDistance, so only x and y are smoothed.
        segments[0].transform.position = new Vector3(Mathf.Clamp(segments[0].transform.position.x,
                                                      head.transform.position.x - maxDistanceOnXBetweenParts,
                                                      head.transform.position.x + maxDistanceOnXBetweenParts),
                                                      segments[0].transform.position.y,
                                                      head.transform.position.z - segmentDistance);

        segments[0].transform.rotation = Quaternion.Lerp(segments[0].transform.rotation,
                                                         head.transform.rotation,
                                                         Time.deltaTime * delayedOnX);


        // Each segment chases the one before it after that one has already moved this frame, so
        // changes ripple down the chain in a single pass.
        for (int i = 1; i < segments.Count; i++)
        {

            // The target keeps the segment's own z, because z is fixed by the clamp below instead.
            Vector3 targetPos = new Vector3(segments[i - 1].transform.position.x,
                                            segments[i - 1].transform.position.y,
                                            segments[i].transform.position.z);

            segments[i].transform.position = Vector3.Lerp(segments[i].transform.position,
                                                          targetPos,
                                                          Time.deltaTime * delayedOnX);

            segments[i].transform.position = new Vector3(Mathf.Clamp(segments[i].transform.position.x,
                                                         segments[i - 1].transform.position.x - maxDistanceOnXBetweenParts,
                                                         segments[i - 1].transform.position.x + maxDistanceOnXBetweenParts),
                                                         Mathf.Clamp(segments[i].transform.position.y,
                                                         segments[i - 1].transform.position.y - maxDistanceOnXBetweenParts,
                                                         segments[i - 1].transform.position.y + maxDistanceOnXBetweenParts),
                                                         segments[i - 1].transform.position.z - segmentDistance);

            segments[i].transform.rotation = Quaternion.Lerp(segments[i].transform.rotation,
                                                             segments[i - 1].transform.rotation,
                                                             Time.deltaTime * delayedOnX);
        }

        #endregion
    }

    /// <summary>
    /// Cuts the tail from objToShrinkFrom onward. With no argument the cut starts at the
    /// second-to-last segment, so two parts go, and at least two segments must exist. Example: with
    /// 5 segments the default cut keeps indices 0..2 and the text shows 4. Cut objects lose their
    /// BodyPart component and leave the list, so Update stops moving them, but their GameObjects
    /// are not destroyed here.
    /// </summary>
    public void Shrink(GameObject objToShrinkFrom = null)
    {
        VibrationManager.Instance.Vibr_SoftImpact();

        if (objToShrinkFrom == null)
        {
            objToShrinkFrom = segments[segments.Count - 2];
        }

        int startingIndex = segments.IndexOf(objToShrinkFrom);
        int lenghtofSegments = segments.Count;

        List<GameObject> tempList = new List<GameObject>();

        for (int i = 0; i < startingIndex; i++)
        {
            tempList.Add(segments[i]);
        }

        for (int i = startingIndex; i < lenghtofSegments; i++)
        {
            Destroy(segments[i].GetComponent<BodyPart>());
        }

        segments = tempList;

        bodyCountText.UpdateBodyCountText(segments.Count + 1);

        // The length changed, so every enemy re-evaluates its color against the player.
        ColorEnemies();
    }

    /// <summary>
    /// Adds one segment behind the current tail, or behind this object when there are no segments,
    /// offset along this object's backward direction. Update then pulls it into line.
    /// </summary>
    public void Grow()
    {
        VibrationManager.Instance.Vibr_SoftImpact();

        GameObject obj;
        if (segments.Count == 0)
        {
            obj = Instantiate(segmentPrefab, transform.position, Quaternion.identity);
            obj.transform.position = transform.position - transform.forward * segmentDistance * 1f;
        }
        else
        {
            obj = Instantiate(segmentPrefab, segments[segments.Count - 1].transform.position, Quaternion.identity);
            obj.transform.position = obj.transform.position + -transform.forward * segmentDistance;
        }

        segments.Add(obj);

        obj.GetComponent<BodyPart>().snakeController = this;

        bodyCountText.UpdateBodyCountText(segments.Count + 1);

        ColorEnemies();
    }

    private void ColorEnemies()
    {
        foreach (SnakeController controller in FindObjectsOfType<SnakeController>())
        {
            controller.ColorEnemy();
        }
    }

    /// <summary>
    /// Enemies with strictly more segments than the player get the bad material and the
    /// "CannotGoThrough" tag, which the player's raycasts treat as a wall. Enemies with equal or
    /// fewer segments get the good material and are Untagged. Example: 6 against 5 is bad, 5
    /// against 5 is good.
    /// </summary>
    public void ColorEnemy()
    {
        if (Player == this)
        {
            return;
        }

        if (segments.Count > Player.segments.Count)
        {
            head.GetComponent<MeshRenderer>().material = enemyBadColor;
            head.gameObject.tag = "CannotGoThrough";
            for (int i = 0; i < segments.Count; i++)
            {
                segments[i].GetComponent<MeshRenderer>().material = enemyBadColor;
                segments[i].gameObject.tag = "CannotGoThrough";
            }

            // Images under the count text's grandparent are tinted: those named "Arrow" get the
            // dark shade and the rest get the base shade.
            Image[] images = bodyCountText.transform.parent.parent.GetComponentsInChildren<Image>();
            foreach (Image img in images)
            {
                if (img.name == "Arrow")
                {
                    img.color = badColorDark;
                }
                else
                {
                    img.color = badColor;
                }
            }
        }
        else
        {
            head.GetComponent<MeshRenderer>().material = enemyGoodColor;
            head.gameObject.tag = "Untagged";
            for (int i = 0; i < segments.Count; i++)
            {
                segments[i].GetComponent<MeshRenderer>().material = enemyGoodColor;
                segments[i].gameObject.tag = "Untagged";
            }

            Image[] images = bodyCountText.transform.parent.parent.GetComponentsInChildren<Image>();
            foreach (Image img in images)
            {

                if (img.name == "Arrow")
                {
                    img.color = goodColorDark;
                }
                else
                {

                    img.color = goodColor;
                }
            }
        }
    }

    /// <summary>
    /// Scheduled from Start for enemies. It only stops the head, and the segments keep following
    /// it.
    /// </summary>
    private void StopEnemy()
    {
        head.GetComponent<HeadOfSnake>().canMove = false;
    }

    public Transform GetHeadTransform()
    {
        return head.transform;
    }

    /// <summary>
    /// indexFromBehind 1 is the last segment, and valid values are 1..segments.Count.
    /// </summary>
    public Vector3 GetPositionOfSegmentFromBehind(int indexFromBehind)
    {
        return segments[segments.Count - indexFromBehind].transform.position;
    }

    /// <summary>
    /// Detaches the head, resets its rotation and lets HeadOfSnake move it back down. With the head
    /// detached, the player's Update again pauses whenever the screen is not pressed.
    /// </summary>
    public void SetPlayerFree()
    {
        Debug.Log("SetPlayerFree");
        canMoveHorizontally = true;
        head.transform.parent = null;
        head.transform.rotation = Quaternion.identity;
        head.GetComponent<HeadOfSnake>().MoveBackDown();
    }

    /// <summary>
    /// Together these flags make the player run forward on its own, with segments following,
    /// without any touch.
    /// </summary>
    public void FinishLineMove()
    {
        isMovingForwardAutomatically = true;
        bodyPartsFollowRegardless = true;
    }

    /// <summary>
    /// Sends the current head on a ParabolicJump toward targetTransform after removing its
    /// HeadOfSnake, Rigidbody and Collider and clearing the camera follow. With no segments left
    /// the level ends; otherwise the first segment becomes the new head.
    /// </summary>
    public void ShootHead(Transform targetTransform, bool isLastHole = false)
    {
        isShootingHead = true;

        FollowHead.Instance.AssignHead(null);

        Destroy(head.GetComponent<HeadOfSnake>());
        Destroy(head.GetComponent<Rigidbody>());
        Destroy(head.GetComponent<Collider>());

        head.AddComponent<ParabolicJump>();
        head.GetComponent<ParabolicJump>().StartJumping(targetTransform);

        if (segments.Count <= 0)
        {

            // The multiplier comes from the target's label with its first character skipped. A
            // 2-character label uses its second character and a 3-character label its last two
            // (e.g. "1" and "2" give 12). Any other length keeps 1.
            string inputText = targetTransform.parent.parent.GetComponentInChildren<TextMeshPro>().text;
            int multiplier = 1;
            if (inputText.Length == 2)
            {
                multiplier = int.Parse(inputText[1].ToString());
            }
            else if (inputText.Length == 3)
            {
                multiplier = int.Parse(inputText[1].ToString() + inputText[2].ToString());
            }

            Debug.Log("WON__" + multiplier);
            // The confetti instance is destroyed after 7 seconds.
            Destroy(Instantiate(Resources.Load("Confetti") as GameObject, head.transform.position + Vector3.forward * 2f, Quaternion.identity), 7);
            head.transform.GetChild(0).gameObject.SetActive(false);
            completedPanel.SetActive(true);
            completedPanel.GetComponent<CompletedPanelManager>().offerMoneyAmountMulitplierGround = multiplier;
            // Removing this component stops Update for this snake.
            Destroy(this);
        }
        else
        {
            // The head's first child moves onto the new head at the same local position.
            Vector3 eyePos = head.transform.GetChild(0).localPosition;
            head.transform.GetChild(0).transform.parent = segments[0].transform;
            segments[0].transform.GetChild(0).localPosition = eyePos;
            // Shows the old segment count, which equals the new head plus the segments left after
            // the shift below.
            bodyCountText.UpdateBodyCountText(segments.Count);
            head = segments[0];

            head.gameObject.name = "Head";

            // Shifting left and dropping the last entry makes the former segments[1] the new
            // segments[0].
            for (int i = 0; i < segments.Count - 1; i++)
            {
                segments[i] = segments[i + 1];
            }

            segments.RemoveAt(segments.Count - 1);

            // Camera follow resumes only on the last hole. Until then FollowHead keeps the null
            // head set above.
            if (isLastHole)
            {
                FollowHead.Instance.AssignHead(head.transform);
            }
        }

    }

    public void GameOver()
    {
        VibrationManager.Instance.Vibr_Error();
        // A second hit after failure returns here before losing another life, although the
        // vibration above still plays.
        if(failedPanel.activeInHierarchy){
            return;
        }
        Instantiate(Resources.Load("HitParticle") as GameObject, head.transform.position, Quaternion.identity);
        LifeManager.Instance.LifeLose();
        failedPanel.SetActive(true);
        // Destroying this component stops input handling and segment following.
        Destroy(this);
    }
}
