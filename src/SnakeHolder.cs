/*
 * Passes SetPlayerFree from this object on to the static player controller.
 */
using UnityEngine;

public class SnakeHolder : MonoBehaviour
{
    public void SetPlayerFree()
    {
        SnakeController.Player.SetPlayerFree();
    }
}
