/*
 * Waits until persistent data has loaded, then hides the object if its charm count is zero or
 * less, or plays an idle effect attached to it; a finger press enables the charm and hides the
 * object.
 */
using System.Collections;
using UnityEngine;

public class Charm : CBaseComponent, ITouchable
{
    public ECharmCurse m_Charm;
    public GameObject m_VFXIdle;

    private Transform m_Transform;

    void Awake()
    {
        m_Transform = _transform;
    }

    void OnEnable()
    {
        // This runs on every enable, so the count check is repeated each time the object is
        // reactivated.
        StartCoroutine(vGetReady());
    }

    IEnumerator vGetReady()
	{
		yield return true;
        // Yields one frame each loop so the count below is read only after the data has loaded.
        while (!PersistentData.isLoaded)
        {
            yield return true;
        }
		if (CharmCurseManager.nGetCount(m_Charm) <= 0)
		{
			gameObject.SetActive(false);
		}
		else
		{
			VFXManager.poPlayAttached(m_VFXIdle, m_Transform, false);
		}
		yield return true;
	}

	public void vOnFingerPress(RaycastHit oRaycastHit)
	{
		// Enabling happens before deactivation, so the charm is enabled even though the object
		// disappears at once.
		CharmCurseManager.bEnableItem(m_Charm, true);
        gameObject.SetActive(false);
	}

	public void vOnFingerEnter(RaycastHit oRaycastHit)
    {
    }

    public void vOnFingerHold(RaycastHit oRaycastHit)
    {
    }

    public void vOnFingerRelease()
    {
    }

    public void vOnFingerExit(Vector2 vecNormalizedScreenPosition, Vector2 vecNormalizedScreenVelocity)
    {
    }
}
