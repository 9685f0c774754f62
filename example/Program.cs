// The start, doing the engine's part: builds the game's scene as Unity's scene file would give it
// (every object, component and serialized field), under an inactive root, activates it as a scene
// load would, and hands it to the player.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Settings come from the environment: SERVER_URL (or the first argument), PLAYERPREFS_PATH,
/// TWITTER_CONSUMER_KEY, TWITTER_CONSUMER_SECRET and TWITTER_SCREEN_NAME.
/// </summary>
public static class Program
{
    /// <summary>
    /// The settings are applied before the scene is built and activated, so anything that reads
    /// them when the scene wakes already sees them.
    /// </summary>
    public static void Main(string[] args)
    {
        PlayerPrefs.path = Setting("PLAYERPREFS_PATH", "playerprefs.json");
        Twitter.API.screenName = Setting("TWITTER_SCREEN_NAME", "player");

        var root = Build(args.Length > 0 ? args[0] : Setting("SERVER_URL", "http://localhost:5000/"));
        // Every serialized field is assigned by this point. Activating the root is the one moment
        // the whole tree becomes active in the hierarchy, as a scene load does.
        root.SetActive(true);
        Player.Run();
    }

    static string Setting(string name, string fallback)
    {
        // "??" only replaces an unset variable. A variable set to an empty string is returned as
        // an empty string, not as the fallback.
        return Environment.GetEnvironmentVariable(name) ?? fallback;
    }

