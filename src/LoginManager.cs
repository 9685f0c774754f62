/*
 * Signs a user in to Twitter in two steps and keeps the result in PlayerPrefs.
 * Click_GetAccessToken fetches a request token and opens its authorization page.
 * Click_SubmitAccessToken then trades that token and the entered code for an access token. A
 * successful exchange stores the user id, screen name, token and secret with a logged-in flag of
 * "1", a failed one clears them, and both refresh the welcome text. GetUsername turns the stored
 * screen name into a query-string parameter.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoginManager : Singleton<LoginManager>
{
       /// <summary>
       /// Keys for values kept across restarts; the logged-in flag is what GetUsername and
       /// UpdatePage test first.
       /// </summary>
       private const string PLAYER_PREFS_TWITTER_LOGGED_IN = "TwitterLoggedIn";
       private const string PLAYER_PREFS_TWITTER_PIN = "TwitPin";
       private const string PLAYER_PREFS_TWITTER_USER_ID = "TwitterUserID";
       private const string PLAYER_PREFS_TWITTER_USER_SCREEN_NAME = "TwitterUserScreenName";
       private const string PLAYER_PREFS_TWITTER_USER_TOKEN = "TwitterUserToken";
       private const string PLAYER_PREFS_TWITTER_USER_TOKEN_SECRET = "TwitterUserTokenSecret";

    private bool twitterSignedIn = false;

    /// <summary>
    /// Public so they can be set on the component; both token requests pass them unchanged.
    /// </summary>
    public string CONSUMER_KEY;
    public string CONSUMER_SECRET;

    Twitter.RequestTokenResponse m_RequestTokenResponse;
    Twitter.AccessTokenResponse m_AccessTokenResponse;

    /// <summary>
    /// Set before each coroutine starts and cleared first in both callbacks, so extra clicks during
    /// a request are ignored.
    /// </summary>
    private bool waitingForRequest = false;

    public InputField input_codeField;

    public Text text_usernameField;

    /// <summary>
    /// Example: signed in as "ab", includeSymbol true gives "&amp;username=ab" and false gives
    /// "username=ab"; a missing flag reads as "0" and yields an empty string.
    /// </summary>
    public string GetUsername(bool includeSymbol)
    {
        if (PlayerPrefs.GetString(PLAYER_PREFS_TWITTER_LOGGED_IN, "0") == "1")
        {
            string username = GetTwitterName();

            if (username == string.Empty) return string.Empty;

            return (includeSymbol ? "&" : string.Empty) + "username=" + username;
        }

        return string.Empty;
    }

    string GetTwitterName()
    {
        // EscapeURL percent-encodes the name so characters such as & or spaces cannot split the
        // query string.
        return WWW.EscapeURL(PlayerPrefs.GetString(PLAYER_PREFS_TWITTER_USER_SCREEN_NAME));
    }
    public void Show()
    {
        LoadTwitterUserInfo();
        UpdatePage();
    }
    void LoadTwitterUserInfo()
    {
        m_AccessTokenResponse = new Twitter.AccessTokenResponse();
        m_AccessTokenResponse.UserId = PlayerPrefs.GetString(PLAYER_PREFS_TWITTER_USER_ID);
        m_AccessTokenResponse.ScreenName = PlayerPrefs.GetString(PLAYER_PREFS_TWITTER_USER_SCREEN_NAME);
        m_AccessTokenResponse.Token = PlayerPrefs.GetString(PLAYER_PREFS_TWITTER_USER_TOKEN);
        m_AccessTokenResponse.TokenSecret = PlayerPrefs.GetString(PLAYER_PREFS_TWITTER_USER_TOKEN_SECRET);


        // Only logs; the fields keep whatever was stored, with empty strings for keys never
        // written.
        if (!string.IsNullOrEmpty(m_AccessTokenResponse.Token) &&
            !string.IsNullOrEmpty(m_AccessTokenResponse.ScreenName) &&
            !string.IsNullOrEmpty(m_AccessTokenResponse.Token) &&
            !string.IsNullOrEmpty(m_AccessTokenResponse.TokenSecret))
        {
            string debugText = "LoadTwitterUserInfo - succeeded";
            debugText += "\n    UserId : " + m_AccessTokenResponse.UserId;
            debugText += "\n    ScreenName : " + m_AccessTokenResponse.ScreenName;
            print(debugText);
        }
    }
    public void Click_GetAccessToken()
    {
        if (!waitingForRequest)
        {
            waitingForRequest = true;
            StartCoroutine(Twitter.API.GetRequestToken(CONSUMER_KEY, CONSUMER_SECRET, new Twitter.RequestTokenCallback(this.OnRequestTokenCallback)));
        }
    }

    /// <summary>
    /// The second step: exchanges the request token and the code typed into input_codeField for an
    /// access token. m_RequestTokenResponse is only set by a successful first step; until then this
    /// does nothing.
    /// </summary>
    public void Click_SubmitAccessToken()
    {
        if (!waitingForRequest && m_RequestTokenResponse != null)
        {
            waitingForRequest = true;
            StartCoroutine(Twitter.API.GetAccessToken(CONSUMER_KEY, CONSUMER_SECRET, m_RequestTokenResponse.Token, input_codeField.text, new Twitter.AccessTokenCallback(this.OnAccessTokenCallback)));
        }
    }

    private void OnRequestTokenCallback(bool success, Twitter.RequestTokenResponse response)
    {
        waitingForRequest = false;

        if (success)
        {
            print("OnRequestTokenCallback - succeeded");

            // Kept for Click_SubmitAccessToken, which does nothing until this is set.
            m_RequestTokenResponse = response;

            Twitter.API.OpenAuthorizationPage(response.Token);
        }
        else
        {
            print("OnRequestTokenCallback - failed.");
        }
    }

    private void OnAccessTokenCallback(bool success, Twitter.AccessTokenResponse response)
    {
        waitingForRequest = false;

        if (success)
        {
            string debugText = "OnAccessTokenCallback - succeeded";
            debugText += "\n    UserId : " + response.UserId;
            debugText += "\n    ScreenName : " + response.ScreenName;
            print(debugText);

            m_AccessTokenResponse = response;

            // The flag is written together with the credentials; UpdatePage and GetUsername check
            // it to decide whether someone is signed in.
            PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_LOGGED_IN, "1");
            PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_USER_ID, response.UserId);
            PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_USER_SCREEN_NAME, response.ScreenName);
            PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_USER_TOKEN, response.Token);
            PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_USER_TOKEN_SECRET, response.TokenSecret);
            UpdatePage();
        }
        else
        {
            // A failed exchange also wipes any earlier sign-in before the page refreshes.
            ClearPrefs();
            UpdatePage();

            print("OnAccessTokenCallback - failed.");
        }
    }

    public void UpdatePage()
    {
        // A missing key reads as an empty string here and shows no welcome, the same as "0".
        if (PlayerPrefs.GetString(PLAYER_PREFS_TWITTER_LOGGED_IN) == "1")
        {
            // Show welcome message
            text_usernameField.text = "Welcome,\n" + PlayerPrefs.GetString(PLAYER_PREFS_TWITTER_USER_SCREEN_NAME) + "!";
        }
        else
        {
            text_usernameField.text = string.Empty;
        }
    }

    public void ClearPrefs()
    {
        // m_RequestTokenResponse is left as is, so a later submit can reuse the same request
        // token.
        m_AccessTokenResponse = new Twitter.AccessTokenResponse();
        PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_LOGGED_IN, "0");
        PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_USER_ID, string.Empty);
        PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_USER_SCREEN_NAME, string.Empty);
        PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_USER_TOKEN, string.Empty);
        PlayerPrefs.SetString(PLAYER_PREFS_TWITTER_USER_TOKEN_SECRET, string.Empty);
    }
}
