/*
 * Picks the background clip each frame from the rocket's state: menu music while the rocket's
 * sprite is hidden, starter music before launch, game music after launch, and end music once isEnd
 * is set. A clip is only swapped and restarted when it differs from the current one, so playback
 * continues across frames.
 */
using UnityEngine;

public class MusicManager : MonoBehaviour
{
    public static MusicManager Singleton { get; private set; }

    public AudioClip GameMusic;
    public AudioClip MenuMusic;
    public AudioClip StarterMusic;
    public AudioClip EndMusic;

    private AudioSource _source;

    public bool isEnd { get; set; } = false;

    private void Awake()
    {
        // The first instance becomes Singleton; any later instance destroys its own GameObject.
        if (Singleton == null)
        {
            Singleton = this;
            return;
        }

        print("ЧЁЁЁЁЁЁЁЁЁЁЁЁЁЁЁЁЁЁ");
        Destroy(this.gameObject);
    }

    private void Start()
    {
        // Update reads _source, so this object needs an AudioSource.
        _source = GetComponent<AudioSource>();
    }

    private void Update()
    {
        if (!Rocket.Singleton.GetComponent<SpriteRenderer>().enabled)
        {
            if (_source.clip != MenuMusic)
            {
                _source.clip = MenuMusic;
                _source.Play();
            }
        }
        else
        {
            if (Rocket.Singleton.isLaunched)
            {
                if(isEnd)
                {
                    if(_source.clip != EndMusic)
                    {
                        _source.clip = EndMusic;
                        _source.Play();
                    }
                }
                else if (_source.clip != GameMusic)
                {
                    _source.clip = GameMusic;
                    // Integer Random.Range excludes its upper bound, so one of these four second
                    // offsets is picked with an index from 0 to 3.
                    float[] t = { 0, 25.47f, 84.7f, 110.11f };
                    _source.time = t[Random.Range(0, t.Length)];
                    _source.Play();
                }
            }
            else
            {
                if (_source.clip != StarterMusic)
                {
                    _source.clip = StarterMusic;
                    _source.Play();
                }
            }
        }
    }
}