    /// <summary>
    /// Returns the root still inactive; Main activates it.
    /// </summary>
    static GameObject Build(string serverUrl)
    {
        var root = new GameObject("Scene");
        // The root is made inactive before anything is added, so no child is active in the
        // hierarchy while its fields are still being filled.
        root.SetActive(false);

        var managers = Make("Managers", root.transform);
        var common = Add<Common>("Common", managers);
        Add<StateManager>("StateManager", managers);
        // Overrides ClientManager's own default URL with the one Main chose.
        Add<ClientManager>("ClientManager", managers).serverURL = serverUrl;
        var login = Add<LoginManager>("LoginManager", managers);
        login.CONSUMER_KEY = Setting("TWITTER_CONSUMER_KEY", "stand-in-key");
        login.CONSUMER_SECRET = Setting("TWITTER_CONSUMER_SECRET", "stand-in-secret");
        // With 3, AdManager's counter reaches the limit on every third call to UpdateCounter,
        // resets to 0 and shows an ad. Its class default would be 5.
        Add<AdManager>("AdManager", managers).questionsPerAd = 3;

        // One inactive timer template outside the root is given to every fade handler built below.
        var timer = Template("Timer").AddComponent<SimpleTimer>();
        var fadeHandlers = Make("FadeHandlers", root.transform);
        common.popupFadeHandler = MakeFadeHandler("PopupFadeHandler", fadeHandlers, timer);
        common.buttonsFadeHandler = MakeFadeHandler("ButtonsFadeHandler", fadeHandlers, timer);

        var canvas = Make("Canvas", root.transform);
        canvas.gameObject.AddComponent<Canvas>();
        common.debugText = Label("DebugText", canvas, "", 0, -940);

        // All five states are created before any of their contents, because buttons on one screen
        // call another state's methods. The top bar opens the dashboard, and each question panel
        // opens the info popup.
        var splash = Add<SplashScreenState>("Splash", canvas);
        var play = Add<PlayGameState>("Play", canvas);
        var info = Add<InfoPopupState>("InfoPopup", canvas);
        var dashboard = Add<DashboardPopupState>("Dashboard", canvas);
        var comments = Add<CommentState>("Comments", canvas);
        common.informationPopupState = info;
        common.dashboard = dashboard;

        // Splash
        var splashTimer = Add<SimpleTimer>("SplashTimer", splash.transform);
        splashTimer.lifetime = 1.5f;
        var logo = Fader("Logo", splash.transform, 0, 0);
        Label("Title", logo.transform, "Two Options", 0, 0);
        // Field names are passed as strings here, so renaming a field in the state classes is not
        // caught when compiling.
        SceneLoader.Set(splash, "showOnAwake", true);
        SceneLoader.Set(splash, "timer", splashTimer);
        SceneLoader.Set(splash, "SplashFadeHandler", MakeFadeHandler("SplashFadeHandler", fadeHandlers, timer));
        SceneLoader.Set(splash, "parentFaders", new List<TweenFadeTo> { logo });
        SceneLoader.Set(splash, "nextState", play);

        // Play screen
        var playController = Make("PlayController", play.transform);
        // The play screen's contents start inactive. The same object is handed to the play state
        // as playGameController further down.
        playController.gameObject.SetActive(false);
        var draggable = Add<Draggable>("Questions", playController);
        draggable.parentCanvas = canvas;
        // The drag area is a 1080 by 1920 rectangle starting at the origin.
        draggable.bounds = new Rect(0, 0, 1080, 1920);
        draggable.questionPanels = new List<Transform>();
        common.draggable = draggable;
        // The panels sit 490 apart: i = 0, 1, 2 gives x = -490, 0 and 490.
        for (int i = 0; i < 3; i++)
        {
            draggable.questionPanels.Add(MakeQuestionPanel(draggable, info, -490 + 490 * i).transform);
        }

        var topBar = Fader("TopBar", playController, 0, 860);
        Button("DashboardButton", topBar.transform, dashboard.Click_OnShow, -300, 0);
        // The highlight is its own Image child of the favorite button, separate from the Image
        // that Button puts on the button itself, so it can be hidden alone.
        play.favoriteHighlight = Image("FavoriteHighlight", Button("FavoriteButton", topBar.transform, play.Click_OnFavorite, 300, 0).transform);
        play.favoriteHighlight.gameObject.SetActive(false);
        var bottomBar = Fader("BottomBar", playController, 0, -860);
        Button("CreateButton", bottomBar.transform, play.Click_OnCreate, -300, 0);
        Button("CommentsButton", bottomBar.transform, comments.Click_OnShowComments, 300, 0);

        var createBackground = Background("CreateBackground", playController);
        // CreatePanel rests at (0, 0), where Make placed it. TweenSlide puts the hidden state at
        // rest plus offset, so Apply(0) moves it to (0, -1920), one drag-area height down.
        var createPanel = Slide("CreatePanel", playController, 0, -1920);
        play.titleInput = Input("TitleInput", createPanel.transform, 300);
        play.choiceOneInput = Input("ChoiceOneInput", createPanel.transform, 150);
        play.choiceTwoInput = Input("ChoiceTwoInput", createPanel.transform, 0);
        play.extraInfoInput = Input("ExtraInfoInput", createPanel.transform, -150);
        Button("Submit", createPanel.transform, play.Click_OnSubmit, 200, -300);
        Button("CloseCreate", createPanel.transform, play.Click_OnCloseCreate, -200, -300);
        play.slideSpeed = 10;
        SceneLoader.Set(play, "playGameController", playController.gameObject);
        SceneLoader.Set(play, "parentFaders", new List<TweenFadeTo> { topBar, bottomBar });
        SceneLoader.Set(play, "createSlide", createPanel);
        SceneLoader.Set(play, "backgroundFader", createBackground);

        // Information popup
        var infoController = Make("InfoPopupController", info.transform);
        infoController.gameObject.SetActive(false);
        var infoWindow = Fader("InfoWindow", infoController, 0, 0);
        Button("CloseInfo", infoWindow.transform, info.Click_HidePopup, 0, -300);
        info.IsPopupState = true;
        SceneLoader.Set(info, "infoPopupController", infoController.gameObject);
        // The info text is a TMP_Text added directly, not through TmpLabel, so it sits at the
        // window's origin.
        SceneLoader.Set(info, "informationText", Add<TMP_Text>("InfoText", infoWindow.transform));
        SceneLoader.Set(info, "parentFaders", new List<TweenFadeTo> { infoWindow });

        // Dashboard popup
        var dashboardBehaviours = Make("DashboardBehaviours", dashboard.transform);
        dashboardBehaviours.gameObject.SetActive(false);
        dashboard.IsPopupState = true;
        dashboard.dashboardBehaviours = dashboardBehaviours.gameObject;
        dashboard.fadingBackground = Background("DashboardBackground", dashboardBehaviours);
        // The main dashboard panel hides to the left at x = -1080. The login, favorites and about
        // panels hide to the right at x = +1080.
        dashboard.dashboardPanel = Slide("DashboardPanel", dashboardBehaviours, -1080, 0);
        Button("Login", dashboard.dashboardPanel.transform, dashboard.Click_OnLogin, 0, 200);
        Button("Favorites", dashboard.dashboardPanel.transform, dashboard.Click_Favorites, 0, 0);
        Button("About", dashboard.dashboardPanel.transform, dashboard.Click_OnAbout, 0, -200);
        dashboard.loginPanel = Slide("LoginPanel", dashboardBehaviours, 1080, 0);
        login.text_usernameField = Label("Username", dashboard.loginPanel.transform, "", 0, 300);
        login.input_codeField = Add<InputField>("CodeInput", dashboard.loginPanel.transform);
        Button("GetCode", dashboard.loginPanel.transform, login.Click_GetAccessToken, -200, -200);
        Button("SubmitCode", dashboard.loginPanel.transform, login.Click_SubmitAccessToken, 200, -200);
        dashboard.favoritesPanel = Slide("FavoritesPanel", dashboardBehaviours, 1080, 0);
        dashboard.favoritesContentPanel = Make("FavoritesContent", dashboard.favoritesPanel.transform);
        dashboard.aboutPanel = Slide("AboutPanel", dashboardBehaviours, 1080, 0);
        Label("AboutText", dashboard.aboutPanel.transform, "Pick one of two options, see what everyone else picked.", 0, 0);
        // Each of the four panels gets its own Close button at the same spot, and all four call
        // the same Click_OnClose.
        foreach (var panel in new[] { dashboard.dashboardPanel, dashboard.loginPanel, dashboard.favoritesPanel, dashboard.aboutPanel })
        {
            Button("Close", panel.transform, dashboard.Click_OnClose, 0, -800);
        }
        dashboard.favoritesFadeHandler = MakeFadeHandler("FavoritesFadeHandler", fadeHandlers, timer);
        // An inactive prefab outside the scene at (0, 600), 1000 by 120. FavoritePanel derives
        // from PoolObject, so this component can be the prefab an ObjectPool copies with
        // Object.Instantiate.
        var favorite = Template("FavoriteEntry", 0, 600, 120).AddComponent<FavoritePanel>();
        // TweenFadeTo looks up its Image only on its first Prepare, not when added. The Image
        // added on the next line is therefore still found and faded.
        favorite.gameObject.AddComponent<TweenFadeTo>();
        favorite.gameObject.AddComponent<Image>();
        favorite.gameObject.AddComponent<Button>().onClick.AddListener(favorite.Click_Open);
        favorite.titleText = Label("FavoriteTitle", favorite.transform, "", 0, 0);
        dashboard.favoritePanelPrefab = favorite;

        // Comment screen
        var commentBehaviours = Make("CommentBehaviours", comments.transform);
        commentBehaviours.gameObject.SetActive(false);
        comments.commentBehaviors = commentBehaviours.gameObject;
        comments.playingGameState = play;
        comments.firstChoiceColor = new Color(0.2f, 0.5f, 1f);
        comments.firstChoiceGradientColor = new Color(0.4f, 0.7f, 1f);
        comments.secondChoiceColor = new Color(1f, 0.3f, 0.3f);
        comments.secondChoiceGradientColor = new Color(1f, 0.6f, 0.6f);
        comments.neutralColor = new Color(0.6f, 0.6f, 0.6f);
        var scroll = Make("CommentScroll", commentBehaviours);
        comments.scrollRect = scroll.gameObject.AddComponent<ScrollRect>();
        comments.scrollContent = Make("CommentContent", scroll);
        var options = Fader("CommentOptions", commentBehaviours, 0, -860);
        Button("Back", options.transform, comments.Click_OnBack, -300, 0);
        Button("WriteComment", options.transform, comments.Click_ShowMakeCommentPanel, 300, 0);
        comments.optionsParents = new List<TweenFadeTo> { options };
        comments.optionsFadeHandler = MakeFadeHandler("OptionsFadeHandler", fadeHandlers, timer);
        comments.commentFadeHandler = MakeFadeHandler("CommentFadeHandler", fadeHandlers, timer);
        comments.faderBackgroundComment = Background("CommentBackground", commentBehaviours);
        // The comment and reply panels both hide 1920 below their rest position, and each has its
        // own dimmed background.
        comments.panelSubmitComment = Slide("SubmitCommentPanel", commentBehaviours, 0, -1920);
        comments.inputCommentText = Input("CommentInput", comments.panelSubmitComment.transform, 200);
        Button("PostComment", comments.panelSubmitComment.transform, comments.Click_SubmitComment, 200, 0);
        Button("CancelComment", comments.panelSubmitComment.transform, comments.Click_HideMakeCommentPanel, -200, 0);
        comments.faderBackgroundReply = Background("ReplyBackground", commentBehaviours);
        comments.panelSubmitReply = Slide("SubmitReplyPanel", commentBehaviours, 0, -1920);
        comments.inputReplyText = Input("ReplyInput", comments.panelSubmitReply.transform, 200);
        Button("PostReply", comments.panelSubmitReply.transform, comments.Click_SubmitReply, 200, 0);
        Button("CancelReply", comments.panelSubmitReply.transform, comments.Click_HideMakeReplyPanel, -200, 0);

        // Comment entries are 1000 by 150 and start at (0, 700).
        var comment = Template("CommentEntry", 0, 700, 150).AddComponent<CommentPanel>();
        comment.gameObject.AddComponent<TweenFadeTo>();
        comment.commentState = comments;
        comment.colorBar = Image("ColorBar", comment.transform);
        comment.textUsername = TmpLabel("CommentUser", comment.transform, -300, 50);
        comment.textComment = TmpLabel("CommentText", comment.transform, 0, 0);
        var agree = Button("Agree", comment.transform, comment.Click_Agree, -300, -50);
        // Reads the Image that Button added to the Agree button, not a separate child.
        comment.agreeImage = agree.GetComponent<Image>();
        comment.textVotes = Label("CommentVotes", agree.transform, "", 0, 0);
        // The more-or-less label is made as a child of its own button, which is built inline as
        // the label's parent.
        comment.textMoreLess = TmpLabel("MoreLessText", Button("MoreLess", comment.transform, comment.Click_GetReplies, 0, -50).transform, 0, 0);
        Button("Reply", comment.transform, comment.Click_ShowMakeReplyPanel, 300, -50);
        comments.commentPrefab = comment;

        // Reply entries share the comment entries' 150 height but start at (100, 0), 100 to the
        // right of where comment entries sit.
        var reply = Template("ReplyEntry", 100, 0, 150).AddComponent<ReplyPanel>();
        reply.commentState = comments;
        reply.colorBar = Image("ColorBar", reply.transform);
        reply.colorGradient = Image("ColorGradient", reply.transform);
        reply.textUsername = TmpLabel("ReplyUser", reply.transform, -300, 50);
        reply.textComment = TmpLabel("ReplyText", reply.transform, 0, 0);
        var agreeReply = Button("AgreeReply", reply.transform, reply.Click_Agree, -300, -50);
        reply.agreeImage = agreeReply.GetComponent<Image>();
        reply.textVotes = Label("ReplyVotes", agreeReply.transform, "", 0, 0);
        comments.replyPrefab = reply;

        return root;
    }

