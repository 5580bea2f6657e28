/*
 * Component type that adds no members to CBaseComponent.
 */
using UnityEngine;

public class ELREBEXTrigger : CBaseComponent
{
}
