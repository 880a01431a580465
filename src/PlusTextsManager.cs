/*
 * Reuses the child objects as a rotating pool: each call moves the next child to the screen point
 * of a world position.
 */
using UnityEngine;

public class PlusTextsManager : MonoBehaviour
{
    public static PlusTextsManager Instance;

    private Camera mainCam;

    private int tempTextIndex;

    private void Awake()
    {
        Instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        mainCam = Camera.main;
    }


    public void ActivatePlusText(Vector3 posToSpawn)
    {
        var thisPlusText = transform.GetChild(tempTextIndex).gameObject;
        thisPlusText.GetComponent<Animation>().Play();
        thisPlusText.transform.position = mainCam.WorldToScreenPoint(posToSpawn);
        tempTextIndex++;
        // The index wraps around, so with 3 children it goes 0, 1, 2, 0.
        if (tempTextIndex >= transform.childCount) tempTextIndex = 0;
    }
}
