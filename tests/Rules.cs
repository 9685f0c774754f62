/*
 * Checks the rules that the game's behaviour rests on: the object pool's hand-out and limit, the
 * favorites blob kept in PlayerPrefs, the fade handler's refusal of a second fade, and the web
 * client's handling of a short row and of a failed request. The first three tests build
 * GameObjects and call the classes directly in the test process. The last runs the example through
 * Session against an HttpListener that answers with fixed text.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;
using static Session;

/// <summary>
/// The rules the jobs rest on. Those that touch no singleton run in-process.
/// </summary>
public class Rules
{
    [Fact]
    public void ObjectPoolHandsOutAvailableObjectsUpToItsLimit()
    {
        var prefab = new GameObject("Item").AddComponent<PoolObject>();
        var pool = new ObjectPool(prefab, 1, 2);

        // Retrieve does not activate what it hands out, so the same inactive object comes back
        // until the caller activates it.
        var first = pool.Retrieve();
        Assert.Same(first, pool.Retrieve());
        first.gameObject.SetActive(true);
        var second = pool.Retrieve();
        Assert.NotSame(first, second);
        second.gameObject.SetActive(true);
        // With two active objects, the pool gives null rather than a third.
        Assert.Null(pool.Retrieve());
        Assert.Equal(2, pool.RetrieveAll().Count);
        first.MakeAvailable();
        // After MakeAvailable, the first object is handed out again.
        Assert.Same(first, pool.Retrieve());
    }

    [Fact]
    public void DataManagerKeepsEntriesInPlayerPrefs()
    {
        var path = Path.GetTempFileName();
        // Deleting the fresh temp file means the prefs start with no file at that path.
        File.Delete(path);
        PlayerPrefs.path = path;

        Assert.Empty(DataManager.GetBlob("favorites"));
        DataManager.AddToBlob("favorites", "12-Cats - dogs?");
        DataManager.AddToBlob("favorites", "3-Food");
        // The entry with a dash, spaces and a question mark is removed by its full text.
        DataManager.RemoveFromBlob("favorites", "12-Cats - dogs?");
        PlayerPrefs.path = path;

        Assert.Equal(new[] { "3-Food" }, DataManager.GetBlob("favorites"));
        Assert.True(DataManager.BlobContains("favorites", "3-Food"));
        // BlobContains matches whole entries, so 3, the front part of 3-Food, is not found.
        Assert.False(DataManager.BlobContains("favorites", "3"));
        File.Delete(path);
    }

    [Fact]
    public void FadeHandlerRefusesASecondFadeWhileOneRuns()
    {
        var timer = new GameObject("Timer");
        timer.SetActive(false);
        var handler = new GameObject("Handler");
        handler.transform.SetParent(new GameObject("Parent").transform);
        var fadeHandler = handler.AddComponent<FadeHandler>();
        fadeHandler.timerPrefab = timer.AddComponent<SimpleTimer>();
        var faders = new List<TweenFadeTo> { new GameObject("Fader").AddComponent<TweenFadeTo>() };
        var completed = 0;

        // The first fade is accepted; a second, begun while the first runs, is refused, and its
        // callback never runs.
        Assert.True(fadeHandler.BeginFade(true, faders, () => completed++));
        Assert.False(fadeHandler.BeginFade(false, faders, () => completed++));
        // RunFor lets the fade finish, after which exactly one completion has been counted and a
        // new fade is accepted.
        Player.RunFor(2);

        Assert.Equal(1, completed);
        Assert.True(fadeHandler.BeginFade(false, faders, () => completed++));
    }

    [Fact]
    public void ClientSkipsAShortRowAndCallsBackOnAFailedRequest()
    {
        using var session = new Session();
        using var canned = new HttpListener();
        session.ServerUrl = "http://localhost:" + FreePort() + "/";
        canned.Prefixes.Add(session.ServerUrl);
        canned.Start();
        var requests = 0;
        Task.Run(() =>
        {
            while (canned.IsListening)
            {
                var context = canned.GetContext();
                // Interlocked is used because the count rises on the listener's thread; only the
                // first request gets a row with too few fields followed by a full one, and later
                // requests get nothing.
                var rows = Interlocked.Increment(ref requests) == 1 ? "1\tCats\n2\tPizza\tPasta\t\t0\t0\t2026-01-01\tann\tFood\t0" : "";
                context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(rows));
                context.Response.Close();
            }
        });

        // The short row is skipped and logged, so Pizza is current, and the run made two requests
        // in all.
        Assert.Equal("Pizza", Current(Screens(session.Run("wait 1", "show"))[0]));
        Assert.Contains("Short row skipped: 1\tCats", session.Errors);
        Assert.Equal(2, requests);

        // With the listener stopped, requests fail: the error names the questions fetch, no
        // question panel is printed, and the title input keeps Pets.
        canned.Stop();
        var screen = Screens(session.Run("wait 1", "click CreateButton", "type TitleInput Pets", "type ChoiceOneInput Cats",
            "type ChoiceTwoInput Dogs", "click Submit", "show"))[0];
        Assert.Contains("Request failed: questions?count=10", session.Errors);
        Assert.Null(Line(screen, "QuestionPanel"));
        Assert.Contains("\"Pets\"", Line(screen, "TitleInput"));
    }
}
