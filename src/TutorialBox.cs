/*
 * Shows one of two tutorial messages, the "EatSnake" or "EatSphere" child, by playing an
 * in-animation and scheduling an out-animation after a given delay. The last instance to wake
 * becomes the static Instance that sensors call.
 */
using UnityEngine;

public class TutorialBox : MonoBehaviour
{
    public static TutorialBox Instance;
    private Animation anim;

    public enum TutorialType
    {
        EatSnake,
        EatSphere
    }
    public TutorialType tutorialType;

    private void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        anim = GetComponent<Animation>();
    }

    public void ShowTutorialBox(TutorialType type, float hideAfterSeconds)
    {
        // Cancelling a pending hide lets a new call restart the timer, so the earlier call cannot
        // hide the new message early.
        if (IsInvoking("HideTutorialBox"))
        {
            CancelInvoke("HideTutorialBox");
        }

        switch (type)
        {
            case TutorialType.EatSnake:
                transform.Find("EatSnake").gameObject.SetActive(true);
                transform.Find("EatSphere").gameObject.SetActive(false);
                break;
            case TutorialType.EatSphere:
                transform.Find("EatSphere").gameObject.SetActive(true);
                transform.Find("EatSnake").gameObject.SetActive(false);
                break;
            default:
                break;
        }

        // anim is fetched in Start, so this call needs Start to have run first.
        anim.Play("TutorialBoxIn");


        Invoke("HideTutorialBox", hideAfterSeconds);
    }

    private void HideTutorialBox()
    {
        anim.Play("TutorialBoxOut");
    }
}
