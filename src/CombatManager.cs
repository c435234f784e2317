/*
 * Serializable combo-count thresholds paired with damage or energy, plus a target record whose
 * Destroy clears the targeted flag and drops both references.
 */
using UnityEngine;
using FrimaEngine;
using System;

[System.Serializable]
public class DPowerAttack
{
	public int m_RequiredComboCount;
	public int m_Damage;
}

[System.Serializable]
public class DEnergyPerComboCount
{
	public int m_RequiredComboCount;
	public int m_Energy;
}

class AttackCommandData{
	public Transform mTarget;
	public TargetInfo mTargetInfo;

	public void Destroy()
	{
		mTarget.GetComponent<BaseAttackableObject>().IsTargeted = false;
		mTarget = null;
		mTargetInfo.Destroy();
		mTargetInfo = null;
	}
}
