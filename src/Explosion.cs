/*
 * Waits timer seconds, then pushes each active 2D rigidbody within maxDist away from this object
 * with an impulse that fades linearly with distance, and destroys itself.
 */
using UnityEngine;
using System.Collections;

public class Explosion : MonoBehaviour
{
    public float power = 500f;
    public float timer = 10f;
    public float minDist = 1f;
    public float maxDist = 10f;    

    void Start()
    {
        StartCoroutine(waitForExplode(timer));
    }

    IEnumerator waitForExplode(float wait)
    {
        yield return new WaitForSeconds(wait);

        Explode();
    }

    public void Explode()
    {
        Rigidbody2D[] rbs = FindObjectsOfType<Rigidbody2D>();
        Vector3 explosionDir;
        float explosionDist;

        foreach (Rigidbody2D rb in rbs)
        {
            explosionDir = rb.transform.position - transform.position;


            // Raising short distances to minDist caps the force on very close bodies.
            explosionDist = Mathf.Clamp(explosionDir.magnitude, minDist, Mathf.Infinity);

            //if its outside the bounding radius then ignore it
            if (explosionDist < maxDist)
            {
                explosionDir.Normalize();

                // The falloff is linear: with maxDist 10, a body 4 away gets 1 - 4/10 = 0.6 of
                // power.
                float finalForce = (1 - explosionDist / maxDist);
                rb.AddForce(explosionDir * power * finalForce, ForceMode2D.Impulse);
            }
        }



        //destroy the explosion
        Destroy(gameObject);
    }
}
