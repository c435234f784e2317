/*
 * Holds a best combo and a best score as two public integer fields.
 */
using UnityEngine;
using FrimaEngine;
using AppContext;


using OptimizedSerialization;

#region Partial Serialization
public class SaveHighScoreData {
	public int mBestCombo;
	public int mBestScore;
}
#endregion
