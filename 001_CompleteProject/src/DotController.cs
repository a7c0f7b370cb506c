/*
 * Drives one dot. It stays kinematic from Awake until Run hands it to physics, and Stop freezes it
 * again. While checkCollision is set, its first collision with another object tagged dot raises
 * findDots. LoseParticle spawns a burst that flies opposite to the dot's velocity. Eat passes the
 * swallowing to this object's DotEatAnimation through SafeComponent and returns that animation's
 * duration.
 */
using UnityEngine;
using Garravel;

public class DotController : MonoBehaviour
{
    public const string TAG_DOT = "dot";
    public bool isMainDot;
    private Rigidbody2D _rigidbody;
    private CircleCollider2D _collider;
    public event DotControllerEvent findDots;
    public bool checkCollision;
    private bool foundOtherDot = false;

    void Awake()
    {
        _rigidbody = this.GetComponent<Rigidbody2D>();
        _rigidbody.isKinematic = true;

        _collider = this.GetComponent<CircleCollider2D>();
        // The collider radius comes from GameConst.DOT_RADIUS, which must be set before any dot
        // wakes; at its default of 0 the collider has no size.
        _collider.radius = GameConst.DOT_RADIUS;
    }

    public void Run()
    {
        _rigidbody.isKinematic = false;
    }

    public void Stop()
    {
        _rigidbody.isKinematic = true;
    }

    void OnBecameInvisible()
    {
        Debug.Log("OnBecameInvisible");
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        // foundOtherDot latches, so findDots fires at most once per dot even across repeated
        // contacts.
        if (checkCollision && !foundOtherDot && coll.gameObject.tag == TAG_DOT)
        {
            foundOtherDot = true;
            if (findDots != null)
            {
                findDots(this); 
            }
        }
    }

    public void LoseParticle()
    {
        // The main dot loads the prefab with the _croc suffix; every other dot loads the plain
        // LooseParticles prefab.
        GameObject particlePrefab = Resources.Load("Particles/LooseParticles" + (isMainDot == true ? "_croc" : string.Empty)) as GameObject;
        GameObject particleInstance = GameObject.Instantiate(particlePrefab);
        particleInstance.transform.position = this.gameObject.transform.position;
        ParticleSystem ps = particleInstance.GetComponent<ParticleSystem>();
        ParticleSystem.VelocityOverLifetimeModule velocity = ps.velocityOverLifetime;
        // Each axis speed is capped at 50 and reversed. A velocity x of -80 gives clamp(80) = 50,
        // times sign -1, times -1, so the particles get 50.
        velocity.x = -1 * Mathf.Clamp(Mathf.Abs(this.GetComponent<Rigidbody2D>().velocity.x), 0, 50) * Mathf.Sign(this.GetComponent<Rigidbody2D>().velocity.x);
        velocity.y = -1 * Mathf.Clamp(Mathf.Abs(this.GetComponent<Rigidbody2D>().velocity.y), 0, 50) * Mathf.Sign(this.GetComponent<Rigidbody2D>().velocity.y);
        particleInstance.GetComponent<ParticleSystem>().Emit(40);
    }

    public delegate void DotControllerEvent(DotController dot);

    public float Eat(DotController other)
    {
        return this.gameObject.SafeComponent<DotEatAnimation>().Eat(other);
    }
}
