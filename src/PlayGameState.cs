/*
 * Drives the main play screen: fading its buttons in and out, the slide-out form for creating a
 * question, and the favorite toggle for the current question. A submitted question is posted
 * through ClientManager, and the form is cleared and closed only when the answer starts with
 * "success". Favorites are kept in the local "favorites" blob as the question's AsFavorite string.
 * The question's favorited flag and the highlight image are kept in step with the blob.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PlayGameState : GameState
{

	[SerializeField] GameObject playGameController;
	[SerializeField] List<TweenFadeTo> parentFaders;

	[SerializeField] TweenSlide createSlide;
	[SerializeField] TweenImageColor backgroundFader;

	public float slideSpeed;
	
	public TMP_InputField titleInput;

	public TMP_InputField choiceOneInput;

	public TMP_InputField choiceTwoInput;


	public TMP_InputField extraInfoInput;

	public Image favoriteHighlight;
	public override void OnTransitionIn()
	{
		playGameController.SetActive(true);
		Singleton<Common>.Instance.buttonsFadeHandler.BeginFade(true, parentFaders, OnTransitionInComplete);
	}

	public override void OnTransitionOut()
	{
		// The button fade ends the transition. The create form, if open, closes alongside it and
		// does not hold the transition up.
		Singleton<Common>.Instance.buttonsFadeHandler.BeginFade(false, parentFaders, OnTransitionOutComplete);
		//Close create slide if opened
		if (createSlide.gameObject.activeSelf)
		{
			createSlide.BeginSlide(false, slideSpeed, 0.0f, 1.0f, 0, () => { createSlide.gameObject.SetActive(false); });
			backgroundFader.BeginFadeTo(false, slideSpeed, 0.0f, 1.0f, 0, () => { backgroundFader.gameObject.SetActive(false); });
		}
	}

	//When the old state leaves.
	public override void OnTransitionOutComplete()
	{

		//Only here to disable interface
		base.OnTransitionOutComplete();

		//Disable state, so it doesn't show up.
		playGameController.SetActive(false);
	}

	//Button callbacks

	public void Click_OnCreate()
	{
		createSlide.gameObject.SetActive(true);
		createSlide.BeginSlide(true, slideSpeed, 0.0f, 1.0f);
		backgroundFader.gameObject.SetActive(true);
		backgroundFader.BeginFadeTo(true, slideSpeed, 0.0f, 1.0f);
	}

	public void Click_OnCloseCreate()
	{
		createSlide.BeginSlide(false, slideSpeed, 0.0f, 1.0f, 0, () => { createSlide.gameObject.SetActive(false); });
		backgroundFader.BeginFadeTo(false, slideSpeed, 0.0f, 1.0f, 0, () => { backgroundFader.gameObject.SetActive(false); });
	}

	public void Click_OnSubmit()
	{
		//POST to server

		//Sanity checks
		//if title is empty, return
		if (titleInput.text == string.Empty)
		{
			return;
		}
		//if choice one is empty, return
		if (choiceOneInput.text == string.Empty)
		{
			return;
		}
		//if choice two is empty, return
		if (choiceTwoInput.text == string.Empty)
		{
			return;
		}

		titleInput.text = titleInput.text.Replace('\n', ' ');
		choiceOneInput.text = choiceOneInput.text.Replace('\n', ' ');
		choiceTwoInput.text = choiceTwoInput.text.Replace('\n', ' ');
		extraInfoInput.text = extraInfoInput.text.Replace('\n', ' ');

		Singleton<ClientManager>.Instance.PostQuestion(titleInput.text, choiceOneInput.text, choiceTwoInput.text, extraInfoInput.text, OnSubmissionComplete);
	}

	public void Click_OnFavorite()
	{
		if (Singleton<Common>.Instance.currentQuestion == null)
		{
			return; //hopefully this never happens
		}
		
		// Toggles the favorite: removes the entry from the blob or adds it, then sets the flag and
		// the highlight to match. The highlight is optional.
		if (Singleton<Common>.Instance.currentQuestion.favorited)
		{
			DataManager.RemoveFromBlob("favorites", Singleton<Common>.Instance.currentQuestion.AsFavorite());
			Singleton<Common>.Instance.currentQuestion.favorited = false;
			if (favoriteHighlight != null)
			{
				favoriteHighlight.gameObject.SetActive(false);
			}
		}
		else
		{
			DataManager.AddToBlob("favorites", Singleton<Common>.Instance.currentQuestion.AsFavorite()); //store in format id-question
			Singleton<Common>.Instance.currentQuestion.favorited = true;
			if (favoriteHighlight != null)
			{
				favoriteHighlight.gameObject.SetActive(true);

			}
		}
	}

	public void OnQuestionChanged()
	{
		QuestionStruct question = Singleton<Common>.Instance.currentQuestion;
		if (question == null)
		{
			return;
		}

		// The blob is checked as well as the flag, so a question stored in the blob shows as
		// favorited even when its flag is false. The flag is then set to the result.
		if (question.favorited || DataManager.BlobContains("favorites", question.AsFavorite()))
		{
			if (favoriteHighlight != null)
			{
				favoriteHighlight.gameObject.SetActive(true);
			}
			question.favorited = true;
		}
		else
		{
			if (favoriteHighlight != null)
			{
				favoriteHighlight.gameObject.SetActive(false);
			}
			question.favorited = false;

		}
	}

	void OnSubmissionComplete(string value)
	{
		//Server says OK, or exception

		if (value.StartsWith("success"))
		{
			//Reset combo texts / reset
			titleInput.text = string.Empty;
			choiceOneInput.text = string.Empty;
			choiceTwoInput.text = string.Empty;
			extraInfoInput.text = string.Empty;

			//Slide back
			Click_OnCloseCreate();
		}
	}

}