    /// <summary>
    /// Builds one question panel under the drag controller. The two answer buttons sit at y = 250
    /// and -250, and the info button sits between them at the centre. Every panel's info button
    /// calls the one shared InfoPopupState.
    /// </summary>
    static Question MakeQuestionPanel(Draggable draggable, InfoPopupState info, float x)
    {
        var panel = Make("QuestionPanel", draggable.transform, x, 0);
        var question = panel.gameObject.AddComponent<Question>();
        question.dragController = draggable;
        question.topButton = Button("TopButton", panel, question.Click_OnTopButton, 0, 250);
        question.topQuestionText = TmpLabel("TopText", question.topButton.transform, 0, 0);
        question.topQuestionSmallText = TmpLabel("TopSmallText", question.topButton.transform, 0, 50);
        question.topPercentText = TmpLabel("TopPercent", question.topButton.transform, 0, 0);
        question.topVotesText = TmpLabel("TopVotes", question.topButton.transform, 0, -50);
        question.imageTopSelected = Image("TopTick", question.topButton.transform);
        question.lowerButton = Button("BottomButton", panel, question.Click_OnBottomClick, 0, -250);
        question.lowerQuestionText = TmpLabel("BottomText", question.lowerButton.transform, 0, 0);
        question.lowerQuestionSmallText = TmpLabel("BottomSmallText", question.lowerButton.transform, 0, 50);
        question.lowerPercentText = TmpLabel("BottomPercent", question.lowerButton.transform, 0, 0);
        question.lowerVotesText = TmpLabel("BottomVotes", question.lowerButton.transform, 0, -50);
        question.imageBottomSelected = Image("BottomTick", question.lowerButton.transform);
        question.infoButton = Button("InfoButton", panel, info.Click_ShowPopup, 0, 0);
        question.infoButtonText = Label("InfoButtonText", question.infoButton.transform, "?", 0, 0);
        return question;
    }

