/*
 * Fills an image with the player head's progress toward the object tagged FinishLine, measured as
 * the fraction of the starting distance already covered; ChangeFillAmount sets the fill directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ProgressBar : MonoBehaviour
{
    Transform playerTransform;
    Image im;
    Transform finishLineTransform;

    Vector3 startPosOfPlayer;
    float startDistanceOfFinishLine;


    public static ProgressBar Instance;

    private void Awake()
    {
        Instance = this;
    }

    IEnumerator Start()
    {
        im = GetComponent<Image>();
        im.fillAmount = 0;
        startPosOfPlayer = Vector3.zero;

        // The label shows the saved level plus one.
        GetComponentInChildren<TMPro.TextMeshProUGUI>().text = (PlayerPrefs.GetInt("Level",1)+1).ToString();

        // The player head and finish line are read only after this 0.2 second wait.
        yield return new WaitForSeconds(0.2f);

        playerTransform = SnakeController.Player.GetHeadTransform();
        finishLineTransform = GameObject.FindGameObjectWithTag("FinishLine").transform;

        startDistanceOfFinishLine = Vector3.Distance(playerTransform.position, finishLineTransform.position);

        while (playerTransform.position.z < finishLineTransform.position.z)
        {
            yield return new WaitForEndOfFrame();
            // Example: a start distance of 100 with 25 left gives 0.75; the loop stops once the
            // head's z passes the finish line's z.
            im.fillAmount = 1 - (Vector3.Distance(playerTransform.position, finishLineTransform.position) / startDistanceOfFinishLine);
        }
    }

    public void ChangeFillAmount(float value)
    {
        // im is assigned in Start, so this needs Start to have run.
        im.fillAmount = value;
    }

    
}
