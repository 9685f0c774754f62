/*
 * Every call runs as a coroutine on this component, so results reach the callback on a later
 * frame, and the component has to be active for StartCoroutine to work. The public methods only
 * build a request path and choose a reader. GetList splits the reply into parsed records, and Post
 * passes the reply text through unchanged. Both go through Send, which prefixes serverURL and
 * appends the username.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Talks to the game's server. Each call is a GET on serverURL with its values escaped and the
/// signed-in username appended. Lists come back one record a line, fields separated by a tab, in
/// the constructor's order; a short row is logged and skipped. A failed request is logged and
/// calls back with an empty list or the error text.
/// </summary>
public class ClientManager : Singleton<ClientManager>
{
    public string serverURL = "http://localhost:5000/";

    public void GetRandomQuestions(Action<List<QuestionStruct>> onComplete)
    {
        // The 10 in the query asks for ten questions. The 10 passed as an argument is the number
        // of fields a row needs, so a row with fewer than ten tab-separated fields is skipped.
        StartCoroutine(GetList("questions?count=10", 10, ParseQuestion, onComplete));
    }

    public void GetQuestion(string key, Action<List<QuestionStruct>> onComplete)
    {
        // A single question still comes back through a list, which holds no record when the reply
        // has no full row.
        StartCoroutine(GetList("question?key=" + WWW.EscapeURL(key), 10, ParseQuestion, onComplete));
    }

    public void PostQuestion(string title, string first, string second, string info, Action<string> onComplete)
    {
        StartCoroutine(Post("postquestion?title=" + WWW.EscapeURL(title) + "&first=" + WWW.EscapeURL(first) + "&second=" + WWW.EscapeURL(second) + "&info=" + WWW.EscapeURL(info), onComplete));
    }

    public void PostVote(string key, int choice, Action<string> onComplete)
    {
        // The choice is an int, so it is appended without escaping.
        StartCoroutine(Post("vote?key=" + WWW.EscapeURL(key) + "&choice=" + choice, onComplete));
    }

    public void GetComments(string questionKey, Action<List<Comment>> onComplete)
    {
        // The six fields go to Comment's constructor in the order they arrive on the row.
        StartCoroutine(GetList("comments?question=" + WWW.EscapeURL(questionKey), 6, f => new Comment(f[0], f[1], f[2], f[3], f[4], f[5]), onComplete));
    }

    public void PostComment(string questionKey, string text, string votedOn, Action<string> onComplete)
    {
        StartCoroutine(Post("postcomment?question=" + WWW.EscapeURL(questionKey) + "&comment=" + WWW.EscapeURL(text) + "&votedon=" + WWW.EscapeURL(votedOn), onComplete));
    }

    public void PostAgreeComment(string key, Action<string> onComplete)
    {
        StartCoroutine(Post("agreecomment?key=" + WWW.EscapeURL(key), onComplete));
    }

    public void GetReplies(string commentKey, Action<List<Reply>> onComplete)
    {
        StartCoroutine(GetList("replies?comment=" + WWW.EscapeURL(commentKey), 6, f => new Reply(f[0], f[1], f[2], f[3], f[4], f[5]), onComplete));
    }

    public void PostReply(string commentKey, string text, string votedOn, Action<string> onComplete)
    {
        StartCoroutine(Post("postreply?comment=" + WWW.EscapeURL(commentKey) + "&reply=" + WWW.EscapeURL(text) + "&votedon=" + WWW.EscapeURL(votedOn), onComplete));
    }

    public void PostAgreeReply(string key, Action<string> onComplete)
    {
        StartCoroutine(Post("agreereply?key=" + WWW.EscapeURL(key), onComplete));
    }

    /// <summary>
    /// Fields are taken by position, f[0] through f[9], so the row's column order must match
    /// QuestionStruct's constructor.
    /// </summary>
    static QuestionStruct ParseQuestion(string[] f)
    {
        return new QuestionStruct(f[0], f[1], f[2], f[3], f[4], f[5], f[6], f[7], f[8], f[9]);
    }

    WWW Send(string request)
    {
        // GetUsername's text is joined straight onto the request with no separator added here.
        return new WWW(serverURL + request + Singleton<LoginManager>.Instance.GetUsername(true));
    }

    IEnumerator GetList<T>(string request, int fieldCount, Func<string[], T> parse, Action<List<T>> onComplete)
    {
        WWW www = Send(request);
        // The coroutine resumes only once the download has finished or failed.
        yield return www;

        // The list is created before the error check so that a failed request still calls back,
        // with an empty list.
        List<T> list = new List<T>();
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError("Request failed: " + request + ": " + www.error);
        }
        else
        {
            // An empty reply or a trailing newline gives a row of length 0. That row splits into
            // one field, falls short of fieldCount and is skipped without a log. A row with more
            // fields than fieldCount is accepted, and the extra fields are ignored.
            foreach (string row in www.text.Split('\n'))
            {
                string[] fields = row.Split('\t');
                if (fields.Length < fieldCount)
                {
                    if (row.Length > 0)
                    {
                        Debug.LogError("Short row skipped: " + row);
                    }
                    continue;
                }
                list.Add(parse(fields));
            }
        }

        // Runs exactly once per request, on success and on failure.
        onComplete(list);
    }

    IEnumerator Post(string request, Action<string> onComplete)
    {
        WWW www = Send(request);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError("Request failed: " + request + ": " + www.error);
            // The error text arrives in the same parameter as a server reply, so the two can only
            // be told apart by their content.
            onComplete(www.error);
        }
        else
        {
            onComplete(www.text);
        }
    }
}
