/*
 * Holds one comment as six strings, the vote count included as text, and the single constructor
 * assigns all of them in order.
 */
using UnityEngine;

public class Comment
{
	public string primaryKey;
	public string username;
	public string comment;
	public string date;
	public string votes;
	public string votedOn;

    public Comment(string primaryKey, string username, string comment, string date, string votes, string votedOn)
    {
        this.primaryKey = primaryKey;
        this.username = username;
        this.comment = comment;
        this.date = date;
        this.votes = votes;
        this.votedOn = votedOn;
    }
}
