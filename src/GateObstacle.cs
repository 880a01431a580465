/*
 * A gate shows its signed value as text, and Start gives it a good or bad material. When the
 * player's head enters, a positive value grows the player by that many segments. A zero or
 * negative value places a temporary invisible obstacle at a segment counted from the tail. A hit
 * effect is then spawned and the gate's whole parent is destroyed.
 */
using UnityEngine;
using TMPro;

public class GateObstacle : MonoBehaviour
{
    public TextMeshPro valueText;
    public int value;
    public MeshRenderer gateMesh;
    public MeshRenderer gateMesh2;
    public Material gateGoodMat;
    public Material gateBadMat;
    private void Start()
    {
        // Zero shows as 0 without a plus sign and still gets the good material, because only
        // values below zero use gateBadMat.
        if (value <= 0)
            valueText.text = value.ToString();
        else
            valueText.text = "+" + value.ToString();
        if (value < 0)
            gateMesh.material = gateMesh2.material = gateBadMat;
        else
            gateMesh.material = gateMesh2.material = gateGoodMat;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.name.Contains("Head") && !other.gameObject.name.Contains("Enemy"))
        {
            if (value > 0)
            {
                // A value of 3 calls Grow three times, one segment per call.
                for (int i = 0; i < value; i++)
                {
                    SnakeController.Player.Grow();
                }
            }
            else
            {
                // For -3, Mathf.Abs gives 3, so the obstacle is placed at the position
                // GetPositionOfSegmentFromBehind returns for 3. It is destroyed two seconds later.
                GameObject invisibleObstacle = Instantiate(Resources.Load("InvisibleObstacle") as GameObject,
                    SnakeController.Player.GetPositionOfSegmentFromBehind(Mathf.Abs(value)), Quaternion.identity);
                Destroy(invisibleObstacle, 2);
            }
            GameObject hitParticle = Instantiate(Resources.Load("HitParticle") as GameObject, other.ClosestPoint(transform.position), Quaternion.identity);
            Destroy(hitParticle, 2.5f);
            Destroy(transform.parent.gameObject);
        }
    }
}
