/*
 * Publishes maps and scenarios to the Steam Workshop and lists the items the user has published or
 * subscribed to. Publishing runs as a chain of asynchronous Steam calls. SubmitToWorkshop stores
 * the item in a static field and then either starts an update of an existing item or creates a new
 * one, whose callback fills in and submits the item. A successful submit reloads the user's
 * published items, and the finished query raises createdItemsListUpdated. The callbacks read
 * whichever item was stored last.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Steamworks;

public class WorkshopItemContent
{
    /// <summary>
    /// True for a scenario, which needs a "&lt;title&gt;.aoc" file in contentFolderPath and whose
    /// preview is written from previewImage; false for a map, whose preview is the first .png in
    /// that folder.
    /// </summary>
    public bool isScenario;
    public string contentFolderPath;
    public string itemTitle;
    public string itemDescription;
    public List<string> itemTags;
    public Texture2D previewImage;
}

public static class SteamWorkshop
{
    /// <summary>
    /// Workshop tag names covering the same four themes, once for maps and once for scenarios.
    /// </summary>
    public const string TAG_M_HISTORICAL = "Maps - Historical";
    public const string TAG_M_ALT_HISTORY = "Maps - Alternative History";
    public const string TAG_M_FANTASY = "Maps - Fantasy";
    public const string TAG_M_MODERN = "Maps - Modern Day";
    public const string TAG_S_HISTORICAL = "Scenarios - Historical";
    public const string TAG_S_ALT_HISTORY = "Scenarios - Alternative History";
    public const string TAG_S_FANTASY = "Scenarios - Fantasy";
    public const string TAG_S_MODERN = "Scenarios - Modern Day";

    /// <summary>
    /// Each CallResult is kept in a static field so it stays referenced while its call is pending.
    /// </summary>
    private static CallResult<CreateItemResult_t> itemCreatedResult;
    private static CallResult<SubmitItemUpdateResult_t> itemSubmittedResult;
    private static CallResult<SteamUGCQueryCompleted_t> queryCompletedResult;
    private static UGCUpdateHandle_t itemUpdateHandle;
    /// <summary>
    /// Replaced by a new list on every query result. SubmitToWorkshop's itemIndex indexes into it,
    /// so that index must come from the latest list.
    /// </summary>
    public static List<SteamUGCDetails_t> publishedWorkshopItems = new List<SteamUGCDetails_t>();

    private static WorkshopItemContent itemToSubmit;

    public static event Action<List<SteamUGCDetails_t>> createdItemsListUpdated;

    public static void LoadCreatedItems()
    {
        if (!SteamManager.Initialized) return;
        queryCompletedResult = CallResult<SteamUGCQueryCompleted_t>.Create(OnQueryCompleted);

        // Only the first page of the user's published items is requested, most recently updated
        // first, with long descriptions included.
        UGCQueryHandle_t queryHandle = SteamUGC.CreateQueryUserUGCRequest(
            SteamUser.GetSteamID().GetAccountID(),
            EUserUGCList.k_EUserUGCList_Published,
            EUGCMatchingUGCType.k_EUGCMatchingUGCType_Items,
            EUserUGCListSortOrder.k_EUserUGCListSortOrder_LastUpdatedDesc,
            (AppId_t)2186320,
            (AppId_t)2186320,
            1);
        SteamUGC.SetReturnLongDescription(queryHandle, true);

        SteamAPICall_t apiCall = SteamUGC.SendQueryUGCRequest(queryHandle);
        queryCompletedResult.Set(apiCall);
    }
    private static void OnQueryCompleted(SteamUGCQueryCompleted_t pCallback, bool bIOFailure)
    {
        // A new empty list is created even when the query fails, so listeners then receive an
        // empty list.
        publishedWorkshopItems = new List<SteamUGCDetails_t>();
        if (pCallback.m_eResult == EResult.k_EResultOK) 
        {
            for (uint i = 0; i < pCallback.m_unNumResultsReturned; i++)
            {
                SteamUGC.GetQueryUGCResult(pCallback.m_handle, i, out SteamUGCDetails_t details);
                if (details.m_eResult == EResult.k_EResultOK)
                {
                    publishedWorkshopItems.Add(details);
                }
            }

            // The logged count is every result returned, including entries skipped above for a
            // non-OK result.
            Logger.LogApi($"<b>{pCallback.m_unNumResultsReturned}</b> User created items loaded", Logger.Category.SteamWorkshop);
        }
        // The query handle is released on both success and failure, after all results have been
        // read.
        SteamUGC.ReleaseQueryUGCRequest(pCallback.m_handle);
        createdItemsListUpdated?.Invoke(publishedWorkshopItems);
    }
    /// <summary>
    /// Submits the Item
    /// </summary>
    private static void UpdateWorkshopItem(PublishedFileId_t itemId)
    {
        // Same steps as the creation path in OnCreateItem, but for an existing item id and with an
        // update change note; visibility is set to public on every update.
        ModalAlertPanel.Instance.ShowLoc("ws_submission_start_h", "ws_submission_start_d", false, 3f);
        UnityEvents.SendEvent("workshop_update_started");
        itemUpdateHandle = SteamUGC.StartItemUpdate((AppId_t)2186320, itemId);
        
        SteamUGC.SetItemTitle(itemUpdateHandle, itemToSubmit.itemTitle);
        SteamUGC.SetItemDescription(itemUpdateHandle, itemToSubmit.itemDescription);
        SteamUGC.SetItemContent(itemUpdateHandle, itemToSubmit.contentFolderPath);
        SteamUGC.SetItemTags(itemUpdateHandle, itemToSubmit.itemTags);
        SteamUGC.SetItemVisibility(itemUpdateHandle, ERemoteStoragePublishedFileVisibility.k_ERemoteStoragePublishedFileVisibilityPublic);

        // Scenarios use the Preview.jpg that SubmitToWorkshop wrote just before; maps use the
        // first .png returned for the content folder.
        if (itemToSubmit.isScenario)
        {
            SteamUGC.SetItemPreview(itemUpdateHandle, Path.Combine(itemToSubmit.contentFolderPath, "Preview.jpg"));
        }
        else
        {
            SteamUGC.SetItemPreview(itemUpdateHandle, Directory.GetFiles(itemToSubmit.contentFolderPath, "*.png")[0]);
        }
        SteamAPICall_t handle = SteamUGC.SubmitItemUpdate(itemUpdateHandle, "Workshop item updated! (Game Version: " + Application.version + ")");
        Logger.LogApi("Submit", Logger.Category.SteamWorkshop);

        // The result is handled by OnSubmitItem, which the creation path shares.
        itemSubmittedResult = CallResult<SubmitItemUpdateResult_t>.Create(OnSubmitItem);
        itemSubmittedResult.Set(handle);
    }
    public static void SubmitToWorkshop(WorkshopItemContent item, bool update, int itemIndex)
    {
        // A scenario must already have "<itemTitle>.aoc" in its folder, while maps skip this
        // check; for example, the title Rome needs Rome.aoc.
        if (SteamManager.Initialized && (!item.isScenario || File.Exists(Path.Combine(item.contentFolderPath, $"{item.itemTitle}.aoc"))) )
        {
            if (item.isScenario)
            {
                // The preview texture is saved as a JPG into the content folder, so the later
                // preview step can point Steam at that file.
                byte[] bytes = item.previewImage.EncodeToJPG();
                File.WriteAllBytes(Path.Combine(item.contentFolderPath, "Preview.jpg"), bytes);
            }
            
            // Stored before either call, because the update and creation callbacks read the item
            // from this field.
            itemToSubmit = item;
            if (update)
            {// Update Workshop map/scenario
                UpdateWorkshopItem(publishedWorkshopItems[itemIndex].m_nPublishedFileId);
                return;
            }

            itemCreatedResult = CallResult<CreateItemResult_t>.Create(OnCreateItem);
            // Creating an item only yields a new id; OnCreateItem then sets the content and
            // submits it.
            SteamAPICall_t handle = SteamUGC.CreateItem((AppId_t)2186320, EWorkshopFileType.k_EWorkshopFileTypeCommunity);
            itemCreatedResult.Set(handle);
        }
        else
        {
            ModalAlertPanel.Instance.ShowLoc("ws_creation_fail", "ws_not_right_files", true, 3f);
            Debug.Log("Something went wrong " + SteamManager.Initialized);
        }
    }
    private static void OnCreateItem(CreateItemResult_t pCallback, bool bIOFailure)
    {
        // If the user has not accepted the workshop agreement, the overlay opens its page and no
        // update is started.
        if (pCallback.m_bUserNeedsToAcceptWorkshopLegalAgreement)
        {
            ModalAlertPanel.Instance.ShowLoc("ws_submission_fail_h", "ws_submission_fail_d", true, 3f);
            SteamFriends.ActivateGameOverlayToWebPage("http://steamcommunity.com/sharedfiles/workshoplegalagreement", EActivateGameOverlayToWebPageMode.k_EActivateGameOverlayToWebPageMode_Default);
            return;
        }

        if (pCallback.m_eResult == EResult.k_EResultOK)
        {
            Debug.Log($"Item created with file id {pCallback.m_nPublishedFileId.m_PublishedFileId}");
            UnityEvents.SendEvent("workshop_item_created");
            ModalAlertPanel.Instance.ShowLoc("ws_submission_start_h", "ws_submission_start_d", false, 3f);
            // The new item id from the callback is used to start the content update.
            itemUpdateHandle = SteamUGC.StartItemUpdate((AppId_t)2186320, pCallback.m_nPublishedFileId);
            
            SteamUGC.SetItemTitle(itemUpdateHandle, itemToSubmit.itemTitle);
            SteamUGC.SetItemDescription(itemUpdateHandle, itemToSubmit.itemDescription);
            SteamUGC.SetItemContent(itemUpdateHandle, itemToSubmit.contentFolderPath);
            SteamUGC.SetItemTags(itemUpdateHandle, itemToSubmit.itemTags);
            SteamUGC.SetItemVisibility(itemUpdateHandle, ERemoteStoragePublishedFileVisibility.k_ERemoteStoragePublishedFileVisibilityPublic);

            if (itemToSubmit.isScenario)
            {
                SteamUGC.SetItemPreview(itemUpdateHandle, Path.Combine(itemToSubmit.contentFolderPath, "Preview.jpg"));
            }
            else
            {
                SteamUGC.SetItemPreview(itemUpdateHandle, Directory.GetFiles(itemToSubmit.contentFolderPath, "*.png")[0]);
            }

            SteamAPICall_t handle = SteamUGC.SubmitItemUpdate(itemUpdateHandle, "Workshop item created! (Game Version: " + Application.version + ")");

            itemSubmittedResult = CallResult<SubmitItemUpdateResult_t>.Create(OnSubmitItem);
            itemSubmittedResult.Set(handle);
        }
        else
        {
            Debug.LogError("Item Creation Failed!! " + pCallback.m_eResult.ToString());
            // The result code is passed to the "ws_error" text so the alert can show it.
            ModalAlertPanel.Instance.Show(LocalizationSystem.Localize("ws_creation_fail"), 
                LocalizationSystem.Localize("ws_error", pCallback.m_eResult), true, 3f);
        }
    }
    private static void OnSubmitItem(SubmitItemUpdateResult_t pCallback, bool bIOFailure)
    {
        Debug.Log($"Submit item completed with state {pCallback.m_eResult}");
        if (pCallback.m_eResult == EResult.k_EResultOK)
        {
            ModalAlertPanel.Instance.ShowLoc("ws_published_h", "ws_published_d", false, 4f);
            // Opens the overlay on the published item's community page, then refreshes
            // publishedWorkshopItems.
            SteamFriends.ActivateGameOverlayToWebPage("steam://url/CommunityFilePage/" + pCallback.m_nPublishedFileId, 
                EActivateGameOverlayToWebPageMode.k_EActivateGameOverlayToWebPageMode_Default);
            // Update the created workshop items list
            LoadCreatedItems();
        }
        else
        {
            Debug.LogError("Item Creation Failed!! " + pCallback.m_eResult.ToString());
            ModalAlertPanel.Instance.Show(LocalizationSystem.Localize("ws_submission_fail_h"), 
                LocalizationSystem.Localize("ws_error", pCallback.m_eResult), true, 3f);
        }
    }

    /// <summary>
    /// This function acts as a filter to make sure we don't count 'unfinished' scenario items (those without an aoc file) as existing items.
    /// </summary>
    public static List<string> GetDownloadedItemPaths(bool scenarios)
    {
        List<string> itemPaths = new List<string>();

        if (SteamManager.Initialized)
        {
            uint size = SteamUGC.GetNumSubscribedItems();
            if (size > 0)
            {
                PublishedFileId_t[] items = new PublishedFileId_t[size];
                SteamUGC.GetSubscribedItems(items, size);

                foreach (PublishedFileId_t id in items)
                {
                    // The install folder path is read into a 1024-character buffer; size and
                    // timestamp are discarded.
                    SteamUGC.GetItemInstallInfo(id, out ulong _, out string path, 1024, out uint _);

                    // Items whose folder is missing are logged and skipped, so they are left out
                    // of both lists.
                    if (path == null || !Directory.Exists(path))
                    {// Didnt download properly
                        Debug.LogError("Some workshop items haven't been downloaded properly");
                        continue;
                    }

                    // Returns file paths, not folders: the first .aoc file for scenarios, and for
                    // maps the first .png only in folders without an .aoc, so a folder holding
                    // both counts as a scenario.
                    if (scenarios)
                    {
                        string[] scenarioFile = Directory.GetFiles(path, "*.aoc");
                        if (scenarioFile.Length > 0)
                            itemPaths.Add(scenarioFile[0]);
                    }
                    else
                    {
                        string[] scenarioFile = Directory.GetFiles(path, "*.aoc");
                        if (scenarioFile.Length <= 0)
                        {
                            string[] imageFile = Directory.GetFiles(path, "*.png");
                            if (imageFile.Length > 0)
                                itemPaths.Add(imageFile[0]);
                        }
                    }
                }
            }
        }

        return itemPaths;
    }
    public static GameData LoadWorkshopScenario(string folderPath)
    {
        // Only the first .aoc file found is read.
        string[] scenarioFile = Directory.GetFiles(folderPath, "*.aoc");
        GameData gameData = null;
        if (scenarioFile.Length > 0)
        {
            try
            {
                string dataAsJson = "";
                using (FileStream file = new FileStream(scenarioFile[0], FileMode.Open))
                {
                    using (StreamReader reader = new StreamReader(file))
                    {
                        dataAsJson = reader.ReadToEnd();
                    }
                }

                gameData = JsonUtility.FromJson<GameData>(dataAsJson);
                // After parsing, older data is upgraded, the source is marked as Workshop, and
                // filename becomes the file name without extension; Rome.aoc gives Rome.
                gameData.ApplyDifferencesFromOlderVersions();
                gameData.dataSource = GameData.DataSource.Workshop;
                gameData.filename = Path.GetFileNameWithoutExtension(scenarioFile[0]);
            }
            catch (Exception e)
            {
                Debug.LogError("Error occured when trying to load data from file: " + scenarioFile[0] + "\n" + e);
            }
        }
        // Null when the folder has no .aoc file or when reading or JSON parsing throws; the error
        // is logged.
        return gameData;
    }
}
