/*
 * Shows the splash screen by fading its elements in and starting a timer at the same time, then
 * moves to nextState when the timer fires. After fading out, it deactivates each fader's object.
 */
using System.Collections.Generic;
using UnityEngine;

public class SplashScreenState : GameState
{
	[SerializeField] SimpleTimer timer;
	[SerializeField] FadeHandler SplashFadeHandler;
	[SerializeField] List<TweenFadeTo> parentFaders;

	[SerializeField] GameState nextState;

	public override void OnTransitionIn()
	{
		SplashFadeHandler.BeginFade(true, parentFaders, OnTransitionInComplete);
		timer.Begin(OnSplashTimerComplete);
	}

	void OnSplashTimerComplete(GameObject param)
	{
		// Without nextState set, the splash stays up and an error is logged.
		if (nextState == null)
		{
			Debug.LogError("Splash Screen: \"NextState\" not set.");
			return;
		}
		Singleton<StateManager>.Instance.TransitionToState(nextState);
		Debug.Log("Splash timer complete!");
	}

	public override void OnTransitionOut()
	{
		SplashFadeHandler.BeginFade(false, parentFaders, OnTransitionOutComplete);
		Debug.Log("Splash fading out!");
	}

	public override void OnTransitionOutComplete()
	{
		base.OnTransitionOutComplete();
		for (int i = 0; i < parentFaders.Count; i++)
		{
			parentFaders[i].gameObject.SetActive(false);
		}
	}

	
}
