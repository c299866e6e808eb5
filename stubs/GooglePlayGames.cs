// Stand-in for Google Play Games (GooglePlayGames, .BasicApi, .BasicApi.SavedGame): sign-in
// succeeds unless a test cancels it with PlayGamesPlatform.CancelNextSignIn(); leaderboards keep
// the best score per board in memory; saved games are kept in the file "<PlayerPrefs file>.saves"
// (one "name base64" line each). A conflict happens only when a test sets one with
// PlayGamesPlatform.SetConflict(name, otherData).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public enum DataSource { ReadCacheOrNetwork, ReadNetworkOnly }

    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            public Builder EnableSavedGames() => this;
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus { Success = 1, TimeoutError = -1, InternalError = -2, AuthenticationError = -3, BadInputError = -4 }

    public interface ISavedGameMetadata
    {
        bool IsOpen { get; }
        string Filename { get; }
    }

    public interface IConflictResolver
    {
        void ChooseMetadata(ISavedGameMetadata chosenMetadata);
    }

    public delegate void ConflictCallback(IConflictResolver resolver, ISavedGameMetadata original, byte[] originalData,
        ISavedGameMetadata unmerged, byte[] unmergedData);

    public struct SavedGameMetadataUpdate
    {
        public class Builder
        {
            public SavedGameMetadataUpdate Build() => new SavedGameMetadataUpdate();
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithManualConflictResolution(string filename, DataSource source, bool prefetchDataOnConflict,
            ConflictCallback conflictCallback, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        static PlayGamesPlatform instance;
        static readonly Dictionary<string, long> best = new Dictionary<string, long>();
        static readonly Dictionary<string, byte[]> conflicts = new Dictionary<string, byte[]>();
        static bool cancelNext;
        bool signedIn;

        public static PlayGamesPlatform Instance => instance ??= new PlayGamesPlatform();
        public static void InitializeInstance(PlayGamesClientConfiguration configuration) => instance ??= new PlayGamesPlatform();
        public static PlayGamesPlatform Activate() { Social.Active = Instance; return Instance; }

        // Test hook: the next open of that save meets this other device's data.
        public static void SetConflict(string name, byte[] otherData) => conflicts[name] = otherData;

        // Test hook: the user cancels the next sign-in.
        public static void CancelNextSignIn() => cancelNext = true;

        internal static void Clear() { instance = null; best.Clear(); conflicts.Clear(); cancelNext = false; }

        public ILocalUser localUser => this;
        public bool authenticated => signedIn;
        public ISavedGameClient SavedGame { get; } = new Saves();

        public void Authenticate(Action<bool> callback)
        {
            if (cancelNext)
            {
                cancelNext = false;
                callback?.Invoke(false);
                return;
            }
            if (!signedIn) Engine.Write("play games: signed in");
            signedIn = true;
            callback?.Invoke(true);
        }

        public void SignOut()
        {
            if (signedIn) Engine.Write("play games: signed out");
            signedIn = false;
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (signedIn && (!best.TryGetValue(board, out var old) || score > old)) best[board] = score;
            callback?.Invoke(signedIn);
        }

        public void ShowLeaderboardUI()
        {
            Engine.Write("leaderboard:" + (best.Count == 0 ? " no scores" : string.Concat(best.Select(b => " " + b.Key + " " + b.Value))));
        }

        class Meta : ISavedGameMetadata
        {
            public bool IsOpen { get; set; }
            public string Filename { get; set; }
        }

        class Saves : ISavedGameClient
        {
            static string FilePath => (Environment.GetEnvironmentVariable("UNITY_PREFS") is string p && p != "" ? p : "PlayerPrefs.txt") + ".saves";

            static Dictionary<string, byte[]> Load() =>
                !File.Exists(FilePath) ? new Dictionary<string, byte[]>() :
                File.ReadAllLines(FilePath).Select(l => l.Split(' ')).Where(a => a.Length == 2)
                    .ToDictionary(a => a[0], a => Convert.FromBase64String(a[1]));

            static void Store(string name, byte[] data)
            {
                var all = Load();
                all[name] = data ?? new byte[0];
                File.WriteAllLines(FilePath, all.Select(e => e.Key + " " + Convert.ToBase64String(e.Value)));
            }

            public void OpenWithManualConflictResolution(string filename, DataSource source, bool prefetchDataOnConflict,
                ConflictCallback conflictCallback, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback)
            {
                if (!Instance.signedIn) { completedCallback(SavedGameRequestStatus.AuthenticationError, null); return; }
                if (string.IsNullOrEmpty(filename) || filename.Contains(' ')) { completedCallback(SavedGameRequestStatus.BadInputError, null); return; }
                if (!conflicts.Remove(filename, out var other)) { completedCallback(SavedGameRequestStatus.Success, new Meta { IsOpen = true, Filename = filename }); return; }
                Load().TryGetValue(filename, out var mine);
                var original = new Meta { Filename = filename };
                var unmerged = new Meta { Filename = filename };
                conflictCallback(new Resolver(chosen =>
                {
                    if (chosen == unmerged) Store(filename, other);
                    completedCallback(SavedGameRequestStatus.Success, new Meta { IsOpen = true, Filename = filename });
                }), original, mine, unmerged, other);
            }

            public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
            {
                if (metadata == null || !metadata.IsOpen) { completedCallback(SavedGameRequestStatus.BadInputError, null); return; }
                completedCallback(SavedGameRequestStatus.Success, Load().TryGetValue(metadata.Filename, out var d) ? d : new byte[0]);
            }

            public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
                Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
            {
                if (metadata == null || !metadata.IsOpen) { callback(SavedGameRequestStatus.BadInputError, null); return; }
                Store(metadata.Filename, updatedBinaryData);
                ((Meta)metadata).IsOpen = false;
                callback(SavedGameRequestStatus.Success, new Meta { Filename = metadata.Filename });
            }
        }

        class Resolver : IConflictResolver
        {
            readonly Action<ISavedGameMetadata> choose;
            bool done;
            public Resolver(Action<ISavedGameMetadata> choose) { this.choose = choose; }
            public void ChooseMetadata(ISavedGameMetadata chosenMetadata) { if (!done) { done = true; choose(chosenMetadata); } }
        }
    }
}
