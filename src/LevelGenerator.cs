/*
 * A coroutine ticks every tickFreq seconds. On each tick it deletes spawned children farther than
 * destroyDistance from the rocket. Whenever the rocket has moved more than gridScale since the
 * last spawn, it also adds new prefabs. New objects go in a ring around the rocket, and their
 * prefabs are picked by how far the rocket is from the world origin. Rocket.ResetGame calls
 * DestroyAllChildren to clear the field.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelGenerator : MonoBehaviour
{
    public Transform rocket;
    public float tickFreq;
    public float gridScale;
    public int objectSpawnCount;
    public int maxObjects;
    public float createDistance;
    public float destroyDistance;
    public float newLayerDistance;

    public GameObject[] objectsToSpawn;
    /// <summary>
    /// Rocket position at the last spawn tick. It starts at zero, so the first spawn waits until
    /// the rocket is more than gridScale from the origin.
    /// </summary>
    Vector3 rocketPos;


    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(GeneratorTicker());
    }

    IEnumerator GeneratorTicker()
    {
        while (true)
        {
            if(Vector3.Distance(rocket.position,rocketPos) > gridScale)
            {
            rocketPos = rocket.position;
                GenerateTick();

            }
            DestroyTick();
            yield return new WaitForSeconds(tickFreq);
        }
    }

    void DestroyTick()
    {
        // Only children of this object are checked, because spawned objects are parented here.
        foreach (Transform item in transform)
        {
            if (Vector3.Distance(rocket.position, item.position) > destroyDistance)
            {
                Destroy(item.gameObject);
            }
        }
    }

    void GenerateTick()
    {
        for (int i = 0; i < objectSpawnCount; i++)
        {
            // The cap is checked for every object, so a tick stops adding once maxObjects children
            // exist.
            if (transform.childCount < maxObjects)
            {
                // With newLayerDistance 100 and the rocket 250 from the origin, layer = 3 and
                // minLayer = 1. The integer Random.Range excludes its upper bound, so index 1 or 2
                // is picked. Near the origin, layer is 1 and only index 0 can be picked.
                int layer = Mathf.Min(objectsToSpawn.Length, ((int)(rocketPos.magnitude/newLayerDistance))+1);
                int minLayer = Mathf.Max(0,layer-2);
                GameObject obj = objectsToSpawn[Random.Range(minLayer, layer)];

                Vector2 randomPos = new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f)).normalized;
                // Picks a distance between createDistance and halfway to destroyDistance. With 20
                // and 60 this gives 20 to 40, so new objects are not culled on the next tick.
                float distance = Random.Range(createDistance, createDistance + (destroyDistance - createDistance)/2);
                Instantiate(obj,rocket.position+new Vector3(randomPos.x,randomPos.y,0)*distance, Quaternion.Euler(0,0,Random.Range(0f,360f)), transform);
                
            }
        }
        print((int)(rocketPos.magnitude / newLayerDistance) + 1);
    }


    public void DestroyAllChildren()
    {
        // Destroy is deferred to the end of the frame, so childCount stays the same during the
        // loop and every child is reached.
        for (int i = 0; i < transform.childCount; i++)
        {
            Destroy(transform.GetChild(i).gameObject);
        }
    }
}
