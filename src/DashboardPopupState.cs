/*
 * Runs the dashboard popup: a group of sliding panels over a fading background, where the panel in
 * currentSlider is the one shown. Switching between panels goes through SlideIn, which slides the
 * current panel out and the target in. Opening always starts on the dashboard panel, and its slide
 * completes the transition in. Closing slides out whatever is shown and finishes when the deciding
 * slide ends. The favorites panel is rebuilt from the local "favorites" blob each time it is
 * opened.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DashboardPopupState : GameState
{
	public GameObject dashboardBehaviours;
	/// <summary>
	/// Panel now shown. Click_OnShow and Click_OnClose compare it with dashboardPanel to choose
	/// between closing and going back.
	/// </summary>
	public TweenSlide currentSlider;
	public TweenSlide prevSlider;

	public TweenSlide dashboardPanel;
	public TweenSlide loginPanel;
	public TweenSlide signupPanel;
	public TweenSlide favoritesPanel;
	public TweenSlide aboutPanel;

	public TweenImageColor fadingBackground;

	public Transform favoritesContentPanel;
	public PoolObject favoritePanelPrefab;
	public FadeHandler favoritesFadeHandler;

	/// <summary>
	/// Created on the first LoadFavorites call.
	/// </summary>
	ObjectPool favoritePanelPool;


	public float slideSpeed = 10.0f;
	public float fadeSpeed = 15.0f;



	public int favoritesPadding = 3;

	public override void OnTransitionIn()
	{
		dashboardBehaviours.SetActive(true);

		currentSlider = dashboardPanel;
		dashboardPanel.gameObject.SetActive(true);
		// The dashboard slide-in, not the background fade, completes the transition.
		dashboardPanel.BeginSlide(true, slideSpeed, 0.0f, 1.0f, 0, OnTransitionInComplete);

		fadingBackground.gameObject.SetActive(true);
		fadingBackground.BeginFadeTo(true, fadeSpeed, 0.00f, 1.0f);
	}

	public override void OnTransitionOut()
	{
		// Kept active so the slide-out animations can play; OnTransitionOutComplete deactivates
		// it.
		dashboardBehaviours.SetActive(true);
		if (dashboardPanel.gameObject.activeSelf)
		{
			// The dashboard slide decides when the transition ends. Any other open panel slides
			// out alongside it and only clears currentSlider.
			dashboardPanel.BeginSlide(false, slideSpeed, 0.0f, 1.0f, 0, () => { dashboardPanel.gameObject.SetActive(false); OnTransitionOutComplete(); });

			if (currentSlider != null && currentSlider != dashboardPanel)
			{
				currentSlider.BeginSlide(false, slideSpeed, 0.0f, 1.0f, 0, () => { currentSlider = null; });
			}
		}
		else
		{
			// With the dashboard already hidden, the open panel's slide finishes the transition.
			// When nothing else is shown, it finishes at once.
			if (currentSlider != null && currentSlider != dashboardPanel)
			{
				currentSlider.BeginSlide(false, slideSpeed, 0.0f, 1.0f, 0, () => { OnTransitionOutComplete(); });
			}
			else
			{
				OnTransitionOutComplete();
			}
		}
		// The background always fades out alongside the slides and hides itself, whichever slide
		// ends the transition.
		fadingBackground.BeginFadeTo(false, fadeSpeed, 0.00f, 1.0f, 0, () => { fadingBackground.gameObject.SetActive(false); });
	}

	public override void OnTransitionOutComplete()
	{
		dashboardBehaviours.SetActive(false);
		base.OnTransitionOutComplete();
	}

	//Button callbacks

	public void Click_OnShow()
	{
		// Works as a toggle: opens the popup when it is hidden, closes it from the dashboard
		// panel, and returns to the dashboard from any other panel.
		if (!dashboardBehaviours.activeSelf)
		{
			Singleton<StateManager>.Instance.TransitionToState(this);
		}
		else
		{
			//If it's open? close it
			if (currentSlider == dashboardPanel)
			{
				//Close!
				Singleton<StateManager>.Instance.TransitionOutPopup();
			}
			else
			{
				//Simply switch back to the dash panel
				SlideIn(dashboardPanel);
			}
		}
	}

	public void Click_OnLogin()
	{
		SlideIn(loginPanel);
		Singleton<LoginManager>.Instance.Show();
	}
	
	// Show favorites panel
	public void Click_Favorites()
	{
		SlideIn(favoritesPanel);
		LoadFavorites();
	}

	public void Click_OnAbout()
	{
		SlideIn(aboutPanel);
	}

	public void Click_OnClose()
	{
		if (currentSlider == dashboardPanel)
		{
			//Close!
			Singleton<StateManager>.Instance.TransitionOutPopup();
		}
		else
		{
			//Simply switch back to the dash panel
			SlideIn(dashboardPanel);

		}
	}

	// Load Favorites
	public void LoadFavorites()
	{
		Vector3 newPosition;
		//Make favorite panels.
		float height;


		if (favoritePanelPool == null)
		{
			favoritePanelPool = new ObjectPool(favoritePanelPrefab, 25, 500);
		}



		string[] favorites = DataManager.GetBlob("favorites");
		// Every pooled panel is released first, so each load starts from an empty list.
		List<PoolObject> existingObjects = favoritePanelPool.RetrieveAll();

		for (int i = 0; i < existingObjects.Count; i++)
		{
			existingObjects[i].MakeAvailable();
		}
		// With no favorites, one placeholder panel with an empty key is shown instead, and nothing
		// is faded.
		if (favorites.Length == 0)
		{
			PoolObject obj = favoritePanelPool.Retrieve();
			if (obj == null)
			{
				return;
			}
			FavoritePanel favoritePanel = obj.GetComponent<FavoritePanel>();
			favoritePanel.Setup("No favorites!", string.Empty);
			favoritePanel.transform.SetParent(favoritesContentPanel);
			favoritePanel.transform.localPosition = favoritePanelPrefab.transform.localPosition;
			favoritePanel.gameObject.SetActive(true);
			favoritePanel.transform.localScale = Vector3.one;
		}
		else
		{
			newPosition = favoritePanelPrefab.transform.localPosition;
			height = favoritePanelPrefab.GetComponent<RectTransform>().rect.height;
			List<TweenFadeTo> newPanels = new List<TweenFadeTo>();

			for (int i = 0; i < favorites.Length; i++)
			{
				// An empty pool stops loading, and the fade is skipped for the panels already
				// placed.
				PoolObject obj = favoritePanelPool.Retrieve();
				if (obj == null)
				{
					return;
				}

				// Entries are split at the first hyphen only, so titles may contain hyphens.
				// "42-Cats or dogs?" gives key "42" and title "Cats or dogs?". Entries with no
				// hyphen are logged and get no panel.
				int index = favorites[i].IndexOf("-");
				if (index == -1)
				{
					Debug.Log("ERROR :" + favorites.Length + ": " + favorites[i]);
				}
				else
				{
					string primaryKey = favorites[i].Substring(0, index);
					string title = favorites[i].Substring(index + 1, favorites[i].Length - index - 1);

					FavoritePanel favoritePanel = obj.GetComponent<FavoritePanel>();
					favoritePanel.gameObject.SetActive(true);
					favoritePanel.Setup(title, primaryKey);

					favoritePanel.transform.SetParent(favoritesContentPanel);
					favoritePanel.transform.localScale = Vector3.one;
					favoritePanel.transform.localPosition = newPosition;

					// Only entries that produced a panel advance the position, so skipped entries
					// leave no gap.
					newPosition.y -= height + favoritesPadding;

					TweenFadeTo fader = favoritePanel.GetComponent<TweenFadeTo>();
					fader.Recalculate();
					newPanels.Add(fader);
				}
			}
			favoritesFadeHandler.BeginFade(true, newPanels, () => { });
		}
	}


	/// <summary>
	/// Slides the current panel out and hides it when its slide ends, then shows the target and
	/// slides it in. The target becomes currentSlider at once, so a second call mid-slide starts
	/// from the new target.
	/// </summary>
	void SlideIn(TweenSlide targetSlider)
	{
		prevSlider = currentSlider;
		if (prevSlider != null)
		{
			// The lambda keeps the panel that slides out, so a later SlideIn before this slide ends
			// does not change which panel gets hidden.
			TweenSlide slidingOut = prevSlider;
			prevSlider.BeginSlide(false, slideSpeed, 0.0f, 1.0f, 0, () => { slidingOut.gameObject.SetActive(false); });
		}
		currentSlider = targetSlider;
		currentSlider.gameObject.SetActive(true);
		currentSlider.BeginSlide(true, slideSpeed, 0.0f, 1.0f);
	}

	/// <summary>
	/// Uses only the first question. The popup closes only when the draggable accepts it and
	/// otherwise stays open. An empty list does nothing.
	/// </summary>
	public void OnGetQuestionComplete(List<QuestionStruct> questions)
	{
		if (questions.Count <= 0)
		{
			return;
		}

		QuestionStruct question = questions[0];
		bool inserted = Singleton<Common>.Instance.draggable.InsertQuestion(question);
		if (inserted)
		{
			Singleton<StateManager>.Instance.TransitionOutPopup();
		}
	}

}
