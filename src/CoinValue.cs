/*
 * Serializable pair linking a variant name to an integer coin value.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(CoinStateMachine))]
[Serializable]
public class CoinValue
{
    public string m_Variant;
    public int m_Value;
}
