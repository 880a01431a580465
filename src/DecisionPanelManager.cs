/*
 * Shows two decision texts chosen by the saved level and switches the countdown timer on after a
 * delay.
 */
using UnityEngine;
using TMPro;

public class DecisionPanelManager : MonoBehaviour
{
    public static DecisionPanelManager Instance;
    public GameObject timer;
    public float enableTimerAfterSeconds;
    public TextMeshProUGUI decisionText1, decisionText2;
    public string[] firstDecisions, secondDecisions;

    private void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // The timer stays hidden until Invoke calls EnableTimer after enableTimerAfterSeconds.
        timer.SetActive(false);
        Invoke("EnableTimer", enableTimerAfterSeconds);
        // Level is 1-based; past the last entry the decisions start over, as the scenes do.
        decisionText1.text = firstDecisions[(PlayerPrefs.GetInt("Level",1)-1) % firstDecisions.Length];
        // Example: level 4 with three entries picks index (4-1) % 3 = 0.
        decisionText2.text = secondDecisions[(PlayerPrefs.GetInt("Level", 1) - 1) % secondDecisions.Length];

    }

    void EnableTimer()
    {
        timer.SetActive(true);
    }
}
