// Stands in for Facepunch.Steamworks leaderboards: scores kept per board in GAME_DATA/steam/leaderboards/<name>.json, ranked.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Facepunch.Steamworks
{
    public class Leaderboard : IDisposable
    {
        public enum RequestType
        {
            Global, GlobalAroundUser
        }

        public struct AddScoreResult
        {
            public int Score;
            public bool ScoreChanged;
            public int GlobalRankNew;
            public int GlobalRankPrevious;
        }

        public delegate void AddScoreCallback(AddScoreResult result);
        public delegate void FailureCallback(Callbacks.Result reason);

        public class Entry
        {
            public ulong SteamId;
            public string Name;
            public int Score;
            public int[] SubScores;
            public int GlobalRank;
        }

        private readonly Client client;
        private readonly string path;
        private readonly Client.LeaderboardSortMethod sortMethod;

        public string Name { get;
            private set; }
        public bool IsValid { get;
            internal set; }
        public bool IsError { get;
            // This stub never sets IsError, whereas the Steam version sets it when the board
            // cannot be found or created.
            private set; }
        public bool IsQuerying { get;
            private set; }
        public Entry[] Results { get;
            private set; }
        public int TotalEntries { get;
            private set; }

        internal Leaderboard(Client client, string name, Client.LeaderboardSortMethod sortMethod)
        {
            this.client = client;
            this.sortMethod = sortMethod;
            Name = name;
            path = Path.Combine(client.DataFolder, "steam", "leaderboards", name + ".json");
        }

        // Best first: lowest score first for an ascending board, highest first otherwise.
        private List<Entry> loadRanked()
        {
            var entries = Client.Load<List<Entry>>(path);
            entries = sortMethod == Client.LeaderboardSortMethod.Ascending ? entries.OrderBy(e => e.Score).ToList() : entries.OrderByDescending(e => e.Score).ToList();
            for (int i = 0; i < entries.Count; i++)
                entries[i].GlobalRank = i + 1;
            return entries;
        }

        private bool better(int score, int old)
        {
            return sortMethod == Client.LeaderboardSortMethod.Ascending ? score < old : score > old;
        }

        /// <summary>
        /// onFailure is never called in this stub, whereas Steam reports a failed upload through
        /// it.
        /// </summary>
        public bool AddScore(bool onlyIfBeatsOldScore, int score, int[] subscores, AddScoreCallback onSuccess, FailureCallback onFailure)
        {
            if (!IsValid)
                return false;

            client.Queue(() =>
            {
                var entries = loadRanked();
                var mine = entries.FirstOrDefault(e => e.SteamId == client.SteamId);
                var result = new AddScoreResult { Score = score, GlobalRankPrevious = mine == null ? 0 : mine.GlobalRank };
                if (mine == null || !onlyIfBeatsOldScore || better(score, mine.Score))
                {
                    entries.Remove(mine);
                    entries.Add(new Entry { SteamId = client.SteamId, Name = client.Username, Score = score, SubScores = subscores });
                    Client.Save(path, entries);
                    result.ScoreChanged = true;
                }
                result.GlobalRankNew = loadRanked().First(e => e.SteamId == client.SteamId).GlobalRank;
                if (onSuccess != null)
                    onSuccess(result);
            });
            return true;
        }

        // Global: ranks start to end (from 1). GlobalAroundUser: offsets start to end around the user's rank; none if the user has no score.
        public bool FetchScores(RequestType type, int start, int end)
        {
            if (!IsValid)
                return false;

            IsQuerying = true;
            client.Queue(() =>
            {
                var entries = loadRanked();
                TotalEntries = entries.Count;
                if (type == RequestType.GlobalAroundUser)
                {
                    var mine = entries.FirstOrDefault(e => e.SteamId == client.SteamId);
                    if (mine == null)
                        entries.Clear();
                    else
                    {
                        start += mine.GlobalRank;
                        end += mine.GlobalRank;
                    }
                }
                Results = entries.Where(e => e.GlobalRank >= start && e.GlobalRank <= end).ToArray();
                IsQuerying = false;
            });
            return true;
        }

        public void Dispose()
        {
            IsValid = false;
        }
    }
}
