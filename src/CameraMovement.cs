using UnityEngine;

/// <summary>
/// Follows the rocket in the XY plane and keeps the camera's own starting Z.
/// </summary>
public class CameraMovement : MonoBehaviour
{
    public Transform rocket;
    public float lerpSpeed;

    float startZ;
    // Start is called before the first frame update
    void Start()
    {
        startZ = transform.position.z;
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        float speed = lerpSpeed;
        // Slow follow before launch, near snap during the launch boost; isLauncing wins when both
        // hold.
        if (!Rocket.Singleton.isLaunched)
        {
            speed = 0.05f;
        }
        if (Rocket.Singleton.isLauncing)
        {
            speed = 0.9f;
        }
        transform.position = Vector2.Lerp(transform.position, rocket.position, speed);
        transform.position = new Vector3(transform.position.x,transform.position.y,startZ);
    }
}
