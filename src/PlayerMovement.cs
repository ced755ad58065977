/*
 * Moves the player with WASD by easing the Rigidbody2D velocity toward a target each frame. It
 * then picks a four-frame sprite animation from the resulting velocity. The static i lets other
 * components find the player's transform.
 */
using UnityEngine;

public class PlayerMovement : MonoBehaviour
{
    public static PlayerMovement i;

    public float maxVelocity;
    public float acceleration;
    public float deceleration;

    Rigidbody2D rigidbody2d;

    public SpriteRenderer spriteRenderer;

    public Sprite[] up;
    public Sprite[] down;
    public Sprite[] right;
    public Sprite[] left;

    Sprite[] current;
    public float interval;
    float nextChangeTime;
    int index;
    public float margin = 0.5f;

    void Awake()
    {
        i = this;
        rigidbody2d = GetComponent<Rigidbody2D>();
        current = down;
    }
    
    void Start()
    {
        
    }

    void Update()
    {
        Vector2 targetDirection = Vector2.zero;

        if (Input.GetKey(KeyCode.W))
        {
            targetDirection += Vector2.up;
        }
        if (Input.GetKey(KeyCode.S))
        {
            targetDirection += Vector2.down;
        }
        if (Input.GetKey(KeyCode.A))
        {
            targetDirection += Vector2.left;
        }
        if (Input.GetKey(KeyCode.D))
        {
            targetDirection += Vector2.right;
        }

        // Uses the deceleration rate when no key is held and the acceleration rate otherwise.
        float currentLerp = targetDirection == Vector2.zero ? deceleration : acceleration;

        // Normalising keeps diagonal input at maxVelocity rather than about 1.41 times it.
        targetDirection = targetDirection.normalized * maxVelocity;

        // The lerp factor scales with deltaTime, so the velocity closes a share of the gap each
        // frame rather than reaching the target at once.
        rigidbody2d.velocity = Vector2.Lerp(rigidbody2d.velocity, targetDirection, currentLerp * Time.deltaTime);


        // Later checks override earlier ones, so on a diagonal the horizontal sprites win.
        if (rigidbody2d.velocity.y > margin)
        {
            current = up;
        }

        if (rigidbody2d.velocity.y < -margin)
        {
            current = down;
        }

        if (rigidbody2d.velocity.x < -margin)
        {
            current = left;
        }

        if (rigidbody2d.velocity.x > margin)
        {
            current = right;
        }

        if(nextChangeTime < Time.time)
        {
            // Cycles frames 0 to 3, so each sprite array needs at least four entries.
            index = (index + 1) % 4;
            nextChangeTime = Time.time + interval;
        }

        if (rigidbody2d.velocity.magnitude < margin)
        {
            // Below margin speed the animation holds frame 1 of the last direction.
            index = 1;
        }

        spriteRenderer.sprite = current[index];
    }
}
