/*
 * Stops this object's animation, plays the multiplierAnim clip named "MultiplierX" plus
 * tempMultiplierValue, and returns that value; a value of 3 plays MultiplierX3.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PointerChoose : MonoBehaviour
{

    public static PointerChoose Instance;

    [SerializeField]
    int tempMultiplierValue;

    public Animation multiplierAnim;

    private void Awake()
    {
        Instance = this;
    }

    public int GetMultiplierValue()
    {
        GetComponent<Animation>().Stop();

        multiplierAnim.Play("MultiplierX" + tempMultiplierValue.ToString());


        return tempMultiplierValue;
    }
}
