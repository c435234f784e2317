/*
 * An empty ScriptableObject type with no fields, so instances hold no data.
 */
using UnityEngine;

public class LocalizationData : ScriptableObject {
	
}
