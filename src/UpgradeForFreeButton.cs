/*
 * Shows itself on about half of the loads, and when HandleReward is called it applies a free
 * upgrade to the chosen stat and hides itself.
 */
using UnityEngine;

public class UpgradeForFreeButton : MonoBehaviour
{
    int tempUpgradeIndex;
    private void Start()
    {
        // Random.Range with int arguments excludes the maximum, so this returns 0 or 1, each half
        // the time.
        if (Random.Range(0, 2) == 0)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Must be called before HandleReward. Until then the stored index is 0, the length upgrade.
    /// </summary>
    public void PressedButtonForUpgrade(int upgradeIndex)
    {
        tempUpgradeIndex = upgradeIndex;
    }

    public void HandleReward()
    {
        UpgradablesManager.Instance.TryToUpgrade(tempUpgradeIndex, true);
        gameObject.SetActive(false);
    }
}
