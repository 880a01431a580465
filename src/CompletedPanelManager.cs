using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

/// <summary>
/// Results panel for a finished level, reachable through Instance, which the latest Awake sets.
/// </summary>
public class CompletedPanelManager : MonoBehaviour
{
    public static CompletedPanelManager Instance;

    public GameObject moneySpawnerUI;
    public int multiplierValue = 5;

    public TextMeshProUGUI tempMoneyText, offerMoneyText, levelCompletedText, multiplierText;

    [HideInInspector]
    public int offerMoneyAmount;

    [HideInInspector]
    public int offerMoneyAmountMulitplierGround = 1;

    public AnimationCurve offerMoneyCurve;

    bool canChoose = true;

    private void Awake()
    {
        Instance = this;
    }

    private void OnEnable()
    {
        // Runs on every enable, so the first child is shown two seconds after each activation.
        Invoke("EnablePanel", 2f);
    }

    private void EnablePanel()
    {
        transform.GetChild(0).gameObject.SetActive(true);
    }

    private void Start()
    {
        //You've Completed Level x
        levelCompletedText.text = "Level " + PlayerPrefs.GetInt("Level", 1).ToString() + "\nCompleted!";
        //GET x multiplier
        multiplierText.text = "GET X" + multiplierValue.ToString();

        //TempMoney is equal to the money
        tempMoneyText.text = PlayerPrefs.GetInt("Money", 0).ToString();

        //OfferMoneyText is equal to value from animation curve on result panel for that level
        offerMoneyAmount = (int)offerMoneyCurve.Evaluate(PlayerPrefs.GetInt("Level", 1)) + PlayerPrefs.GetInt("Income", 0);
        // The offer is the curve at the saved level, truncated to int, plus Income, then
        // multiplied. A curve of 40, income 10 and multiplier 2 gives 100.
        Debug.Log("OFFERING MONEY: " + offerMoneyAmount + " * " + offerMoneyAmountMulitplierGround);
        offerMoneyAmount *= offerMoneyAmountMulitplierGround;

        offerMoneyText.text = offerMoneyAmount.ToString();
    }

    public void ClickedMultiplier()
    {
        // The X5 reward is paid by HandleReward once the rewarded ad has been watched, and only once.
        if (!canChoose)
            return;

        RewardedAds.Show(HandleReward);
    }

    public void HandleReward()
    {
        // Paid once, and not after Continue has already paid and advanced the level.
        if (!canChoose)
            return;

        canChoose = false;
        int moneyToAdd = multiplierValue * offerMoneyAmount;
        // The saved level is advanced before the money animation starts, and every
        // MoneyImageMoving child gets the same total.
        PlayerPrefs.SetInt("Level", PlayerPrefs.GetInt("Level", 1) + 1);
        moneySpawnerUI.SetActive(true);
        foreach (MoneyImageMoving m in moneySpawnerUI.GetComponentsInChildren<MoneyImageMoving>())
        {
            m.totalMoneyAmount = moneyToAdd;
        }
    }

    //Change Money Amount to this
    public void ClickedContinue()
    {
        // Only the first click proceeds, so the level is advanced once. HandleReward also clears
        // canChoose.
        if (!canChoose)
            return;

        canChoose = false;
        // Reading the multiplier also stops the pointer's own animation.
        int moneyToAdd = PointerChoose.Instance.GetMultiplierValue() * offerMoneyAmount;
        Debug.Log("Money To Add Is: " + moneyToAdd);
        PlayerPrefs.SetInt("Level", PlayerPrefs.GetInt("Level", 1) + 1);
        moneySpawnerUI.SetActive(true);
        foreach (MoneyImageMoving m in moneySpawnerUI.GetComponentsInChildren<MoneyImageMoving>())
        {
            m.totalMoneyAmount = moneyToAdd;
        }

    }

    public void LoadNewLevel()
    {
        int sceneIndexToLoad = SceneManager.GetActiveScene().buildIndex + 1;
        // After the last scene in build settings, play wraps back to scene 0.
        if (SceneManager.sceneCountInBuildSettings <= sceneIndexToLoad)
            sceneIndexToLoad = 0;

        SceneManager.LoadScene(sceneIndexToLoad);
    }
}
