/*
 * Invisible trigger that shows its configured tutorial once when the player's head enters it and
 * then destroys itself.
 */
using UnityEngine;

public class TutorialBoxSensor : MonoBehaviour
{
    public TutorialBox.TutorialType typeOfTutorialToShow;
    public float tutorialShowDuration = 5f;

    private void Awake()
    {
        GetComponent<MeshRenderer>().enabled = false;
    }

    private void OnTriggerEnter(Collider other)
    {
        // Enemy heads carry both "Head" and "Enemy" in their names, so the second check leaves
        // only the player's head.
        if (other.gameObject.name.Contains("Head"))
        {
            if (other.gameObject.name.Contains("Enemy"))
            {
                return;
            }
            TutorialBox.Instance.ShowTutorialBox(typeOfTutorialToShow, tutorialShowDuration);
            Destroy(gameObject);
        }
    }
}
