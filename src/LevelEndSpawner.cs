/*
 * Builds a row of level-end sections at start: it moves the spawner to a ground hit, then
 * instantiates spawnThisCountOfLevelEnds children spaced along local forward and labelled X1, X2,
 * and so on.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using Object = UnityEngine.Object;

public class LevelEndSpawner : MonoBehaviour
{
    public GameObject levelEndPrefab;

    public int spawnThisCountOfLevelEnds = 10;
    public float spacing;
    
    void Start()
    {
        // The ray starts 10 units behind the spawner at y -0.5 and points along -forward.
        Ray downwardsRay = new Ray(new Vector3(transform.position.x, -.5f, transform.position.z - 10), -transform.forward);
        RaycastHit hit;
        float maxRaycasrDistance = 100000.0f;
        // Raycast to detect ground
        if (Physics.Raycast(downwardsRay, out hit, maxRaycasrDistance))
        {
            if (hit.collider.gameObject.name.Contains("Ground"))
            {
                // Keeps its own height and takes the hit's x, and its z plus 7.03.
                transform.position = new Vector3(hit.point.x, transform.position.y ,hit.point.z + 7.03f);
            }
            Debug.DrawLine(downwardsRay.origin, hit.point, Color.red);
        }

        for (int i = 0; i < spawnThisCountOfLevelEnds ; i++)
        {
            var thisEnd = Instantiate(levelEndPrefab, transform);
            // For example, with spacing 5 the third end (i = 2) sits at local z 10.
            thisEnd.transform.localPosition = Vector3.zero + Vector3.forward * i * spacing;
            thisEnd.transform.Find("MultiplierText").GetComponent<TMPro.TextMeshPro>().text = "X" + (i + 1);
            
            // Only the first end keeps its finish ground and centring trigger; the prefab must
            // have children with these exact names.
            if (i > 0)
            {
                thisEnd.transform.Find("FinishLineGround").gameObject.SetActive(false);
                thisEnd.transform.Find("MakePlayerMoveToCenter").gameObject.SetActive(false);
            }
        }
    }
}
