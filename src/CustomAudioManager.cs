/*
 * Loads the music and SFX sound controllers once at start and plays sounds through AudioController
 * only after the bank-loaded callback has fired. Requests made before that are dropped, not
 * queued.
 */
using UnityEngine;
using System;
using FrimaEngine;
using AppContext;


[FrimaManager]
public class CustomAudioManager : MonoSingleton<CustomAudioManager> {
	string mMusicToPlay = string.Empty;
	int mNbSoundLoaded;
	bool mBankIsLoaded;

	public enum SoundPrefab
	{
		/// <summary>
		/// Each member carries the folder and prefab name that ERDataUtil.ToRData turns into the
		/// reference loaded in Start.
		/// </summary>
		[ERData("Audio", "AudioControllerMusic", typeof(GameObject))]
		AudioControllerMusic = 1,

		[ERData("Audio", "AudioControllerSFX", typeof(GameObject))]
		AudioControllerSFX = 2,
	}

	void Start() {
		AudioManager.Instance.LoadSoundcontroller(
			ERDataUtil.ToRData(SoundPrefab.AudioControllerMusic),
			CallbackBankLoaded,
			false, //Should we load the bank additive?
			ERDataUtil.ToRData(SoundPrefab.AudioControllerSFX)
			);
	}

	protected override void Init() {}

	public void CallbackBankLoaded(RData aBankName){
		mBankIsLoaded = true;
	}

	public void PlayMusic(String aMusicToPlay){
		mMusicToPlay = aMusicToPlay;

		PlayMusic();
	}

	public void PlayMusic(String aMusicToPlay, Vector3 aPosition){
		mMusicToPlay = aMusicToPlay;

		if (mBankIsLoaded && mMusicToPlay.Length > 0) {
			AudioController.PlayMusic(mMusicToPlay, aPosition, null, 1.0f, 0.0f, 0.0f);
		}
	}

	/// <summary>
	/// The stored name only has to be non-empty. The track actually played depends on
	/// ApplicationManager.m_IsInGame: "level_music" in game, "menu_music" otherwise.
	/// </summary>
	public void PlayMusic() {
		if(mBankIsLoaded && mMusicToPlay.Length > 0){
			if(ApplicationManager.Instance.m_IsInGame) {
				AudioController.PlayMusic("level_music");
			} else {
				AudioController.PlayMusic("menu_music");
			}
		}
	}
	
	/// <summary>
	/// Returns null when the bank is not loaded yet or the name is empty.
	/// </summary>
	public AudioObject PlaySFX(String aSFXToPlay, Transform aParent = null, Vector3 aPosition = default(Vector3), float aDelay = 0){
		if (mBankIsLoaded && aSFXToPlay.Length > 0) {
			return AudioController.Play (aSFXToPlay);
		}
		
		return null;
	}
}
