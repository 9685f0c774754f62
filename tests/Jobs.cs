using System.IO;
using System.Linq;
using Xunit;
using static Session;

/// <summary>
/// The jobs of DESIGN.md, each run from the example against the server stand-in.
/// </summary>
public class Jobs
{
    /// <summary>
    /// Both drags stay at y 900 and move 600 units along x, leftward for Left and back for Right;
    /// the browse test shows that such a drag changes the question, while a 50-unit drag does not.
    /// </summary>
    const string Left = "drag 800 900 200 900";
    const string Right = "drag 200 900 800 900";

    [Fact]
    public void StartShowsTheSplashThenThePlayScreenWithTheFirstQuestion()
    {
        using var session = new Session();
        session.Seed("Pets", "Cats", "Dogs");

        // There is no wait before the first show, so that screen still holds the splash title and
        // no question panel; the second show finds the play screen.
        var screens = Screens(session.Run("show", "show"));

        Assert.Contains("\"Two Options\"", Line(screens[0], "Title"));
        Assert.Null(Line(screens[0], "QuestionPanel"));
        Assert.Null(Line(screens[1], "Title"));
        // With one question seeded, the first option at the centre can only be Cats.
        Assert.Equal("Cats", Current(screens[1]));
        // Seed sends an empty info by default, so the info button reads ? and is off; in the info
        // test, where an info is given, it reads !.
        Assert.Contains("\"?\"", Line(screens[1], "InfoButtonText"));
        Assert.Contains("[button off]", Line(screens[1], "InfoButton"));
    }

    [Fact]
    public void BrowseSwipesOnALongDragAndSnapsBackOnAShortOne()
    {
        using var session = new Session();
        session.Seed("Pets", "Cats", "Dogs");
        session.Seed("Food", "Pizza", "Pasta");

        // The five screens follow the five shows: at start, after Left, after a 50-unit drag,
        // after Right, and after a long leftward drag given a fifth number.
        var screens = Screens(session.Run("wait 1", "show", Left, "show", "drag 800 900 750 900", "show", Right, "show", "drag 800 900 200 900 150", "show"));

        Assert.NotEqual(Current(screens[0]), Current(screens[1]));
        // The short drag leaves the question where Left put it.
        Assert.Equal(Current(screens[1]), Current(screens[2]));
        // With two questions, Right brings back the one shown first.
        Assert.Equal(Current(screens[0]), Current(screens[3]));
        Assert.Equal(Current(screens[1]), Current(screens[4]));
    }

    [Fact]
    public void VoteShowsTheCountsAtOnceAndGoesToTheServerOnce()
    {
        using var session = new Session();
        session.Seed("Pets", "Cats", "Dogs");

        var screen = Screens(session.Run("wait 1", "click TopButton", "show")).Single();

        // One vote on the top option gives 100% against 0%; only the chosen side gets a tick, and
        // the other button turns off.
        Assert.Contains("\"100%\"", Line(screen, "TopPercent"));
        Assert.Contains("\"1 votes\"", Line(screen, "TopVotes"));
        Assert.Contains("\"0%\"", Line(screen, "BottomPercent"));
        Assert.NotNull(Line(screen, "TopTick"));
        Assert.Null(Line(screen, "BottomTick"));
        Assert.Contains("[button off]", Line(screen, "BottomButton"));
        // The server row for key 1, the only question, holds its two options, the empty info and
        // one vote for the first option against none for the second, so the click reached the
        // server exactly once.
        Assert.StartsWith("1\tCats\tDogs\t\t1\t0\t", session.Get("question?key=1"));
    }

    [Fact]
    public void InfoPopupShowsTheExtraInformation()
    {
        using var session = new Session();
        // The plus signs in the seeded info are expected back as spaces in the popup.
        session.Seed("Food", "Pizza", "Pasta", "Hot+or+cold");

        var screens = Screens(session.Run("wait 1", "click InfoButton", "show", "click CloseInfo", "show"));

        Assert.Contains("\"!\"", Line(screens[0], "InfoButtonText"));
        Assert.Contains("\"Hot or cold\"", Line(screens[0], "InfoText"));
        // After CloseInfo, the popup's controller is no longer printed.
        Assert.Null(Line(screens[1], "InfoPopupController"));
    }

    [Fact]
    public void CreateSendsNothingWithoutATitleAndSendsTheQuestionWithSpacesForNewlines()
    {
        using var session = new Session();

        // Submit is clicked first with no title; the typed backslash-n in the title is expected to
        // be stored as a space.
        var screens = Screens(session.Run("wait 1", "click CreateButton", "type ChoiceOneInput Cat", "type ChoiceTwoInput Dog", "click Submit", "show",
            "type TitleInput Best\\npet", "click Submit", "show", "click CreateButton", "show"));

        // The first Submit left the panel open with the typed option still in place.
        Assert.Contains("\"Cat\"", Line(screens[0], "ChoiceOneInput"));
        Assert.Null(Line(screens[1], "CreatePanel"));
        // Reopening the panel shows its inputs emptied.
        Assert.Contains("[input \"\"]", Line(screens[2], "ChoiceOneInput"));
        var row = session.Get("questions?count=10");
        // The stored question has id 1 and no votes, and its row ends with the anonymous user, the
        // title with a space where the newline was, and a 0.
        Assert.StartsWith("1\tCat\tDog\t\t0\t0\t", row);
        Assert.EndsWith("\tanonymous\tBest pet\t0", row);
    }

