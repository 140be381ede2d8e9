// Stands in for the Facepunch.Steamworks client (Steam): a signed-in local user, stats kept in GAME_DATA, results delivered by Update().
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Facepunch.Steamworks.Callbacks
{
    public enum Result
    {
        OK = 1, Fail = 2
    }
}

namespace Facepunch.Steamworks
{
    public static class Config
    {
        public static string Platform;

        public static void ForUnity(string platform)
        {
            Platform = platform;
        }
    }

    public class Client : IDisposable
    {
        public enum LeaderboardSortMethod
        {
            None, Ascending, Descending
        }
        public enum LeaderboardDisplayType
        {
            None, Numeric, TimeSeconds, TimeMilliSeconds
        }

        internal readonly string DataFolder;
        private List<Action> pending = new List<Action>();

        public uint AppId { get;
            private set; }
        public bool IsValid { get;
            private set; }
        // Ownership: the store stand-in answers "not owned", as an unpaid store would.
        public bool IsSubscribed => false;
        public string Username { get;
            private set; }
        /// <summary>
        /// This stub returns a fixed ID, whereas Steam gives the signed-in user's own ID; every
        /// leaderboard entry saved here carries this fixed ID.
        /// </summary>
        public ulong SteamId => 76561197960265729UL;
        public string CurrentLanguage { get;
            private set; }
        public Stats Stats { get;
            private set; }
        public Workshop Workshop { get;
            private set; }
        public Overlay Overlay { get;
            private set; }

        public Client(uint appId)
        {
            AppId = appId;
            DataFolder = Environment.GetEnvironmentVariable("GAME_DATA");
            if (string.IsNullOrEmpty(DataFolder))
                DataFolder = "./gamedata";
            // Taken from the USER environment variable or "Player", whereas Steam gives the user's
            // persona name.
            Username = Environment.GetEnvironmentVariable("USER");
            if (string.IsNullOrEmpty(Username))
                Username = "Player";
            // Steam's language names are English words in lower case ("english", "german").
            var culture = System.Globalization.CultureInfo.CurrentUICulture;
            CurrentLanguage = culture.Name == "" ? "english" : culture.Parent.EnglishName.ToLowerInvariant();
            Stats = new Stats(Path.Combine(DataFolder, "steam", "stats.json"));
            Workshop = new Workshop(this);
            Overlay = new Overlay();
            // Always true here; with Steam, a client is valid only when the Steam API starts up.
            IsValid = true;
        }

        // The program counts as started by the platform, so no restart is needed.
        public static bool RestartIfNecessary(uint appId)
        {
            return false;
        }

        public Leaderboard GetLeaderboard(string name, LeaderboardSortMethod sortMethod, LeaderboardDisplayType displayType)
        {
            var board = new Leaderboard(this, name, sortMethod);
            Queue(() => board.IsValid = true);
            return board;
        }

        internal void Queue(Action action)
        {
            pending.Add(action);
        }

        // Delivers the results of the requests made since the last call, as Steam's callbacks do.
        public void Update()
        {
            var now = pending;
            pending = new List<Action>();
            now.ForEach(a => a());
        }

        public void Dispose()
        {
            IsValid = false;
            pending.Clear();
        }

        internal static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

        internal static T Load<T>(string path) where T : new()
        {
            return File.Exists(path) ? JsonSerializer.Deserialize<T>(File.ReadAllText(path), JsonOptions) : new T();
        }

        internal static void Save(string path, object value)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonSerializer.Serialize(value, value.GetType(), JsonOptions));
        }
    }

    public class Stats
    {
        private readonly string path;
        private readonly Dictionary<string, int> values;

        internal Stats(string path)
        {
            this.path = path;
            values = Client.Load<Dictionary<string, int>>(path);
        }

        public bool Add(string name, int amount, bool storeNow)
        {
            values.TryGetValue(name, out int old);
            return Set(name, old + amount, storeNow);
        }

        /// <summary>
        /// Always succeeds and accepts any name here, whereas Steam's SetStat fails for a stat that
        /// is not defined for the app.
        /// </summary>
        public bool Set(string name, int value, bool storeNow)
        {
            values[name] = value;
            if (storeNow)
                Client.Save(path, values);
            return true;
        }
    }

    public class Overlay
    {
        /// <summary>
        /// Prints the address instead of opening it in the Steam overlay's browser.
        /// </summary>
        public void OpenUrl(string url)
        {
            Console.WriteLine("Steam overlay: " + url);
        }
    }
}
