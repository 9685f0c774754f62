/*
 * Shows the current question's extra information in a popup that fades in and out through the
 * shared popup fade handler. The controller object is enabled before the fade in and disabled only
 * after the fade out completes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class InfoPopupState : GameState
{


	[SerializeField] GameObject infoPopupController;
	[SerializeField] TMP_Text informationText;
	[SerializeField] List<TweenFadeTo> parentFaders;
	
	public override void OnTransitionIn()
	{
		infoPopupController.SetActive(true);
        // Requires a current question; its text is read again each time the popup opens.
        informationText.text = Singleton<Common>.Instance.currentQuestion.extraInformation;
        Singleton<Common>.Instance.popupFadeHandler.BeginFade(true, parentFaders, OnTransitionInComplete);
	}

	public override void OnTransitionOut()
	{
		Singleton<Common>.Instance.popupFadeHandler.BeginFade(false, parentFaders, OnTransitionOutComplete);
	}

	//When the old state leaves.
	public override void OnTransitionOutComplete()
	{
		//Only here to disable interface
		base.OnTransitionOutComplete();

		//Disable state, so it doesn't show up.
		infoPopupController.SetActive(false);
	}

	//BUTTONS

	public void Click_ShowPopup()
	{
        Singleton<StateManager>.Instance.TransitionToState(this);
	}

	public void Click_HidePopup()
	{
		Singleton<StateManager>.Instance.TransitionOutPopup();
	}
}
