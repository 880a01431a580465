/*
 * Stores the life count in PlayerPrefs "Life" (default 3) and shows it on this object's text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.PlayerLoop;

public class LifeManager : MonoBehaviour
{ 
    public static LifeManager Instance;
    
    [HideInInspector] public int tempLife;
    
    private TextMeshProUGUI lifeText;


    private void Awake()
    {
        Instance = this;
        lifeText = GetComponent<TextMeshProUGUI>();
        tempLife = PlayerPrefs.GetInt("Life", 3);
        lifeText.text = tempLife.ToString();
    }

    private void Start()
    {
        
    }

    private void Update()
    {
        
    }

    public void LifeLose()
    {
        // Each change is saved at once and displayed; nothing here keeps the count from going
        // below zero.
        tempLife--;
        PlayerPrefs.SetInt("Life", tempLife);
        lifeText.text = tempLife.ToString();
    }

    public void LifeAdd(int theNum)
    {
        tempLife += theNum;
        PlayerPrefs.SetInt("Life", tempLife);
        lifeText.text = tempLife.ToString();
    }
}
