/*
 * Switches every child VisualEffect between playing and stopped on a fixed rhythm. Start gathers
 * the effects, replacing any array set in the Inspector, and schedules TurnOnOffFire after one
 * second and then every two seconds. The first call turns the flames on because isPlaying starts
 * false.
 */
using UnityEngine;
using UnityEngine.VFX;

public class FlameControl : MonoBehaviour
{
    public VisualEffect[] flameSpawners;
    private bool isPlaying;
    // Start is called before the first frame update
    void Start()
    {
        flameSpawners = gameObject.GetComponentsInChildren<VisualEffect>();
        InvokeRepeating("TurnOnOffFire", 1, 2);

    }

    void TurnOnOffFire()
    {
        isPlaying = !isPlaying;

        foreach(var flame in flameSpawners)
        {
            if(isPlaying)
                flame.Play();
            else
                flame.Stop();
        }
    }
}
