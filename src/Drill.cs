/*
 * Collision callback on the drill that does nothing when a collision starts.
 */
using UnityEngine;

public class Drill : MonoBehaviour
{

    void OnCollisionEnter2D(Collision2D collision)
    {

    }
}
