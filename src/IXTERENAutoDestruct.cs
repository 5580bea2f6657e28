/*
 * Counts DestroyTime down from each enable. It then returns the object to the pool through its
 * Recycled component, or destroys it when there is none.
 */
using UnityEngine;

public class IXTERENAutoDestruct : CBaseComponent
{
    public float DestroyTime = 5.0f;

    float m_rDestoyTimer = 5.0f;
    
    void OnEnable()
    {
        m_rDestoyTimer = DestroyTime;
    }

    void Update()
    {
        // A DestroyTime of 0 or less never fires.
        if(m_rDestoyTimer > 0.0f)
        {
            m_rDestoyTimer -= Time.deltaTime;
            if(m_rDestoyTimer <= 0.0f)
            {
                Recycled rBase = GetComponent<Recycled>();
                if(rBase)
                {
                    rBase.vOnPreRecycle();
                    Recycler.vRecycle(rBase);
                }
                else
                {
                    Destroy(_gameobject);
                }
            }
        }
    }    
}