    /// <summary>
    /// A new object under parent; under the inactive root it is not woken until the scene loads.
    /// </summary>
    static Transform Make(string name, Transform parent, float x = 0, float y = 0)
    {
        // With worldPositionStays false, the new object is placed in the parent's space. The local
        // position set next is therefore relative to the parent.
        var transform = new GameObject(name).transform;
        transform.SetParent(parent, false);
        transform.localPosition = new Vector3(x, y);
        return transform;
    }

    static T Add<T>(string name, Transform parent) where T : Component
    {
        return Make(name, parent).gameObject.AddComponent<T>();
    }

    /// <summary>
    /// A prefab: an inactive object outside the scene, with the size its users read.
    /// </summary>
    static GameObject Template(string name, float x = 0, float y = 0, float height = 0)
    {
        // A template has no parent, so it sits outside the root and is not activated with the
        // scene. SetActive(false) keeps it inactive, and Object.Instantiate copies that inactive
        // state to its clones.
        var template = new GameObject(name);
        template.SetActive(false);
        // Every template is 1000 wide. Only the height differs: 0 for the timer, 120 for favorites
        // and 150 for comments and replies.
        template.transform.localPosition = new Vector3(x, y);
        ((RectTransform)template.transform).sizeDelta = new Vector2(1000, height);
        return template;
    }

