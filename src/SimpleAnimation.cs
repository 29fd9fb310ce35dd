/*
 * Drives a local position, rotation and scale from three curves, each with its own timer advancing
 * by the fixed time step. Start saves the base pose that every channel is measured from. Play
 * restarts all three timers, and ResetAnim stops the animation and restores the base pose. Pause
 * and Resume only switch the playing flag.
 */
using UnityEngine;

public class SimpleAnimation : MonoBehaviour
{
    [Header("Position")]
    public bool ToPoint;
    [SerializeField] AnimationCurve _moveCurve;
    public Vector3 moveVector;
    [SerializeField] float _moveSpeedMultiplier;
    /// <summary>
    /// The timers never wrap on their own, so the curve's wrap mode decides what happens after its
    /// last key.
    /// </summary>
    float _curPosTime;
    Vector3 startpos;

    [Header("Rotation")]
    [SerializeField] AnimationCurve _rotateCurve;
    public Vector3 rotateVector;
    [SerializeField] float _rotateSpeedMultiplier;
    float _curRotateTime;
    Vector3 startrotation;

    [Header("Scale")]
    [SerializeField] AnimationCurve _scaleCurve;
    public Vector3 scaleVector;
    [SerializeField] float _scaleSpeedMultiplier;
    float _curScaleTime;
    Vector3 startscale;

    public bool PlayOnStart = true;
    bool isPlaying = false;

    // Start is called before the first frame update
    void Start()
    {
        // The base pose is saved once, and every later frame is measured from it.
        startpos = transform.localPosition;
        startrotation = transform.localEulerAngles;
        startscale = transform.localScale;
        if (PlayOnStart)
        {
            isPlaying = true;
        }
    }

    void FixedUpdate()
    {
        if (!isPlaying)
        {
            return;
        }
        if (ToPoint)
        {
            // With a start of (1,0,0), moveVector (0,2,0) and a curve value of 0.5, ToPoint gives
            // (0.5,1,0) and offset mode gives (1,1,0).
            transform.localPosition = Vector3.Lerp(startpos,moveVector, _moveCurve.Evaluate(_curPosTime));
        }
        else
        {
            transform.localPosition = startpos + moveVector * _moveCurve.Evaluate(_curPosTime);
        }
        // A multiplier of 2 brings the curve time to 1 after 0.5 s.
        _curPosTime += Time.fixedDeltaTime * _moveSpeedMultiplier;

        // Rotation is always added as an offset from the starting angles.
        transform.localEulerAngles = startrotation + rotateVector * _rotateCurve.Evaluate(_curRotateTime);
        _curRotateTime += Time.fixedDeltaTime * _rotateSpeedMultiplier;

        // Scale blends towards scaleVector as a target, reaching it when the curve returns 1.
        transform.localScale = Vector3.Lerp(startscale,scaleVector,_scaleCurve.Evaluate(_curScaleTime));
        _curScaleTime += Time.fixedDeltaTime * _scaleSpeedMultiplier;
    }

    public void Play()
    {
        _curPosTime = 0;
        _curRotateTime = 0;
        _curScaleTime = 0;
        isPlaying = true;
    }

    public void ResetAnim()
    {
        _curPosTime = 0;
        _curRotateTime = 0;
        _curScaleTime = 0;
        isPlaying = false;
        // Restores the saved base pose so the object snaps back to where it began.
        transform.localPosition = startpos;
        transform.localEulerAngles = startrotation;
        transform.localScale = startscale;
    }

    public void Pause()
    {
        isPlaying = false;
    }

    public void Resume()
    {
        isPlaying = true;
    }

}
