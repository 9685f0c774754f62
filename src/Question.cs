using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// This question class holds and sets all information in a question panel. It handles vote requests and changes to this panel.
/// </summary>
public class Question : MonoBehaviour {

    /// <summary>
    /// This is the index of the question in the loaded question list that this panel represents.
    /// </summary>
    public int index;

    /// <summary>
    /// The upper bound question text on this panel.
    /// </summary>
    public TMP_Text topQuestionText;

    /// <summary>
    /// The upper bound question description text on this panel.
    /// </summary>
    public TMP_Text topQuestionSmallText;

    /// <summary>
    /// The text that holds the votes percentage towards the top question of this panel.
    /// </summary>
    public TMP_Text topPercentText;

    /// <summary>
    /// The text that holds the vote count towards the top question of this panel.
    /// </summary>
    public TMP_Text topVotesText;

    /// <summary>
    /// The lower bound question text on this panel.
    /// </summary>
    public TMP_Text lowerQuestionText;

    /// <summary>
    /// The lower bound question description text on this panel.
    /// </summary>
    public TMP_Text lowerQuestionSmallText;

    /// <summary>
    /// The text that holds the votes percentage towards the lower question of this panel.
    /// </summary>
    public TMP_Text lowerPercentText;

    /// <summary>
    /// The text that holds the vote count towards the lower question of this panel.
    /// </summary>
    public TMP_Text lowerVotesText;

    public Text infoButtonText;



    /// <summary>
    /// The button that displays any extra information provided with this panel.
    /// </summary>
    public Button infoButton;

    /// <summary>
    /// A tick marker image that indicates a vote for the top question within this panel.
    /// </summary>
    public Image imageTopSelected;

    /// <summary>
    /// A tick marker that indicates a vote for the lower question within this panel.
    /// </summary>
    public Image imageBottomSelected;

    /// <summary>
    /// The button for the top option with this panel.
    /// </summary>
    public Button topButton;

    /// <summary>
    /// The button for the lower option with this panel.
    /// </summary>
    public Button lowerButton;

    /// <summary>
    /// The question container that holds all information about the option pair.
    /// </summary>
    public QuestionStruct question;

    /// <summary>
    /// Used to ignore vote taps while panels are being dragged or animated.
    /// </summary>
    public Draggable dragController;

    /// <summary>
    /// This sets the question panel to show the supplied question. The panel will update any settings related to this question alone.
    /// </summary>
    /// <param name="question">The question you wish to set this panel to represent.</param>
    public void Set(QuestionStruct question)
    {
        this.question = question;

        // sets the top question text
        topQuestionText.text = question.firstOption;

        // sets the lower question text
        lowerQuestionText.text = question.secondOption;

        // Shows "!" when extra information exists, otherwise "?" with the button disabled.
        infoButtonText.text = question.HasInfo() ? "!" : "?";

        infoButton.enabled = question.HasInfo();

        UpdatePanel();
    }

    /// <summary>
    /// A voted panel swaps the large option texts for small ones and shows counts, percentages, and
    /// a tick on the chosen side.
    /// </summary>
    void UpdatePanel()
    {
        if (question.HasVoted())
        {
            topButton.enabled = false;
            lowerButton.enabled = false;

            topVotesText.gameObject.SetActive(true);
            lowerVotesText.gameObject.SetActive(true);

            topPercentText.gameObject.SetActive(true);
            lowerPercentText.gameObject.SetActive(true);

            topQuestionText.gameObject.SetActive(false);
            lowerQuestionText.gameObject.SetActive(false);

            topQuestionSmallText.gameObject.SetActive(true);
            topQuestionSmallText.text = question.firstOption;
            topPercentText.text = question.GetFirstPercent();
            lowerQuestionSmallText.gameObject.SetActive(true);
            lowerQuestionSmallText.text = question.secondOption;
            lowerPercentText.text = question.GetSecondPercent();

            topVotesText.text = question.firstVoteCount + " votes";
            lowerVotesText.text = question.secondVoteCount + " votes";
            imageTopSelected.gameObject.SetActive(question.HasVotedOnTop());
            imageBottomSelected.gameObject.SetActive(question.HasVotedOnBottom());
        }
        else
        {
            topButton.enabled = true;
            lowerButton.enabled = true;

            topVotesText.gameObject.SetActive(false);
            lowerVotesText.gameObject.SetActive(false);

            topPercentText.gameObject.SetActive(false);

            topQuestionText.gameObject.SetActive(true);
            lowerQuestionText.gameObject.SetActive(true);

            lowerPercentText.gameObject.SetActive(false);

            imageTopSelected.gameObject.SetActive(false);
            imageBottomSelected.gameObject.SetActive(false);
            topQuestionSmallText.gameObject.SetActive(false);
            lowerQuestionSmallText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Changes the index only. The display is not refreshed.
    /// </summary>
    public void MoveUp()
    {
        index++;
    }

    public void MoveDown()
    {
        index--;
    }

    public void Click_OnTopButton()
    {
        if (!dragController.HasControl())
        {
            question.OnVote(true, OnVoteComplete);
            // Refreshes immediately from the local count, without waiting for the server.
            UpdatePanel();
        }
    }

    public void Click_OnBottomClick()
    {
        if (!dragController.HasControl())
        {
            question.OnVote(false, OnVoteComplete);
            UpdatePanel();
        }
    }

    

    public void OnVoteComplete(string value)
    {
    }


}
