/*
 * Gives each object passed to vSetUpObject a VFXAutoDestruct, unless present.
 */
using UnityEngine;

public class VFXSpawnAndRecycle: SpawnAndRecycle
{
	protected override void vSetUpObject( GameObject poObject )
	{
		if( !VFXAutoDestruct.poGetVFXAutoDestruct( poObject ) )
		{
			poObject.AddComponent<VFXAutoDestruct>();
		}
	}
}
