/*
 * Each contact step, pulls every non-kinematic rigidbody it touches toward a velocity of speed
 * along this object's x axis. That axis is rotated by the local z angle and reversed when the
 * world x scale is not positive. forceScale is the blend per step: 0 leaves the velocity as it is
 * and 1 replaces it outright.
 */
using UnityEngine;

public class SurfaceEffector : MonoBehaviour {

    public LayerMask mask;

    public float speed;

    [Range(0,1)]
    public float forceScale;

    int direction
    {
        get { return transform.lossyScale.x > 0 ? 1 : -1; }
    }

    void OnCollisionStay2D(Collision2D collision)
    {
        Rigidbody2D rb = collision.gameObject.GetComponent<Rigidbody2D>();
        if (rb != null)
        {
            if (rb.isKinematic)
            {
                return;
            }

            Vector2 desiredVelocity = speed * direction * Vector2.right.Rotate(transform.localEulerAngles.z);
            rb.velocity = Vector2.Lerp(rb.velocity, desiredVelocity, forceScale);
        }
    }
}
