// Stand-in for Facebook.Unity (Facebook SDK for Unity): sign-in as the JIGSAW_FACEBOOK user (id,name,email), else a cancelled login; Graph "/me".
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult { }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }
        public string UserId { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }
        public DateTime ExpirationTime { get; private set; }

        internal AccessToken(string userId, IEnumerable<string> permissions)
        {
            TokenString = "fbtoken:" + userId;
            UserId = userId;
            Permissions = permissions;
            ExpirationTime = DateTime.Now.AddDays(60);
        }
    }

    class Result : ILoginResult, IGraphResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public string RawResult { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public AccessToken AccessToken { get; set; }

        public Result(Dictionary<string, object> dictionary)
        {
            ResultDictionary = dictionary;
            RawResult = JsonConvert.SerializeObject(dictionary);
        }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            if (onInitComplete != null)
                MainThreadQueue.Later(() => onInitComplete());
        }

        /// <summary>
        /// The body is empty in this stub, unlike the Facebook SDK, where ActivateApp logs an app
        /// activation event.
        /// </summary>
        public static void ActivateApp() { }

        /// <summary>
        /// No login dialog appears in this stub: the user comes from JIGSAW_FACEBOOK, and every
        /// requested permission is granted. The Facebook SDK instead runs Facebook's login flow and
        /// reports the permissions the person actually grants.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            string[] user = User();
            Result result;
            if (user == null)
            {
                result = new Result(new Dictionary<string, object> { { "cancelled", true } }) { Cancelled = true };
            }
            else
            {
                AccessToken.CurrentAccessToken = new AccessToken(user[0], permissions ?? new string[0]);
                result = new Result(new Dictionary<string, object> {
                    { "user_id", user[0] }, { "access_token", AccessToken.CurrentAccessToken.TokenString },
                    { "granted_permissions", string.Join(",", AccessToken.CurrentAccessToken.Permissions) } });
                result.AccessToken = AccessToken.CurrentAccessToken;
            }
            if (callback != null)
                MainThreadQueue.Later(() => callback(result));
        }

        public static void LogOut() { AccessToken.CurrentAccessToken = null; }

        // Graph API: "/me?fields=a,b,c" answers the signed-in user's fields (id and name by default).
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            string[] parts = query.Split('?');
            string path = parts[0].Trim('/');
            string error = null;
            Dictionary<string, object> answer = new Dictionary<string, object>();
            string[] user = User();
            // Only a GET on /me gets an answer here, built from JIGSAW_FACEBOOK, and formData is
            // never read. The Facebook SDK sends every Graph request to Facebook's servers.
            if (!IsLoggedIn || user == null)
                error = "An active access token must be used to query information about the current user.";
            else if (method != HttpMethod.GET || path != "me")
                error = "Unsupported " + method.ToString().ToLower() + " request.";
            else
            {
                string fields = parts.Length > 1 ? parts[1].Split('&').Where(p => p.StartsWith("fields=")).Select(p => p.Substring(7)).FirstOrDefault() : null;
                foreach (string field in Uri.UnescapeDataString(fields ?? "id,name").Split(','))
                {
                    string name = field.Split('.', '{', '(')[0].Trim();
                    switch (name)
                    {
                        case "id": answer["id"] = user[0]; break;
                        case "name": answer["name"] = user[1]; break;
                        case "email": answer["email"] = user[2]; break;
                        case "picture":
                            answer["picture"] = new Dictionary<string, object> { { "data", new Dictionary<string, object> {
                                { "height", 50 }, { "width", 50 }, { "is_silhouette", false },
                                { "url", "https://graph.facebook.com/" + user[0] + "/picture" } } } };
                            break;
                    }
                }
            }
            if (error != null)
                answer = new Dictionary<string, object> { { "error", new Dictionary<string, object> { { "message", error }, { "type", "OAuthException" } } } };
            Result result = new Result(answer) { Error = error };
            if (callback != null)
                MainThreadQueue.Later(() => callback(result));
        }

        // JIGSAW_FACEBOOK = "id,name,email"; unset: no one signs in.
        static string[] User()
        {
            string value = Environment.GetEnvironmentVariable("JIGSAW_FACEBOOK");
            if (string.IsNullOrEmpty(value))
                return null;
            string[] user = value.Split(new[] { ',' }, 3);
            return new[] { user[0], user.Length > 1 ? user[1] : "", user.Length > 2 ? user[2] : "" };
        }
    }
}
