using UnityEngine;

public class FinishGroundColorChanger : MonoBehaviour
{
    public Material[] groundMats;
    // Start is called before the first frame update
    void Start()
    {
        int unity = transform.parent.GetSiblingIndex();
        while (unity > groundMats.Length - 1)
        {
            unity -= groundMats.Length;
        }
        GetComponent<MeshRenderer>().material = groundMats[unity];
    }
}
