/*
 * Sets the texture tiling once so it scales with world z length; for example, tilingOnY 2 × scale
 * 10 gives 20 repeats.
 */
using UnityEngine;

public class SetTextureSeamlessly : MonoBehaviour
{
    public float fixTilingAmountOnX = 0.5f;
    public float tilingOnY = 2;
    public float textureOffsetOnY;

    // Start is called before the first frame update
    void Start()
    {
        GetComponent<MeshRenderer>().material.mainTextureScale = new Vector2(fixTilingAmountOnX, tilingOnY * transform.lossyScale.z);
        GetComponent<MeshRenderer>().material.mainTextureOffset = new Vector2(0, textureOffsetOnY);
    }
}
