/*
 * Turns this object each frame so that its local up axis points at the target.
 */
using UnityEngine;

public class Compass : MonoBehaviour
{
    public Transform target;
    // Update is called once per frame
    void Update()
    {
        Vector3 dir = target.position - transform.position;
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        // Atan2 measures the angle from the x axis, and subtracting 90° turns the local up axis to
        // face the target.
        transform.rotation = Quaternion.Euler(0,0,angle - 90);
    }
}
