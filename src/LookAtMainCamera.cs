using UnityEngine;

public class LookAtMainCamera : MonoBehaviour
{

    private Transform mainCam;
    // Start is called before the first frame update
    void Start()
    {
        mainCam = Camera.main.transform;
    }

    /// <summary>
    /// LookAt points the forward axis at the camera. The 180 turn makes text face the viewer the
    /// right way round.
    /// </summary>
    void LateUpdate()
    {
        gameObject.transform.LookAt(mainCam);
        gameObject.transform.Rotate(Vector3.up * 180);
    }
}
