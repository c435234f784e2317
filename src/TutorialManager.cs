/*
 * Shows each tutorial step once, in response to messenger events, using the player profile to
 * remember finished steps. Each handler checks the profile and marks the step done before showing
 * it. It then records the step in m_TutorialToShow, opens the tutorial screen and freezes time
 * with TUTORIAL priority. Listeners are added in Start and removed in OnDestroy, so events are
 * heard only between the two. A kill counter, reset when an arena level completes, can trigger the
 * combo streak step on the fifth kill.
 */
using FrimaEngine;
using System.Collections.Generic;
using UnityEngine;

[FrimaManager]
public class TutorialManager : MonoSingleton<TutorialManager>
{
    private static List<BaseAttackableObject> mEnemyList = null;
    public static Transform mTemporaryPlayerRef;
    private static PlayerController mPlayer = null;

    /// <summary>
    /// Set by each handler just before the tutorial screen opens, so it holds the last step
    /// triggered.
    /// </summary>
    public GameEnums.TUTORIAL m_TutorialToShow;
    /// <summary>
    /// Counts enemy-kill events since the last arena level completion; only reaching exactly 5 has
    /// an effect.
    /// </summary>
    private int m_EnnemyKilled = 0;

	protected override void Init ()
	{
							
	}

    /// <summary>
    /// Events broadcast before Start runs reach no handler here.
    /// </summary>
    private void Start()
    {
        // ARENA_LEVEL_COMPLETE feeds only the kill counter; each of the other seven events maps to
        // one tutorial step.
        Messenger.AddListener(EventConstants.ARENA_LEVEL_COMPLETE, OnArenaLevelComplete);
        Messenger.AddListener(EventConstants.TUTO_BASIC_ATTACK, OnTutoBasicAttack);
        Messenger.AddListener(EventConstants.TUTO_BASIC_MOVE, OnTutoBasicMove);
        Messenger.AddListener(EventConstants.TUTO_COMBO_STREAK, OnTutoComboStreak);
        Messenger.AddListener(EventConstants.TUTO_ENNEMY_KILLED, OnTutoEnnemyKilled);
        Messenger.AddListener(EventConstants.TUTO_MASK, OnTutoMask);
        Messenger.AddListener(EventConstants.TUTO_PROTECTOR, OnTutoProtector);
        Messenger.AddListener(EventConstants.TUTO_SIGNATURE_MOVE, OnTutoSignatureMove);
    }

    private void OnArenaLevelComplete()
    {
        // Resetting lets each arena level count its own five kills, but the combo step still shows
        // only once, since the profile remembers it.
        m_EnnemyKilled = 0;
    }

    /// <summary>
    /// Removes exactly the eight listeners Start added, one for one.
    /// </summary>
    private void OnDestroy()
    {
        Messenger.RemoveListener(EventConstants.ARENA_LEVEL_COMPLETE, OnArenaLevelComplete);
        Messenger.RemoveListener(EventConstants.TUTO_BASIC_ATTACK, OnTutoBasicAttack);
        Messenger.RemoveListener(EventConstants.TUTO_BASIC_MOVE, OnTutoBasicMove);
        Messenger.RemoveListener(EventConstants.TUTO_COMBO_STREAK, OnTutoComboStreak);
        Messenger.RemoveListener(EventConstants.TUTO_ENNEMY_KILLED, OnTutoEnnemyKilled);
        Messenger.RemoveListener(EventConstants.TUTO_MASK, OnTutoMask);
        Messenger.RemoveListener(EventConstants.TUTO_PROTECTOR, OnTutoProtector);
        Messenger.RemoveListener(EventConstants.TUTO_SIGNATURE_MOVE, OnTutoSignatureMove);
    }

    /// <summary>
    /// Marking the part done before opening the screen means a repeat of the event, even while the
    /// screen is up, does nothing.
    /// </summary>
    private void OnTutoSignatureMove()
    {
        if( !MonoSingleton<PlayerProfileManager>.Instance.IsTutorialPartDone( GameEnums.TUTORIAL.SIGNATURE_MOVE ) )
        {
            MonoSingleton<PlayerProfileManager>.Instance.SetTutorialPartDone( GameEnums.TUTORIAL.SIGNATURE_MOVE );
            m_TutorialToShow = GameEnums.TUTORIAL.SIGNATURE_MOVE;
            ScreenManager.Instance.ShowScreen( GameEnums.SCREEN.TUTORIAL.ToRData() );
            // A scale of 0 stops scaled time, and the TUTORIAL priority is recorded.
            // Lower-priority setters therefore cannot resume play until an equal or higher setter
            // restores 1.0.
            MonoSingleton< TimeScaleManager >.Instance.SetTimeScale( 0.0f, GameEnums.TIME_SCALE_SETTER.TUTORIAL );
        }
    }

