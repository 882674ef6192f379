/*
 * Drives a wall that slides down the screen pinned to the left or right side, with a random width.
 * Setup must run first: it configures the rigidbody, sizes the wall and picks the side from the
 * starting x. After that, Update sets a constant downward speed each frame and re-pins the wall
 * with Align. Bullets that leave contact on a near-horizontal face nudge its x velocity,
 * centerSpeed pushes it inward, and CheckDeath reports when it has slid off its side.
 */
using UnityEngine;
using System;

using UnityScript.Lang;

[Serializable]
public class Slider : MonoBehaviour
{
    public float speed;
    public float centerSpeed;
    public float xScale;
    public float yScale;
    public float xRange;
    private float edgePositionX;
    private bool lockRight;
    private bool atEdge;

    public virtual void Setup(float _speed, float _centerSpeed, float _xScale, float _yScale, float _xRange)
    {
        speed = _speed;
        centerSpeed = _centerSpeed;
        xScale = _xScale;
        yScale = _yScale;
        xRange = _xRange;
        rigidbody.useGravity = false;
        rigidbody.constraints |= RigidbodyConstraints.FreezeRotationZ;
        // The width is Screen.width times a value from xScale to xScale + 2 * xRange; for example,
        // xScale 0.3 and xRange 0.1 on a 480 px screen give 144 to 240.
        float randomScaleX = (xScale + UnityEngine.Random.value * 2 * xRange) * Screen.width;
        Vector3 localScale = transform.localScale;
        localScale.x = randomScaleX;
        transform.localScale = localScale;
        // The height does not depend on the random draw; it scales only with
        // GameManager.pixelRatio().
        float randomScaleY = yScale * GameManager.pixelRatio();
        localScale = transform.localScale;
        localScale.y = randomScaleY;
        transform.localScale = localScale;
        // The side is fixed once from the starting position, and an x of exactly 0 pins the wall
        // left.
        if (transform.position.x > 0)
            lockRight = true;
        Align();
    }

    public virtual void Align()
    {
        Vector3 velocity;
        Vector3 position;
        if (lockRight)
        {
            // For a right-pinned wall the outer edge is the right edge. If it has moved inside
            // Screen.width, the wall shifts back so that edge sits on Screen.width and its x
            // velocity is cleared; for example, with Screen.width 480, x 300 and width 200, the
            // edge is 400 and x moves to 380.
            edgePositionX = transform.position.x + transform.localScale.x * 0.5f;
            if (edgePositionX < Screen.width)
            {
                velocity = rigidbody.velocity;
                velocity.x = 0;
                rigidbody.velocity = velocity;
                position = transform.position;
                position.x = transform.position.x + (Screen.width - edgePositionX);
                transform.position = position;
            }
        }
        else
        {
            // Mirror case for the left side: the left edge is held at -Screen.width.
            edgePositionX = transform.position.x - transform.localScale.x * 0.5f;
            if (edgePositionX > 0 - Screen.width)
            {
                velocity = rigidbody.velocity;
                velocity.x = 0;
                rigidbody.velocity = velocity;
                position = transform.position;
                position.x = transform.position.x - (edgePositionX + Screen.width);
                transform.position = position;
            }
        }
    }

    public virtual void OnCollisionExit(Collision collision)
    {
        // Only objects on the Bullets layer affect the wall.
        if (!(collision.gameObject.layer == LayerMask.NameToLayer("Bullets")))
        {
            return;
        }
        if ((collision.gameObject.rigidbody != null))
        {
            Vector3 v;
            var contacts = collision.contacts;
            for (var index = 0; index < contacts.Length; index++)
            {
                ContactPoint p = contacts[index];
                // Only a contact whose normal is mostly vertical (|x| under 0.7) counts. The first
                // such contact adds a push along the bullet's direction, scaled by the relative x
                // speed and deltaTime, and then the loop stops.
                if (Mathf.Abs(p.normal.x) < 0.7f)
                {
                    v = collision.gameObject.rigidbody.velocity;
                    v.Normalize();
                    float newVel = rigidbody.velocity.x + v.x * Mathf.Abs(collision.relativeVelocity.x) * Time.deltaTime;
                    Vector3 velocity = rigidbody.velocity;
                    velocity.x = newVel;
                    rigidbody.velocity = velocity;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// True once the wall's inner edge has left the screen on its side, while its lower edge is
    /// not above the screen.
    /// </summary>
    public virtual bool CheckDeath()
    {
        if (!((transform.position.y - transform.localScale.y * 0.5f) > Screen.height))
        {
            if (lockRight)
            {
                // edgePositionX is whatever the latest Align call stored, so this check reads the
                // outer edge from the last Update rather than from the current position.
                if (!(edgePositionX - transform.localScale.x < Screen.width))
                {
                    return true;
                }
            }
            else if (!(edgePositionX + transform.localScale.x > 0))
            {
                return true;
            }
        }
        return false;
    }

    public virtual void Update()
    {
        // The vertical speed is overwritten every frame, so forces on y do not build up.
        Vector3 velocity = rigidbody.velocity;
        velocity.y = -speed;
        rigidbody.velocity = velocity;
        Align();
        // centerSpeed adds its value per second to the x velocity toward the centre: leftward for
        // a right-pinned wall, rightward for a left-pinned one.
        if (centerSpeed > 0)
        {
            velocity = rigidbody.velocity;
            if (lockRight)
                velocity.x = rigidbody.velocity.x - centerSpeed * Time.deltaTime;
            else
                velocity.x = rigidbody.velocity.x + centerSpeed * Time.deltaTime;
            rigidbody.velocity = velocity;
        }
    }
	public virtual void Main(){}
}
