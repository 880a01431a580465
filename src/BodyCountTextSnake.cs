/*
 * Shows the given body count as plain text on a TextMeshPro UI label.
 */
using UnityEngine;
using TMPro;

public class BodyCountTextSnake : MonoBehaviour
{
    public TextMeshProUGUI countText;
	public void UpdateBodyCountText(int tempBodyCount)
    {
        countText.text = tempBodyCount.ToString();
    }
}
