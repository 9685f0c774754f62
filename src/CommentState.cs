/*
 * Shows the comment thread for the current question and handles posting comments and replies.
 * OnTransitionIn requests comments from ClientManager and fades the options in. When the comments
 * arrive, OnGetComments lays pooled panels out in a column and fades them in, and that fade
 * completes the transition. Posting a comment reloads the list through OnGetCommentsFast, which
 * places panels without animating and scrolls to the end. Posting a reply asks its panel to fetch
 * replies again, and LoadReplies lays them out under it. Leaving runs two fades and finishes only
 * when both have reported back through OnFaderComplete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CommentState : GameState
{
	public GameObject commentBehaviors;

	public GameState playingGameState; //Always return to this state!

	public Transform scrollContent;

	public Color firstChoiceColor;
	public Color firstChoiceGradientColor;
	public Color secondChoiceColor;
	public Color secondChoiceGradientColor;
	public Color neutralColor;
	public ScrollRect scrollRect;

	public PoolObject commentPrefab;
	public ObjectPool commentPool;
	public PoolObject replyPrefab;
	public ObjectPool replyPool;

	public List<Comment> comments;
	public List<TweenFadeTo> optionsParents;

	public FadeHandler optionsFadeHandler;
	public FadeHandler commentFadeHandler;

	public TweenImageColor faderBackgroundComment;
	public TweenImageColor faderBackgroundReply;
	public TweenSlide panelSubmitComment;
	public TweenSlide panelSubmitReply;

	public TMP_InputField inputCommentText;
	public TMP_InputField inputReplyText;

	//Animating
	public int padding = 3;
	public float slideInSpeed = 10.0f;

	/// <summary>
	/// Faders of the comment panels now shown, in layout order. The fade handler uses them on the
	/// way out and UpdateSiblings uses them for ordering.
	/// </summary>
	List<TweenFadeTo> commentPanels;

	Comment newComment;

	/// <summary>
	/// Number of fades still running during OnTransitionOut; OnFaderComplete counts it down.
	/// </summary>
	int remaining;



	/// <summary>
	/// Set while a comment post is in flight and cleared when the server answers, whatever the
	/// result.
	/// </summary>
	bool commentSubmitted = false; //If comment submitted, discard

	/// <summary>
	/// Panel whose reply form was opened last; Click_SubmitReply posts against its comment.
	/// </summary>
	CommentPanel selectedCommentPanel;

	/// <summary>
	/// Pools are created here only when none was assigned in the scene, so an assigned pool is
	/// kept.
	/// </summary>
	public override void OnAwake()
	{
		base.OnAwake();

		if (commentPool == null)
		{
			commentPool = new ObjectPool(commentPrefab, 20, 100);
		}
		if (replyPool == null)
		{
			replyPool = new ObjectPool(replyPrefab, 50, 300);
		}
	}

	public override void OnTransitionIn()
	{
		//Show interface.
		commentBehaviors.SetActive(true);



		//Get list of comments.
		QuestionStruct question = Singleton<Common>.Instance.currentQuestion;
		// The ID stays "-1" when no question is current, and that value is still sent with the
		// request.
		string questionID = "-1";

		if (question != null)
		{
			questionID = question.primaryKey;
		}


		// The request and the options fade run side by side. The transition only completes once
		// the comments arrive and their own fade ends in OnGetComments.
		Singleton<ClientManager>.Instance.GetComments(questionID, OnGetComments);

		optionsFadeHandler.BeginFade(true, optionsParents, OnOptionsFadeinComplete);
	}

	void OnOptionsFadeinComplete()
	{
	}

	void OnGetComments(List<Comment> comments)
	{
		this.comments = comments;

		// Builds the pools if this callback runs before OnAwake has set them up.
		if (commentPool == null)
		{
			OnAwake();
		}
		
		

		//Make comment panels.
		Vector3 newPosition = commentPrefab.transform.localPosition;
		float height = commentPrefab.GetComponent<RectTransform>().rect.height;


		if (commentPanels == null)
		{
			commentPanels = new List<TweenFadeTo>();
		}

		// Panels from the previous load are released and their replies cleared before the list is
		// reset, so a reload does not leave old panels in the scroll view.
		for (int i = 0; i < commentPanels.Count; i++)
		{
			commentPanels[i].GetComponent<CommentPanel>().MakeAvailable();
			commentPanels[i].GetComponent<CommentPanel>().ClearReplies();
		}
		Debug.Log("Normal Clearing!" + commentPanels.Count);
		commentPanels.Clear();

		for (int i = 0; i < comments.Count; i++)
		{
			PoolObject obj = commentPool.Retrieve();
			// An empty pool ends the loop, so any later comments get no panel.
			if (obj == null)
			{
				break;
			}
			obj.transform.SetParent(scrollContent);
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = newPosition;
			obj.gameObject.SetActive(true);

			TweenFadeTo comment = obj.GetComponent<TweenFadeTo>();
			comment.Recalculate();
			commentPanels.Add(comment);

			CommentPanel commentPanel = obj.GetComponent<CommentPanel>();
			commentPanel.Setup(Singleton<Common>.Instance.currentQuestion, comments[i]);

			newPosition.y -= height + padding;

		}

		// Fading the panels in is what finishes this state's transition in.
		commentFadeHandler.BeginFade(true, commentPanels, OnTransitionInComplete);
	}
	
	/// <summary>
	/// Uses the same layout as OnGetComments, but panels are snapped to their end state with
	/// AutoComplete instead of fading. The transition callback is not invoked, since this path only
	/// runs after a post while the state is already shown.
	/// </summary>
	void OnGetCommentsFast(List<Comment> comments)
	{
		this.comments = comments;

		if (commentPool == null)
		{
			OnAwake();
		}
		

		//Make comment panels.
		Vector3 newPosition = commentPrefab.transform.localPosition;
		float height = commentPrefab.GetComponent<RectTransform>().rect.height;


		if (commentPanels == null)
		{
			commentPanels = new List<TweenFadeTo>();
		}
		Debug.Log("Clearing..." + commentPanels.Count);
		for (int i = 0; i < commentPanels.Count; i++)
		{
			commentPanels[i].GetComponent<CommentPanel>().MakeAvailable();
			commentPanels[i].GetComponent<CommentPanel>().ClearReplies();
		}
		commentPanels.Clear();
		Debug.Log("Cleared! " + commentPanels.Count);
		Debug.Log("Adding... " + comments.Count);
		for (int i = 0; i < comments.Count; i++)
		{
			PoolObject obj = commentPool.Retrieve();
			if (obj == null)
			{
				break;
			}
			obj.transform.SetParent(scrollContent);
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = newPosition;
			obj.gameObject.SetActive(true);

			TweenFadeTo comment = obj.GetComponent<TweenFadeTo>();
			comment.AutoComplete();

			CommentPanel commentPanel = obj.GetComponent<CommentPanel>();
			commentPanel.Setup(Singleton<Common>.Instance.currentQuestion, comments[i]);

			newPosition.y -= height + padding;

			commentPanels.Add(comment);
		}

		// The canvas is updated first so the scroll view has the new content size before
		// AutoScroll moves it.
		Canvas.ForceUpdateCanvases();
		StartCoroutine(AutoScroll());
	}

	/// <summary>
	/// Jumps the scroll view to normalized (0, 0), the bottom-left of the content, so the last
	/// panel comes into view. It then waits one frame and ends.
	/// </summary>
	IEnumerator AutoScroll()
	{
		scrollRect.normalizedPosition = Vector2.zero;
		yield return 0;
	}

	public override void OnTransitionOut()
	{
		//Start out animation.
		//On complete end, fade out.

		remaining = 2;
		// remaining was set to 2 just before, one for each fade started here. The transition ends
		// only after both finish, in either order.
		commentFadeHandler.BeginFade(false, commentPanels, OnCommentsComplete);
		optionsFadeHandler.BeginFade(false, optionsParents, OnOptionsComplete);
	}


	//When the old state leaves.
	public override void OnTransitionOutComplete()
	{
		//Only here to disable interface
		base.OnTransitionOutComplete();

		//Disable state, so it doesn't show up.
		commentBehaviors.SetActive(false);
	}


	public void Click_OnShowComments()
	{
		// Opens the comment view by asking StateManager to make this the active state.
		Singleton<StateManager>.Instance.TransitionToState(this);
	}

	public void Click_OnBack()
	{
		// Always returns to playingGameState rather than to backGameState.
		Singleton<StateManager>.Instance.TransitionToState(playingGameState);
	}

	//COMMENTS


	public void Click_ShowMakeCommentPanel()
	{
		panelSubmitComment.gameObject.SetActive(true);
		panelSubmitComment.BeginSlide(true, slideInSpeed, 0.0f, 1.0f);

		faderBackgroundComment.gameObject.SetActive(true);
		faderBackgroundComment.BeginFadeTo(true, slideInSpeed, 0.0f, 1.0f);
	}

	public void Click_HideMakeCommentPanel()
	{
		// Each part is hidden only when its own slide or fade ends, so the animation stays visible
		// while it plays.
		panelSubmitComment.BeginSlide(false, slideInSpeed, 0.0f, 1.0f, 0, () => { panelSubmitComment.gameObject.SetActive(false); });
		faderBackgroundComment.BeginFadeTo(false, slideInSpeed, 0.0f, 1.0f, 0, () => { faderBackgroundComment.gameObject.SetActive(false); });
	}

	public void Click_ShowMakeReplyPanel(CommentPanel selected)
	{
		// The panel is remembered so that the reply is sent against its comment.
		selectedCommentPanel = selected;

		panelSubmitReply.gameObject.SetActive(true);
		panelSubmitReply.BeginSlide(true, slideInSpeed, 0.0f, 1.0f);

		faderBackgroundReply.gameObject.SetActive(true);
		faderBackgroundReply.BeginFadeTo(true, slideInSpeed, 0.0f, 1.0f);
	}

	public void Click_HideMakeReplyPanel()
	{
		panelSubmitReply.BeginSlide(false, slideInSpeed, 0.0f, 1.0f, 0, () => { panelSubmitReply.gameObject.SetActive(false); });
		faderBackgroundReply.BeginFadeTo(false, slideInSpeed, 0.0f, 1.0f, 0, () => { faderBackgroundReply.gameObject.SetActive(false); });
	}

	public void Click_SubmitComment()
	{
		// Empty input is ignored. Newlines become spaces before posting.
		if (!string.IsNullOrEmpty(inputCommentText.text))
		{
			if (!commentSubmitted)
			{
				string comment = inputCommentText.text.Replace('\n', ' ');

				//CLIENT - post comment
				QuestionStruct question = Singleton<Common>.Instance.currentQuestion;
				// Nothing is sent when no question is current, and the flag then stays clear.
				if (question != null)
				{
					Debug.Log("Posting comment!");
					Singleton<ClientManager>.Instance.PostComment(question.primaryKey, comment, question.VotedOn(), OnPostCommentComplete);
					// The flag is set once the request starts and cleared in
					// OnPostCommentComplete, so taps in between do nothing.
					commentSubmitted = true;
				}
			}
		}
	}

	public void Click_SubmitReply()
	{
		if (!string.IsNullOrEmpty(inputReplyText.text))
		{
			// Each panel keeps its own pending flag, so replies to different comments can be in
			// flight at the same time.
			if (!selectedCommentPanel.replySubmitted)
			{
				string reply = inputReplyText.text.Replace('\n', ' ');

				//CLIENT - post reply
				QuestionStruct question = Singleton<Common>.Instance.currentQuestion;
				if (selectedCommentPanel != null && question != null)
				{
					Debug.Log("Posting reply!");
					// The lambda keeps the panel chosen when the reply was sent, even if another is
					// selected before the answer comes.
					CommentPanel commentPanel = selectedCommentPanel;
					Singleton<ClientManager>.Instance.PostReply(selectedCommentPanel.comment.primaryKey, reply, question.VotedOn(), (string value) => { OnPostReplyComplete(commentPanel, value); });
					selectedCommentPanel.replySubmitted = true;
				}
			}
		}
	}

	/// <summary>
	/// Called when the comment panels have faded out. It hides them, then counts down one of the
	/// two fades.
	/// </summary>
	public void OnCommentsComplete()
	{
		for (int i = 0; i < commentPanels.Count; i++)
		{
			commentPanels[i].gameObject.SetActive(false);
		}
		OnFaderComplete();
	}

	/// <summary>
	/// Replaces a panel's replies with pooled reply panels stacked below it. It stores the new list
	/// on the panel, switches its toggle text to "Less" and reorders siblings so the replies follow
	/// their comment.
	/// </summary>
	public void LoadReplies(CommentPanel commentPanel, List<Reply> replies)
	{
		if (replyPool == null)
		{
			replyPool = new ObjectPool(replyPrefab, 50, 300);
		}
		commentPanel.ClearReplies();

		Vector3 newPosition = commentPanel.transform.position;
		float height = commentPrefab.GetComponent<RectTransform>().rect.height;

		// The first reply starts one comment height below the panel, and each further one a height
		// plus padding lower.
		newPosition.y -= height;
		List<ReplyPanel> newPanels = new List<ReplyPanel>();



		Debug.Log("Replies count: " + replies.Count);
		for (int i = 0; i < replies.Count; i++)
		{
			PoolObject obj = replyPool.Retrieve();
			if (obj == null)
			{
				// When the pool is empty the loop stops, though the full reply list is still
				// stored on the panel.
				break;
			}
			obj.transform.SetParent(scrollContent);
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = newPosition;
			obj.gameObject.SetActive(true);

			ReplyPanel replyPanel = obj.GetComponent<ReplyPanel>();
			replyPanel.Setup(Singleton<Common>.Instance.currentQuestion, replies[i]);

			newPanels.Add(replyPanel);

			newPosition.y -= height + padding;
		}

		commentPanel.replies = replies;
		commentPanel.replyPanels = newPanels;
		commentPanel.textMoreLess.text = "Less";

		// SetParent puts each new reply last among its siblings, so without reordering the replies
		// would sit at the end of the content instead of after their comment.
		UpdateSiblings();
	}

	/// <summary>
	/// Sets sibling order so each comment is followed by its replies, counting up from index 5. Two
	/// comments with one reply on the first get 5, 6 and 7. Every comment panel must have a
	/// non-null replyPanels list.
	/// </summary>
	public void UpdateSiblings()
	{
		int siblingIndex = 5;
		for (int i = 0; i < commentPanels.Count; i++)
		{
			commentPanels[i].transform.SetSiblingIndex(siblingIndex++);


			List<ReplyPanel> replyPanels = commentPanels[i].GetComponent<CommentPanel>().replyPanels;
			for (int j = 0; j < replyPanels.Count; j++)
			{
				replyPanels[j].transform.SetSiblingIndex(siblingIndex++);
			}
		}
	}

	public void OnPostCommentComplete(string value)
	{
		Debug.Log("value:\n" + value);

		// Only an answer starting with "success" reloads the list and closes the form. Any other
		// answer leaves the form open with its text.
		if (value.StartsWith("success"))
		{
			//Already added comment...
			QuestionStruct question = Singleton<Common>.Instance.currentQuestion;
			if (question != null)
			{
				// Reloads through the fast path, so the list is rebuilt without a fade and
				// scrolled to the end.
				Singleton<ClientManager>.Instance.GetComments(question.primaryKey, OnGetCommentsFast); //To reload comments!
			}
			Click_HideMakeCommentPanel();
		}
		// Cleared on every answer, so a failed post can be sent again.
		commentSubmitted = false;
	}
	
	public void OnPostReplyComplete(CommentPanel commentPanel, string value)
	{
		Debug.Log("value:\n" + value);

		if (value.StartsWith("success"))
		{
			//Already added comment...
			if (Singleton<Common>.Instance.currentQuestion != null)
			{
				// Marks the replies dirty before asking the panel for them again.
				commentPanel.dirtyReplies = true;
				commentPanel.Click_GetReplies();
			}
			Click_HideMakeReplyPanel();
		}
		// Cleared on the captured panel whatever the answer, so that panel can post again.
		commentPanel.replySubmitted = false;
	}

	public void OnOptionsComplete()
	{
		OnFaderComplete();
	}

	/// <summary>
	/// Finishes the transition out once the count reaches zero. Using &lt;= also covers any extra
	/// calls.
	/// </summary>
	void OnFaderComplete()
	{
		remaining--;

		if (remaining <= 0)
		{
			OnTransitionOutComplete();
		}


	}
}
