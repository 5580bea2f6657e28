/*
 * Spawns one pooled object of type m_Type at this bucket's position and rotation under the given
 * parent, setting a CoinSuper to its Standard variant.
 */
using UnityEngine;

public class SpawnBucket : Bucket
{
	public string m_Type;

	protected Transform m_Transform;

	public override void vInit()
	{
		// vSpawn reads this cached transform, so vInit must run before any spawn.
		m_Transform = _transform;
		base.vInit();
	}

	public virtual void vSpawn( Transform poParentToTransform )
	{
		vDump();

		var oTransform = Recycler.poGetObject( m_Type, m_Transform.position, m_Transform.rotation, poParentToTransform );
		if ( oTransform && m_Type == "CoinSuper" )
		{
			GameObject oGameObject = oTransform.gameObject;
			Coin oCoin = oGameObject.GetComponent<Coin>();
			if ( oCoin )
			{
				oCoin.vSetVariant( "Standard" );
			}
		}
	}
}
