using UnityEngine;

/// <summary>
/// Device vibration for the other managers, reachable through Instance, which Awake sets.
/// </summary>
public class VibrationManager : MonoBehaviour
{
    public static VibrationManager Instance;

    private void Awake()
    {
        Instance = this;
    }

    public void Vibr_SoftImpact()
    {
        Handheld.Vibrate();
    }

    public void Vibr_Error()
    {
        Handheld.Vibrate();
    }
}
