/*
 * Retry reloads the active scene by its build index, restarting the current level.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class FailedPanelManager : MonoBehaviour
{
    public static FailedPanelManager Instance;
    private void Awake()
    {
        Instance=this;
    }
    public void ClickedRetry()
    {
        Debug.Log("Restart");
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }
}
