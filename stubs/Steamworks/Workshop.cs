// Stands in for the Facepunch.Steamworks workshop: each item is GAME_DATA/workshop/<id>/ (item.json, preview, files/); queries list what was published.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Serialization;

namespace Facepunch.Steamworks
{
    /// <summary>
    /// Keeps workshop items as folders under the client's data folder, with one cached ItemData
    /// record per id that every Item, Query result and Editor shares and writes back through save.
    /// Query.Run, Item.Download and Editor.Publish each do their work in a callback passed to
    /// client.Queue, so results, installs and errors appear only after that queue runs. A finished
    /// download raises OnFileDownloaded. Votes, subscriptions and installs are lists of Steam ids
    /// inside the record, so one record holds every user's state.
    /// </summary>
    public class Workshop
    {
        public enum ItemType
        {
            Community
        }
        public enum QueryType
        {
            Items
        }
        public enum UserQueryType
        {
            Published, Subscribed
        }
        public enum Order
        {
            RankedByVote, RankedByPublicationDate, RankedByTextSearch
        }

        internal readonly Client client;
        private readonly string folder;
        private readonly Dictionary<ulong, ItemData> records = new Dictionary<ulong, ItemData>();

        public event Action<ulong, Callbacks.Result> OnFileDownloaded;

        internal Workshop(Client client)
        {
            this.client = client;
            folder = Path.Combine(client.DataFolder, "workshop");
        }

        public Query CreateQuery()
        {
            return new Query(this);
        }

        public Editor CreateItem(ItemType type)
        {
            return new Editor(this);
        }

        public Item GetItem(ulong id)
        {
            var data = record(id);
            return data == null ? null : new Item(this, data);
        }

        internal string ItemFolder(ulong id)
        {
            return Path.Combine(folder, id.ToString());
        }

        // One shared record per item, so every Item object for it sees the same state.
        internal ItemData record(ulong id)
        {
            if (!records.ContainsKey(id))
            {
                string path = Path.Combine(ItemFolder(id), "item.json");
                if (!File.Exists(path))
                    return null;
                records[id] = Client.Load<ItemData>(path);
            }
            return records[id];
        }

        internal List<ItemData> all()
        {
            if (!Directory.Exists(folder))
                return new List<ItemData>();
            return Directory.GetDirectories(folder)
                .Select(d => ulong.TryParse(Path.GetFileName(d), out ulong id) ? record(id) : null)
                .Where(d => d != null).ToList();
        }

        internal void save(ItemData data)
        {
            records[data.Id] = data;
            Client.Save(Path.Combine(ItemFolder(data.Id), "item.json"), data);
        }

        internal void delete(ulong id)
        {
            records.Remove(id);
            if (Directory.Exists(ItemFolder(id)))
                Directory.Delete(ItemFolder(id), true);
        }

        internal void downloaded(ulong id)
        {
            if (OnFileDownloaded != null)
                OnFileDownloaded(id, Callbacks.Result.OK);
        }

        internal class ItemData
        {
            public ulong Id;
            public string Title;
            public string Description;
            public List<string> Tags = new List<string>();
            public Editor.VisibilityType Visibility;
            public ulong OwnerId;
            public string OwnerName;
            public DateTime Created;
            public string Preview;
            public List<ulong> VotedUp = new List<ulong>();
            public List<ulong> VotedDown = new List<ulong>();
            public List<ulong> Subscribers = new List<ulong>();
            public List<ulong> Installed = new List<ulong>();
            [JsonIgnore] public bool Downloading;
        }

        public class Item
        {
            private readonly Workshop workshop;
            private readonly ItemData data;
            private ulong me => workshop.client.SteamId;

            internal Item(Workshop workshop, ItemData data)
            {
                this.workshop = workshop;
                this.data = data;
            }

            public ulong Id => data.Id;
            public string Title => data.Title;
            public string Description => data.Description;
            public string OwnerName => data.OwnerName;
            public ulong OwnerId => data.OwnerId;
            public DateTime Created => data.Created;
            public uint VotesUp => (uint)data.VotedUp.Count;
            public uint VotesDown => (uint)data.VotedDown.Count;
            public float Score => VotesUp + VotesDown == 0 ? 0 : (float)VotesUp / (VotesUp + VotesDown);
            public bool Subscribed => data.Subscribers.Contains(me);
            public bool Installed => data.Installed.Contains(me);
            public bool Downloading => data.Downloading;
            /// <summary>
            /// Progress here is only 0 or 1, and it jumps when the queued download completes; Steam
            /// reports the fraction downloaded so far.
            /// </summary>
            public double DownloadProgress => Installed ? 1 : 0;
            public DirectoryInfo Directory => Installed ? new DirectoryInfo(Path.Combine(workshop.ItemFolder(Id), "files")) : null;
            public string PreviewImageUrl => data.Preview == null ? null : new Uri(Path.GetFullPath(Path.Combine(workshop.ItemFolder(Id), data.Preview))).AbsoluteUri;

            public void VoteUp()
            {
                data.VotedDown.Remove(me);
                if (!data.VotedUp.Contains(me))
                    data.VotedUp.Add(me);
                workshop.save(data);
            }

            public void VoteDown()
            {
                data.VotedUp.Remove(me);
                if (!data.VotedDown.Contains(me))
                    data.VotedDown.Add(me);
                workshop.save(data);
            }

