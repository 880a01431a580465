/*
 * A scene-wide instance, reachable through Instance, that sets a bubble's name label and body text
 * to the strings it is given.
 */
using UnityEngine;
using TMPro;

public class TalkBubble : MonoBehaviour
{
    public static TalkBubble Instance;

    public TextMeshProUGUI nameText;
    public TextMeshProUGUI bubbleText;

    private void Awake()
    {
        Instance = this;
    }

    public void UpdateNameText(string newName)
    {
        nameText.text = newName;
    }

    public void UpdateBubbleText(string newBubbleText)
    {
        bubbleText.text = newBubbleText;
    }
}
