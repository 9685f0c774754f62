using UnityEngine;

/// <summary>
/// This is just a container class that stores information about each question.
/// </summary>
public class QuestionStruct
{
    /// <summary>
    /// The key this question has in the database. Used for voting.
    /// </summary>
    public string primaryKey;

    /// <summary>
    /// The text of the first option.
    /// </summary>
    public string firstOption;

    /// <summary>
    /// The text of the second option.
    /// </summary>
    public string secondOption;

    /// <summary>
    /// The text of additional information if it has any.
    /// </summary>
    public string extraInformation;

    /// <summary>
    /// The date the question was made.
    /// </summary>
    public string date;

    // first option vote count
    public int firstVoteCount;

    // second option vote count
    public int secondVoteCount;


    public string creator;

    public string title;

    /// <summary>
    /// 0 is not voted, 1 is the first option, 2 is the second.
    /// </summary>
    public int vote;

    internal bool favorited;

    public QuestionStruct(string key, string firstOption, string secondOption, string info, string firstVotes, string secondVotes, string date, string creator, string title, string vote)
    {
        primaryKey = key;
        this.firstOption = firstOption;
        this.secondOption = secondOption;
        extraInformation = info;
        // Unparseable counts or vote become 0, which reads as not voted.
        int.TryParse(firstVotes, out firstVoteCount);
        int.TryParse(secondVotes, out secondVoteCount);
        this.date = date;
        this.creator = creator;
        this.title = title;
        int.TryParse(vote, out this.vote);
    }

    public void OnVote(bool firstChoice, System.Action<string> OnVoteComplete)
    {
        // Only the first vote is accepted. The local count rises before the server replies. The
        // server gets 0 or 1, not the 1 or 2 stored here.
        if(vote == 0)
        {
            if (firstChoice)
            {
                vote = 1;
                firstVoteCount++;
                ClientManager.Instance.PostVote(primaryKey, 0, OnVoteComplete);
            }
            else
            {
                vote = 2;
                secondVoteCount++;
                ClientManager.Instance.PostVote(primaryKey, 1, OnVoteComplete);
            }
        }
    }

    public bool HasVoted()
    {
        return vote != 0;
    }

    public bool HasVotedOnTop()
    {
        return vote == 1;
    }

    public bool HasVotedOnBottom()
    {
        return vote == 2;
    }

    public string VotedOn()
    {
        if (HasVotedOnTop())
        {
            return "1";
        }

        if (HasVotedOnBottom())
        {
            return "2";
        }

        return "0";
    }

    public string GetFirstPercent()
    {
        // Max(1, ...) keeps zero votes at 0% instead of dividing by zero. Example: 1 and 2 votes
        // give 33.3% and 66.7%.
        var value = firstVoteCount / (float)Mathf.Max(1, firstVoteCount + secondVoteCount) * 100;
        var rounded = System.Math.Round((decimal)value, 1);

        // The decimal separator follows the current culture.
        return rounded + "%";
    }

    public string GetSecondPercent()
    {
        var value = secondVoteCount / (float)Mathf.Max(1, firstVoteCount + secondVoteCount) * 100;
        var rounded = System.Math.Round((decimal)value, 1);

        return rounded + "%";
    }

    public bool HasInfo()
    {
        return !string.IsNullOrEmpty(extraInformation);
    }

    public string AsFavorite()
    {
        return primaryKey + "-" + title;
    }
}
