/*
 * Removes only this component, not its GameObject, on its fifth Update call.
 */
using UnityEngine;

public class SpawnedRecently : CBaseComponent
{
    int m_nFramesAlive = 0;

    void Update()
    {
        if (m_nFramesAlive > 3)
        {
            Destroy(this);
        }
        else
        {
            ++m_nFramesAlive;
        }
    }
}
