// Stand-in for the Facebook SDK (Facebook.Unity): no network; logging in signs in a stand-in
// user (id "1000", first name "Alex"). FB.API answers "/me?fields=first_name", POST "/me/scores"
// (keeps the score in memory) and GET ".../scores..." (the kept scores with their users).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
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
        string RawResult { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface IGraphResult : IResult { }
    public interface ILoginResult : IResult { }

    public static class FB
    {
        const string UserId = "1000", FirstName = "Alex", UserName = "Alex Doe";
        static readonly Dictionary<string, long> scores = new Dictionary<string, long>();

        public static bool IsLoggedIn { get; private set; }

        internal static void Clear() { IsLoggedIn = false; scores.Clear(); }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null) => onInitComplete?.Invoke();

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            IsLoggedIn = true;
            Engine.Write("facebook: logged in as " + FirstName);
            callback?.Invoke(new Result(null, new Dictionary<string, object> { ["user_id"] = UserId }));
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            Result r;
            if (!IsLoggedIn) r = new Result("User is not logged in", null);
            else if (method == HttpMethod.GET && query.StartsWith("/me?fields=first_name"))
                r = new Result(null, new Dictionary<string, object> { ["first_name"] = FirstName, ["id"] = UserId });
            else if (method == HttpMethod.POST && query.StartsWith("/me/scores") && formData != null
                     && formData.TryGetValue("score", out var s) && long.TryParse(s, out var n))
            {
                scores[UserId] = n;
                r = new Result(null, new Dictionary<string, object> { ["success"] = true });
            }
            else if (method == HttpMethod.GET && query.Contains("/scores"))
                r = new Result(null, new Dictionary<string, object>
                {
                    ["data"] = scores.Select(e => (object)new Dictionary<string, object>
                    {
                        ["score"] = e.Value,
                        ["user"] = new Dictionary<string, object> { ["id"] = e.Key, ["name"] = UserName }
                    }).ToList()
                });
            else r = new Result("Unsupported request: " + method + " " + query, null);
            callback?.Invoke(r);
        }

        class Result : IGraphResult, ILoginResult
        {
            public Result(string error, Dictionary<string, object> data)
            {
                Error = error;
                ResultDictionary = data ?? new Dictionary<string, object>();
                RawResult = error == null ? JsonSerializer.Serialize(ResultDictionary)
                    : JsonSerializer.Serialize(new Dictionary<string, object> { ["error"] = new Dictionary<string, string> { ["message"] = error } });
            }
            public string Error { get; }
            public string RawResult { get; }
            public IDictionary<string, object> ResultDictionary { get; }
        }
    }
}
