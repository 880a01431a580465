/*
 * Handles two purchasable upgrades, index 0 for length and 1 for income. Their levels are saved in
 * PlayerPrefs under "LengthLevel" and "IncomeLevel" and default to 1. A purchase is priced from
 * the price curve at the current level, raises the level by one, and saves the value curve's
 * result at the new level under "Length" or "Income", both rounded to int. A length purchase also
 * grows the live player snake by one segment, and SnakeController reads the saved "Length" at its
 * next Start. UpdateUI refreshes the level and price texts and greys out an upgrade the player
 * cannot afford.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UpgradablesManager : MonoBehaviour
{
    public static UpgradablesManager Instance;

    /// <summary>
    /// Set only when an upgrade goes through, matching the "Length" and "Income" values saved right
    /// after.
    /// </summary>
    public int length;
    public int income;

    public int countOfLevelsOfLength = 15;

    /// <summary>
    /// Curves are sampled at the level number: prices at the current level, values at the level
    /// just reached.
    /// </summary>
    public AnimationCurve lengthPrices;
    public AnimationCurve lengthValues;
    public Animation[] anims;

    [Space]
    public int countOfLevelsOfIncome = 15;
    public AnimationCurve incomePrices;
    public AnimationCurve incomeValues;

    public Image[] lengthImages;
    public Image[] incomeImages;

    public TextMeshProUGUI[] lvlTexts;
    public TextMeshProUGUI[] priceTexts;

    public Color notPurchasable1;
    public Color notPurchasable2;

    /// <summary>
    /// Original colors of the first two images of each group. Start captures them before UpdateUI
    /// can overwrite them with the not-purchasable colors.
    /// </summary>
    Color[] purchasableColorsLength;
    Color[] purchasableColorsIncome;

    private void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        purchasableColorsLength = new Color[2];
        purchasableColorsIncome = new Color[2];
        // Must run before the UpdateUI call below, which may replace these colors.
        purchasableColorsLength[0] = lengthImages[0].color;
        purchasableColorsLength[1] = lengthImages[1].color;
        purchasableColorsIncome[0] = incomeImages[0].color;
        purchasableColorsIncome[1] = incomeImages[1].color;

        UpdateUI();
    }

    /// <summary>
    /// isFree skips the money check and the charge, but otherwise does the same as a paid upgrade.
    /// </summary>
    public void TryToUpgrade(int upgradableIndex, bool isFree = false)
    {
        // Index 0 is length and 1 is income. Any other value does nothing.
        if (upgradableIndex == 0)
        {
            if (isFree)
            {
                VibrationManager.Instance.Vibr_SoftImpact();
                // The level defaults to 1 when never saved, so the first upgrade writes 2 and the
                // value is read from the curve at 2.
                PlayerPrefs.SetInt("LengthLevel", PlayerPrefs.GetInt("LengthLevel", 1) + 1);
                length = Mathf.RoundToInt(lengthValues.Evaluate(PlayerPrefs.GetInt("LengthLevel", 1)));
                PlayerPrefs.SetInt("Length", length);
                anims[0].Play();
                // Grow adds exactly one segment right away, however much the length value rose.
                SnakeController.Player.Grow();
                UpdateUI();
                return;
            }
            // Example: a curve value of 99.6 rounds to a price of 100, and exactly 100 money is
            // enough because the check is >=. The charge evaluates the price again at the same
            // level, so the amount checked and the amount charged match.
            if (MoneyManager.Instance.tempMoney >= Mathf.RoundToInt(lengthPrices.Evaluate(PlayerPrefs.GetInt("LengthLevel", 1))))
            {
                VibrationManager.Instance.Vibr_SoftImpact();
                MoneyManager.Instance.AddMoney(-Mathf.RoundToInt(lengthPrices.Evaluate(PlayerPrefs.GetInt("LengthLevel", 1))));
                PlayerPrefs.SetInt("LengthLevel", PlayerPrefs.GetInt("LengthLevel", 1) + 1);
                length = Mathf.RoundToInt(lengthValues.Evaluate(PlayerPrefs.GetInt("LengthLevel", 1)));
                PlayerPrefs.SetInt("Length", length);
                anims[0].Play();
                SnakeController.Player.Grow();
                UpdateUI();
            }
            else
            {
                VibrationManager.Instance.Vibr_Error();
                // On failure, a named clip plays on the same Animation component whose default
                // clip plays on success.
                anims[0].Play("FailedPurchaseButtonAnim");
            }
        }
        else if (upgradableIndex == 1)
        {
            if (isFree)
            {
                VibrationManager.Instance.Vibr_SoftImpact();
                PlayerPrefs.SetInt("IncomeLevel", PlayerPrefs.GetInt("IncomeLevel", 1) + 1);
                income = Mathf.RoundToInt(incomeValues.Evaluate(PlayerPrefs.GetInt("IncomeLevel", 1)));
                PlayerPrefs.SetInt("Income", income);
                anims[1].Play();
                UpdateUI();
                return;
            }
            if (MoneyManager.Instance.tempMoney >= Mathf.RoundToInt(incomePrices.Evaluate(PlayerPrefs.GetInt("IncomeLevel", 1))))
            {
                VibrationManager.Instance.Vibr_SoftImpact();
                MoneyManager.Instance.AddMoney(-Mathf.RoundToInt(incomePrices.Evaluate(PlayerPrefs.GetInt("IncomeLevel", 1))));
                PlayerPrefs.SetInt("IncomeLevel", PlayerPrefs.GetInt("IncomeLevel", 1) + 1);
                income = Mathf.RoundToInt(incomeValues.Evaluate(PlayerPrefs.GetInt("IncomeLevel", 1)));
                PlayerPrefs.SetInt("Income", income);
                anims[1].Play();
                UpdateUI();
            }
            else
            {
                VibrationManager.Instance.Vibr_Error();
                anims[1].Play("FailedPurchaseButtonAnim");
            }
        }
    }

    /// <summary>
    /// A call with a single argument binds to this overload, because C# prefers the candidate that
    /// needs no default arguments. It repeats the paid path of the method above.
    /// </summary>
    public void TryToUpgrade(int upgradableIndex)
    {
        if (upgradableIndex == 0)
        {
            if (MoneyManager.Instance.tempMoney >= Mathf.RoundToInt(lengthPrices.Evaluate(PlayerPrefs.GetInt("LengthLevel", 1))))
            {
                VibrationManager.Instance.Vibr_SoftImpact();
                MoneyManager.Instance.AddMoney(-Mathf.RoundToInt(lengthPrices.Evaluate(PlayerPrefs.GetInt("LengthLevel", 1))));
                PlayerPrefs.SetInt("LengthLevel", PlayerPrefs.GetInt("LengthLevel", 1) + 1);
                length = Mathf.RoundToInt(lengthValues.Evaluate(PlayerPrefs.GetInt("LengthLevel", 1)));
                PlayerPrefs.SetInt("Length", length);
                anims[0].Play();
                SnakeController.Player.Grow();
                UpdateUI();
            }
            else
            {
                VibrationManager.Instance.Vibr_Error();
                anims[0].Play("FailedPurchaseButtonAnim");
            }
        }
        else if (upgradableIndex == 1)
        {
            if (MoneyManager.Instance.tempMoney >= Mathf.RoundToInt(incomePrices.Evaluate(PlayerPrefs.GetInt("IncomeLevel", 1))))
            {
                VibrationManager.Instance.Vibr_SoftImpact();
                MoneyManager.Instance.AddMoney(-Mathf.RoundToInt(incomePrices.Evaluate(PlayerPrefs.GetInt("IncomeLevel", 1))));
                PlayerPrefs.SetInt("IncomeLevel", PlayerPrefs.GetInt("IncomeLevel", 1) + 1);
                income = Mathf.RoundToInt(incomeValues.Evaluate(PlayerPrefs.GetInt("IncomeLevel", 1)));
                PlayerPrefs.SetInt("Income", income);
                anims[1].Play();
                UpdateUI();
            }
            else
            {
                VibrationManager.Instance.Vibr_Error();
                anims[1].Play("FailedPurchaseButtonAnim");
            }
        }
    }

    private void UpdateUI()
    {
        // The level appears above "LV" on a second line, e.g. "3\nLV".
        lvlTexts[0].text = PlayerPrefs.GetInt("LengthLevel", 1).ToString() + "\nLV";
        lvlTexts[1].text = PlayerPrefs.GetInt("IncomeLevel", 1).ToString() + "\nLV";

        priceTexts[0].text = Mathf.RoundToInt(lengthPrices.Evaluate(PlayerPrefs.GetInt("LengthLevel", 1))).ToString();
        priceTexts[1].text = Mathf.RoundToInt(incomePrices.Evaluate(PlayerPrefs.GetInt("IncomeLevel", 1))).ToString();

        // When money is below the current price, both images of the group switch to the
        // not-purchasable colors; otherwise they return to the colors cached in Start. This runs
        // only from Start and after upgrades.
        if (MoneyManager.Instance.tempMoney < Mathf.RoundToInt(lengthPrices.Evaluate(PlayerPrefs.GetInt("LengthLevel", 1))))
        {
            lengthImages[0].color = notPurchasable1;
            lengthImages[1].color = notPurchasable2;
        }
        else
        {
            lengthImages[0].color = purchasableColorsLength[0];
            lengthImages[1].color = purchasableColorsLength[1];
        }
        if (MoneyManager.Instance.tempMoney < Mathf.RoundToInt(incomePrices.Evaluate(PlayerPrefs.GetInt("IncomeLevel", 1))))
        {
            incomeImages[0].color = notPurchasable1;
            incomeImages[1].color = notPurchasable2;
        }
        else
        {
            incomeImages[0].color = purchasableColorsIncome[0];
            incomeImages[1].color = purchasableColorsIncome[1];
        }
    }
}
