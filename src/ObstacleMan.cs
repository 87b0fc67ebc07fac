/*
 * Sets each falling object's velocity on every physics step from the shared ObstacleDropper value,
 * so a change there reaches all objects at once.
 */
using UnityEngine;

public class ObstacleMan : MonoBehaviour
{
    public Rigidbody2D RIGI;

    private void FixedUpdate()
    {
        RIGI.velocity = new Vector3(0, ObstacleDropper.Intence.ObstacleDropeVelocity);
    }
}
