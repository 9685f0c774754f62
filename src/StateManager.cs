/*
 * Keeps GameStates by name and runs one transition at a time between them. A normal transition
 * fades the current state out, then in its completion callback makes the target current and fades
 * it in; the very first one just fades in. Popup states open on top without replacing the current
 * state and must be closed with TransitionOutPopup. CanTransition refuses any request while a
 * transition runs or a popup is open.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StateManager : Singleton<StateManager>
{
    #region Variables
    [SerializeField]
    private Dictionary<string, GameState> gameStates;

    private bool inTransition;

    private bool inPopupState;

    private GameState previousGameState, currentGameState, targetState, currentPopupState;

    private System.Action onTargetComplete;

    #endregion

    #region Methods
    /// <summary>
    /// Registers the state.
    /// </summary>
    /// <param name="newState">The new state.</param>
    public void RegisterState(GameState newState)
    {
        // Created on first registration, so no setup call is needed before RegisterState.
        if (this.gameStates == null)
        {
            this.gameStates = new Dictionary<string, GameState>();
        }

        //check for duplicates
        if (this.gameStates.ContainsKey(newState.GameStateName))
        {
            Debug.LogError("GameState already exists. [" + newState.GameStateName + "]");
            return;
        }

        // Names are unique keys: a second state with the same GameStateName is logged and never
        // added.
        gameStates.Add(newState.GameStateName, newState);
    }

    /// <summary>
    /// Transition to state.
    /// </summary>
    /// <returns><c>true</c>, if to state was successfully transitioned to, <c>false</c> otherwise.</returns>
    /// <param name="stateName">State name.</param>
    public bool TransitionToState(string stateName)
    {
        if (this.gameStates == null)
        {
            Debug.LogError("GameStates not available.");
            return false;
        }

        if (this.gameStates.ContainsKey(stateName))
        {
            return this.TransitionToState(this.gameStates[stateName]);
        }
        else
        {
            Debug.LogError("Game State [" + stateName + "] not found.");
            return false;
        }
    }

    /// <summary>
    /// Transitions to state.
    /// </summary>
    /// <param name="gameState">Game state.</param>
    public bool TransitionToState(GameState gameState)
    {
        if (this.CanTransition(gameState) == false)
        {
            return false;
        }

        // Popups bypass targetState and leave currentGameState as is, so closing one returns to
        // the same state.
        if (gameState.IsPopupState)
        {
            TransitionInPopup(gameState);
            return true;
        }

        targetState = gameState;

        //at start of game, just transition in
        if (this.currentGameState == null)
        {
            targetState.TransitionIn(this.OnTransitionInComplete);
            currentGameState = targetState;
        }
        // first transition out, only for non reversible transitions, such as going to a minigame scene.
        else
        {
            // currentGameState stays the old state until OnTransitionOutComplete swaps in
            // targetState.
            inTransition = true;
            currentGameState.TransitionOut(this.OnTransitionOutComplete);
        }

        return true;
    }

    void TransitionInPopup(GameState popupState)
    {
        inPopupState = true;
        currentPopupState = popupState;
        popupState.TransitionIn(OnPopupTransitionInComplete);
    }

    public void TransitionOutPopup()
    {
        // With no popup open this does nothing; inPopupState stays set until the fade-out callback
        // runs, blocking transitions until then.
        if (currentPopupState != null)
        {
            currentPopupState.TransitionOut(OnPopupTransitionOutComplete);
        }
    }

    /// <summary>
    /// Checks run in order and each failure logs and returns false; asking for the state that is
    /// already current, for example, returns false without any fade.
    /// </summary>
    public bool CanTransition(GameState gameState)
    {
        if (inTransition == true)
        {
            Debug.Log("Already in State Transition. [Try:" + gameState.GameStateName + ", Current:" + this.targetState.GameStateName + "]");
            return false;
        }

        if (inPopupState == true)
        {
            Debug.Log("Waiting for popup state to close. Make sure to close a popup state using \"TransitionOutPopup\"");
            return false;
        }

        if (gameState == null)
        {
            Debug.Log("Game State missing.");
            return false;
        }

        if (this.currentGameState != null && this.currentGameState == gameState)
        {
            Debug.Log("Already in that state. [" + gameState.GameStateName + "]");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Only the current full state gets OnBack; an open popup is not consulted.
    /// </summary>
    public void Back()
    {
        if (currentGameState != null)
        {
            this.currentGameState.OnBack();
        }
    }

    /// <summary>
    /// Runs when the old state finishes fading out; it swaps currentGameState, then starts the
    /// fade-in whose callback clears inTransition.
    /// </summary>
    private void OnTransitionOutComplete()
    {
        if (this.targetState == null)
        {
            Debug.LogError("Target state is null.");
            return;
        }

        Debug.Log("Beginning Transition In: " + targetState.GameStateName);

        // inTransition stays set from the start of the fade-out until the fade-in finishes.
        inTransition = true;
        this.currentGameState = this.targetState;
        this.targetState.TransitionIn(this.OnTransitionInComplete);
    }

    private void OnTransitionInComplete()
    {
        inTransition = false;
    }

    void OnPopupTransitionInComplete()
    {
        inTransition = false;
    }

    void OnPopupTransitionOutComplete()
    {
        // Clearing both lets CanTransition accept normal transitions again and makes
        // TransitionOutPopup a no-op.
        inPopupState = false;
        currentPopupState = null;
    }

    #endregion
}
