/*
 * Keeps the player inside a dead-zone rectangle centred on this object's position plus offset,
 * correcting the horizontal and vertical axes separately every frame. With debug on, the editor
 * draws that rectangle and its centre.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    public Vector2 deadZone;
    public Vector2 offset;
    public bool debug;

    void Awake()
    {
        
    }
    
    void Start()
    {
        
    }

    void Update()
    {
        UpdatePosition();    
    }

    void OnDrawGizmos()
    {
        if(debug)
        {
            // The four lines outline the dead zone: two start at its top-right corner and run down
            // and left, two start at its bottom-left corner and run up and right.
            Gizmos.DrawLine((Vector2)transform.position + offset + deadZone * 0.5f, (Vector2)transform.position + offset + deadZone * 0.5f + Vector2.down * deadZone.y);
            Gizmos.DrawLine((Vector2)transform.position + offset + deadZone * 0.5f, (Vector2)transform.position + offset + deadZone * 0.5f + Vector2.left * deadZone.x);
            Gizmos.DrawLine((Vector2)transform.position + offset - deadZone * 0.5f, (Vector2)transform.position + offset - deadZone * 0.5f + Vector2.up * deadZone.y);
            Gizmos.DrawLine((Vector2)transform.position + offset - deadZone * 0.5f, (Vector2)transform.position + offset - deadZone * 0.5f + Vector2.right * deadZone.x);
            Gizmos.DrawSphere((Vector2)transform.position + offset, 1);
        }
    }

    private void UpdatePosition()
    {
        CheckSide(Vector2.left, deadZone.x * 0.5f);
        CheckSide(Vector2.up, deadZone.y * 0.5f);
    }

    private void CheckSide(Vector2 axis, float length)
    {
        Vector2 playerPos = PlayerMovement.i.transform.position;
        Vector2 camPos = (Vector2)transform.position + offset;

        // Projecting onto the axis keeps only that axis's share of the gap, with its sign, so
        // passing Vector2.left also handles a player to the right.
        Vector2 delta = Vector3.Project(playerPos - camPos, axis);

        if(delta.magnitude > length)
        {
            // Moves by the overshoot only: with deadZone.x of 4 the half-width is 2, so a player 3
            // units right of centre shifts the camera 1 unit right.
            Vector2 move = delta.normalized * (delta.magnitude - length);
            transform.position += (Vector3)move;
        }
    }
}
