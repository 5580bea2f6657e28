/*
 * Removes itself as soon as it wakes, so its fields have no runtime effect here.
 */
using UnityEngine;

public class Shadow : CBaseComponent
{
	public GameObject m_ShadowPrefab;
	public Vector3 m_Offset;
	public float m_AspectRatio = 1.0f;
	public float m_OrthographicSize = 1.0f;

	void Awake()
	{
		Destroy(this);
	}
}
