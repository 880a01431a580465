/*
 * At a finish segment, each entry of the player's head plays the segment's text animation if it is
 * idle. It also sends the head to the next hole in order through ShootHead. Start finds the hole
 * group by name, using the parent's sibling index plus one, and switches it on.
 */
using UnityEngine;
using TMPro;

public class FinishLine : MonoBehaviour
{
    Animation textAnim;
    Transform holes;
    int tempHoldeIndex;
    private void Start()
    {
        textAnim = transform.parent.GetComponentInChildren<TextMeshPro>().GetComponent<Animation>();
        holes = transform.parent.Find("Holes" + (transform.parent.GetSiblingIndex() + 1));
        holes.gameObject.SetActive(true);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.name.Contains("Head") && !other.gameObject.name.Contains("Enemy"))
        {
            if (!textAnim.isPlaying)
                textAnim.Play();

            // Entries after the last hole do nothing. The second argument is true only for the
            // final hole; with three holes, that is the third entry.
            if (tempHoldeIndex < holes.childCount)
            {
                SnakeController.Player.ShootHead(holes.GetChild(tempHoldeIndex),
                    tempHoldeIndex + 1 >= holes.childCount);
                tempHoldeIndex++;
            }
        }
    }
}
