/*
 * Oscillates the object diagonally around its starting position, adding one sine of game time to
 * both x and y and forcing z to zero.
 */
using UnityEngine;

public class ShakeMe : MonoBehaviour
{
    Vector2 startingPos;

    public float speed = 1f;
    public float amount = 1f;


    void Awake()
    {
        startingPos.x = this.transform.position.x;
        startingPos.y = this.transform.position.y;
    }

    void Update()
    {
        gameObject.transform.position = new Vector3(startingPos.x + Mathf.Sin(Time.time * speed) * amount, gameObject.transform.position.y, 0f);
        // Uses the same offset as x, so the path is a 45-degree line.
        gameObject.transform.position = new Vector3(gameObject.transform.position.x, startingPos.y + Mathf.Sin(Time.time * speed) * amount, 0f);
    }
}