    private void OnTutoProtector()
    {
        if( !MonoSingleton<PlayerProfileManager>.Instance.IsTutorialPartDone( GameEnums.TUTORIAL.PROTECTOR ) )
        {
            MonoSingleton<PlayerProfileManager>.Instance.SetTutorialPartDone( GameEnums.TUTORIAL.PROTECTOR );
            m_TutorialToShow = GameEnums.TUTORIAL.PROTECTOR;
            ScreenManager.Instance.ShowScreen( GameEnums.SCREEN.TUTORIAL.ToRData() );
            MonoSingleton< TimeScaleManager >.Instance.SetTimeScale( 0.0f, GameEnums.TIME_SCALE_SETTER.TUTORIAL );
        }
    }

    private void OnTutoMask()
    {
        if( !MonoSingleton<PlayerProfileManager>.Instance.IsTutorialPartDone( GameEnums.TUTORIAL.MASK ) )
        {
            MonoSingleton<PlayerProfileManager>.Instance.SetTutorialPartDone( GameEnums.TUTORIAL.MASK );
            m_TutorialToShow = GameEnums.TUTORIAL.MASK;
            ScreenManager.Instance.ShowScreen( GameEnums.SCREEN.TUTORIAL.ToRData() );
            MonoSingleton< TimeScaleManager >.Instance.SetTimeScale( 0.0f, GameEnums.TIME_SCALE_SETTER.TUTORIAL );
        }
    }

    private void OnTutoEnnemyKilled()
    {
        // The pre-increment compares the new count. Kills 1 to 4 do nothing and the fifth
        // triggers. From the sixth on the count never equals 5 again until OnArenaLevelComplete
        // resets it.
        if( ( ++m_EnnemyKilled ) == 5 )
        {
            // Shares the COMBO_STREAK flag with OnTutoComboStreak, so whichever path fires first
            // shows the step and the other is then skipped.
            if( !MonoSingleton<PlayerProfileManager>.Instance.IsTutorialPartDone( GameEnums.TUTORIAL.COMBO_STREAK ) )
            {
                MonoSingleton<PlayerProfileManager>.Instance.SetTutorialPartDone( GameEnums.TUTORIAL.COMBO_STREAK );
                m_TutorialToShow = GameEnums.TUTORIAL.COMBO_STREAK;
                ScreenManager.Instance.ShowScreen( GameEnums.SCREEN.TUTORIAL.ToRData() );
                MonoSingleton< TimeScaleManager >.Instance.SetTimeScale( 0.0f, GameEnums.TIME_SCALE_SETTER.TUTORIAL );
            }
        }
    }

    private void OnTutoComboStreak()
    {
        if( !MonoSingleton<PlayerProfileManager>.Instance.IsTutorialPartDone( GameEnums.TUTORIAL.COMBO_STREAK ) )
        {
            MonoSingleton<PlayerProfileManager>.Instance.SetTutorialPartDone( GameEnums.TUTORIAL.COMBO_STREAK );
            m_TutorialToShow = GameEnums.TUTORIAL.COMBO_STREAK;
            ScreenManager.Instance.ShowScreen( GameEnums.SCREEN.TUTORIAL.ToRData() );
            MonoSingleton< TimeScaleManager >.Instance.SetTimeScale( 0.0f, GameEnums.TIME_SCALE_SETTER.TUTORIAL );
        }
    }

    private void OnTutoBasicMove()
    {
        if( !MonoSingleton<PlayerProfileManager>.Instance.IsTutorialPartDone( GameEnums.TUTORIAL.BASIC_MOVE ) )
        {
            MonoSingleton<PlayerProfileManager>.Instance.SetTutorialPartDone( GameEnums.TUTORIAL.BASIC_MOVE );
            m_TutorialToShow = GameEnums.TUTORIAL.BASIC_MOVE;
            ScreenManager.Instance.ShowScreen( GameEnums.SCREEN.TUTORIAL.ToRData() );
            MonoSingleton< TimeScaleManager >.Instance.SetTimeScale( 0.0f, GameEnums.TIME_SCALE_SETTER.TUTORIAL );
        }
    }

    private void OnTutoBasicAttack()
    {
        if( !MonoSingleton<PlayerProfileManager>.Instance.IsTutorialPartDone( GameEnums.TUTORIAL.BASIC_ATTACK ) )
        {
            MonoSingleton<PlayerProfileManager>.Instance.SetTutorialPartDone( GameEnums.TUTORIAL.BASIC_ATTACK );
            m_TutorialToShow = GameEnums.TUTORIAL.BASIC_ATTACK;
            ScreenManager.Instance.ShowScreen( GameEnums.SCREEN.TUTORIAL.ToRData() );
            MonoSingleton< TimeScaleManager >.Instance.SetTimeScale( 0.0f, GameEnums.TIME_SCALE_SETTER.TUTORIAL );
        }
    }
}
