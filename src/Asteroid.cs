/*
 * Gives each rock a random sprite and, unless it is a shard, a one-in-ten chance of a power-up
 * colour. It then scales the rock by its size and arms it after a delay. A hard enough hit, or a
 * mouse click, splits an armed rock into two half-mass copies one size smaller, pushed apart at
 * ±30° around the hit direction. The original rock then pays the rocket, counts towards the
 * asteroid statistic, hides itself, plays its effects and is destroyed five seconds later. Shards
 * are clones whose names carry "(shard)", so they start white and split again until their size
 * reaches zero.
 */
using UnityEngine;
using System.Collections;

public class Asteroid : MonoBehaviour
{
    /// <summary>
    /// Seconds after Start before Split will act. Every clone runs Start again, so a newly made
    /// shard can't split until this delay has passed, unless a drilling rocket forces it.
    /// </summary>
    public float startTimeToReact = 1f;
    /// <summary>
    /// Shards get size - 1, and Start destroys any rock whose size is 0 or less, which ends the
    /// chain.
    /// </summary>
    public int size = 1;
    
    private bool canReact;
    public Sprite[] sprites;
    private Animator _anim;
    private Rigidbody2D _rb;

    void OnCollisionEnter2D(Collision2D other)
    {
        // _rb is cached in Start, so collisions that arrive before Start has run are ignored.
        if(_rb == null)
        {
            return;
        }
        float otherSpeed = other.relativeVelocity.magnitude;
        // The other body's momentum must exceed ten times this rock's mass. For example, a rock of
        // mass 2 needs relative speed × other mass > 20 before it splits.
        if (other.transform.CompareTag("Asteroid") && otherSpeed*other.rigidbody.mass> _rb.mass*10)
        {
            // The rocket counts as an "Asteroid" here, so hitting a rock fires that rock's colour
            // power-up; a green rock heals and a white one does nothing.
            if(other.transform.GetComponent<Rocket>() != null)
            {
                other.transform.GetComponent<Rocket>().PowerUp(GetComponent<SpriteRenderer>().color,-1);
                // While the drill is on, the rock splits with triple force and skips the arming
                // delay.
                if (Rocket.Singleton.drillPowerup)
                {
                    Split(other.relativeVelocity*3, true);
                    return;
                }
            }

            Split(other.relativeVelocity);
        }
    }

    void Start()
    {
        if (!transform.name.Contains("shard"))
        {
            // These are the colours Rocket.PowerUp reacts to.
            Color[] colors = { Color.red, Color.blue, Color.yellow, Color.green, Color.cyan };

            // Only about 10% of non-shard rocks get a power-up colour.
            if (Random.Range(0f, 1f) < 0.1f)
            {
                GetComponent<SpriteRenderer>().color = colors[Random.Range(0, colors.Length)];
            }
            else
            {
                GetComponent<SpriteRenderer>().color = Color.white;
            }
        }
        else
        {
            GetComponent<SpriteRenderer>().color = Color.white;
        }
        _anim = GetComponent<Animator>();
        _rb = GetComponent<Rigidbody2D>();
        canReact = false;
        // Destroy takes effect at the end of the frame, so the rest of Start still runs for this
        // object.
        if (size <= 0)
        {
            Destroy(gameObject);
        }
        // Scale is 0.2 × 1.6^size. Size 1 gives 0.32 and size 3 gives about 0.82.
        transform.localScale = new Vector3(Mathf.Pow(1.6f, size), Mathf.Pow(1.6f, size), Mathf.Pow(1.6f, size)) * 0.2f;
        GetComponent<SpriteRenderer>().sprite = sprites[Random.Range(0, sprites.Length)];
        StartCoroutine(startTime());
    }

    IEnumerator startTime()
    {
        yield return new WaitForSeconds(startTimeToReact);
        canReact = true;
    }

    void Update()
    {
        // Relies on Start having cached _anim and _rb.
        _anim.SetFloat("Speed",_rb.velocity.magnitude);
    }

    void OnMouseDown()
    {
        // A zero force normalizes to zero, so clicked rocks leave their shards in place with no
        // push.
        Split(Vector2.zero);
    }

    void Split(Vector2 splitForce,bool ignoreReact = false)
    {
        if(!canReact && !ignoreReact)
            return;

        // Cleared at once so the same rock can't split a second time while it waits to be
        // destroyed.
        canReact = false;
        for (int i = 0; i < 2; i++)
        {
            // Copies this object as it is now, collider and renderer still on, so the shard is
            // visible and can collide.
            GameObject obj = Instantiate(gameObject);
            obj.name = transform.name + "(shard)";
            obj.transform.parent = transform.parent;
            obj.GetComponent<Asteroid>().size = size - 1;
            Vector2 randomDir = new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f)).normalized;
            // Each shard gets half the mass, so the pair weighs what the parent did.
            obj.GetComponent<Rigidbody2D>().mass = _rb.mass / 2;

            Vector2 forceDir = splitForce.normalized;

            // Rotates the hit direction by -30° for the first shard and +30° for the second. Each
            // shard moves 1 unit along its direction and gets an impulse of half the hit speed. A
            // hit of (0,10) gives each shard an impulse of 5.
            Vector3 dir = Quaternion.Euler(new Vector3(0,0,i==0? -30: 30)) * forceDir;
            obj.transform.position += dir * 1f;
            obj.GetComponent<Rigidbody2D>().AddForce(dir*splitForce.magnitude/2,ForceMode2D.Impulse);
        }
        Rocket.Singleton.AddMoney();
        UpgradeUI.Singleton.asteroidStat++;
        // The rock is hidden rather than destroyed, which keeps its child particles and its sound
        // alive until WaitForDestroying runs.
        gameObject.GetComponent<CircleCollider2D>().enabled = false;
        gameObject.GetComponent<SpriteRenderer>().enabled = false;
        // Expects the first child to hold a ParticleSystem.
        transform.GetChild(0).GetComponent<ParticleSystem>().Emit(10);
        GetComponent<SoundRandomizer>().Play();
        StartCoroutine(WaitForDestroying());
    }

    IEnumerator WaitForDestroying()
    {
        yield return new WaitForSeconds(5f);
        Destroy(gameObject);
    }
}
