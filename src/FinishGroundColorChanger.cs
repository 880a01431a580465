/*
 * Gives this ground a material from the list, chosen by its parent's sibling index and wrapping
 * around when the index passes the end of the list.
 */
using UnityEngine;

public class FinishGroundColorChanger : MonoBehaviour
{
    public Material[] groundMats;
    // Start is called before the first frame update
    void Start()
    {
        int groundMatIndex = transform.parent.GetSiblingIndex();
        // Subtracting the length until the index is in range works like a modulo: index 7 with 3
        // materials goes 7, 4, 1.
        while (groundMatIndex > groundMats.Length - 1)
        {
            groundMatIndex -= groundMats.Length;
        }
        GetComponent<MeshRenderer>().material = groundMats[groundMatIndex];
    }
}
