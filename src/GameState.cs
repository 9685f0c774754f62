/*
 * Base for each screen state. Awake registers it with StateManager, runs OnAwake and, when
 * showOnAwake is set, asks for a transition to it. TransitionIn and TransitionOut store the
 * caller's callback and then run the subclass hooks. A subclass must call OnTransitionInComplete
 * or OnTransitionOutComplete when its animation ends, since that is what invokes the stored
 * callback.
 */
using UnityEngine;

public class GameState : MonoBehaviour
{

	protected System.Action onTransitionInComplete;
	protected System.Action onTransitionOutComplete;

	[SerializeField]
	protected bool showOnAwake;

	[SerializeField]
	protected GameState backGameState;

	public string GameStateName
	{
		get { return gameObject.name; }
	}


	//State identifier
	[SerializeField]
	public bool IsPopupState;



	void Awake()
	{
		Singleton<StateManager>.Instance.RegisterState(this);

		OnAwake();

		if (showOnAwake)
		{
			Singleton<StateManager>.Instance.TransitionToState(this);
		}
	}




	void Start()
	{
		OnStart();
	}

	void Update()
	{
		OnUpdate();
	}



	/// <summary>
	/// A new call replaces any callback still stored from an earlier one.
	/// </summary>
	public void TransitionIn(System.Action onComplete)
	{
		onTransitionInComplete = onComplete;
		OnTransitionIn();
	}
	public void TransitionOut(System.Action onComplete)
	{
		onTransitionOutComplete = onComplete;
		OnTransitionOut();
	}


	public virtual void OnAwake()
	{

	}
	public virtual void OnStart()
	{

	}

	public virtual void OnUpdate()
	{

	}

	public virtual void OnTransitionIn()
	{

	}

	public virtual void OnTransitionOut()
	{

	}

	public virtual void OnTransitionInComplete()
	{
		if (onTransitionInComplete != null)
		{
			onTransitionInComplete();
		}
		else
		{
			Debug.Log("On Transition Complete is null.");
		}
	}

	public virtual void OnTransitionOutComplete()
	{
		if (onTransitionOutComplete != null)
		{
			onTransitionOutComplete();
		}
		else
		{
			Debug.Log("On Transition Out Complete is null.");
		}
	}

	public virtual void OnBack()
	{
		// backGameState can be set in the scene or through SetBackState.
		if (backGameState != null)
		{
			Singleton<StateManager>.Instance.TransitionToState(backGameState);
		}
		else
		{
			Debug.Log("Back State not set.");
		}
	}
	public void SetBackState(GameState backGameState)
	{
		this.backGameState = backGameState;
	}

}