    /// <summary>
    /// Every fade handler shares the same timer template and the same settings: fade speeds of 4 in
    /// and out and a 0.1 fade-in delay.
    /// </summary>
    static FadeHandler MakeFadeHandler(string name, Transform parent, SimpleTimer timer)
    {
        var handler = Make(name, parent).gameObject.AddComponent<FadeHandler>();
        handler.timerPrefab = timer;
        handler.fadeInSpeed = 4;
        handler.fadeOutSpeed = 4;
        handler.fadeInDelay = 0.1f;
        return handler;
    }

    /// <summary>
    /// Makes a legacy UI Text, unlike TmpLabel, which makes a TMP_Text with no starting text.
    /// </summary>
    static Text Label(string name, Transform parent, string text, float x, float y)
    {
        var label = Make(name, parent, x, y).gameObject.AddComponent<Text>();
        label.text = text;
        return label;
    }

    static TMP_Text TmpLabel(string name, Transform parent, float x, float y)
    {
        return Make(name, parent, x, y).gameObject.AddComponent<TMP_Text>();
    }

    static TMP_InputField Input(string name, Transform parent, float y)
    {
        return Make(name, parent, 0, y).gameObject.AddComponent<TMP_InputField>();
    }

    static Image Image(string name, Transform parent)
    {
        return Make(name, parent).gameObject.AddComponent<Image>();
    }

    static Button Button(string name, Transform parent, UnityAction onClick, float x, float y)
    {
        // The Image goes on before the Button, so the button has a graphic. Comment and reply
        // entries later read that Image as agreeImage through GetComponent.
        var button = Make(name, parent, x, y).gameObject;
        button.AddComponent<Image>();
        var component = button.AddComponent<Button>();
        component.onClick.AddListener(onClick);
        return component;
    }

    static TweenFadeTo Fader(string name, Transform parent, float x, float y)
    {
        // The Image is what TweenFadeTo fades. Its slideOffset stays 0 unless SetPositions is
        // called, so Apply(0) leaves the fader at its position with alpha 0, and Apply(1) restores
        // the alpha.
        var fader = Make(name, parent, x, y).gameObject;
        fader.AddComponent<Image>();
        return fader.AddComponent<TweenFadeTo>();
    }

    static TweenSlide Slide(string name, Transform parent, float offsetX, float offsetY)
    {
        // The rest position is recorded on the first Prepare, which is the (0, 0) that Make set.
        // With offset (-1080, 0), Apply(0) gives (-1080, 0) and Apply(1) gives (0, 0).
        var slide = Make(name, parent).gameObject.AddComponent<TweenSlide>();
        slide.offset = new Vector3(offsetX, offsetY);
        // Slides start inactive, so a panel is neither seen nor updated until something activates
        // it.
        slide.gameObject.SetActive(false);
        return slide;
    }

    static TweenImageColor Background(string name, Transform parent)
    {
        var background = Make(name, parent).gameObject;
        background.AddComponent<Image>();
        var fader = background.AddComponent<TweenImageColor>();
        // The colour runs from transparent black to black at 0.6 alpha. Lerp at 0.5 gives alpha
        // 0.3.
        fader.startColor = new Color(0, 0, 0, 0);
        fader.endColor = new Color(0, 0, 0, 0.6f);
        background.SetActive(false);
        return fader;
    }
}
