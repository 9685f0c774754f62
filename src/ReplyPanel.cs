using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// This panel displays a single reply and provides an interaction method with this reply
/// </summary>
public class ReplyPanel : PoolObject
{
    /// <summary>
    /// This is the username of the person that made the reply
    /// </summary>
    public TMP_Text textUsername;

    /// <summary>
    /// This is the comment of the reply
    /// </summary>
    public TMP_Text textComment;

    /// <summary>
    /// This is the vote count of the comment
    /// </summary>
    public Text textVotes;

    /// <summary>
    /// This is the agree texture that is recolored based on the vote choice of this comment
    /// </summary>
    public Image agreeImage;
    
    /// <summary>
    /// This is the color bar texture that is recolored based on the vote choice of this comment
    /// </summary>
    public Image colorBar;

    /// <summary>
    /// This is the reply object container that holds all information about the reply
    /// </summary>
    public Reply reply;

    /// <summary>
    /// This is the small color gradient that is recolored based on the vote choice of the comment
    /// </summary>
    public Image colorGradient;

    public CommentState commentState;

    /// <summary>
    /// Panels are pooled, so Setup resets these flags for each new reply.
    /// </summary>
    private bool agreed;
    private bool getReplies;
    private bool anchored;

    /// <summary>
    /// This method simply sets the color and text information within this panel based on the supplied reply and question object.
    /// </summary>
    /// <param name="question">The question in which the comment is based off of</param>
    /// <param name="reply">The reply to be represented by this panel</param>
    public void Setup(QuestionStruct question, Reply reply)
    {
        this.reply = reply;

        agreed = false;
        getReplies = false;
        // An anchored panel stays unavailable to the pool even when inactive, until MakeAvailable
        // clears it.
        anchored = true;

        textUsername.text = reply.username;
        textComment.text = reply.comment;
        textVotes.text = "+" + reply.votes;

        // apply comment color state
        if (reply.votedOn == "1")
        {
            colorBar.color = commentState.firstChoiceColor;
            agreeImage.color = commentState.firstChoiceColor;
        }
        else if (reply.votedOn == "2")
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

    /// <summary>
    /// This method simply posts an agree vote to this reply
    /// </summary>
    public void Click_Agree()
    {
        // this comparison is to ensure that spamming this button does not overpost
        if (!agreed)
        {
            // Set before posting and never cleared on failure, so a failed agree cannot be retried
            // until the next Setup.
            agreed = true;
            ClientManager.Instance.PostAgreeReply(reply.primaryKey, OnAgreeComplete);
        }
    }

    /// <summary>
    /// This method updates the person's vote choice based on the response from the server.
    /// </summary>
    /// <param name="value">The response from the server</param>
    public void OnAgreeComplete(string value)
    {
        // this response ensures that the DB was updated (aka no error)
        if(value.StartsWith("success"))
        {
            UpdateAgreeText();
        }
    }

    /// <summary>
    /// This method will update the agree vote text count.
    /// </summary>
    void UpdateAgreeText()
    {
        try
        {
            // Example: "7" becomes "+8". If parsing fails, the catch shows the stored value
            // unchanged.
            textVotes.text = "+" + (int.Parse(reply.votes) + 1);

            reply.votes = (int.Parse(reply.votes) + 1).ToString();
        }
        catch
        {
            textVotes.text = "+" + reply.votes;
        }
    }

    public override void MakeAvailable()
    {
        gameObject.SetActive(false);
        // Clears the anchor so IsAvailable can report the panel free again.
        anchored = false;
        base.MakeAvailable();
    }

    public override bool IsAvailable()
    {
        return !gameObject.activeSelf && !anchored;
    }
}
