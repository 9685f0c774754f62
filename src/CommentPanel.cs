/*
 * Shows one comment in a panel and handles its vote and reply actions. Setup fills the texts from
 * a Comment and colors the bar by its votedOn value. An agree click posts once through
 * ClientManager and raises the shown count when the reply starts with "success". The first replies
 * click fetches replies for commentState.LoadReplies, and later clicks toggle them with ShowHide.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CommentPanel : PoolObject
{
    public TMP_Text textUsername;
    public TMP_Text textComment;
    public Text textVotes;
    public TMP_Text textMoreLess;
    public Image agreeImage;
    public Image colorBar;

    public Comment comment;
    public CommentState commentState;

    bool agreed;
    internal bool dirtyReplies;
    internal bool replySubmitted;
    public List<Reply> replies;
    public List<ReplyPanel> replyPanels;


    public void Setup(QuestionStruct question, Comment comment)
    {
        this.comment = comment;

        // Each Setup re-arms the one-shot agree click and makes the next replies click fetch
        // again.
        agreed = false;
        dirtyReplies = true;
        replySubmitted = false;

        textUsername.text = comment.username;
        textComment.text = comment.comment;
        textVotes.text = "+" + comment.votes;
        textMoreLess.text = "More";

        ClearReplies();

        // votedOn "1" and "2" pick the two choice colors; any other value, null included, falls to
        // neutral.
        if (comment.votedOn == "1")
        {
            colorBar.color = commentState.firstChoiceColor;
            agreeImage.color = commentState.firstChoiceColor;
        }
        else if (comment.votedOn == "2")
        {
            colorBar.color = commentState.secondChoiceColor;
            agreeImage.color = commentState.secondChoiceColor;
        }
        else
        {
            colorBar.color = commentState.neutralColor;
            agreeImage.color = commentState.neutralColor;
        }
    }

    public void Click_Agree()
    {
        if (!agreed)
        {
            agreed = true;
            ClientManager.Instance.PostAgreeComment(comment.primaryKey, OnAgreeComplete);
        }
    }

    public void Click_GetReplies()
    {
        // Cleared before the request, so clicks while it is pending toggle visibility instead of
        // fetching twice.
        if (dirtyReplies)
        {
            dirtyReplies = false;
            ClientManager.Instance.GetReplies(comment.primaryKey, OnGetReplyComplete);
        }
        else ShowHide();
    }
    public void ShowHide()
    {
        // The label doubles as state: "More" means hidden, so this pass shows the panels. replies
        // must hold at least replyPanels.Count entries, because both lists are indexed by i.
        bool showing = textMoreLess.text == "More";
        for (int i = 0; i < replyPanels.Count; i++)
        {
            replyPanels[i].gameObject.SetActive(showing);
            replyPanels[i].Setup(Common.Instance.currentQuestion, replies[i]);
        }

        textMoreLess.text = showing ? "Less" : "More";
        commentState.UpdateSiblings();

        Debug.Log("Reply count: " + replyPanels.Count);
    }


    public void Click_ShowMakeReplyPanel()
    {
        commentState.Click_ShowMakeReplyPanel(this);
    }


    public void OnAgreeComplete(string value)
    {
        if (value.StartsWith("success"))
        {
            UpdateAgreeText();
        }
    }

    public void OnGetReplyComplete(List<Reply> replies)
    {
        commentState.LoadReplies(this, replies);
    }

    void UpdateAgreeText()
    {
        try
        {
            // Example: votes "4" shows "+5" and stores "5"; a non-numeric value makes int.Parse
            // throw, and the catch shows the old count unchanged.
            textVotes.text = "+" + (int.Parse(comment.votes) + 1);
            comment.votes = (int.Parse(comment.votes) + 1).ToString();
        }
        catch
        {
            textVotes.text = "+" + comment.votes;
        }
    }

    public void ClearReplies()
    {
        if (replyPanels == null)
            replyPanels = new List<ReplyPanel>();

        if (replies == null)
            replies = new List<Reply>();

        for (int i = 0; i < replyPanels.Count; i++)
        {
            replyPanels[i].GetComponent<ReplyPanel>().MakeAvailable();
        }
        replyPanels.Clear();
        replies.Clear();
    }
}
