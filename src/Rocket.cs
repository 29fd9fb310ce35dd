/*
 * The player's rocket, held as a singleton. Update reads input and FixedUpdate applies it: a
 * launch, thrust that uses fuel, drag, a speed cap and turning. Power-ups are colour-keyed
 * coroutines that switch flags which the physics, the money code and PowerupPaint read. Collisions
 * cost health, and Death hides the rocket and opens the restart screen. ResetGame puts everything
 * back to its start state. Start requires children in this order: trail, drill, shield, then a
 * fourth holding the money sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class Rocket : MonoBehaviour
{
    #region Variables
    #region Upgrades
    #region Speed Powerup
    /// <summary>
    /// Multiplied by the slider power to give the launch climb speed.
    /// </summary>
    public float StartSpeed;
    public float Speed;
    public float MaxSpeed;
    #endregion
    #region Penetration
    /// <summary>
    /// Used as the rigidbody mass when the drill is off. The mass also scales thrust and the
    /// momentum that Asteroid checks.
    /// </summary>
    public float Penetration;
    public float MeteorExplosion;
    #endregion
    #region Money
    public int Money;
    /// <summary>
    /// Chance of a double coin is MoneyUpgrade/10, so 3 gives 30%.
    /// </summary>
    public float MoneyUpgrade;
    #endregion
    #region Drill
    public float DrillScale;
    #endregion
    #region Turning
    public float Agility;
    #endregion
    #region HP
    public int health;
    /// <summary>
    /// Damage per hit is max(1, 10 - Armor) cut to an int. Armor 4 costs 6 health, and Armor 9.5
    /// costs 1.
    /// </summary>
    public float Armor;
    #endregion
    #region Fuel
    public float fuel;
    /// <summary>
    /// Fuel used per thrust step is (1 - 0.1 × fuelUpgrade) × 0.2. A value of 0 uses 0.2 per step,
    /// 5 uses 0.1, and 10 uses nothing.
    /// </summary>
    public float fuelUpgrade;
    #endregion
    /// <summary>
    /// Duration used when PowerUp is given a time of -1.
    /// </summary>
    public float PowerupTime;
    #region MileTia
    public static Rocket Singleton {get; private set;}
    /// <summary>
    /// Colour the sprite is given back on reset.
    /// </summary>
    public Color SpriteColor;
    #endregion
    #endregion
    #region Movement
    private Vector2 movement;
    public bool isLaunched;
    /// <summary>
    /// True during the three-second forced climb after a strong launch. CameraMovement also reads
    /// it.
    /// </summary>
    public bool isLauncing;
    /// <summary>
    /// Set in Update and used in FixedUpdate, so a key press between physics steps isn't lost.
    /// </summary>
    bool jumpButton;
    Rigidbody2D _rb;
    #endregion
    #region Components
    Animator _anim;
    SpriteRenderer _sprite;
    Vector3 _startPos;
    StarterSlider _startSlider;
    LevelGenerator _gen;
    #endregion
    #region PowerUps
    public bool shieldPowerup;
    public bool drillPowerup;
    public bool speedPowerup;
    public bool moneyPowerup;
    #endregion
    Transform _drill;
    Transform _trail;
    Transform _shield;

    float launchSliderSpeed;

    Coroutine shieldRoutine;
    Coroutine drillRoutine;
    Coroutine speedRoutine;
    Coroutine moneyRoutine;
    Coroutine launchRoutine;
    #endregion
    void Awake()
    {
        if (Singleton == null){
            Singleton = this;
        }
        else
        {
            print("лишний синглтон");
            Destroy(gameObject);
        }
    }
    void Start()
    {
        _startPos = transform.position;
        _rb = GetComponent<Rigidbody2D>();
        // Found at Start, so a StarterSlider and a LevelGenerator must already be in the scene.
        _startSlider = FindAnyObjectByType<StarterSlider>();
        _gen = FindAnyObjectByType<LevelGenerator>();
        _anim = GetComponent<Animator>();
        _sprite = GetComponent<SpriteRenderer>();
        // Child indices fix the roles, so reordering the children breaks these lookups.
        _trail = transform.GetChild(0);
        _drill = transform.GetChild(1);
        _shield = transform.GetChild(2);
    }



    void Update()
    {
        movement = Vector2.right * Input.GetAxis("Horizontal") + Vector2.up*Input.GetAxis("Vertical");

        if (Input.GetButtonDown("Jump") && !isLaunched)
        {
            jumpButton = true;
        }

        // A hidden sprite means the rocket is dead or the menu is open, and all steering input is
        // dropped.
        if (!_sprite.enabled)
        {
            movement = Vector2.zero;
        }

        // R destroys the rocket at once, but only during a live flight.
        if (isLaunched && _sprite.enabled && Input.GetKeyDown(KeyCode.R))
        {
            health = 0;
            Death();
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            MainMenuUI.Singleton.OpenMenu();
        }
    }

    void Launch()
    {
        // StartSpeed 20 with slider power 0.8 gives a climb speed of 16.
        launchSliderSpeed = StartSpeed * _startSlider.power;
        _startSlider.gameObject.SetActive(false);
        isLaunched = true; 
        jumpButton = false;
        // Below half power the rocket counts as launched but gets no forced climb and no free
        // power-ups.
        if (_startSlider.power < 0.5f)
        {
            return;
        }
        _trail.GetComponent<TrailRenderer>().time = 1;
        // A strong launch also gives 3 s each of drill, shield and speed.
        PowerUp(Color.red,3);
        PowerUp(Color.cyan,3);
        PowerUp(Color.blue,3);
        launchRoutine = StartCoroutine(LaunchingRoutine());
    }

    IEnumerator LaunchingRoutine()
    {
        isLauncing = true;
        yield return new WaitForSeconds(3);
        isLauncing = false;
    }

    public void AddMoney()
    {
        if (!_sprite.enabled)
        {
            return;
        }
        int _increaseMoney = Random.Range(0f, 1f) < MoneyUpgrade/10 ? 2: 1;
        Money += moneyPowerup ? _increaseMoney*2:_increaseMoney;
        // Adds the same amount to the money and to the statistic, doubled while the money power-up
        // is on.
        UpgradeUI.Singleton.moneyStat += moneyPowerup ? _increaseMoney*2 : _increaseMoney;
    }

    void FixedUpdate()
    {
        if (!_sprite.enabled)
        {
            return;
        }
        if (!isLaunched)
        {
            if (jumpButton)
            {
                Launch();
            }
            return;
        }

        PowerupPaint();

        _anim.SetFloat("Speed", _rb.velocity.magnitude * 0.1f);

        if (isLauncing)
        {
            // During the climb, velocity is set straight up on every step, ignoring input, fuel
            // and drag.
            _rb.velocity = Vector2.up * launchSliderSpeed;
            return;   
        }


        // Running out of fuel only kills the rocket once it has slowed to speed 1 or less.
        if (fuel <= 0)
        {
            if (_rb.velocity.magnitude <= 1)
            {
                Death();
            }
        }

        _rb.mass = drillPowerup ? 10000 : Penetration;

        // The impulse is scaled by the mass, so the change in speed per step is Speed × MaxSpeed
        // whatever the mass. Speed 0.1 and MaxSpeed 20 add 2 each step.
        float _speed = Speed* _rb.mass * MaxSpeed;



        if (movement.y > 0.1f && fuel > 0)
        {
            _rb.AddForce(transform.up * _speed, ForceMode2D.Impulse);
            // Fuel is not used while MusicManager reports the end state.
            if (!MusicManager.Singleton.isEnd)
            {
                fuel = Mathf.Max(0, fuel - (1 - fuelUpgrade * 0.1f)*0.2f);
            }
        }

        // Each step removes part of the velocity. Braking or an empty tank removes 3%, and
        // otherwise Speed × 0.5 is removed, so Speed 0.1 removes 5%.
        if (movement.y < -0.1f || fuel <= 0)
        {
            _rb.velocity = Vector2.Lerp(_rb.velocity, Vector2.zero, 0.03f);
        }
        else
        {
            _rb.velocity = Vector2.Lerp(_rb.velocity, Vector2.zero, Speed * 0.5f);
        }

        if(_rb.velocity.magnitude > MaxSpeed)
        {
            // A Lerp with t = 1 is a plain clamp. The speed power-up raises the cap to 50, but
            // this line only runs once the speed is above MaxSpeed.
            _rb.velocity = Vector2.Lerp(_rb.velocity, Vector2.ClampMagnitude(_rb.velocity, speedPowerup ? 50 : MaxSpeed), 1f);
        }
        // Turns by Agility degrees per physics step at full horizontal input.
        transform.eulerAngles += new Vector3(0, 0, -movement.x * Agility);
        TrailRenderer _trailTimeChanger = _trail.GetComponent<TrailRenderer>();
        // Trail length eases towards the vertical input, reaching 1 under full thrust and 0 when
        // idle.
        _trailTimeChanger.time = Mathf.Lerp(_trailTimeChanger.time, movement.y, 0.1f);

        _drill.localScale = Vector3.one * DrillScale;

        print(_rb.velocity.magnitude);
    }



    void PowerupPaint()
    {
        // Shows the power-up state: shield visible, drill red, trail blue.
        _shield.GetComponent<SpriteRenderer>().enabled = shieldPowerup;
        _drill.GetComponent<SpriteRenderer>().color = drillPowerup? Color.red : Color.white;
        _trail.GetComponent<TrailRenderer>().startColor = speedPowerup? Color.blue : Color.white;
    }

    /// <summary>
    /// Called when the upgrade window opens. Only the launch coroutine is stopped, so power-up
    /// timers that are still running just clear flags that are already false.
    /// </summary>
    public void ResetGame()
    {
        shieldPowerup = false;
        drillPowerup = false;
        moneyPowerup = false;
        speedPowerup = false;
        _sprite.enabled = true;
        GetComponent<CapsuleCollider2D>().enabled = true;
        health = 100;
        fuel = 100;
        _rb.velocity = Vector2.zero;
        isLaunched = false;
        isLauncing = false;
        if(launchRoutine != null)
        {
            StopCoroutine(launchRoutine);
        }
        transform.position = _startPos;
        transform.eulerAngles = Vector3.zero;
        _startSlider.gameObject.SetActive(true);
        _anim.SetFloat("Speed",0);
        // Starts the rocket animation at 99% of its length.
        _anim.Play("animRocket",0,0.99f);
        // Clears every spawned object so the next run starts with an empty field.
        _gen.DestroyAllChildren();
        _shield.GetComponent<SpriteRenderer>().enabled = false;
        _trail.gameObject.SetActive(true);
        _drill.gameObject.SetActive(true);
        _sprite.color = SpriteColor;
    }

    public void Death()
    {
        // A hidden sprite is the dead state that Update, FixedUpdate and AddMoney check.
        _sprite.enabled = false;
        GetComponent<CapsuleCollider2D>().enabled = false;
        _rb.velocity = Vector2.zero;
        _trail.gameObject.SetActive(false);
        _drill.gameObject.SetActive(false);
        _shield.GetComponent<SpriteRenderer>().enabled = false;
        GetComponent<ParticleSystem>().Emit(100);
        GetComponent<AudioSource>().Play();
        FindAnyObjectByType<UpgradeUI>().OpenRestart();
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        // Only contacts on the rocket's own capsule count, so hits taken by any other collider on
        // the body cost no health.
        if(collision.GetContact(0).otherCollider != GetComponent<CapsuleCollider2D>())
        {
            return;
        }
        if (!shieldPowerup)
        {
            // The shield blocks all damage.
            health -= (int)Mathf.Max(1,10-Armor);
        }
        if(health <= 0)
        {
            Death();
        }
    }

    /// <summary>
    /// Restarts the timer of the matching power-up, so a second pickup replaces the first instead
    /// of stacking. Green heals at once and has no timer to restart.
    /// </summary>
    public void PowerUp(Color color, float time = -1)
    {
        if (color == Color.red)
        {
            if(drillRoutine != null)
            {
                StopCoroutine(drillRoutine);
            }
            drillRoutine = StartCoroutine(PowerUpRoutine(color,time));
        }
        if (color == Color.cyan)
        {
            if(shieldRoutine != null)
            {
                StopCoroutine(shieldRoutine);
            }
            shieldRoutine = StartCoroutine(PowerUpRoutine(color,time));
        }
        if (color == Color.blue)
        {
            if(speedRoutine != null)
            {
                StopCoroutine(speedRoutine);
            }
            speedRoutine = StartCoroutine(PowerUpRoutine(color,time));
        }
        if (color == Color.yellow)
        {
            if(moneyRoutine != null)
            {
                StopCoroutine(moneyRoutine);
            }
            moneyRoutine = StartCoroutine(PowerUpRoutine(color,time));
        }
        // Green keeps no handle, so a heal can't be stopped and several heals can run at once.
        if (color == Color.green)
            StartCoroutine(PowerUpRoutine(color,time));
    }

    IEnumerator PowerUpRoutine(Color color, float time)
    {
        // -1 means "use PowerupTime".
        if (time == -1)
        {
            time = PowerupTime;
        }
        if (color == Color.red)
        {
            drillPowerup = true;
            _drill.GetComponent<AudioSource>().Play();
            // If PowerUp stops this routine during the wait, the flag stays true and the new
            // routine sets it again, so the effect has no gap.
            yield return new WaitForSeconds(time);
            drillPowerup = false;
        }
        if (color == Color.yellow)
        {
            transform.GetChild(3).GetComponent<AudioSource>().Play();
            moneyPowerup = true;
            yield return new WaitForSeconds(time);
            moneyPowerup = false;
        }
        if (color == Color.blue)
        {
            _trail.GetComponent<AudioSource>().Play();
            speedPowerup = true;
            yield return new WaitForSeconds(time);
            speedPowerup = false;
        }
        if (color == Color.cyan)
        {
            shieldPowerup = true;
            _shield.GetComponent<AudioSource>().Play();
            yield return new WaitForSeconds(time);
            shieldPowerup = false;
        }
        if (color == Color.green)
        {

            // Heals (int)time × 2, capped at 100. The cast happens before the multiply, so a time
            // of 5.7 heals 10.
            health = Mathf.Min(100, health + (int)time*2);
            yield return null;
        }
    }
}
