/*
 * Invokes the events after a delay, either from Start with an optional random extra or whenever
 * Activate is called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class TimerEvent : MonoBehaviour
{
    public bool ActivateOnStart;
    public float StartTime;
    public float StartTimeRandomize;
    public UnityEvent events;

    void Start()
    {
        if (ActivateOnStart)
        {
            // StartTime 2 with a StartTimeRandomize of 1 fires somewhere between 2 and 3 seconds.
            Activate(StartTime + Random.Range(0f,StartTimeRandomize));
        }
    }

    public void Activate(float time)
    {
        // Each call starts its own coroutine, so overlapping calls each fire once.
        StartCoroutine(Invoke(time));
    }


    IEnumerator Invoke(float time)
    {
        // WaitForSeconds uses scaled time, so a timeScale of 0 holds the event back.
        yield return new WaitForSeconds(time);
        events.Invoke();
    }
}
