/*
 * Catches falling objects that get past the player, removes each one once and adds a point unless
 * the run is over; shield pickups count too.
 */
using UnityEngine;

public class ObstacleDetector : MonoBehaviour
{
    private void OnCollisionEnter2D(Collision2D Obj)
    {
        if(Obj.gameObject.isStatic){return;}
        Obj.gameObject.isStatic = true;
        
        if (NinjaMan.GameOver) { return; }
        Destroy(Obj.gameObject);
        ObstacleDropper.Intence.BoostScore();
    }
}
