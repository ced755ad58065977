/*
 * Drives a body at a constant velocity and reverses it when it stays in contact with something. A
 * reversal can also mirror the sprite or swap between two sprites, and a quarter-second cooldown
 * keeps one contact from reversing it on every physics step.
 */
using UnityEngine;

public class Car : MonoBehaviour
{
    public bool flip;
    public Sprite changeSprite;
    public Vector2 direction;

    Rigidbody2D rigidbody2d;
    SpriteRenderer spriteRenderer;

    float lastPlayerTouchTime;
    float lastFlipTime;

    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        rigidbody2d = GetComponent<Rigidbody2D>();
    }
    
    void Start()
    {
        
    }

    void Update()
    {
        // Velocity is written every frame, so whatever a collision does to the body, it keeps
        // moving along direction.
        rigidbody2d.velocity = direction;
    }

    void OnCollisionStay2D(Collision2D collision)
    {
        if(Time.time - lastFlipTime < 0.25f)
        {
            return;
        }

        if (collision.collider.tag == "Player")
        {
            // Contact with a Player-tagged collider reverses the car on only about 1% of the
            // checks that pass the cooldown.
            if (Random.Range(0, 1f) < 0.99f)
            {
                Debug.Log("Yeet");
                return;
            }
        }

        direction = -direction;
        rigidbody2d.velocity = direction;

        if (flip)
        {
            spriteRenderer.flipX = !spriteRenderer.flipX;
        }

        if(changeSprite != null)
        {
            // Swapping the current sprite with changeSprite makes each reversal alternate between
            // the two sprites.
            Sprite tmp = spriteRenderer.sprite;
            spriteRenderer.sprite = changeSprite;
            changeSprite = tmp;
        }

        lastFlipTime = Time.time;
    }
}
