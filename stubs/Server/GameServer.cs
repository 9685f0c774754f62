// Stand-in for the game's server: a small HTTP program on localhost keeping everything in memory.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace Server
{
    /// <summary>
    /// In-memory HTTP server answering the game's GET requests for questions, votes, comments and replies.
    /// </summary>
    public class GameServer
    {
        private class QuestionRecord
        {
            public string Key, First, Second, Info, Date, Creator, Title;
            public int FirstVotes, SecondVotes;
            public Dictionary<string, int> VoteByUser = new Dictionary<string, int>();
        }

        private class CommentRecord
        {
            public string Key, Parent, Username, Text, Date, VotedOn;
            public int Votes;
        }

        private readonly object sync = new object();
        private readonly List<QuestionRecord> questions = new List<QuestionRecord>();
        private readonly List<CommentRecord> comments = new List<CommentRecord>();
        private readonly List<CommentRecord> replies = new List<CommentRecord>();
        private readonly Random random = new Random();
        private int nextQuestion = 1, nextComment = 1, nextReply = 1;
        private HttpListener listener;
        private Thread thread;

        public GameServer(int port)
        {
            Url = "http://localhost:" + port + "/";
        }

        public string Url { get; }

        public void Start()
        {
            listener = new HttpListener();
            listener.Prefixes.Add(Url);
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
        }

        public void Stop()
        {
            if (listener != null)
            {
                listener.Close();
                listener = null;
            }
        }

        private void Serve()
        {
            HttpListener current = listener;
            while (current.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = current.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            try
            {
                string path = context.Request.Url.AbsolutePath.Trim('/').ToLowerInvariant();
                string body;
                lock (sync)
                {
                    body = Handle(path, context.Request.QueryString);
                }
                context.Response.StatusCode = body == null ? 404 : 200;
                byte[] bytes = Encoding.UTF8.GetBytes(body ?? "not found");
                context.Response.ContentType = "text/plain; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.OutputStream.Close();
            }
            catch (Exception)
            {
                context.Response.Abort();
            }
        }

        // Answers one request; null means an unknown path. Called with the lock held.
        private string Handle(string path, NameValueCollection query)
        {
            string user = Clean(query["username"]);
            if (user.Length == 0)
            {
                user = "anonymous";
            }

            switch (path)
            {
                case "questions":
                    int count = int.TryParse(query["count"], out int n) ? Math.Max(n, 0) : int.MaxValue;
                    List<QuestionRecord> shuffled = questions.OrderBy(q => random.Next()).Take(count).ToList();
                    return string.Join("\n", shuffled.Select(q => QuestionRow(q, user)));
                case "question":
                    QuestionRecord found = FindQuestion(query["key"]);
                    return found == null ? "" : QuestionRow(found, user);
                case "postquestion":
                    string title = Clean(query["title"]), first = Clean(query["first"]), second = Clean(query["second"]);
                    if (title.Length == 0 || first.Length == 0 || second.Length == 0)
                    {
                        return "error: title, first and second are required";
                    }
                    questions.Add(new QuestionRecord
                    {
                        Key = (nextQuestion++).ToString(CultureInfo.InvariantCulture), Title = title, First = first,
                        Second = second, Info = Clean(query["info"]), Date = Now(), Creator = user
                    });
                    return "success";
                case "vote":
                    QuestionRecord question = FindQuestion(query["key"]);
                    string choice = query["choice"];
                    if (question == null || (choice != "0" && choice != "1"))
                    {
                        return "error: unknown question or bad choice";
                    }
                    if (question.VoteByUser.ContainsKey(user))
                    {
                        return "error: already voted";
                    }
                    if (choice == "0")
                    {
                        question.FirstVotes++;
                    }
                    else
                    {
                        question.SecondVotes++;
                    }
                    question.VoteByUser[user] = choice == "0" ? 1 : 2;
                    return "success";
                case "comments":
                    return Rows(comments, query["question"]);
                case "postcomment":
                    return Post(comments, FindQuestion(query["question"]) != null, query["question"], query["comment"], query["votedon"], user, ref nextComment);
                case "agreecomment":
                    return Agree(comments, query["key"]);
                case "replies":
                    return Rows(replies, query["comment"]);
                case "postreply":
                    bool commentExists = comments.Any(c => c.Key == query["comment"]);
                    return Post(replies, commentExists, query["comment"], query["reply"], query["votedon"], user, ref nextReply);
                case "agreereply":
                    return Agree(replies, query["key"]);
                default:
                    return null;
            }
        }

        private QuestionRecord FindQuestion(string key)
        {
            return questions.FirstOrDefault(q => q.Key == key);
        }

        private static string QuestionRow(QuestionRecord q, string user)
        {
            int vote = q.VoteByUser.TryGetValue(user, out int v) ? v : 0;
            return string.Join("\t", q.Key, q.First, q.Second, q.Info, q.FirstVotes, q.SecondVotes, q.Date, q.Creator, q.Title, vote);
        }

        private static string Rows(List<CommentRecord> list, string parent)
        {
            IEnumerable<CommentRecord> matching = list.Where(c => c.Parent == parent);
            return string.Join("\n", matching.Select(c => string.Join("\t", c.Key, c.Username, c.Text, c.Date, c.Votes, c.VotedOn)));
        }

        private static string Post(List<CommentRecord> list, bool parentExists, string parent, string text, string votedOn, string user, ref int next)
        {
            text = Clean(text);
            if (!parentExists || text.Length == 0)
            {
                return "error: unknown parent or empty text";
            }
            votedOn = Clean(votedOn);
            list.Add(new CommentRecord
            {
                Key = (next++).ToString(CultureInfo.InvariantCulture), Parent = parent, Username = user, Text = text,
                Date = Now(), VotedOn = votedOn.Length == 0 ? "0" : votedOn
            });
            return "success";
        }

        private static string Agree(List<CommentRecord> list, string key)
        {
            CommentRecord record = list.FirstOrDefault(c => c.Key == key);
            if (record == null)
            {
                return "error: unknown key";
            }
            record.Votes++;
            return "success";
        }

        private static string Clean(string text)
        {
            return (text ?? "").Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' ');
        }

        private static string Now()
        {
            return DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }
    }
}
