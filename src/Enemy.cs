using UnityEngine;

/// <summary>
/// Component whose Start and Update do nothing.
/// </summary>
public class Enemy : MonoBehaviour
{

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
