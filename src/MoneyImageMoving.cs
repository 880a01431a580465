using UnityEngine;

/// <summary>
/// A coin image under the completed panel's money spawner. Shown, it flies to the money counter; the last
/// coin to land adds totalMoneyAmount once and loads the next level. The total is set just after the coins
/// are shown, so it is read on arrival.
/// </summary>
public class MoneyImageMoving : MonoBehaviour
{
    [HideInInspector]
    public int totalMoneyAmount;
    public float speed = 2000f;

    void Update()
    {
        Vector3 target = MoneyManager.Instance.transform.position;
        transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
        if (Vector3.Distance(transform.position, target) > 0.5f) return;

        gameObject.SetActive(false);
        // The coins still flying are the active ones, so none left means this one landed last.
        if (transform.parent.GetComponentsInChildren<MoneyImageMoving>().Length == 0)
        {
            MoneyManager.Instance.AddMoney(totalMoneyAmount);
            CompletedPanelManager.Instance.LoadNewLevel();
        }
    }
}
