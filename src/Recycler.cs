/*
 * Keeps a pool of inactive objects, keyed by name and parented under one scene component, so
 * objects are reused instead of being created and destroyed. On Start it instantiates the
 * configured prefabs. Two frames later it files them, and any children already under the pool
 * transform, into per-name lists. Returns can be immediate or queued and drained in Update.
 * Getting an object pops the last pooled entry for its name, reactivates it and runs the
 * post-spawn hooks on its Recycled and Model components.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
/*
    Object recycling system 
*/
public class Recycler : CBaseComponent
{
#region Singleton
    static Recycler s_poSingleton = null;
    static Transform m_Transform = null;
    static bool m_Ready = false;
    static List<Transform> m_RecycleQueue = new List<Transform>();
    static Dictionary<string, List<Transform>> m_ObjectDictionary = new Dictionary<string, List<Transform>>();

    void Awake()
    {
        // A later instance removes only its Recycler component, not its GameObject, so the static
        // state keeps pointing at the first instance's transform.
        if ( s_poSingleton )
        {
            Destroy(this);
            return;
        }
        s_poSingleton = this;
        m_Transform = _transform;
    }
#endregion /* Singleton */

    [Serializable]
    public class SpawnData
    {
        public GameObject m_Prefab;
        public int m_Count;
    }
    public SpawnData[] m_SpawnList;
    
    void Start()
    {
        papoAllocate(m_SpawnList);        
        StartCoroutine(vGetReady());
    }

    /// <summary>
    /// After two frames, every child of the pool transform, including objects placed there in the
    /// scene, is filed into the pool; bReady only turns true once this has run.
    /// </summary>
    IEnumerator vGetReady()
    {
        yield return true;
        yield return true; //wait 2 frames
        int nChild = m_Transform.childCount-1;
        while ( nChild >= 0 )
        {
            Transform poTransform = m_Transform.GetChild(nChild);
            vRecycle(poTransform);
            nChild--;
        }
        m_Ready = true;
    }
    
    void Update()
    {
        // Walking backwards lets RemoveAt drop each entry without shifting entries not yet
        // visited; queued objects destroyed since then test as false and are skipped.
        for ( int i = m_RecycleQueue.Count-1; i >= 0; i-- )
        {
            Transform poMove = m_RecycleQueue[i];
            m_RecycleQueue.RemoveAt(i);
            if ( poMove )
            {
                vRecycle(poMove);
            }
        }
    }

