/*
 * Counts down from startingTime seconds, draining a fill image and tinting it from a gradient, and
 * deactivates its own GameObject once the fill reaches zero.
 */
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CountDownTimer : MonoBehaviour
{
    public float startingTime = 5f;
    bool isTimeUp=false;
    float currentTime;
    TextMeshProUGUI countDownText;
    public Image timerFilledImage;
    public Gradient colorPalette;
    private void OnEnable()
    {
        isTimeUp = false;
    }

    // Start is called before the first frame update
    void Start()
    {
        countDownText = GetComponentInChildren<TextMeshProUGUI>();
        currentTime = startingTime;
    }

    // Update is called once per frame
    void Update()
    {
        if (!isTimeUp)
        {
            // Fill uses the time left before this frame's decrement, so it reaches 0 one frame
            // after currentTime is clamped.
            timerFilledImage.fillAmount = currentTime / startingTime;
            currentTime -= 1 * Time.deltaTime;
            // The "0" format rounds, so 4.6 seconds shows as 5.
            countDownText.text = currentTime.ToString("0");
            // The gradient is sampled by fill fraction, so a full bar shows its right end.
            timerFilledImage.color = colorPalette.Evaluate(timerFilledImage.fillAmount);

            if (currentTime <= 0)
            {
                currentTime = 0;
            }
            if(timerFilledImage.fillAmount <= 0)
            {
                isTimeUp = true;
                gameObject.SetActive(false);
            }
        }
    }
}
