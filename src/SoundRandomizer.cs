/*
 * Plays one random clip from its list each time Play is called, with pitch and volume optionally
 * randomized.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]

public class SoundRandomizer : MonoBehaviour
{
    [SerializeField] public AudioClip[] sounds;

    [SerializeField]
    Vector2 _pitchRange = Vector2.zero;
    [SerializeField]
    Vector2 _volumeRange = new Vector2(1, 1);
    [SerializeField]
    bool _usePitch;
    [SerializeField]
    bool _useVolume;

    AudioSource _audio;

    void Start()
    {
        _audio = GetComponent<AudioSource>();
    }

    public void Play()
    {
        // Does nothing before Start has cached the source, or when the list is empty.
        if(_audio == null || sounds.Length == 0)
        {
            return;
        }
        _audio.clip = sounds[Random.Range(0,sounds.Length)];
        if (_usePitch)
            _audio.pitch = 1 + Random.Range(_pitchRange.x, _pitchRange.y);
        if (_useVolume)
            _audio.volume = Random.Range(_volumeRange.x, _volumeRange.y);
        // A disabled source still gets its new clip but does not play.
        if (_audio.enabled)
            _audio.Play();
    }
}
