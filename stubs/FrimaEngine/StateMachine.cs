// Stand-in for the studio's enum-keyed state machine helper (not its code): each state has enter, update and exit actions.
using System;
using System.Collections.Generic;

public class StateMachine
{
	public enum TypeActionState { OnEnter, Update, OnExit }

	private readonly Dictionary<Enum, Action[]> m_States = new Dictionary<Enum, Action[]>();
	private Enum m_Current;

	/// <summary>The state set last; null before the first SetState.</summary>
	public Enum CurrentState
	{
		get { return m_Current; }
	}

	public void AddStates(params Enum[] aStates)
	{
		foreach (Enum lState in aStates)
		{
			ActionsOf(lState);
		}
	}

	/// <summary>Adds an action to the state (declaring the state if needed); actions of one kind run in order.</summary>
	public void AddState(Enum aState, TypeActionState aType, Action aAction)
	{
		ActionsOf(aState)[(int)aType] += aAction;
	}

	/// <summary>Runs the current state's exit, then the new state's enter, even when the state does not change
	/// (SpiderEnemy relies on re-entering Idle to restart its attack cooldown).</summary>
	public void SetState(Enum aState)
	{
		Action[] lNext = ActionsOf(aState);
		if (m_Current != null)
		{
			Run(m_States[m_Current], TypeActionState.OnExit);
		}
		m_Current = aState;
		Run(lNext, TypeActionState.OnEnter);
	}

	public bool CompareState(Enum aState)
	{
		return m_Current != null && m_Current.Equals(aState);
	}

	public void SMUpdate()
	{
		if (m_Current != null)
		{
			Run(m_States[m_Current], TypeActionState.Update);
		}
	}

	/// <summary>Runs nothing: there is no fixed-step kind of action, so no state has a fixed-step action. Running
	/// the Update actions here would run each state's per-frame logic twice a frame (their timers count
	/// Time.deltaTime) and would bypass PlayerController, which skips SMUpdate while the game is paused.</summary>
	public void SMFixedUpdate()
	{
	}

	private Action[] ActionsOf(Enum aState)
	{
		Action[] lActions;
		if (!m_States.TryGetValue(aState, out lActions))
		{
			lActions = new Action[3];
			m_States[aState] = lActions;
		}
		return lActions;
	}

	private static void Run(Action[] aActions, TypeActionState aType)
	{
		Action lAction = aActions[(int)aType];
		if (lAction != null)
		{
			lAction();
		}
	}
}
