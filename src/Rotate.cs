/*
 * Spins its object about the z axis by Speed degrees every frame, so the turn rate depends on the
 * frame rate.
 */
using UnityEngine;

public class Rotate : MonoBehaviour
{
    public float Speed;
    
    private void Update()
    {
        gameObject.transform.Rotate(0,0,Speed);
    }
}
