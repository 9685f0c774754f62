// Stand-in for the Twitter sign-in plugin and service: request tokens, an authorization page that
// shows a PIN, and access tokens for one stand-in account.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Twitter
{
    public class RequestTokenResponse
    {
        public string Token;
        public string TokenSecret;
    }

    public class AccessTokenResponse
    {
        public string Token;
        public string TokenSecret;
        public string UserId;
        public string ScreenName;
    }

    public delegate void RequestTokenCallback(bool success, RequestTokenResponse response);

    public delegate void AccessTokenCallback(bool success, AccessTokenResponse response);

    /// <summary>
    /// Each request token gets its own PIN, shown on its authorization page; an access token is
    /// given only for that token and its PIN, once.
    /// </summary>
    public static class API
    {
        /// <summary>
        /// The screen name of the stand-in account: a setting.
        /// </summary>
        public static string screenName = "player";

        static readonly Dictionary<string, string> pins = new Dictionary<string, string>();
        static readonly System.Random random = new System.Random();

        public static IEnumerator GetRequestToken(string consumerKey, string consumerSecret, RequestTokenCallback callback)
        {
            yield return null;

            if (string.IsNullOrEmpty(consumerKey) || string.IsNullOrEmpty(consumerSecret))
            {
                callback(false, null);
                yield break;
            }

            var response = new RequestTokenResponse { Token = Guid.NewGuid().ToString("N"), TokenSecret = Guid.NewGuid().ToString("N") };
            pins[response.Token] = random.Next(1000000, 10000000).ToString();
            callback(true, response);
        }

        public static void OpenAuthorizationPage(string requestToken)
        {
            pins.TryGetValue(requestToken, out var pin);
            Application.OpenURL("twitter-stand-in://authorize?oauth_token=" + requestToken + "&pin=" + pin);
        }

        public static IEnumerator GetAccessToken(string consumerKey, string consumerSecret, string requestToken, string pin, AccessTokenCallback callback)
        {
            yield return null;

            if (string.IsNullOrEmpty(consumerKey) || string.IsNullOrEmpty(consumerSecret) || requestToken == null
                || !pins.TryGetValue(requestToken, out var issued) || issued != pin)
            {
                callback(false, null);
                yield break;
            }

            pins.Remove(requestToken);
            callback(true, new AccessTokenResponse
            {
                Token = Guid.NewGuid().ToString("N"),
                TokenSecret = Guid.NewGuid().ToString("N"),
                UserId = "1000",
                ScreenName = screenName
            });
        }
    }
}
