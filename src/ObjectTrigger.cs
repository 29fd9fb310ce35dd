/*
 * Invokes the event when the assigned object's collider touches this trigger, but only in the
 * callback chosen by _mode.
 */
using UnityEngine;
using UnityEngine.Events;

public class ObjectTrigger : MonoBehaviour
{
    public Transform obj;
    public Mode _mode;
    public UnityEvent _Events;

    public enum Mode
    {
        Enter,
        Stay,
        Exit
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // Compares the collider's own transform, so colliders on children of obj don't match.
        if(other.transform == obj && _mode == Mode.Enter)
        {
            _Events.Invoke();
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if(other.transform == obj && _mode == Mode.Exit)
        {
            _Events.Invoke();
        }
    }

    void OnTriggerStay2D(Collider2D other)
    {
        if(other.transform == obj && _mode == Mode.Stay)
        {
            // In Stay mode the event fires on every physics step while the object overlaps the
            // trigger.
            _Events.Invoke();
        }
    }
}