    [Fact]
    public void FavoriteIsStoredAndItsHighlightFollowsTheQuestion()
    {
        using var session = new Session();
        session.Seed("Pets", "Cats", "Dogs");
        session.Seed("Food", "Pizza", "Pasta");

        // The highlight is checked after favoriting, after swiping away, after swiping back and
        // after unfavoriting.
        var screens = Screens(session.Run("wait 1", "click FavoriteButton", "show", Left, "show", Right, "show", "click FavoriteButton", "show"));

        Assert.NotNull(Line(screens[0], "FavoriteHighlight"));
        Assert.Null(Line(screens[1], "FavoriteHighlight"));
        Assert.NotNull(Line(screens[2], "FavoriteHighlight"));
        Assert.Null(Line(screens[3], "FavoriteHighlight"));
        // Unfavoriting the only favorite leaves an empty favorites entry in the prefs file.
        Assert.Contains("\"favorites\":\"\"", File.ReadAllText(session.Prefs));
    }

    [Fact]
    public void DashboardMovesBetweenItsPanelsAndCloses()
    {
        using var session = new Session();

        // Close is clicked between panels, so each panel is opened from the dashboard; the last
        // two DashboardButton clicks open the dashboard and then close it.
        var screens = Screens(session.Run("wait 1", "click DashboardButton", "show", "click About", "show", "click Close", "click Login", "show",
            "click Close", "click Favorites", "show", "click DashboardButton", "click DashboardButton", "show"));

        // The tests take a panel printed at (0, 0) as the one opened.
        Assert.Contains("DashboardPanel (0, 0)", screens[0]);
        Assert.Contains("AboutPanel (0, 0)", screens[1]);
        Assert.Null(Line(screens[1], "DashboardPanel"));
        Assert.Contains("LoginPanel (0, 0)", screens[2]);
        Assert.Contains("FavoritesPanel (0, 0)", screens[3]);
        // With nothing favorited, the list shows an entry titled No favorites!, placed at (0,
        // 600).
        Assert.Contains("\"No favorites!\"", Line(screens[3], "FavoriteTitle"));
        Assert.Contains("FavoriteEntry (0, 600)", screens[3]);
        // After the second DashboardButton click, the dashboard's behaviours object is no longer
        // printed.
        Assert.Null(Line(screens[4], "DashboardBehaviours"));
    }

    [Fact]
    public void FavoritesListOpensTheChosenQuestionAfterTheCurrentOne()
    {
        using var session = new Session();
        session.Seed("Pets", "Cats", "Dogs");
        session.Seed("Food", "Pizza", "Pasta");

        // The first show records the current question; it is then favorited, Left swipes to the
        // other question, and the favorites list is opened and its entry clicked.
        var screens = Screens(session.Run("wait 1", "show", "click FavoriteButton", Left, "click DashboardButton", "click Favorites", "show", "click FavoriteEntry", "show"));

        var favorite = Current(screens[0]);
        // The expected list title comes from the recorded option: Pets for Cats, Food otherwise.
        Assert.Contains(favorite == "Cats" ? "\"Pets\"" : "\"Food\"", Line(screens[1], "FavoriteTitle"));
        Assert.Equal(favorite, Current(screens[2]));
        Assert.NotNull(Line(screens[2], "FavoriteHighlight"));
        // Opening the entry brings the favorited question back, highlighted, with the dashboard
        // closed.
        Assert.Null(Line(screens[2], "DashboardBehaviours"));
    }

    [Fact]
    public void CommentsListPostAndAgreeOnce()
    {
        using var session = new Session();
        session.Seed("Pets", "Cats", "Dogs");
        // Two comments go straight to the server before the example starts: ann's on option 1 and
        // bob's on option 2.
        session.Get("postcomment?question=1&comment=Cats+rule&votedon=1&username=ann");
        session.Get("postcomment?question=1&comment=Dogs+rule&votedon=2&username=bob");

        // PostComment is clicked once with nothing typed, and Agree is clicked twice; the screens
        // show the list, the list after posting and agreeing, and the play screen after Back.
        var screens = Screens(session.Run("wait 1", "click CommentsButton", "show", "click WriteComment", "click PostComment",
            "type CommentInput Both\\nare fine", "click PostComment", "click Agree", "click Agree", "show", "click Back", "show"));

        var bars = screens[0].Split('\n').Where(l => l.Contains("ColorBar")).ToArray();
        // The colour bars follow the comments' order, and the two voted options get different
        // colours.
        Assert.Contains("#337FFFFF", bars[0]);
        Assert.Contains("#FF4C4CFF", bars[1]);
        Assert.Contains("\"ann\"", Line(screens[0], "CommentUser"));
        Assert.Contains("\"Both are fine\"", screens[1]);
        // Two Agree clicks show only +1.
        Assert.Contains("\"+1\"", Line(screens[1], "CommentVotes"));
        Assert.Null(Line(screens[1], "SubmitCommentPanel"));
        var rows = session.Get("comments?question=1").Split('\n');
        // There are three rows, the two seeded comments and the new one, so the empty first
        // PostComment sent nothing.
        Assert.Equal(3, rows.Length);
        Assert.EndsWith("\t1\t1", rows[0]);
        // The new comment gets id 3, the anonymous name, and a space for the typed newline.
        Assert.StartsWith("3\tanonymous\tBoth are fine\t", rows[2]);
        Assert.NotNull(Line(screens[2], "QuestionPanel"));
        Assert.Null(Line(screens[2], "CommentBehaviours"));
    }

