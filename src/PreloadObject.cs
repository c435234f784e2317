/*
 * Pairs a resource reference with an amount, limited to 0–100 in the Inspector.
 */
using FrimaEngine;
using System;
using UnityEngine;

[Serializable]
public class PreloadObject
{
    public RData m_ObjToPreload;
    [Range(0, 100)]
    public int m_Amount;
}
