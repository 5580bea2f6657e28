/*
 * Forwards Unity's trigger enter, stay and exit callbacks to one ITriggerListener, passing itself
 * and the other collider's transform. A static cache, shared by every instance, maps each collider
 * to its transform. An event is dropped when the collider is null or SessionData reports the game
 * not ready, and a warning is logged when no listener is set. The static helpers attach a listener
 * to every TriggerDirect under a GameObject, or to one found by child name.
 */
using UnityEngine;
using System.Collections.Generic;

public class TriggerDirect : ELREBEXTrigger
{
    /// <summary>
    /// Shared by all instances, so each collider's transform is fetched once and reused by every
    /// trigger. Entries are added on first contact, and this class never removes them.
    /// </summary>
    private static Dictionary<Collider, Transform>  m_ColliderDictionary    = new Dictionary<Collider, Transform>();

    /// <summary>
    /// Filled in Awake or lazily by poGetTransform, whichever runs first.
    /// </summary>
    Transform           m_Transform;
    /// <summary>
    /// Holds one listener per trigger, so setting a new one replaces the old one.
    /// </summary>
    ITriggerListener    m_Listener;

    //------------------------------------------------------------------------
    void Awake()
    {
        if (m_Transform == null)
        {
            m_Transform = _transform;
        }
    }

    // GETTER FUNCTIONS ------------------------------------------------------
    public Transform poGetTransform()
    {
        if (m_Transform == null)
        {
            m_Transform = _transform;
        }

        return m_Transform;
    }

    // SETTER FUNCTIONS ------------------------------------------------------
    public void vSetListener(ITriggerListener poListener)
    {
        m_Listener = poListener;
    }
    
    // COLLISION FUNCTIONS ---------------------------------------------------
    void OnTriggerEnter(Collider other)
    {
        if (other == null)
        {
            return;
        }

        // The cache lookup runs before the readiness check, so colliders seen before the game is
        // ready are still cached.
        Transform   po01Transform   = poGetTransform(other);

        // Events that arrive before the session is ready are discarded, not queued.
        if (!SessionData.bGameReady())
        {
            return;
        }

        if (m_Listener == null)
        {
            ELREBEXDebug.vLogWarning("TriggerDirect::OnTriggerEnter(): no listener");
        }
        else
        {
            m_Listener.vOnTriggerEnter(this, po01Transform);
        }
    }
    
    //------------------------------------------------------------------------
    void OnTriggerStay(Collider other)
    {
        if (other == null)
        {
            return;
        }

        Transform   po01Transform   = poGetTransform(other);

        if (!SessionData.bGameReady())
        {
            return;
        }

        if (m_Listener == null)
        {
            ELREBEXDebug.vLogWarning("TriggerDirect::vOnTriggerStay(): no listener");
        }
        else
        {
            m_Listener.vOnTriggerStay(this, po01Transform);
        }
    }

    //------------------------------------------------------------------------
    void OnTriggerExit(Collider other)
    {
        if (other == null)
        {
            return;
        }

        Transform   po01Transform   = poGetTransform(other);

        if (!SessionData.bGameReady())
        {
            return;
        }

        if (m_Listener == null)
        {
            ELREBEXDebug.vLogWarning("TriggerDirect::OnTriggerExit(): no listener");
        }
        else
        {
            m_Listener.vOnTriggerExit(this, po01Transform);
        }
    }
    
    // PRIVATE FUNCTIONS -----------------------------------------------------
    Transform poGetTransform(Collider poCollider)
    {
        Transform   po01Transform   = null;

        // On a miss, the collider's transform is read and stored, so later events for the same
        // collider skip that property access.
        if (!m_ColliderDictionary.TryGetValue(poCollider, out po01Transform))
        {
            po01Transform   = poCollider.transform;
            m_ColliderDictionary.Add(poCollider, po01Transform);
        }

        return po01Transform;
    }
    
    // STATIC FUNCTIONS ------------------------------------------------------
    public static TriggerDirect poGetTrigger(string szTriggerGameObject, Transform poTransform)
    {
        if (poTransform == null)
        {
            return null;
        }

        // Looks up the child by name under poTransform. Null is returned on no match, and also
        // when the found object has no TriggerDirect.
        Transform   po01Trigger     = poTransform.FindChild(szTriggerGameObject);
        if (po01Trigger == null)
        {
            return null;
        }

        GameObject      po01TriggerOb2  = po01Trigger.gameObject;
        TriggerDirect   po01Component   = po01TriggerOb2.GetComponent<TriggerDirect>();

        return po01Component;
    }
    
    //------------------------------------------------------------------------
    public static void vSetListener(GameObject poListenerObject, ITriggerListener poListener)
    {
        if (poListenerObject == null || poListener == null)
        {
            return;
        }

        // Passing true includes inactive children, so triggers on disabled objects get the
        // listener as well.
        TriggerDirect[] pao01Triggers   = poListenerObject.GetComponentsInChildren<TriggerDirect>(true);

        if (pao01Triggers == null)
        {
            return;
        }

        for (int i=0; i<pao01Triggers.Length; i++)
        {
            pao01Triggers[i].vSetListener(poListener);
        }
    }
    
    //------------------------------------------------------------------------
    public static TriggerDirect poSetListener(string szTriggerGameObject, Transform poListenerTransform, ITriggerListener poListener, bool bEnabled = true)
    {
        TriggerDirect   po01Trigger     = poGetTrigger(szTriggerGameObject, poListenerTransform);

        if (po01Trigger == null)
        {
            return null;
        }

        po01Trigger.vSetListener(poListener);
        // bEnabled defaults to true, so callers pass it only to leave the trigger switched off.
        po01Trigger.enabled             = bEnabled;

        return po01Trigger;
    }
}
