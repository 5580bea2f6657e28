/*
 * Supplies a visual model under this object and lets it be parked and restored. The vInstantiate
 * coroutine retries each frame until it finds a source, either m_Model or the single child of the
 * object named by m_ModelInHierarchy. It optionally clones that source, parents it here at its
 * original local pose, samples every animation below and sets the ready flag that callers poll
 * through bReady. vOnPreRecycle clears that flag and moves the model under a shared limbo object;
 * vOnPostSpawn moves it back and reactivates its children. A static dictionary lets other code
 * find a Model from its transform.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Model : CBaseComponent
{
    public bool m_Instantiate = true;            // if true, instantiates the result of m_Model
    public GameObject m_Model;
    public string m_ModelInHierarchy;            // by name - MUST HAVE 1 child under it

    Transform m_Transform;
    Transform m_ModelTransform;

    Vector3 m_OriginalLocalPosition;
    Quaternion m_OriginalLocalRotation;

    bool m_Ready;
    GameObject[] m_GameObjectsWithAnimation;

    /// <summary>
    /// Limbo parent shared by all models, looked up by path on first use and then cached.
    /// </summary>
    static Transform m_LimboTransform = null;
    /// <summary>
    /// Maps each owning transform to its Model; only the first Model registered for a transform is
    /// kept, and this class adds entries without removing them.
    /// </summary>
    static Dictionary<Transform, Model> m_Dictionary = new Dictionary<Transform, Model>();

    static public Model poGetModel(Transform poTransform)
    {
        if (!poTransform)
        {
            return null;
        }

        Model poModel = null;
        if (m_Dictionary.TryGetValue(poTransform, out poModel))
        {
            return poModel;
        }

        return null;
    }

    void Awake()
    {
        m_Transform = _transform;

        // Checked first because Dictionary.Add throws on a duplicate key.
        if (!m_Dictionary.ContainsKey(m_Transform))
        {
            m_Dictionary.Add(m_Transform, this);
        }
    }

    void OnEnable()
    {
        // With no model yet, any running coroutine is stopped before a fresh instantiation starts,
        // so only one retry loop runs; a model already built makes the component ready at once.
        if (!m_ModelTransform)
        {
            StopAllCoroutines();
            StartCoroutine(vInstantiate());
        }
        else
        {
            m_Ready = true;
        }
    }

    void OnDisable()
    {
        m_Ready = false;
    }

    public bool bReady()
    {
        return m_Ready;
    }

    public void vOnPreRecycle()
    {
        m_Ready = false;

        // If no object exists at that path nothing is moved, though the ready flag is still
        // cleared.
        if (!m_LimboTransform)
        {
            GameObject poLimbo = GameObject.Find("/Root_Models/Limbo");
            if (poLimbo)
            {
                m_LimboTransform = poLimbo.transform;
            }
        }

        if (m_LimboTransform)
        {
            m_ModelTransform.parent = m_LimboTransform;
            m_ModelTransform.position = m_LimboTransform.position;

            // Direct children that carry an Animation recorded at instantiation stay active with
            // their animation stopped; every other direct child is deactivated, which vOnPostSpawn
            // undoes.
            for (int nChild = m_ModelTransform.childCount - 1; nChild >= 0; --nChild)
            {
                GameObject poChild = m_ModelTransform.GetChild(nChild).gameObject;
                if (bHasAnimationComponent(poChild))
                {
                    Animation poAnimation = poChild.animation;
                    if (poAnimation)
                    {
                        poAnimation.Stop();
                    }
                }
                else
                {
                    poChild.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Linear search of the objects recorded in vInstantiate; returns false before any model has
    /// been built.
    /// </summary>
    bool bHasAnimationComponent(GameObject poObject)
    {
        if (m_GameObjectsWithAnimation == null)
        {
            return false;
        }

        foreach (GameObject poChild in m_GameObjectsWithAnimation)
        {
            if (poChild == poObject)
            {
                return true;
            }
        }

        return false;
    }

    public void vOnPostSpawn()
    {
        // Before a model exists this does nothing and leaves the ready flag as it was.
        if (m_ModelTransform)
        {
            m_ModelTransform.parent = m_Transform;

            // Find our desired position/rotation
            Vector3 vecDesiredPos = m_Transform.TransformPoint(m_OriginalLocalPosition);
            Quaternion quatDesiredRot = m_Transform.rotation * m_OriginalLocalRotation;

            if (m_ModelTransform.position != vecDesiredPos)
            {
                m_ModelTransform.position = vecDesiredPos;
            }

            if (m_ModelTransform.rotation != quatDesiredRot)
            {
                m_ModelTransform.rotation = quatDesiredRot;
            }

            // Find & enable all children
            for (int nChild = m_ModelTransform.childCount - 1; nChild >= 0; --nChild)
            {
                GameObject poChild = m_ModelTransform.GetChild(nChild).gameObject;
                poChild.SetActive(true);
            }

            m_Ready = true;
        }
    }

    IEnumerator vInstantiate()
    {
        while (true)
        {
            GameObject poModelInstance = null;
            string szName = null;

            // A prefab in m_Model takes priority over the hierarchy name; without m_Instantiate
            // the source object itself is moved under this one instead of a copy.
            if (m_Model)
            {
                if (m_Instantiate)
                {
                    poModelInstance = Instantiate(m_Model) as GameObject;
                }
                else
                {
                    poModelInstance = m_Model;
                }
                // The instance takes the source's name, which drops the "(Clone)" suffix Unity
                // gives to copies.
                szName = m_Model.name;
            }
            else if (m_ModelInHierarchy.Length > 0)
            {
                GameObject poModelInHierarchy = GameObject.Find(m_ModelInHierarchy);
                if (poModelInHierarchy)
                {
                    // The model transform is only stored once a model instance exists below.
                    Transform poHierarchyTransform = poModelInHierarchy.transform;
                    // Exactly one child is required; otherwise an error is logged and the search
                    // repeats next frame, logging again each time.
                    if (poHierarchyTransform.childCount == 1)
                    {
                        poModelInHierarchy = poHierarchyTransform.GetChild(0).gameObject;
                        if (m_Instantiate)
                        {
                            poModelInstance = Instantiate(poModelInHierarchy) as GameObject;
                        }
                        else
                        {
                            poModelInstance = poModelInHierarchy;
                        }
                        szName = poModelInHierarchy.name;
                    }
                    else
                    {
                        ELREBEXDebug.vLogError("Model::Update(): expecting exactly 1 child under '" + m_ModelInHierarchy + "'");
                    }
                }
            }

            if (poModelInstance)
            {
                m_ModelTransform = poModelInstance.transform;
                poModelInstance.name = szName;

                // The local pose is read before reparenting; assigning parent keeps world
                // position, so these values are then written back as local values relative to this
                // object.
                m_OriginalLocalPosition = m_ModelTransform.localPosition;
                m_OriginalLocalRotation = m_ModelTransform.localRotation;

                m_ModelTransform.parent = m_Transform;

                if (m_ModelTransform.localPosition != m_OriginalLocalPosition)
                {
                    m_ModelTransform.localPosition = m_OriginalLocalPosition;
                }
                if (m_ModelTransform.localRotation != m_OriginalLocalRotation)
                {
                    m_ModelTransform.localRotation = m_OriginalLocalRotation;
                }

                poModelInstance.SetActive(true);

                // Searches this whole object, not just the new model; Sample applies each
                // animation's current pose, and the owners are recorded for vOnPreRecycle.
                Animation[] apoAnimations = _gameobject.GetComponentsInChildren<Animation>();
                if (apoAnimations != null)
                {
                    m_GameObjectsWithAnimation = new GameObject[apoAnimations.Length];

                    for (int nAnimation = apoAnimations.Length - 1; nAnimation >= 0; --nAnimation)
                    {
                        apoAnimations[nAnimation].Sample();
                        m_GameObjectsWithAnimation[nAnimation] = apoAnimations[nAnimation].gameObject;
                    }
                }

                m_Ready = true;

                break;
            }

            // No source found this frame: wait and try again.
            yield return true;
        }
        yield return true;
    }
}
