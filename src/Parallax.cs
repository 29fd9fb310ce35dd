using UnityEngine;

public class Parallax : MonoBehaviour
{
    public float offsetMultiplier;
    private MeshRenderer _renderer;

    // Start is called before the first frame update
    void Start()
    {
        _renderer = GetComponent<MeshRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        // Scrolls the texture by world position; renderer.material makes a per-object material
        // instance.
        _renderer.material.SetTextureOffset("_MainTex", transform.position*(offsetMultiplier/100));
    }
}
