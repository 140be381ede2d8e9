/*
 * Plays the first particle system found on this object or its children only while the rigidbody's
 * speed is at least minSpeed. Every frame it also sets the particles' start speed to that speed;
 * for example, 3 units per second gives a start speed of 3.
 */
using UnityEngine;

public class SkierParticleController : MonoBehaviour {
    public float minSpeed;

    private Rigidbody2D mRB;
    private ParticleSystem mParticles;

	// Use this for initialization
	void Awake () {
        mRB = GetComponent<Rigidbody2D>();
        mParticles = GetComponentInChildren<ParticleSystem>();
    }

    void Update()
    {
        if (mRB.velocity.magnitude < minSpeed)
        {
            if (mParticles.isPlaying)
            {
                mParticles.Stop();
            }
        }
        else
        {
            if (mParticles.isStopped)
            {
                mParticles.Play();
            }
        }
        var main = mParticles.main;
        main.startSpeed = mRB.velocity.magnitude;
    }
}
