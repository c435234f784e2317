/*
 * Stores a serialized anchor list for each level element and returns the list for a given element.
 */
using UnityEngine;

using System.Collections.Generic;

public class KenBurnsMapper : ScriptableObject 
{
	/// <summary>
	/// Unity stores these as their declaration order, so MIDDLE_CENTER is 4, and reordering them
	/// changes the saved lists.
	/// </summary>
	public enum TARGET_ANCHOR
	{
		TOP_LEFT,
		TOP_CENTER,
		TOP_RIGHT,
		MIDDLE_LEFT,
		MIDDLE_CENTER,
		MIDDLE_RIGHT,
		BOTTOM_LEFT,
		BOTTOM_CENTER,
		BOTTOM_RIGHT,
	}
	
	// Anchors use Unity's anchor preset. eg 7 is BOTTOM_CENTER
	public List<TARGET_ANCHOR> m_Fire;
	public List<TARGET_ANCHOR> m_Ice;
	public List<TARGET_ANCHOR> m_Water;
	public List<TARGET_ANCHOR> m_Stone;
	public List<TARGET_ANCHOR> m_Earth;
	public List<TARGET_ANCHOR> m_Jungle;
	public List<TARGET_ANCHOR> m_Ruin;
	
	public List<TARGET_ANCHOR> GetListByElement(GameEnums.ELEMENTS aElement)
	{
		switch(aElement)
		{
			case GameEnums.ELEMENTS.FIRE:
				return m_Fire;
			case GameEnums.ELEMENTS.ICE:
				return m_Ice;
			case GameEnums.ELEMENTS.WATER:
				return m_Water;
			case GameEnums.ELEMENTS.STONE:
				return m_Stone;
			case GameEnums.ELEMENTS.EARTH:
				return m_Earth;
			case GameEnums.ELEMENTS.JUNGLE:
				return m_Jungle;
			case GameEnums.ELEMENTS.RUINED_CITY:
				return m_Ruin;
			// Any element without its own case gets the fire list.
			default:
				return m_Fire;
		}
	}
}