            // Subscribing starts the download, as Steam does.
            public void Subscribe()
            {
                if (!data.Subscribers.Contains(me))
                    data.Subscribers.Add(me);
                workshop.save(data);
                Download(false);
            }

            public void UnSubscribe()
            {
                data.Subscribers.Remove(me);
                data.Installed.Remove(me);
                workshop.save(data);
            }

            // The files are already local: the download completes on the next Update and raises OnFileDownloaded.
            public bool Download(bool highPriority)
            {
                if (Installed || data.Downloading)
                    return true;
                data.Downloading = true;
                workshop.client.Queue(() =>
                {
                    data.Downloading = false;
                    if (workshop.record(Id) != data)
                        return;
                    data.Installed.Add(me);
                    workshop.save(data);
                    workshop.downloaded(Id);
                });
                return true;
            }

            public Editor Edit()
            {
                return new Editor(workshop) { Id = Id, Title = Title, Description = Description, Visibility = data.Visibility, Tags = new List<string>(data.Tags) };
            }
        }

        public class Query
        {
            private readonly Workshop workshop;

            public int PerPage = 50;
            public int Page = 1;
            public QueryType QueryType;
            public Order Order;
            public UserQueryType UserQueryType;
            public ulong? UserId;
            public string SearchText;

            public bool IsRunning { get;
                private set; }
            public Item[] Items { get;
                private set; }
            public int TotalResults { get;
                private set; }

            internal Query(Workshop workshop)
            {
                this.workshop = workshop;
            }

            // A user query lists that user's published or subscribed items; otherwise all public items.
            public void Run()
            {
                IsRunning = true;
                workshop.client.Queue(() =>
                {
                    IEnumerable<ItemData> found = workshop.all();
                    if (!UserId.HasValue)
                        found = found.Where(d => d.Visibility == Editor.VisibilityType.Public);
                    else if (UserQueryType == UserQueryType.Published)
                        found = found.Where(d => d.OwnerId == UserId.Value);
                    else
                        found = found.Where(d => d.Subscribers.Contains(UserId.Value));
                    if (!string.IsNullOrEmpty(SearchText))
                        found = found.Where(d => (d.Title + " " + d.Description + " " + string.Join(" ", d.Tags)).Contains(SearchText, StringComparison.OrdinalIgnoreCase));
                    // Only RankedByVote ranks by votes here, scored as up votes minus down votes.
                    // Every other order, text search included, falls back to newest first, whereas
                    // Steam ranks a text search by relevance.
                    found = found.OrderByDescending(d => Order == Order.RankedByVote ? d.VotedUp.Count - d.VotedDown.Count : 0).ThenByDescending(d => d.Created);
                    var list = found.ToList();
                    TotalResults = list.Count;
                    Items = list.Skip(Math.Max(0, Page - 1) * PerPage).Take(PerPage).Select(d => new Item(workshop, d)).ToArray();
                    IsRunning = false;
                });
            }
        }

        public class Editor
        {
            public enum VisibilityType
            {
                Public, FriendsOnly, Private
            }

            private readonly Workshop workshop;

            public ulong Id;
            public string Title;
            public string Description;
            public VisibilityType Visibility;
            public List<string> Tags = new List<string>();
            public string Folder;
            public string PreviewImage;

            public bool Publishing { get;
                private set; }
            public string Error { get;
                private set; }
            // The local user has accepted the workshop agreement.
            public bool NeedToAgreeToWorkshopLegal => false;

            internal Editor(Workshop workshop)
            {
                this.workshop = workshop;
            }

            // Copies the folder and the preview into the item's own folder on the next Update.
            public void Publish()
            {
                Publishing = true;
                Error = null;
                workshop.client.Queue(() =>
                {
                    try
                    {
                        publish();
                    }
                    catch (Exception e)
                    {
                        Error = e.Message;
                    }
                    Publishing = false;
                });
            }

            private void publish()
            {
                if (Id == 0)
                    Id = workshop.all().Select(d => d.Id).DefaultIfEmpty(0UL).Max() + 1;
                var data = workshop.record(Id) ?? new ItemData { Id = Id, OwnerId = workshop.client.SteamId, OwnerName = workshop.client.Username, Created = DateTime.Now };
                string itemFolder = workshop.ItemFolder(Id);
                // Paths may come with Windows separators.
                if (Folder != null)
                {
                    string source = Folder.Replace('\\', Path.DirectorySeparatorChar);
                    string files = Path.Combine(itemFolder, "files");
                    if (Directory.Exists(files))
                        Directory.Delete(files, true);
                    foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
                    {
                        string target = Path.Combine(files, Path.GetRelativePath(source, file));
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        File.Copy(file, target);
                    }
                }
                if (PreviewImage != null)
                {
                    data.Preview = "preview" + Path.GetExtension(PreviewImage);
                    Directory.CreateDirectory(itemFolder);
                    File.Copy(PreviewImage.Replace('\\', Path.DirectorySeparatorChar), Path.Combine(itemFolder, data.Preview), true);
                }
                data.Title = Title;
                data.Description = Description;
                data.Visibility = Visibility;
                data.Tags = new List<string>(Tags);
                workshop.save(data);
            }

            public void Delete()
            {
                workshop.delete(Id);
            }
        }
    }
}
