/*
 * Keeps static registries of enemies and gates, plus the current player that AnalycticManager
 * reads when gathering stats. Each list is created on first registration, and adding an object
 * already present does nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using FrimaEngine;
using AppContext;


[FrimaManager]
public class EnemyManager : MonoBehaviour
{
	static List<BaseAttackableObject> mEnemyList;
	static List<GameObject> mGateList;

	public static Transform mTemporaryPlayerRef;

	static PlayerController mPlayer;
	
	public static void RegisterEnemy(BaseAttackableObject aEnemy)
	{
		if (mEnemyList == null)
			mEnemyList = new List<BaseAttackableObject>();
			
		if (mEnemyList.IndexOf(aEnemy) == -1)
			mEnemyList.Add(aEnemy);
	}
	
	public static void UnRegisterEnemy(BaseAttackableObject aEnemy)
	{
		if (mEnemyList != null)
			mEnemyList.Remove(aEnemy);
	}

	public static void RegisterGate(GameObject aGate)
	{
		if (mGateList == null)
			mGateList = new List<GameObject>();
			
		if (mGateList.IndexOf(aGate) == -1)
			mGateList.Add(aGate);
	}
	
	public static void UnRegisterGate(GameObject aGate)
	{
		if (mGateList != null)
			mGateList.Remove(aGate);
	}

	/// <summary>
	/// Returns null until a gate has registered; after that it returns the stored list itself
	/// rather than a copy.
	/// </summary>
	public static List<GameObject> GetGateList(){
		return mGateList;
	}
	
	/// <summary>
	/// Reports 0 before any enemy has registered.
	/// </summary>
	public static int EnemyCount()
	{
		if (mEnemyList != null)
			return mEnemyList.Count;
			
		return 0;
	}

	public static void SetCurrentPlayer(PlayerController aValue){
		mPlayer = aValue;
	}

	public static PlayerController GetCurrentPlayer(){
		return mPlayer;
	}
}
