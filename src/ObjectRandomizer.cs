/*
 * Shows one of several candidate objects, chosen at random through their Bucket components. Awake
 * packs each candidate's Bucket into m_Buckets and removes this component when there are none.
 * Each enable waits for the game to be ready and the "Models" scene to load, then initialises and
 * updates the buckets and picks one with Bucket.poPickBucket, falling back to the default object's
 * bucket. The picked object is activated and the other candidates and the default are deactivated.
 * Disabling hides every candidate and the default.
 */
using UnityEngine;
using System.Collections;

public class ObjectRandomizer : CBaseComponent
{
    public GameObject m_DefaultObject = null;
    public GameObject[] m_GameObjects = null;

    Bucket[] m_Buckets = null;
    Bucket[] m_TempBuckets;

    Bucket m_DefaultBucket = null;

    // Use this for initialization
    void Awake()
    {
        // With no candidates at all the component destroys itself; Destroy takes effect later, so
        // the return stops Awake from going on.
        if (m_GameObjects.Length <= 0)
        {
            Destroy(this);
            return;
        }

        int nSize = m_GameObjects.Length;

        m_Buckets = new Bucket[nSize];
        int nIndex = 0;
        foreach (GameObject poGameObject in m_GameObjects)
        {
            Bucket poBucket = poGameObject.GetComponent<Bucket>();
            if (poBucket)
            {
                // Candidates without a Bucket are skipped, so valid buckets are packed at the
                // front and the tail stays null, which is why later loops check each entry.
                m_Buckets[nIndex++] = poBucket;
            }
        }

        if (nIndex <= 0)
        {
            Destroy(this);
            return;
        }


        // Scratch array the same size as m_Buckets, handed to poPickBucket.
        m_TempBuckets = new Bucket[nSize];

        if (m_DefaultObject)
        {
            m_DefaultBucket = m_DefaultObject.GetComponent<Bucket>();
        }
    }

    void OnEnable()
    {
        StartCoroutine(vPickObject());
    }

    IEnumerator vPickObject()
    {
        // Wait for game to load.
        while (!SessionData.bGameReady())
        {
            yield return true;
        }

        while(!SceneManager.isSceneLoaded("Models") )
        {
            yield return true;
        }
        // Waits one more frame after the scene loads before the buckets are touched.
        yield return true;

        foreach (Bucket poBucket in m_Buckets)
        {
            if (poBucket)
            {
                if (!poBucket.bInitialized())
                {
                    poBucket.vInit();
                }

                // Buckets that use total game world time are updated once here before the pick.
                if (poBucket.m_UseTotalGameWorldTime)
                {
                    poBucket.Update();
                }
            }
        }

        Bucket poRandomBucket = Bucket.poPickBucket(m_Buckets, m_TempBuckets, true);

        if (!poRandomBucket)
        {
            poRandomBucket = m_DefaultBucket;
        }

        if (poRandomBucket)
        {
            poRandomBucket.vDump();
            poRandomBucket.gameObject.SetActive(true);

            foreach (Bucket poBucket in m_Buckets)
            {
                if (poBucket && (poBucket != poRandomBucket))
                {
                    poBucket.gameObject.SetActive(false);
                }
            }
            
            // The default object is hidden unless it is the one chosen.
            if (m_DefaultObject && m_DefaultObject != poRandomBucket.gameObject)
            {
                m_DefaultObject.SetActive(false);
            }
            
        }

        yield return true;

    }

    void OnDisable()
    {
        foreach (Bucket poBucket in m_Buckets)
        {
            if (poBucket)
            {
                poBucket.gameObject.SetActive(false);
            }
        }

        if (m_DefaultObject)
        {
            m_DefaultObject.SetActive(false);
        }
    }
}
