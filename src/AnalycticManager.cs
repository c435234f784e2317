/*
 * Accumulates per-level gameplay counters through the Increment and Set calls made during play,
 * then at level end turns them into string dictionaries and logs them as Flurry events. Each
 * Send...CompleteEvent first runs GatherStats, which stamps the end time and pulls combo, high
 * score and piece counts from PlayerProfileManager and the current player. It then formats and
 * logs the values, and finally resets every counter so the next level starts from zero.
 * SetLevelTimeStart has to be called when a level begins, since the reset sets the start time to
 * 0. Customization and page-view events are sent on their own and leave the counters alone.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using FrimaEngine;
using FlurryAnalyticsLib;


[FrimaManager]
public class AnalycticManager : MonoSingleton<AnalycticManager> {
	/// <summary>
	/// Counters and values for the level in progress. Any value that is negative is sent as
	/// "Undefined", and ResetLevelCompleteData puts them all back to zero, false or empty.
	/// </summary>
	int mMaxCombo;
	int mNbSignatureMoveLevel1Used;
	int mNbSignatureMoveLevel2Used;
	int mNbProtectorActivated;
	int mNbGoldenMaskActivated;
	int mNbTimeKO;
	/// <summary>
	/// Both are read from Time.time, in seconds, and their difference is the time-taken value.
	/// </summary>
	float mTimeTakenStart;
	float mTimeTakenEnd;
	int mNbScreenshotTaken;
	int mNbTotalPieceOwned;
	int mNbEnemyDestroyed;
	string mLevelEndCondition;
	bool mIsFirstTime;
	int mAverageCombo;
	/// <summary>
	/// Filled from the profile's stored high score in GatherStats; this is what the "Score" entry
	/// reports, rounded down to a multiple of 50000.
	/// </summary>
	int mHighScore;

	protected override void Init() {
	}

	/// <summary>
	/// Sends two events for a finished level: one with performance figures, keyed
	/// "LEVEL_3_COMPLETE" for level 3, and one with choices and context, keyed
	/// "LEVEL_3_COMPLETE_BEHAVIOR". GatherStats must run first so the end time, average combo, high
	/// score and piece count are current when formatted.
	/// </summary>
	public void SendLevelCompleteEvent(int aLevelId, GameEnums.HEROES aHeroSelected, GameEnums.ELEMENTS aRegionSelected){
		GatherStats ();
		String lEventId = "LEVEL_" + aLevelId + "_COMPLETE";
		String lBehaviorId = "LEVEL_" + aLevelId + "_COMPLETE_BEHAVIOR";
		String lFormattedTimeTaken = GetFormattedTimeTaken();
		String lHeroSelected = GetHeroName(aHeroSelected);
		String lRegionSelected = GetRegionName(aRegionSelected);
		String lScore = GetScoreFormatted();
		Dictionary<String, String> lEventDictionnary = new Dictionary<String, String>();
		Dictionary<String, String> lBehaviorDictionnary = new Dictionary<String, String>();

		lEventDictionnary.Add("Max Combo", mMaxCombo < 0 ? "Undefined" : mMaxCombo.ToString());
		lEventDictionnary.Add("Average Combo", mAverageCombo < 0 ? "Undefined" : mAverageCombo.ToString());
		lEventDictionnary.Add("Score", lScore);
		lEventDictionnary.Add("Number of signature move level 1", mNbSignatureMoveLevel1Used < 0 ? "Undefined" : mNbSignatureMoveLevel1Used.ToString());
		lEventDictionnary.Add("Number of signature move level 2", mNbSignatureMoveLevel2Used < 0 ? "Undefined" : mNbSignatureMoveLevel2Used.ToString());
		lEventDictionnary.Add("Number of time golden mask activated", mNbGoldenMaskActivated < 0 ? "Undefined" : mNbGoldenMaskActivated.ToString());
		lEventDictionnary.Add("Number of time KO", mNbTimeKO < 0 ? "Undefined" : mNbTimeKO.ToString());
		lEventDictionnary.Add("Time taken", lFormattedTimeTaken);


		lBehaviorDictionnary.Add ("Hero Name", lHeroSelected);
		lBehaviorDictionnary.Add ("Region Name", lRegionSelected);
		lBehaviorDictionnary.Add("Number of screenshot taken", mNbScreenshotTaken < 0 ? "Undefined" : mNbScreenshotTaken.ToString());
		lBehaviorDictionnary.Add("Number of customization piece owned",  mNbTotalPieceOwned < 0 ? "Undefined" : mNbTotalPieceOwned.ToString());
		lBehaviorDictionnary.Add ("Is first time", mIsFirstTime ? "Yes" : "No");
		lBehaviorDictionnary.Add ("End Condition", mLevelEndCondition == String.Empty ? "Undefined" : mLevelEndCondition);

		Debug.Log (lEventDictionnary.ToString());
		FlurryAnalytics.Instance().LogEvent (lEventId, lEventDictionnary, false);
		FlurryAnalytics.Instance().LogEvent (lBehaviorId, lBehaviorDictionnary, false);

		// Clearing after sending keeps this level's counts out of the next one. It also resets the
		// first-time flag, so SetIsFirstTime has to be called again for each level.
		ResetLevelCompleteData ();
	}

	/// <summary>
	/// Needs EnemyManager.SetCurrentPlayer to have been called, since the current player's combo
	/// list is read without a null check.
	/// </summary>
	void GatherStats(){
		mMaxCombo = PlayerProfileManager.Instance.m_BestCombo;
		int lAverageCombo = 0;

		PlayerController lCurrentPlayer = EnemyManager.GetCurrentPlayer();
		if(lCurrentPlayer.GetAverageComboList().Count > 0){
			// Integer average: a list of 3, 4 and 6 sums to 13, and 13 / 3 gives 4. With no combos
			// recorded, the best combo stands in.
			lCurrentPlayer.GetAverageComboList().ForEach(x => lAverageCombo += x);
			lAverageCombo /= lCurrentPlayer.GetAverageComboList ().Count;
		} else {
			lAverageCombo = mMaxCombo;
		}


		// The end time is stamped here, so the elapsed time covers play up to the moment the event
		// is built.
		AnalycticManager.Instance.SetLevelTimeEnd ();
		AnalycticManager.Instance.SetAverageCombo (lAverageCombo);
		AnalycticManager.Instance.SetHighScore (PlayerProfileManager.Instance.m_HighScore);
		AnalycticManager.Instance.SetNbCustomizationPieceOwned(PlayerProfileManager.Instance.GetAmountOfUnlockedPiece());
	}

	/// <summary>
	/// Rounds the high score down to a multiple of 50000 so events group into ranges. For example,
	/// 137500 / 50000 is 2 in integer division, giving "100000"; anything from 0 to 49999 is
	/// reported as "&lt;50000".
	/// </summary>
	string GetScoreFormatted(){
		if (mHighScore < 0) {
			return "Undefined";
		}

		if (mHighScore >= 0 && mHighScore < 50000) {
			return "<50000";
		}

		return ((mHighScore/50000) * 50000).ToString();
	}

	/// <summary>
	/// Builds one event, "LEVEL_ENDLESS_COMPLETE", whatever the level id. It merges the performance
	/// and behavior fields of the regular event into one dictionary and adds the count of enemies
	/// destroyed.
	/// </summary>
	public void SendLevelEndlessCompleteEvent(int aLevelId, GameEnums.HEROES aHeroSelected, GameEnums.ELEMENTS aRegionSelected){
		GatherStats ();
		String lEventId = "LEVEL_ENDLESS_COMPLETE";
		String lFormattedTimeTaken = GetFormattedTimeTaken();
		String lHeroSelected = GetHeroName(aHeroSelected);
		String lRegionSelected = GetRegionName(aRegionSelected);
		String lScore = GetScoreFormatted();

		Dictionary<String, String> lEventDictionnary = new Dictionary<String, String>();

		lEventDictionnary.Add("End Condition", mLevelEndCondition == String.Empty ? "Undefined" : mLevelEndCondition);
		lEventDictionnary.Add ("Hero Name", lHeroSelected);
		lEventDictionnary.Add ("Region Name", lRegionSelected);
		lEventDictionnary.Add("Number of enemy destroyed", mNbEnemyDestroyed < 0 ? "Undefined" : mNbEnemyDestroyed.ToString());
		lEventDictionnary.Add("Max Combo", mMaxCombo < 0 ? "Undefined" : mMaxCombo.ToString());
		lEventDictionnary.Add("Average Combo", mAverageCombo < 0 ? "Undefined" : mAverageCombo.ToString());
		lEventDictionnary.Add("Score", lScore);
		lEventDictionnary.Add("Number of signature move level 1", mNbSignatureMoveLevel1Used < 0 ? "Undefined" : mNbSignatureMoveLevel1Used.ToString());
		lEventDictionnary.Add("Number of signature move level 2", mNbSignatureMoveLevel2Used < 0 ? "Undefined" : mNbSignatureMoveLevel2Used.ToString());
		lEventDictionnary.Add("Number of time golden mask activated", mNbGoldenMaskActivated < 0 ? "Undefined" : mNbGoldenMaskActivated.ToString());
		lEventDictionnary.Add("Time taken", lFormattedTimeTaken);
		lEventDictionnary.Add("Number of screenshot taken", mNbScreenshotTaken < 0 ? "Undefined" : mNbScreenshotTaken.ToString());
		lEventDictionnary.Add("Number of customization piece owned",  mNbTotalPieceOwned < 0 ? "Undefined" : mNbTotalPieceOwned.ToString());

		Debug.Log (lEventDictionnary.ToString());
		FlurryAnalytics.Instance().LogEvent (lEventId, lEventDictionnary, false);

		ResetLevelCompleteData ();
	}

	/// <summary>
	/// Logs one event with the count of non-original customization pieces; it neither reads nor
	/// resets the level counters.
	/// </summary>
	public void SendCustomizationEvent(int aNbNotOriginalPiece){
		String lEventId = "CUSTOMIZATION";
		Debug.Log (lEventId 
		           + " || " 
		           + aNbNotOriginalPiece 
		           );
		
		Dictionary<String, String> lEventDictionnary = new Dictionary<String, String>();
		
		lEventDictionnary.Add("Number of customization piece not original", aNbNotOriginalPiece.ToString());
		
		
		FlurryAnalytics.Instance().LogEvent (lEventId, lEventDictionnary, false);
	}
	
	/// <summary>
	/// Turns region enum values into readable event labels; any value without a case is labelled
	/// "Undefined".
	/// </summary>
	string GetRegionName(GameEnums.ELEMENTS aElementSelected){
		switch (aElementSelected) {
		case GameEnums.ELEMENTS.EARTH:
			return "Earth";
		case GameEnums.ELEMENTS.FIRE:
			return "Fire";
		case GameEnums.ELEMENTS.ICE:
			return "Ice";
		case GameEnums.ELEMENTS.JUNGLE:
			return "Jungle";
		case GameEnums.ELEMENTS.RUINED_CITY:
			return "Ruined City";
		case GameEnums.ELEMENTS.STONE:
			return "Stone";
		case GameEnums.ELEMENTS.WATER:
			return "Water";
		default:
			return "Undefined";
		}
	}

	/// <summary>
	/// The _SPECIAL hero variants get an "Exclusive" suffix so they are counted apart from the base
	/// heroes; unlisted values give "Undefined".
	/// </summary>
	string GetHeroName(GameEnums.HEROES aHeroSelected){
		switch (aHeroSelected) {
		case GameEnums.HEROES.GALI_WATER:
			return "Gali";
		case GameEnums.HEROES.KOPAKA_ICE:
			return "Kopaka";
		case GameEnums.HEROES.KOPAKA_ICE_SPECIAL:
			return "Kopaka Exclusive";
		case GameEnums.HEROES.LEWA_JUNGLE:
			return "Lewa";
		case GameEnums.HEROES.ONUA_EARTH:
			return "Onua";
		case GameEnums.HEROES.ONUA_EARTH_SPECIAL:
			return "Onua Exclusive";
		case GameEnums.HEROES.POHATU_STONE:
			return "Pohatu";
		case GameEnums.HEROES.TAHU_FIRE:
			return "Tahu";
		case GameEnums.HEROES.TAHU_FIRE_SPECIAL:
			return "Tahu Exclusive";
		default:
			return "Undefined";
		}
	}

	/// <summary>
	/// Formats elapsed time as mm:ss with seconds cut down to tens, e.g. 125.7 s gives 2 min and
	/// 5/10*10=0, so "02:00". A run over 99 minutes gives three minute digits.
	/// </summary>
	string GetFormattedTimeTaken(){
		// A negative difference is reported as "Undefined" instead of a time.
		float lTimeElapsed = mTimeTakenEnd - mTimeTakenStart;
		if (lTimeElapsed < 0) {
			return "Undefined";
		}
		int lMinute = (int)Mathf.Floor (lTimeElapsed / 60);
		// Another trace: 47.3 s gives 0 minutes and 47 / 10 * 10 = 40 seconds, padded to "00:40".
		int lSecond = (int)Mathf.Floor (lTimeElapsed % 60.0f) / 10 * 10;
    
    	string lMinuteString = lMinute.ToString ();
    	string lSecondString = Mathf.RoundToInt (lSecond).ToString ();

    	if (lMinute < 10) {
      		lMinuteString = "0" + lMinute.ToString ();
    	}

    	// Seconds are always a multiple of ten here, so only 0 needs padding, giving "00".
    	if (lSecond < 10) {
      		lSecondString = "0" + Mathf.RoundToInt (lSecond).ToString ();
    	}

    	return lMinuteString + ":" + lSecondString;
	}

	public void ResetLevelCompleteData(){
		mMaxCombo = 0;
		mNbSignatureMoveLevel1Used = 0;
		mNbSignatureMoveLevel2Used = 0;
		mNbProtectorActivated = 0;
		mNbGoldenMaskActivated = 0;
		mNbTimeKO = 0;
		mTimeTakenStart = 0;
		mTimeTakenEnd = 0;
		mNbScreenshotTaken = 0;
		mNbTotalPieceOwned = 0;
		mNbEnemyDestroyed = 0;
		mLevelEndCondition = String.Empty;
		mAverageCombo = 0;
		mHighScore = 0;
		mIsFirstTime = false;
	}

	/// <summary>
	/// Gameplay code calls the Increment methods as things happen; each adds one to its counter
	/// until the next reset.
	/// </summary>
	public void IncrementNbEnemyDestroyed(){
		mNbEnemyDestroyed++;
	}

	public void IncrementNbProtectorUsed(){
		mNbProtectorActivated++;
	}

	public void IncrementNbSignatureMoveLevel1Used(){
		mNbSignatureMoveLevel1Used++;
	}

	public void IncrementNbSignatureMoveLevel2Used(){
		mNbSignatureMoveLevel2Used++;
	}

	public void IncrementNbGoldenMaskUsed(){
		mNbGoldenMaskActivated++;
	}

	public void IncrementNbTimeKO(){
		mNbTimeKO++;
	}

	public void IncrementNbScreenShotTaken(){
		mNbScreenshotTaken++;
	}

	public void SetNbCustomizationPieceOwned(int aNbPieceOwned){
		mNbTotalPieceOwned = aNbPieceOwned;
	}

	/// <summary>
	/// Call when the level begins; elapsed time runs from this stamp to the one GatherStats takes.
	/// </summary>
	public void SetLevelTimeStart(){
		mTimeTakenStart = Time.time;
	}

	public void SetLevelTimeEnd(){
		mTimeTakenEnd = Time.time;
	}

	/// <summary>
	/// Logs a parameterless event named after the page, so "Shop" becomes "PageView_Shop".
	/// </summary>
	public void LogPageView(string aPageName){
		FlurryAnalytics.Instance().LogEvent ("PageView_" + aPageName);
	}

	public void SetLevelEndCondition(string aLevelEndCondition){
		mLevelEndCondition = aLevelEndCondition;
	}

	public void SetAverageCombo(int aAverageCombo){
		mAverageCombo = aAverageCombo;
	}

	public void SetHighScore(int aHighScore){
		mHighScore = aHighScore;
	}

	public void SetIsFirstTime(bool aIsFirstTime){
		mIsFirstTime = aIsFirstTime;
	}


}
