/*
 * Every request goes through Send, which signs in lazily, attaches the access token as a Bearer
 * header and, on a 401, refreshes once and retries. SignIn, Refresh and RequestToken share the two
 * token fields: RequestToken replaces the access token on each success, while only the consent
 * path sets and stores a new refresh token. StorePath depends on the store name, so clients built
 * with different store names keep separate grants on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using AltaRio.Core.ThirdPartyMetrics;
using Newtonsoft.Json.Linq;

namespace AltaRio.Core.Google
{
    /// <summary>
    /// Google's sign-in for an installed application: the consent page (answered by the browser of
    /// the person signed in to Google) gives a code, the token endpoint turns it into an access
    /// token and a refresh token, and the refresh token is kept in the config folder so the next
    /// client of the same scope needs no new consent. Revoke ends the grant and forgets it.
    /// </summary>
    internal class GoogleSignIn
    {
        public const string ClientId = "YOUR_GOOGLE_CLIENT_ID";
        public const string ClientSecret = "YOUR_GOOGLE_CLIENT_SECRET";
        public const string AuthUrl = "https://accounts.google.com/o/oauth2/v2/auth";
        public const string TokenUrl = "https://oauth2.googleapis.com/token";
        public const string RevokeUrl = "https://oauth2.googleapis.com/revoke";
        private const string RedirectUri = "urn:ietf:wg:oauth:2.0:oob";

        private readonly string _scope;
        private readonly string _storeName;
        private string _accessToken;
        private string _refreshToken;

        public GoogleSignIn(string scope, string storeName)
        {
            _scope = scope;
            _storeName = storeName;
        }

        private string StorePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "AltaRio", _storeName + ".json");

        /// <summary>GETs a Google API address with the signed-in account's token; throws with Google's message on a refusal.</summary>
        public JObject Get(string url)
        {
            return Send("GET", url, null);
        }

        /// <summary>POSTs a JSON body to a Google API address, as Get does.</summary>
        public JObject Post(string url, JObject body)
        {
            return Send("POST", url, body.ToString());
        }

        private JObject Send(string method, string url, string body)
        {
            // The first request of an instance signs in; later ones reuse the token until Google
            // answers 401.
            if (_accessToken == null)
            {
                SignIn();
            }

            string contentType = body == null ? null : "application/json";
            ServiceAnswer answer = ServiceHttp.Send(method, url, body, contentType, Bearer());
            // A 401 gets one refresh and one retry; if the retry fails too, it falls through and
            // is thrown below with Google's message.
            if (answer.Status == 401)
            {
                Refresh();
                answer = ServiceHttp.Send(method, url, body, contentType, Bearer());
            }

            // The body is parsed before the status is checked, so a body that is not JSON raises a
            // parse error rather than the message below.
            JObject json = JObject.Parse(answer.Body);
            if (!answer.IsSuccess)
            {
                throw new InvalidOperationException((string)json["error"]?["message"] ?? "Google answered " + answer.Status);
            }
            return json;
        }

        /// <summary>Revokes the grant at Google and forgets the stored sign-in.</summary>
        public void Revoke()
        {
            if (_refreshToken == null)
            {
                // The stored refresh token is read before the file is deleted, since deleting
                // first would lose the token to revoke.
                _refreshToken = StoredRefreshToken();
            }
            if (File.Exists(StorePath))
            {
                File.Delete(StorePath);
            }
            // With no token in memory or on disk there is nothing to revoke at Google, and the
            // stored file is already gone.
            if (_refreshToken == null && _accessToken == null)
            {
                return;
            }

            // The refresh token is preferred, since revoking it ends the grant; the access token
            // is sent only when no refresh token is known.
            string form = ServiceHttp.Form(new Dictionary<string, string> { { "token", _refreshToken ?? _accessToken } });
            ServiceAnswer answer = ServiceHttp.Post(RevokeUrl, form, "application/x-www-form-urlencoded");
            if (!answer.IsSuccess)
            {
                throw new InvalidOperationException(TokenError(answer));
            }
        }

        private Dictionary<string, string> Bearer()
        {
            return new Dictionary<string, string> { { "Authorization", "Bearer " + _accessToken } };
        }

        /// <summary>Uses the stored refresh token when there is one, else asks for consent.</summary>
        private void SignIn()
        {
            // A refresh token already in memory or on disk skips consent.
            if (_refreshToken == null)
            {
                _refreshToken = StoredRefreshToken();
            }
            if (_refreshToken != null)
            {
                Refresh();
                return;
            }

            string consent = AuthUrl + "?response_type=code&client_id=" + WebUtility.UrlEncode(ClientId)
                + "&redirect_uri=" + WebUtility.UrlEncode(RedirectUri) + "&scope=" + WebUtility.UrlEncode(_scope);
            ServiceAnswer page = ServiceHttp.Get(consent);
            // The code is taken from a page title of the form "Success code=..." and is
            // HTML-decoded before use, because it was read out of HTML.
            Match code = Regex.Match(page.Body, "<title>Success code=([^<]+)</title>");
            if (!page.IsSuccess || !code.Success)
            {
                Match title = Regex.Match(page.Body, "<title>([^<]*)</title>");
                // On failure the decoded page title becomes the message; with no title, the HTTP
                // status is reported instead.
                throw new InvalidOperationException(title.Success ? WebUtility.HtmlDecode(title.Groups[1].Value) : "Google sign-in answered " + page.Status);
            }

            JObject token = RequestToken(new Dictionary<string, string>
            {
                { "grant_type", "authorization_code" },
                { "code", WebUtility.HtmlDecode(code.Groups[1].Value) },
                { "redirect_uri", RedirectUri },
            });
            // If Google returns no refresh_token, null is written to the store, and the next
            // instance with this store name asks for consent again.
            _refreshToken = (string)token["refresh_token"];
            // Creates the AltaRio folder under the user's application data folder when it is
            // missing, before the file is written.
            Directory.CreateDirectory(Path.GetDirectoryName(StorePath));
            File.WriteAllText(StorePath, new JObject { ["refresh_token"] = _refreshToken }.ToString());
        }

        private void Refresh()
        {
            // RequestToken keeps the new access token; the refresh token is not replaced here, so
            // the stored one stays in use.
            RequestToken(new Dictionary<string, string>
            {
                { "grant_type", "refresh_token" },
                { "refresh_token", _refreshToken },
            });
        }

        private JObject RequestToken(Dictionary<string, string> form)
        {
            // Every token request carries the client id and secret, which are added to the
            // caller's form in place.
            form["client_id"] = ClientId;
            form["client_secret"] = ClientSecret;
            ServiceAnswer answer = ServiceHttp.Post(TokenUrl, ServiceHttp.Form(form), "application/x-www-form-urlencoded");
            if (!answer.IsSuccess)
            {
                throw new InvalidOperationException(TokenError(answer));
            }

            JObject token = JObject.Parse(answer.Body);
            // A response without access_token leaves the access token null, so the next Send signs
            // in again.
            _accessToken = (string)token["access_token"];
            return token;
        }

        private string StoredRefreshToken()
        {
            // Null when the file is missing or holds no refresh_token.
            return File.Exists(StorePath) ? (string)JObject.Parse(File.ReadAllText(StorePath))["refresh_token"] : null;
        }

        private static string TokenError(ServiceAnswer answer)
        {
            JObject json = JObject.Parse(answer.Body);
            // Prefers Google's error_description, then its error code, then the bare HTTP status.
            return (string)json["error_description"] ?? (string)json["error"] ?? "Google answered " + answer.Status;
        }
    }
}
