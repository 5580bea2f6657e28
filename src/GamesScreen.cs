/*
 * Adds no behaviour beyond an empty Start hook on the base component.
 */
using UnityEngine;
using P31RestKit;
using p31.api;

public class GamesScreen : CBaseComponent
{
	void Start()
	{
	}
}
