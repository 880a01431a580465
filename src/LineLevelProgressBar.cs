using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LineLevelProgressBar : MonoBehaviour
{
    public static LineLevelProgressBar Instance;

    public Image lineBar_ProgressBar;
    public float fillSpeed = 2f;
    List<GameObject> completedCircles = new List<GameObject>();

    public float[] fillAmounts;

    float targetFillAmount;

    private void Awake()
    {
        Instance = this;

        // Child 0 is skipped, and every later child must have a "Done" child. Entry k is child
        // k+1.
        for (int i = 1; i < transform.childCount; i++)
            completedCircles.Add(transform.GetChild(i).Find("Done").gameObject);
    }

    private void OnEnable()
    {
        FillUp();
    }

    private void Update()
    {
        // Each frame the bar moves fillSpeed * deltaTime of the way to the target.
        lineBar_ProgressBar.fillAmount = Mathf.Lerp(lineBar_ProgressBar.fillAmount, targetFillAmount, fillSpeed * Time.deltaTime);
    }

    void FillUp()
    {
        // Past the last circle the bar starts over, as the scenes do.
        int level = (PlayerPrefs.GetInt("Level", 1) - 1) % completedCircles.Count + 1;
        // Circles up to the saved level are shown, and only the last one plays its Animation.
        for (int i = 0; i < level; i++)
        {
            completedCircles[i].SetActive(true);
            if (i == level - 1)
                completedCircles[i].GetComponent<Animation>().Play();
        }

        lineBar_ProgressBar.fillAmount = fillAmounts[level-1] ;
        // fillAmounts needs one entry more than there are circles. The bar starts at the previous
        // level's value and eases toward this one.
        targetFillAmount = fillAmounts[level];
    }
}
