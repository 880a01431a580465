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
        // The timer stays hidden for enableTimerAfterSeconds.
        timer.SetActive(false);
        Invoke("EnableTimer", enableTimerAfterSeconds);
        // Level is 1-based, so both arrays need at least Level entries.
        decisionText1.text = firstDecisions[PlayerPrefs.GetInt("Level",1)-1];
        decisionText2.text = secondDecisions[PlayerPrefs.GetInt("Level", 1) - 1];

    }

    void EnableTimer()
    {
        timer.SetActive(true);
    }
}