    [Fact]
    public void RepliesShowHidePostAndAgreeOnce()
    {
        using var session = new Session();
        session.Seed("Pets", "Cats", "Dogs");
        session.Get("postcomment?question=1&comment=Cats+rule&votedon=1&username=ann");
        session.Get("postreply?comment=1&reply=No+way&votedon=2&username=bob");

        // MoreLess is clicked twice, opening and then closing the replies; then a reply is posted
        // and AgreeReply is clicked twice.
        var screens = Screens(session.Run("wait 1", "click CommentsButton", "click MoreLess", "show", "click MoreLess", "show",
            "click Reply", "type ReplyInput Why not", "click PostReply", "click AgreeReply", "click AgreeReply", "show"));

        Assert.Contains("\"No way\"", Line(screens[0], "ReplyText"));
        Assert.Contains("\"Less\"", Line(screens[0], "MoreLessText"));
        // Closed replies print no entries, and the toggle reads More.
        Assert.Null(Line(screens[1], "ReplyEntry"));
        Assert.Contains("\"More\"", Line(screens[1], "MoreLessText"));
        Assert.Contains("\"Why not\"", screens[2]);
        Assert.Contains("\"+1\"", Line(screens[2], "ReplyVotes"));
        var rows = session.Get("replies?comment=1").Split('\n');
        Assert.EndsWith("\t1\t2", rows[0]);
        // The posted reply gets id 2 under the anonymous name.
        Assert.StartsWith("2\tanonymous\tWhy not\t", rows[1]);
    }

    [Fact]
    public void TwitterSignInIsKeptGoesWithRequestsAndAWrongPinClearsIt()
    {
        using var session = new Session();
        session.Seed("Pets", "Cats", "Dogs");
        // The process is started by hand rather than through Run, so the pin can be read from the
        // output mid-run.
        session.Start();
        foreach (var command in new[] { "wait 1", "click DashboardButton", "click Login", "click GetCode" })
        {
            session.Send(command);
        }
        // ReadUntil consumes output up to the line holding pin=, and the pin is the text after it;
        // Finish then returns only what is printed later.
        var pin = session.ReadUntil("pin=").Split("pin=")[1];
        session.Send("type CodeInput " + pin);
        session.Send("click SubmitCode");
        session.Send("show");
        // The \n in the expected name is the newline escaped as the example prints it.
        Assert.Contains("\"Welcome,\\nplayer!\"", Line(Screens(session.Finish()).Last(), "Username"));

        // A second process on the same prefs file is still signed in, and its comment is stored
        // under player instead of anonymous.
        var kept = Screens(session.Run("wait 1", "click DashboardButton", "click Login", "show", "click Close", "click Close",
            "click CommentsButton", "click WriteComment", "type CommentInput Hi", "click PostComment"));
        Assert.Contains("\"Welcome,\\nplayer!\"", Line(kept[0], "Username"));
        Assert.StartsWith("1\tplayer\tHi\t", session.Get("comments?question=1"));

        // In a third run, a SubmitCode with no code, then a new code with the wrong pin 1, signs
        // the player out: the name is emptied and the prefs flag is set to 0.
        var cleared = Screens(session.Run("wait 1", "click DashboardButton", "click Login", "click SubmitCode", "click GetCode", "type CodeInput 1", "click SubmitCode", "show"));
        Assert.Contains("\"\"", Line(cleared[0], "Username"));
        Assert.Contains("\"TwitterLoggedIn\":\"0\"", File.ReadAllText(session.Prefs));
    }

    [Fact]
    public void AdShowsOnceEveryThreeNewlyReachedQuestions()
    {
        using var session = new Session();
        session.Seed("Pets", "Cats", "Dogs");
        session.Seed("Food", "Pizza", "Pasta");

        // The shows after the second and fifth swipes split the output, so the last screen marks
        // where the final Left begins.
        var output = session.Run("wait 1", Left, Left, "show", Right, Left, "show", Left);

        var shown = output.IndexOf("Ad shown");
        // The ad text appears only after the last screen, that is during the final Left, and
        // IndexOf equal to LastIndexOf means it appears once; output is passed to Assert.True for
        // the failure message.
        Assert.True(shown > output.LastIndexOf("Scene (0, 0)"), output);
        Assert.Equal(shown, output.LastIndexOf("Ad shown"));
    }
}
