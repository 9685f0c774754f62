/// <summary>
/// This is an object that holds the vote and comment information for a comment
/// </summary>
public class Reply
{
    /// <summary>
    /// This is the key of this reply
    /// </summary>
    public string primaryKey;

    /// <summary>
    /// This is the username of the person that made the reply
    /// </summary>
    public string username;

    /// <summary>
    /// This is the full comment
    /// </summary>
    public string comment;

    /// <summary>
    /// This is the date this reply was made
    /// </summary>
    public string date;

    /// <summary>
    /// This is the current vote count of this reply
    /// </summary>
    public string votes;

    /// <summary>
    /// This is indicating which choice was voted on: 1 - first, 2 - second
    /// </summary>
    public string votedOn;

    /// <summary>
    /// This is the constructor
    /// </summary>
    public Reply(string primaryKey, string username, string comment, string date, string votes, string votedOn)
    {
        // Values are stored as received. votes may not be numeric, and votedOn other than "1" or
        // "2" is shown as neutral.
        this.primaryKey = primaryKey;
        this.username = username;
        this.comment = comment;
        this.date = date;
        this.votes = votes;
        this.votedOn = votedOn;
    }
}
