/*
 * Scenario list panel. Scenarios load through DataLoader, which reports back through the
 * onScenariosLoaded event before the rows are built. Editing fades to scene 1 in scenario-edit
 * mode, and creating a scenario only switches to the new-game toggle. Delete goes through
 * DataPersistenceManager, and publish copies the .aoc file into a fresh workshop delivery folder
 * with a generated preview image. Access to the scenarios tab follows the full-version state,
 * which the panel listens for while enabled.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class ScenariosPanel : BaseMenuPanel
{
    #region Serialized Fields

    [SerializeField] [Space] private Toggle newGameMainTgl;

    [SerializeField] private Toggle scenariosMainTgl;

    #endregion

    private void OnEnable()
    {
        ActionService.fullVersionStateChange += UpdateSelfToggle;
    }

    private void OnDisable()
    {
        // The load subscription is also dropped here, so a load finishing after the panel is
        // disabled builds no rows.
        ActionService.fullVersionStateChange -= UpdateSelfToggle;
        DataLoader.onScenariosLoaded -= OnScenariosLoaded;
    }

    private void UpdateSelfToggle(bool hasAccess)
    {
        // After a state change, the tab can be used only with full access and at least one
        // scenario loaded.
        scenariosMainTgl.interactable = (hasAccess) && (dataCollections.Count > 0);
    }

    protected override void SetupUIComponents()
    {
        headerText.SetKey("menu_sc_list_h");
        createNewMapButton.GetComponentInChildren<TextLocalizer>().SetKey("menu_sc_create_new");

        // Subscribing before the load call catches the result even if the loader reports at once.
        DataLoader.onScenariosLoaded += OnScenariosLoaded;
        DataLoader.Instance.LoadAllScenarios();
    }

    void OnScenariosLoaded(List<DataCollection> list)
    {
        dataCollections = list;
        // Unlike UpdateSelfToggle, this first setting checks only the full version, not whether
        // any scenarios loaded.
        scenariosMainTgl.interactable = Settings.fullVersion;
        // The loading indicator tween stops once the data arrives.
        loadingBall.Kill();
        CreateRows();
    }

    protected override void CreateNewItem()
    {
        // No scene change here; turning on newGameMainTgl hands over to the map list.
        newGameMainTgl.isOn = true;
    }

    protected override void EditItem()
    {
        base.EditItem();
        Settings.initState = Settings.InitState.EditScenario;
        FadeCanvas.Instance.FadeToScene(1);
    }

    protected override void DeleteItem()
    {
        // The confirmation shows the scenario's file name quoted on its own line.
        ModalWindowPanel.Instance.Show(
            LocalizationSystem.Localize("menu_sc_delete_scenario_h"),
            LocalizationSystem.Localize("menu_sc_delete_scenario_d") + "\n'" + selectedRow.data.gameData.filename + "'",
            () =>
            {
                // Unlike map deletion, there is no file-existence check, so the row is always
                // removed after this call.
                DataPersistenceManager.Instance.DeleteProfileData(selectedRow.data.gameData, true);
                var tempRow = selectedRow.gameObject;
                dataCollections.Remove(selectedRow.data);

                // Same deferred-Destroy count as in map deletion: one child left means this was
                // the last row.
                if (listContent.childCount <= 1)
                {
                    showcase.DisableButtons();
                }

                selectedRow.SelectNeighbour_And_UpdateTheirNeighbours();
                Destroy(tempRow);
            });
    }

    protected override void PublishToWorkshop()
    {
        if (showcase.itemTitleInput.text.Trim().Length < 3)
        {
            ModalAlertPanel.Instance.ShowLoc("menu_ws_item_title_short_h", "menu_ws_item_title_short_d", true, 2f);
            return;
        }

        ModalWindowPanel.Instance.ShowLoc("menu_ws_save_item_h", "menu_ws_save_item_d", () =>
        {
            if (Directory.Exists(Constants.WORKSHOP_DELIVERY_PATH))
            {
                Directory.Delete(Constants.WORKSHOP_DELIVERY_PATH, true);
            }

            if (Directory.Exists(Constants.WORKSHOP_DELIVERY_PATH_OLD))
            {
                Directory.Delete(Constants.WORKSHOP_DELIVERY_PATH_OLD, true);
            }

            Directory.CreateDirectory(Constants.WORKSHOP_DELIVERY_PATH);
            // Scenario files live under SCENARIO_PATH with the ".aoc" extension; the copy takes
            // the trimmed workshop title without path characters as its name.
            File.Copy(Path.Combine(Constants.SCENARIO_PATH, selectedRow.data.gameData.filename + ".aoc"), Path.Combine(Constants.WORKSHOP_DELIVERY_PATH, string.Concat(showcase.itemTitleInput.text.Trim().Split(Constants.PATH_CHARS.ToCharArray())) + ".aoc"), true);

            var updatingCurrentItem = showcase.createdItemsDropdown.gameObject.activeInHierarchy;

            var workshop = new WorkshopItemContent();
            workshop.contentFolderPath = Constants.WORKSHOP_DELIVERY_PATH;
            workshop.itemTitle = showcase.itemTitleInput.text;
            workshop.itemDescription = showcase.itemDescriptionInput.text;

            if (!updatingCurrentItem)
            {
                // New items get the size text plus the nation count. For example, a 400x300
                // scenario with 5 nations adds 400, 300, 120000 and 5.
                workshop.itemDescription +=
                    string.Format(Constants.WORKSHOPITEM_SIZE_TEXT, selectedRow.data.gameData.width, selectedRow.data.gameData.height, selectedRow.data.gameData.width * selectedRow.data.gameData.height)
                    + string.Format(Constants.WORKSHOPITEM_SCENARIO_TEXT, selectedRow.data.gameData.nations.Count);
            }

            // The preview texture is built from the scenario data, and CreatePreviewTexture's
            // second output is discarded.
            workshop.previewImage = MapUtils.CreatePreviewTexture(selectedRow.data.gameData, out _);
            workshop.isScenario = true;
            workshop.itemTags = GetTags();
            SteamWorkshop.SubmitToWorkshop(workshop, updatingCurrentItem, showcase.createdItemsDropdown.value);
            showcase.SetWorkshopPageOn(false);
        });
    }

    /// <summary>
    /// Scenario tags use the TAG_S_ constants, kept apart from the map list's TAG_M_ set, and
    /// ApplyTags reads back the same constants.
    /// </summary>
    private List<string> GetTags()
    {
        var tags = new List<string>();

        if(showcase.historicalTag.isOn)
            tags.Add(SteamWorkshop.TAG_S_HISTORICAL);

        if(showcase.altHistoryTag.isOn)
            tags.Add(SteamWorkshop.TAG_S_ALT_HISTORY);

        if(showcase.fantasyTag.isOn)
            tags.Add(SteamWorkshop.TAG_S_FANTASY);

        if(showcase.modernDayTag.isOn)
            tags.Add(SteamWorkshop.TAG_S_MODERN);

        return tags;
    }

    protected override void ApplyTags(string tagsList)
    {
        var tags = tagsList.Split(",");

        showcase.historicalTag.isOn = tags.Contains(SteamWorkshop.TAG_S_HISTORICAL);
        showcase.altHistoryTag.isOn = tags.Contains(SteamWorkshop.TAG_S_ALT_HISTORY);
        showcase.fantasyTag.isOn = tags.Contains(SteamWorkshop.TAG_S_FANTASY);
        showcase.modernDayTag.isOn = tags.Contains(SteamWorkshop.TAG_S_MODERN);
    }
}
