/*
 * Stores money in PlayerPrefs "Money" (default 0) and shows it on this object's text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.PlayerLoop;

public class MoneyManager : MonoBehaviour
{
    public static MoneyManager Instance;
    [HideInInspector] public int tempMoney;
    private TextMeshProUGUI moneyText;

    void Awake()
    {
        Instance = this;

        moneyText = GetComponent<TextMeshProUGUI>();
        tempMoney = PlayerPrefs.GetInt("Money", 0);
        moneyText.text = tempMoney.ToString();
    }

    /// <summary>
    /// Vibrates first, then updates the count, refreshes the text, plays this object's Animation
    /// and saves.
    /// </summary>
    public void AddMoney(int countToAdd = 1)
    {
        VibrationManager.Instance.Vibr_SoftImpact();
        
        tempMoney += countToAdd;
        moneyText.text = tempMoney.ToString();
        GetComponent<Animation>().Play();
        
        PlayerPrefs.SetInt("Money", tempMoney);
    }

    private void Update()
    {
        // Pressing M adds 100 per key press.
        if (Input.GetKeyDown(KeyCode.M))
        {
            AddMoney(100);
        }
        
    }
}
