// Stand-in for Firebase (app, Analytics, Messaging, Realtime Database, Unity editor extension).
// Analytics logs each event ("analytics: <name> <param> <value>"); Messaging never delivers; the
// Database is a small in-memory tree (nodes are dictionaries, leaves values) emptied by
// Engine.Reset, with ValueChanged listeners.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableOther }

    public class FirebaseApp
    {
        public static FirebaseApp DefaultInstance { get; } = new FirebaseApp();
    }
}

namespace Firebase.Unity.Editor
{
    public static class FirebaseEditorExtensions
    {
        public static void SetEditorDatabaseUrl(this FirebaseApp app, string url) { }
    }
}

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public const string EventLogin = "login";
        public static void LogEvent(string name) => Engine.Write("analytics: " + name);
        public static void LogEvent(string name, string parameterName, int parameterValue) => Log(name, parameterName, parameterValue);
        public static void LogEvent(string name, string parameterName, long parameterValue) => Log(name, parameterName, parameterValue);
        public static void LogEvent(string name, string parameterName, double parameterValue) => Log(name, parameterName, parameterValue);
        public static void LogEvent(string name, string parameterName, string parameterValue) => Log(name, parameterName, parameterValue);
        static void Log(string name, string param, IConvertible value) =>
            Engine.Write("analytics: " + name + " " + param + " " + value.ToString(CultureInfo.InvariantCulture));
    }
}

namespace Firebase.Messaging
{
    public class TokenReceivedEventArgs : EventArgs { }
    public class MessageReceivedEventArgs : EventArgs { }

    public static class FirebaseMessaging
    {
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;
    }
}

namespace Firebase.Database
{
    public class DatabaseError
    {
        public string Message { get; internal set; }
    }

    public class DataSnapshot
    {
        public string Key { get; internal set; }
        public object Value { get; internal set; }
        public long ChildrenCount => Value is Dictionary<string, object> d ? d.Count : 0;
    }

    public class ValueChangedEventArgs : EventArgs
    {
        public DataSnapshot Snapshot { get; internal set; }
        public DatabaseError DatabaseError { get; internal set; }
    }

    public class FirebaseDatabase
    {
        public static FirebaseDatabase DefaultInstance { get; } = new FirebaseDatabase();
        public DatabaseReference RootReference => new DatabaseReference("");
        public DatabaseReference GetReference(string path) => new DatabaseReference(Tree.Norm(path));
    }

    public class Query
    {
        internal readonly string path;
        internal Query(string path) { this.path = path; }

        // Fires at once for the new listener, then after every change at, above or under its path.
        public event EventHandler<ValueChangedEventArgs> ValueChanged
        {
            add { Tree.listeners.Add((this, value)); Tree.Tell(this, value); }
            remove { Tree.listeners.Remove((this, value)); }
        }
    }

    public class DatabaseReference : Query
    {
        internal DatabaseReference(string path) : base(path) { }
        public DatabaseReference Child(string pathString) => new DatabaseReference(Tree.Norm(path + "/" + pathString));
        public Query OrderByChild(string path) => new Query(this.path);

        public Task SetValueAsync(object value)
        {
            Tree.Set(path, value);
            foreach (var (q, h) in Tree.listeners.ToArray())
                if (q.path == path || q.path == "" || path == "" || path.StartsWith(q.path + "/") || q.path.StartsWith(path + "/"))
                    Tree.Tell(q, h);
            return Task.CompletedTask;
        }
    }

    static class Tree
    {
        internal static Dictionary<string, object> root = new Dictionary<string, object>();
        internal static readonly List<(Query, EventHandler<ValueChangedEventArgs>)> listeners = new List<(Query, EventHandler<ValueChangedEventArgs>)>();

        internal static void Clear() { root = new Dictionary<string, object>(); listeners.Clear(); }

        internal static string Norm(string path) => string.Join("/", (path ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries));

        internal static void Tell(Query q, EventHandler<ValueChangedEventArgs> h)
        {
            object v = root;
            string key = null;
            foreach (var k in q.path.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                key = k;
                v = v is Dictionary<string, object> d && d.TryGetValue(k, out var c) ? c : null;
            }
            h(q, new ValueChangedEventArgs { Snapshot = new DataSnapshot { Key = key, Value = Copy(v) } });
        }

        internal static void Set(string path, object value)
        {
            value = Copy(value);
            var keys = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
            if (keys.Length == 0) { root = value as Dictionary<string, object> ?? new Dictionary<string, object>(); return; }
            var chain = new List<Dictionary<string, object>> { root };
            for (int i = 0; i < keys.Length - 1; i++)
            {
                var d = chain[i];
                if (!(d.TryGetValue(keys[i], out var c) && c is Dictionary<string, object> next)) d[keys[i]] = next = new Dictionary<string, object>();
                chain.Add(next);
            }
            if (value == null) chain[keys.Length - 1].Remove(keys[keys.Length - 1]);
            else chain[keys.Length - 1][keys[keys.Length - 1]] = value;
            for (int i = keys.Length - 1; i > 0 && chain[i].Count == 0; i--) chain[i - 1].Remove(keys[i - 1]);
        }

        // A fresh deep copy: nodes become Dictionary<string, object>, an empty node is null.
        static object Copy(object v)
        {
            if (!(v is IDictionary src)) return v;
            var d = new Dictionary<string, object>();
            foreach (DictionaryEntry e in src)
            {
                var c = Copy(e.Value);
                if (c != null) d[e.Key.ToString()] = c;
            }
            return d.Count == 0 ? null : d;
        }
    }
}
