/*
 * Steers an enemy snake by moving a probe point sideways whenever something lies ahead. Each
 * LateUpdate the probe takes the head's z, then casts three forward rays: one from its centre and
 * one a unit to each side, with trigger colliders in the mask counting as hits. Any hit stops the
 * head's wiggle and moves the probe to a random x within the snake's clamp range. Red debug lines
 * show hits and green lines show misses.
 */
using UnityEngine;

public class EnemySensor : MonoBehaviour
{
	public float rayLength = 3;
	public LayerMask mask;
	[HideInInspector]
	public Transform head;
	[HideInInspector]
	public SnakeController snakeController;

	private Ray ray;
	RaycastHit hitInfo;

	void LateUpdate()
	{
		// Only z follows the head; x keeps the last randomly chosen lane and y stays fixed.
		transform.position = new Vector3(transform.position.x, transform.position.y, head.position.z);
		// mid
		ray = new Ray(transform.position, transform.forward);

		if (Physics.Raycast(ray, out hitInfo, rayLength, mask, QueryTriggerInteraction.Collide))
		{
			ChooseRandomPosOnX();
			Debug.DrawLine(ray.origin, hitInfo.point, Color.red);
		}
		else
		{
			Debug.DrawLine(ray.origin, ray.origin + ray.direction * rayLength, Color.green);
		}

		// right
		ray = new Ray(transform.position + Vector3.right * 1f, transform.forward);

		// The side rays start from the current position, so after a centre hit they are cast from
		// the newly chosen x.
		if (Physics.Raycast(ray, out hitInfo, rayLength, mask, QueryTriggerInteraction.Collide))
		{
			ChooseRandomPosOnX();
			Debug.DrawLine(ray.origin, hitInfo.point, Color.red);
		}
		else
		{
			Debug.DrawLine(ray.origin, ray.origin + ray.direction * rayLength, Color.green);
		}

		// left
		ray = new Ray(transform.position - Vector3.right * 1f, transform.forward);

		// Each ray that hits re-rolls x again, so one frame can pick a new lane up to three times.
		if (Physics.Raycast(ray, out hitInfo, rayLength, mask, QueryTriggerInteraction.Collide))
		{
			ChooseRandomPosOnX();
			Debug.DrawLine(ray.origin, hitInfo.point, Color.red);
		}
		else
		{
			Debug.DrawLine(ray.origin, ray.origin + ray.direction * rayLength, Color.green);
		}
	}

	void ChooseRandomPosOnX()
	{
		head.GetComponent<HeadOfSnake>().SetWiggle(false);
		// Float Random.Range includes both ends, so with a clamp of 2 the new x is anywhere from
		// -2 to 2.
		transform.position = new Vector3(Random.Range(-snakeController.clampMovementOnX, snakeController.clampMovementOnX), transform.position.y, transform.position.z);
	}
}
