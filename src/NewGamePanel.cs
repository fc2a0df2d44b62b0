/*
 * Map list panel. Maps load synchronously into dataCollections; new and edit both fade to scene 2,
 * with new clearing the chosen data first. Delete removes the map's PNG after confirmation.
 * Publish copies the PNG into a fresh workshop delivery folder and submits it with the map tags
 * checked in the showcase.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;


public class NewGamePanel : BaseMenuPanel
{
    protected override void SetupUIComponents()
    {
        dataCollections = DataLoader.Instance.LoadAllMaps();
        CreateRows();
    }

    protected override void CreateNewItem()
    {
        Settings.dataToLoadInGame = null;
        FadeCanvas.Instance.FadeToScene(2);
    }

    protected override void EditItem()
    {
        base.EditItem();
        FadeCanvas.Instance.FadeToScene(2);
    }

    protected override void DeleteItem()
    {
        ModalWindowPanel.Instance.ShowLoc("menu_ng_delete_map_h", "menu_ng_delete_map_d", () =>
        {
            var fullMapPath = Path.Combine(Constants.MAP_PATH, selectedRow.data.GetDataName() + ".png");
            // Only a map whose PNG exists on disk is removed; otherwise the row stays and an error
            // is logged.
            if (File.Exists(fullMapPath))
            {
                File.Delete(fullMapPath);

                var tempRow = selectedRow.gameObject;
                dataCollections.Remove(selectedRow.data);

                // Destroy is deferred to the end of the frame, so the row being deleted still
                // counts here. One or fewer children means the list is about to be empty.
                if (listContent.childCount <= 1)
                {
                    showcase.DisableButtons();
                }

                // Selection moves to a neighbour before the row object is destroyed.
                selectedRow.SelectNeighbour_And_UpdateTheirNeighbours();
                Destroy(tempRow);
                ModalAlertPanel.Instance.ShowLoc("menu_ng_map_deleted_h", "menu_ng_map_deleted_d", true, 2f);
            }
            else
            {
                Debug.LogError("no such map found");
            }
        });
    }

    protected override void PublishToWorkshop()
    {
        // Titles shorter than three characters after trimming, such as "  ab ", are rejected
        // before anything on disk is touched.
        if (showcase.itemTitleInput.text.Trim().Length < 3)
        {
            ModalAlertPanel.Instance.ShowLoc("menu_ws_item_title_short_h", "menu_ws_item_title_short_d", true, 2f);
            return;
        }

        ModalWindowPanel.Instance.ShowLoc("menu_ws_save_item_h", "menu_ws_save_item_d", () =>
        {
            // Both delivery folders are wiped and the folder is rebuilt, so it holds only this
            // map's file.
            if (Directory.Exists(Constants.WORKSHOP_DELIVERY_PATH))
            {
                Directory.Delete(Constants.WORKSHOP_DELIVERY_PATH, true);
            }

            if (Directory.Exists(Constants.WORKSHOP_DELIVERY_PATH_OLD))
            {
                Directory.Delete(Constants.WORKSHOP_DELIVERY_PATH_OLD, true);
            }

            Directory.CreateDirectory(Constants.WORKSHOP_DELIVERY_PATH);
            // The copy is named after the trimmed workshop title without path characters, not the
            // map's own name; overwrite is allowed.
            File.Copy(Path.Combine(Constants.MAP_PATH, selectedRow.data.GetDataName() + ".png"), Path.Combine(Constants.WORKSHOP_DELIVERY_PATH, string.Concat(showcase.itemTitleInput.text.Trim().Split(Constants.PATH_CHARS.ToCharArray())) + ".png"),
                true);

            // A visible created-items dropdown means an existing workshop item is being updated,
            // and its value picks which one.
            var updatingCurrentItem = showcase.createdItemsDropdown.gameObject.activeInHierarchy;

            var workshop = new WorkshopItemContent();
            workshop.contentFolderPath = Constants.WORKSHOP_DELIVERY_PATH;
            workshop.itemTitle = showcase.itemTitleInput.text;
            workshop.itemDescription = showcase.itemDescriptionInput.text;

            if (!updatingCurrentItem)
            {
                // Size text goes only into new items. For example, a 400x300 map adds 400, 300 and
                // 120000.
                workshop.itemDescription += string.Format(Constants.WORKSHOPITEM_SIZE_TEXT,
                    selectedRow.data.mapTexture.width, selectedRow.data.mapTexture.height,
                    (selectedRow.data.mapTexture.width * selectedRow.data.mapTexture.height));
            }

            workshop.isScenario = false;
            workshop.itemTags = GetTags();
            SteamWorkshop.SubmitToWorkshop(workshop, updatingCurrentItem, showcase.createdItemsDropdown.value);
            showcase.SetWorkshopPageOn(false);
        });
    }

    protected override void ApplyTags(string tagsList)
    {
        // Each comma-separated piece must match a tag exactly; spaces around pieces are not
        // trimmed.
        var tags = tagsList.Split(",");

        showcase.historicalTag.isOn = tags.Contains(SteamWorkshop.TAG_M_HISTORICAL);
        showcase.altHistoryTag.isOn = tags.Contains(SteamWorkshop.TAG_M_ALT_HISTORY);
        showcase.fantasyTag.isOn = tags.Contains(SteamWorkshop.TAG_M_FANTASY);
        showcase.modernDayTag.isOn = tags.Contains(SteamWorkshop.TAG_M_MODERN);
    }

    /// <summary>
    /// Adds one map tag for each checked showcase tag, always in the same order.
    /// </summary>
    private System.Collections.Generic.List<string> GetTags()
    {
        var tags = new System.Collections.Generic.List<string>();

        if (showcase.historicalTag.isOn)
            tags.Add(SteamWorkshop.TAG_M_HISTORICAL);

        if (showcase.altHistoryTag.isOn)
            tags.Add(SteamWorkshop.TAG_M_ALT_HISTORY);

        if (showcase.fantasyTag.isOn)
            tags.Add(SteamWorkshop.TAG_M_FANTASY);

        if (showcase.modernDayTag.isOn)
            tags.Add(SteamWorkshop.TAG_M_MODERN);

        return tags;
    }
}
