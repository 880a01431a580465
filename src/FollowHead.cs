/*
 * Keeps this object over the head assigned through the shared Instance, matching the head's x and
 * z while keeping its own height. It stays still until a head is assigned.
 */
using UnityEngine;

public class FollowHead : MonoBehaviour
{
	public static FollowHead Instance;
	Transform head;

	private void Awake()
    {
		Instance = this;
    }

    public void AssignHead(Transform headTr)
    {
        head = headTr;
    }
	void Update()
    {
        if(head != null)
			transform.position = new Vector3(
                head.position.x, transform.position.y, head.position.z);
    }
}
