/*
 * Each physics step maps the music track's playback time through a curve and sets this bar's width
 * from the curve value.
 */
using UnityEngine;

public class StarterSlider : MonoBehaviour
{
    public AnimationCurve curve;
    private float curveTime;
    public float bpm;

    AudioSource music;
    RectTransform rect;
    public float power;
    // Start is called before the first frame update
    void Start()
    {
        music = FindAnyObjectByType<MusicManager>().GetComponent<AudioSource>();
        rect = GetComponent<RectTransform>();
    }

    void FixedUpdate()
    {
        // At bpm 120 the curve time equals playback seconds, and at 60 it advances half as fast: 4
        // s of music gives curve time 2.
        curveTime = music.time / 120f * bpm;
        power = curve.Evaluate(curveTime);
        // Width is the curve value times 500, so a value of 0.5 gives 250 wide; height stays 35.
        rect.sizeDelta = new Vector2 (power * 500, 35);
    }
}
