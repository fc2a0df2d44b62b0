// Stand-in for Steamworks.NET (not its code): a local Steam client kept in a folder, env STEAM_STANDIN_PATH or <persistentDataPath>/SteamStandIn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Steamworks
{
    public enum EResult { k_EResultOK = 1 }
    public enum EWorkshopFileType { k_EWorkshopFileTypeCommunity = 0 }
    public enum ERemoteStoragePublishedFileVisibility { k_ERemoteStoragePublishedFileVisibilityPublic = 0, k_ERemoteStoragePublishedFileVisibilityPrivate = 2 }
    public enum EUGCMatchingUGCType { k_EUGCMatchingUGCType_Items = 0 }
    public enum EUserUGCList { k_EUserUGCList_Published = 0 }
    public enum EUserUGCListSortOrder { k_EUserUGCListSortOrder_LastUpdatedDesc = 3 }
    public enum EActivateGameOverlayToWebPageMode { k_EActivateGameOverlayToWebPageMode_Default = 0 }

    public struct AppId_t
    {
        /// <summary>
        /// The cast drops the number, so every AppId_t is the same default value, while the real
        /// struct keeps it in m_AppId.
        /// </summary>
        public static explicit operator AppId_t(uint value) => new AppId_t();
    }

    public struct AccountID_t
    {
    }

    public struct CSteamID
    {
        /// <summary>
        /// This always gives the default AccountID_t, while the real method takes the account ID
        /// from the low 32 bits of the Steam ID.
        /// </summary>
        public AccountID_t GetAccountID() => new AccountID_t();
    }

    public struct PublishedFileId_t
    {
        public ulong m_PublishedFileId;
        public PublishedFileId_t(ulong value) { m_PublishedFileId = value; }
        public override string ToString() => m_PublishedFileId.ToString();
    }

    public struct UGCUpdateHandle_t
    {
        public ulong m_UGCUpdateHandle;
        public UGCUpdateHandle_t(ulong value) { m_UGCUpdateHandle = value; }
    }

    public struct UGCQueryHandle_t
    {
        public ulong m_UGCQueryHandle;
        public UGCQueryHandle_t(ulong value) { m_UGCQueryHandle = value; }
    }

    public struct SteamAPICall_t
    {
        public ulong m_SteamAPICall;
        public SteamAPICall_t(ulong value) { m_SteamAPICall = value; }
    }

    public struct CreateItemResult_t
    {
        public EResult m_eResult;
        public PublishedFileId_t m_nPublishedFileId;
        public bool m_bUserNeedsToAcceptWorkshopLegalAgreement;
    }

    public struct SubmitItemUpdateResult_t
    {
        public EResult m_eResult;
        public PublishedFileId_t m_nPublishedFileId;
    }

    public struct SteamUGCQueryCompleted_t
    {
        public UGCQueryHandle_t m_handle;
        public EResult m_eResult;
        public uint m_unNumResultsReturned;
    }

    public struct SteamUGCDetails_t
    {
        public PublishedFileId_t m_nPublishedFileId;
        public EResult m_eResult;
        public string m_rgchTitle;
        public string m_rgchDescription;
        public string m_rgchTags;
    }

    public struct UserStatsReceived_t
    {
        public EResult m_eResult;
    }

    public struct UserStatsStored_t
    {
        public EResult m_eResult;
    }

    public static class SteamAPI
    {
        static string root;
        static ulong lastCall;
        static readonly List<(ulong call, object result)> results = new List<(ulong, object)>();
        static readonly List<object> posted = new List<object>();
        internal static readonly Dictionary<ulong, Action<object>> callResults = new Dictionary<ulong, Action<object>>();
        internal static readonly List<(Type type, Action<object> handler)> callbacks = new List<(Type, Action<object>)>();

        internal static string Root => root ??= Directory.CreateDirectory(Environment.GetEnvironmentVariable("STEAM_STANDIN_PATH")
            ?? Path.Combine(Application.persistentDataPath, "SteamStandIn")).FullName;

        /// <summary>
        /// This always returns true and needs no running Steam client, while the real Init returns
        /// false when Steam is not running.
        /// </summary>
        public static bool Init()
        {
            Console.WriteLine("[Steam] stand-in client at " + Root);
            return true;
        }

        public static void Shutdown()
        {
            Console.WriteLine("[Steam] shut down");
        }

        // Call results and callbacks are answered here, never inside the call that caused them.
        public static void RunCallbacks()
        {
            foreach (object posting in posted.ToArray())
            {
                posted.Remove(posting);
                foreach ((Type type, Action<object> handler) in callbacks.ToArray())
                {
                    if (type == posting.GetType()) handler(posting);
                }
            }
            foreach ((ulong call, object result) entry in results.ToArray())
            {
                if (callResults.Remove(entry.call, out Action<object> handler))
                {
                    results.Remove(entry);
                    handler(entry.result);
                }
            }
        }

        internal static SteamAPICall_t Call(object result)
        {
            results.Add((++lastCall, result));
            return new SteamAPICall_t(lastCall);
        }

        internal static void Post(object callback)
        {
            posted.Add(callback);
        }
    }

    public sealed class CallResult<T>
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);
        APIDispatchDelegate func;
        ulong call;

        public static CallResult<T> Create(APIDispatchDelegate func)
        {
            return new CallResult<T> { func = func };
        }

        public void Set(SteamAPICall_t hAPICall)
        {
            SteamAPI.callResults.Remove(call);
            call = hAPICall.m_SteamAPICall;
            // The handler always gets bIOFailure false, while Steam passes true when the call
            // failed.
            SteamAPI.callResults[call] = result => func((T)result, false);
        }
    }

    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        public static Callback<T> Create(DispatchDelegate func)
        {
            // The handler stays registered for good, because the returned object has no Unregister
            // as the real Callback<T> has.
            SteamAPI.callbacks.Add((typeof(T), result => func((T)result)));
            return new Callback<T>();
        }
    }

    public static class SteamUser
    {
        /// <summary>
        /// This is always the default CSteamID, not the logged-in user's ID.
        /// </summary>
        public static CSteamID GetSteamID() => new CSteamID();
    }

    public static class SteamFriends
    {
        /// <summary>
        /// This only prints and always reports success, while Steam returns false for keys or
        /// values over its length limits.
        /// </summary>
        public static bool SetRichPresence(string pchKey, string pchValue)
        {
            Console.WriteLine($"[Steam] rich presence {pchKey}={pchValue}");
            return true;
        }

        public static void ActivateGameOverlayToWebPage(string pchURL, EActivateGameOverlayToWebPageMode eMode)
        {
            Console.WriteLine("[Steam] overlay opens " + pchURL);
        }
    }

    // Stats live in <standin>/stats.json; as in Steam they can be read and set only once requested.
    public static class SteamUserStats
    {
        static Dictionary<string, int> stats;
        static string FilePath => Path.Combine(SteamAPI.Root, "stats.json");

        public static bool RequestCurrentStats()
        {
            stats = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, int>>(File.ReadAllText(FilePath)) : new Dictionary<string, int>();
            SteamAPI.Post(new UserStatsReceived_t { m_eResult = EResult.k_EResultOK });
            return true;
        }

        /// <summary>
        /// A name that was never set reads 0 and returns true, and SetStat accepts any name, while
        /// Steam returns false for a stat not defined for the app.
        /// </summary>
        public static bool GetStat(string pchName, out int pData)
        {
            pData = 0;
            if (stats == null) return false;
            stats.TryGetValue(pchName, out pData);
            return true;
        }

        public static bool SetStat(string pchName, int nData)
        {
            if (stats == null) return false;
            stats[pchName] = nData;
            Console.WriteLine($"[Steam] stat {pchName}={nData}");
            return true;
        }

        public static bool StoreStats()
        {
            if (stats == null) return false;
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(stats, Formatting.Indented));
            SteamAPI.Post(new UserStatsStored_t { m_eResult = EResult.k_EResultOK });
            return true;
        }
    }

    // Workshop: the player's items are <standin>/items/<id>/ (item.json, content/, preview.<ext>);
    // subscribed items are the folders <standin>/subscribed/<id>/, each its own install folder.
    public static class SteamUGC
    {
        const int ResultsPerPage = 50;

        class Item
        {
            public ulong id;
            public string title = "", description = "", preview;
            public List<string> tags = new List<string>();
            public ERemoteStoragePublishedFileVisibility visibility = ERemoteStoragePublishedFileVisibility.k_ERemoteStoragePublishedFileVisibilityPrivate;
            public DateTime updated;
        }

        class Update
        {
            public ulong id;
            public string title, description, content, preview;
            public List<string> tags;
            public ERemoteStoragePublishedFileVisibility? visibility;
        }

        class Query
        {
            public uint page;
            public List<SteamUGCDetails_t> results;
        }

        static ulong lastHandle;
        static readonly Dictionary<ulong, Update> updates = new Dictionary<ulong, Update>();
        static readonly Dictionary<ulong, Query> queries = new Dictionary<ulong, Query>();

        static string ItemsDir => Directory.CreateDirectory(Path.Combine(SteamAPI.Root, "items")).FullName;
        static string SubscribedDir => Directory.CreateDirectory(Path.Combine(SteamAPI.Root, "subscribed")).FullName;

        static IEnumerable<ulong> Ids(string folder)
        {
            return Directory.GetDirectories(folder).Select(Path.GetFileName)
                .Where(name => ulong.TryParse(name, out _)).Select(ulong.Parse).OrderBy(id => id);
        }

        static string ItemFile(ulong id) => Path.Combine(ItemsDir, id.ToString(), "item.json");
        static Item Read(ulong id) => JsonConvert.DeserializeObject<Item>(File.ReadAllText(ItemFile(id)));
        static void Write(Item item) => File.WriteAllText(ItemFile(item.id), JsonConvert.SerializeObject(item, Formatting.Indented));

        public static SteamAPICall_t CreateItem(AppId_t nConsumerAppId, EWorkshopFileType eFileType)
        {
            ulong id = Ids(ItemsDir).Concat(Ids(SubscribedDir)).DefaultIfEmpty(0UL).Max() + 1;
            Directory.CreateDirectory(Path.Combine(ItemsDir, id.ToString()));
            Write(new Item { id = id, updated = DateTime.UtcNow });
            Console.WriteLine($"[Steam] workshop item {id} created");
            // m_bUserNeedsToAcceptWorkshopLegalAgreement is always false, and the app id and file
            // type are not read.
            return SteamAPI.Call(new CreateItemResult_t { m_eResult = EResult.k_EResultOK, m_nPublishedFileId = new PublishedFileId_t(id) });
        }

        public static UGCUpdateHandle_t StartItemUpdate(AppId_t nConsumerAppId, PublishedFileId_t nPublishedFileID)
        {
            updates[++lastHandle] = new Update { id = nPublishedFileID.m_PublishedFileId };
            return new UGCUpdateHandle_t(lastHandle);
        }

        public static bool SetItemTitle(UGCUpdateHandle_t handle, string pchTitle)
        {
            // An unknown handle throws KeyNotFoundException here and in the other SetItem methods,
            // while Steam returns false.
            updates[handle.m_UGCUpdateHandle].title = pchTitle;
            return true;
        }

        public static bool SetItemDescription(UGCUpdateHandle_t handle, string pchDescription)
        {
            updates[handle.m_UGCUpdateHandle].description = pchDescription;
            return true;
        }

        public static bool SetItemContent(UGCUpdateHandle_t handle, string pszContentFolder)
        {
            updates[handle.m_UGCUpdateHandle].content = pszContentFolder;
            return true;
        }

        public static bool SetItemTags(UGCUpdateHandle_t updateHandle, IList<string> pTags)
        {
            updates[updateHandle.m_UGCUpdateHandle].tags = pTags.ToList();
            return true;
        }

        public static bool SetItemVisibility(UGCUpdateHandle_t handle, ERemoteStoragePublishedFileVisibility eVisibility)
        {
            updates[handle.m_UGCUpdateHandle].visibility = eVisibility;
            return true;
        }

        public static bool SetItemPreview(UGCUpdateHandle_t handle, string pszPreviewFile)
        {
            updates[handle.m_UGCUpdateHandle].preview = pszPreviewFile;
            return true;
        }

        // The upload: what was set on the handle is written into the item's folder.
        public static SteamAPICall_t SubmitItemUpdate(UGCUpdateHandle_t handle, string pchChangeNote)
        {
            // The change note is ignored, and the files are copied before this returns instead of
            // being uploaded in the background; the result still arrives only through
            // RunCallbacks.
            updates.Remove(handle.m_UGCUpdateHandle, out Update update);
            Item item = Read(update.id);
            string folder = Path.GetDirectoryName(ItemFile(item.id));
            item.title = update.title ?? item.title;
            item.description = update.description ?? item.description;
            item.tags = update.tags ?? item.tags;
            item.visibility = update.visibility ?? item.visibility;
            if (update.content != null)
            {
                string content = Path.Combine(folder, "content");
                if (Directory.Exists(content)) Directory.Delete(content, true);
                foreach (string file in Directory.GetFiles(update.content, "*", SearchOption.AllDirectories))
                {
                    string target = Path.Combine(content, Path.GetRelativePath(update.content, file));
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(file, target);
                }
            }
            if (update.preview != null)
            {
                if (item.preview != null) File.Delete(Path.Combine(folder, item.preview));
                item.preview = "preview" + Path.GetExtension(update.preview);
                File.Copy(update.preview, Path.Combine(folder, item.preview), true);
            }
            item.updated = DateTime.UtcNow;
            Write(item);
            Console.WriteLine($"[Steam] workshop item {item.id} submitted: {item.title}");
            return SteamAPI.Call(new SubmitItemUpdateResult_t { m_eResult = EResult.k_EResultOK, m_nPublishedFileId = new PublishedFileId_t(item.id) });
        }

        // The stand-in has one user, so the published list is every item under items/, newest update first.
        public static UGCQueryHandle_t CreateQueryUserUGCRequest(AccountID_t unAccountID, EUserUGCList eListType, EUGCMatchingUGCType eMatchingUGCType,
            EUserUGCListSortOrder eSortOrder, AppId_t nCreatorAppID, AppId_t nConsumerAppID, uint unPage)
        {
            queries[++lastHandle] = new Query { page = unPage };
            return new UGCQueryHandle_t(lastHandle);
        }

        // Descriptions always come whole: the game asks for long ones.
        public static bool SetReturnLongDescription(UGCQueryHandle_t handle, bool bReturnLongDescription) => true;

        public static SteamAPICall_t SendQueryUGCRequest(UGCQueryHandle_t handle)
        {
            Query query = queries[handle.m_UGCQueryHandle];
            List<Item> items = Ids(ItemsDir).Where(id => File.Exists(ItemFile(id))).Select(Read)
                .OrderByDescending(item => item.updated).ThenByDescending(item => item.id).ToList();
            query.results = items.Skip((int)(query.page - 1) * ResultsPerPage).Take(ResultsPerPage).Select(item => new SteamUGCDetails_t
            {
                m_nPublishedFileId = new PublishedFileId_t(item.id),
                m_eResult = EResult.k_EResultOK,
                m_rgchTitle = item.title,
                m_rgchDescription = item.description,
                m_rgchTags = string.Join(",", item.tags)
            }).ToList();
            return SteamAPI.Call(new SteamUGCQueryCompleted_t
            {
                m_handle = handle,
                m_eResult = EResult.k_EResultOK,
                m_unNumResultsReturned = (uint)query.results.Count
            });
        }

        public static bool GetQueryUGCResult(UGCQueryHandle_t handle, uint index, out SteamUGCDetails_t pDetails)
        {
            List<SteamUGCDetails_t> results = queries[handle.m_UGCQueryHandle].results;
            pDetails = index < results.Count ? results[(int)index] : default;
            return index < results.Count;
        }

        public static bool ReleaseQueryUGCRequest(UGCQueryHandle_t handle) => queries.Remove(handle.m_UGCQueryHandle);

        public static uint GetNumSubscribedItems()
        {
            return (uint)Ids(SubscribedDir).Count();
        }

        public static uint GetSubscribedItems(PublishedFileId_t[] pvecPublishedFileID, uint cMaxEntries)
        {
            ulong[] ids = Ids(SubscribedDir).Take((int)cMaxEntries).ToArray();
            for (int i = 0; i < ids.Length; i++) pvecPublishedFileID[i] = new PublishedFileId_t(ids[i]);
            return (uint)ids.Length;
        }

        /// <summary>
        /// cchFolderSize is ignored, so the path comes back whole, while Steam cuts it to that many
        /// characters; punTimeStamp is the folder's last write time.
        /// </summary>
        public static bool GetItemInstallInfo(PublishedFileId_t nPublishedFileID, out ulong punSizeOnDisk, out string pchFolder, uint cchFolderSize, out uint punTimeStamp)
        {
            DirectoryInfo dir = new DirectoryInfo(Path.Combine(SubscribedDir, nPublishedFileID.ToString()));
            punSizeOnDisk = dir.Exists ? (ulong)dir.GetFiles("*", SearchOption.AllDirectories).Sum(file => file.Length) : 0;
            pchFolder = dir.Exists ? dir.FullName : null;
            punTimeStamp = dir.Exists ? (uint)new DateTimeOffset(dir.LastWriteTimeUtc).ToUnixTimeSeconds() : 0;
            return dir.Exists;
        }
    }
}
