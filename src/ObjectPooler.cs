/*
 * Keeps a fixed set of pre-built objects per tag and reuses them instead of instantiating at
 * runtime. Start builds every pool, registers this component with Persist and sets
 * Persist.Instance.poolsdone, so callers should wait for that flag. Spawning takes the oldest
 * object in a tag's queue and puts it straight back at the end, so objects are handed out in
 * rotation even if they are still in use. Despawn hides an object at once or through a coroutine,
 * and a later respawn cancels that pending hide.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ObjectPooler : MonoBehaviour
{
    [System.Serializable]
    public class Pool
    {
        public string tag;
        public GameObject prefab;
        public int size;
    }

    public class PoolGameObject
    {
        public GameObject gameObject;
        public TrailRenderer trailRenderer;
        public HealthControl healthControl;
    }
    

    public List<Pool> pools;
    /// <summary>
    /// Each tag maps to a queue that keeps its full size, because spawning re-enqueues the object
    /// it takes.
    /// </summary>
    public Dictionary<string, Queue<PoolGameObject>> poolDictionary;
    // The delayed hide still pending for each object, stopped when the object is spawned again.
    private Dictionary<GameObject, Coroutine> despawns = new Dictionary<GameObject, Coroutine>();

    void Start()
    {
        Persist.Instance.objectPooler = GetComponent<ObjectPooler>();
        poolDictionary = new Dictionary<string, Queue<PoolGameObject>>();
        
        foreach(Pool pool in pools)
        {
            Debug.Log("Objectpooler creating pool:"+pool.prefab.name + " x " + pool.size.ToString());
            Queue<PoolGameObject> objs = new Queue<PoolGameObject>();
            // Deactivating the prefab makes each clone come out inactive, so its components don't
            // wake until it is first spawned.
            pool.prefab.SetActive(false);
            var poolholder = new GameObject("Pool"+pool.prefab.name);
            poolholder.transform.SetParent(this.transform);
            for(int i=0; i<pool.size; i++)
            {
                PoolGameObject obj = new PoolGameObject();
                obj.gameObject = Instantiate(pool.prefab, poolholder.transform);
                obj.gameObject.name = pool.prefab.name+"_"+i.ToString();
                obj.gameObject.SetActive(false);
                obj.trailRenderer = obj.gameObject.GetComponent<TrailRenderer>();
                obj.healthControl = obj.gameObject.GetComponent<HealthControl>();
                objs.Enqueue(obj);
            }
            poolDictionary.Add(pool.tag, objs);
        }
        Persist.Instance.poolsdone = true;
    }

    public GameObject SpawnFromPool(string tag, Vector3 position, Quaternion rotation)
    {
        if(!poolDictionary.ContainsKey(tag))
        {
            Debug.LogWarning("Pool with tag " + tag + " doesn't exist.");
            return null;
        }

        // A pool built with size 0 has an empty queue, and Dequeue throws on it.
        PoolGameObject poolobj = poolDictionary[tag].Dequeue();
        GameObject objectToSpawn = poolobj.gameObject;
        Coroutine pending;
        // Cancels a pending delayed hide, so it can't switch off this new use.
        if(despawns.TryGetValue(objectToSpawn, out pending))
        {
            StopCoroutine(pending);
        }

        // An object still in use is switched off first, so the SetActive(true) below fires its
        // OnEnable again.
        if(objectToSpawn.activeSelf)
        {
            // force de-spawn it
            objectToSpawn.SetActive(false);
        }

        if(poolobj.trailRenderer!=null)
        {
            poolobj.trailRenderer.Clear();
        }
        if(poolobj.healthControl!=null)
        {
            poolobj.healthControl.ReinitPool();
        }

        objectToSpawn.transform.position = position;
        objectToSpawn.transform.rotation = rotation;
        
        // Position and rotation are set before activation, so OnEnable handlers see the new
        // placement.
        objectToSpawn.SetActive(true);

        // The object goes to the back of the queue, so a tag with N objects reuses each one every
        // N spawns.
        poolDictionary[tag].Enqueue(poolobj);
        
        return objectToSpawn;
    }

    /// <summary>
    /// A lifetime of 0 or less hides the object at once. The delayed hide is dropped if the object
    /// is respawned in the meantime, so its new use stays.
    /// </summary>
    public void Despawn(GameObject gameObject, float lifetime=0.0f)
    {
        if(lifetime>0.0f)
        {
            despawns[gameObject] = StartCoroutine(DespawnAfterTime(gameObject,lifetime));
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Runs on the pooler rather than on the object, so the wait continues while the object itself
    /// is inactive.
    /// </summary>
    IEnumerator DespawnAfterTime(GameObject gameObject, float lifetime)
    {
        // delay
        yield return new WaitForSeconds(lifetime);
        gameObject.SetActive(false);
    }
}