    public static bool    bReady()    { return m_Ready; }
    /// <summary>
    /// Requires Awake to have set s_poSingleton. A null list returns null, entries without a prefab
    /// are skipped, and a failed instantiation stops only that entry. Each copy takes its prefab's
    /// name, so it matches the key later passed to poGetObject. The returned objects stay active
    /// until the coroutine pools them two frames later.
    /// </summary>
    public static List<GameObject>    papoAllocate(SpawnData[] papoSpawnList)
    {
        if ( papoSpawnList == null )
            return null;
        List<GameObject> lstObject = new List<GameObject>();
        
        //Create recyclable objects
        foreach ( SpawnData data in papoSpawnList )
        {
            if ( !data.m_Prefab )
                continue;
            for ( int nCount = 0; nCount < data.m_Count; nCount++ )
            {
                GameObject poSpawn = Instantiate(data.m_Prefab) as GameObject;
                if ( !poSpawn )
                {
                    ELREBEXDebug.vLogWarning("SpawnAndRecycle::Start: failed to allocate any more of type " + data.m_Prefab.name);
                    break;
                }
                poSpawn.name = data.m_Prefab.name;
                lstObject.Add(poSpawn);
            }
        }
        
        // Started by name on the singleton because this method is static and has no instance of
        // its own.
        s_poSingleton.StartCoroutine("vRecycleAllocatedObjects", lstObject);
        return lstObject;
    }
    IEnumerator vRecycleAllocatedObjects(List<GameObject> papoGameObject)
    {
        yield return true;
        yield return true; //wait 2 frames
        foreach ( GameObject poObject in papoGameObject )
        {
            vRecycle(poObject.transform);
        }
    }
    /// <summary>
    /// Without a pool transform, the object is only deactivated. An object seen for the first time
    /// gets a Recycled component. One that is already a child, inactive and listed is left alone,
    /// so it is never added to its list twice.
    /// </summary>
    public static void    vRecycle(Transform poTransform)
    {
        if ( !poTransform )
            return;
        if ( !m_Transform )
        {
            poTransform.gameObject.SetActive(false);
            return;
        }
        Recycled poRecycled = Recycled.poGetRecycled(poTransform);
        if ( !poRecycled )
        {
            poRecycled = poTransform.gameObject.AddComponent<Recycled>();
            poRecycled.vInit();
        }
        else if ( (poTransform.parent == m_Transform) && !poTransform.gameObject.activeInHierarchy &&
                bInPool(poTransform) )
            return;
        vRecycle(poRecycled);
    }
    public static void    vRecycle(Recycled poRecycled)
    {
        if ( !poRecycled || !m_Transform )
            return;
        Transform poTransform = poRecycled.poGetTransform();
        String szName = poTransform.name;
        List<Transform> objectList = null;
        // The key is the transform's current name, so an object renamed "Bullet" joins the
        // "Bullet" list whatever prefab it came from.
        if ( !m_ObjectDictionary.TryGetValue(szName, out objectList) )
        {
            objectList = new List<Transform>();
            m_ObjectDictionary.Add(szName, objectList);
        }
        objectList.Add(poTransform);

        // The pre-recycle hook runs after reparenting but before deactivation, so the Model still
        // sees its object active.
        poTransform.parent = m_Transform;
        Model poModel = Model.poGetModel(poTransform);
        if ( poModel )
            poModel.vOnPreRecycle();
        poTransform.gameObject.SetActive(false);
    }
    static bool    bInPool(Transform poTransform)
    {
        List<Transform> objectList = null;
        return m_ObjectDictionary.TryGetValue(poTransform.name, out objectList) && objectList.Contains(poTransform);
    }
    public static void    vQueueRecycle(Transform poTransform)
    {
        // Objects already pooled are ignored; anything else waits for the next Update.
        if ( (poTransform == null) || (m_RecycleQueue == null) ||
                ((poTransform.parent == m_Transform) && bInPool(poTransform)) )
            return;
        m_RecycleQueue.Add(poTransform);
    }

    /* Spawning */
    public static Transform    poGetObject( System.String szName )
    {
        Transform poTransform = poGetGameObject( szName );
        if ( poTransform == null )
            return null;
        
        poTransform.gameObject.SetActive( true );
        vPostSpawn(poTransform);
        return poTransform;
    }
    static void vPostSpawn(Transform poTransform)
    {
        Recycled poRecycled = Recycled.poGetRecycled(poTransform);
        if ( poRecycled )
            poRecycled.vOnPostSpawn();
        Model poModel = Model.poGetModel(poTransform);
        if ( poModel )
            poModel.vOnPostSpawn();
    }

    /// <summary>
    /// The parent changes only when one is given; otherwise the object stays under the pool
    /// transform. Position and rotation are set before activation.
    /// </summary>
    public static Transform    poGetObject( String szName, Vector3 vecWorldPos, Quaternion qWorldRotation, Transform poParentTransform)
    {
        /* Get the object */
        Transform poTransform = poGetGameObject( szName );
        if ( poTransform == null )
            return null;
        
        /* Setup the object */
        if ( poParentTransform )
            poTransform.parent = poParentTransform;
        poTransform.position = vecWorldPos;
        if ( poTransform.rotation != qWorldRotation)
            poTransform.rotation = qWorldRotation;
        poTransform.gameObject.SetActive( true );
        vPostSpawn(poTransform);
        return poTransform;
    }

    static Transform    poGetGameObject( System.String szName )
    {
        if ( !m_Transform )
            return null;
        
        List<Transform> objectList = null;
        if ( !m_ObjectDictionary.TryGetValue(szName, out objectList) )
            return null;

        int nSize = objectList.Count;
        if ( nSize <= 0 )
        {
            ELREBEXDebug.vLogWarning("Recycler::poGetObject: no more of type '" + szName + "'");
            return null; //no more of this type
        }
        // Takes the most recently pooled object. It also leaves the recycle queue, so a pending
        // return cannot send a just-spawned object back. An unknown name returns null silently,
        // while a known but empty list logs a warning.
        Transform poSpawn = objectList[ nSize-1 ];
        objectList.RemoveAt( nSize-1 );
        m_RecycleQueue.Remove(poSpawn);
        return poSpawn;
    }
}
