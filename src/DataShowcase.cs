/*
 * Shows the selected item's preview, name and stats, and switches between the normal showcase page
 * and the Workshop pages. BaseMenuPanel wires play, edit, delete, publish and the dropdown in its
 * Start, while this class wires its own Workshop buttons in OnEnable and clears them in OnDisable.
 * UpdateViewWithGameData runs on each row selection: it builds a sprite, fills the texts, shows
 * buttons by data type and source, and resets to the normal page in new-item mode. The
 * created-items dropdown is rebuilt whenever SteamWorkshop raises createdItemsListUpdated. The
 * Workshop page opens only once the rules are accepted, and that choice is kept in PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Linq;
using Steamworks;

public class DataShowcase : MonoBehaviour
{
    [Header("Showcase")]
    [SerializeField] private GameObject showcasePage;

    [Space]
    [SerializeField] public Image previewImage;
    [SerializeField] public TextMeshProUGUI showcaseName;
    [SerializeField] public TextMeshProUGUI showcaseInfo;

    [SerializeField] public Button playButton;
    [SerializeField] public Button editButton;
    [SerializeField] public Button deleteButton;
    [SerializeField] public Button openWorkshopPageButton;


    [Header("Workshop")]
    //Workshop
    [SerializeField] private GameObject workshopShowcasePage;
    [SerializeField] private GameObject workshopPublishPage;

    [Space]
    [SerializeField] public Sprite workshopLogo;
    [SerializeField] public Image workshopPreview;
    [SerializeField] public TextMeshProUGUI workshopShowcaseName;
    [SerializeField] public TextMeshProUGUI workshopShowcaseInfo;

    [Space]
    [SerializeField] public RectTransform workshopSettingsHeaderRect;
    [SerializeField] public TextLocalizer workshopSettingsHeaderText;
    [SerializeField] public Button updateButton;
    [SerializeField] public Button cancelUpdateButton;
    [SerializeField] public TMP_Dropdown createdItemsDropdown;

    [Space]
    [SerializeField] public TMP_InputField itemTitleInput;
    [SerializeField] public TMP_InputField itemDescriptionInput;
    [SerializeField] public Toggle historicalTag;
    [SerializeField] public Toggle altHistoryTag;
    [SerializeField] public Toggle fantasyTag;
    [SerializeField] public Toggle modernDayTag;
    [SerializeField] public Button publishButton;
    [SerializeField] public Button rulesButton;
    [SerializeField] public Button cancelButton;

    private void OnEnable()
    {
        // Listeners are added on every enable and removed on disable, so each handler runs once.
        openWorkshopPageButton.onClick.AddListener(OpenWorkshopView);
        rulesButton.onClick.AddListener(ShowRules);
        cancelButton.onClick.AddListener(() => { SetWorkshopPageOn(false); });
        updateButton.onClick.AddListener(() => { UpdateToggle(true); });
        cancelUpdateButton.onClick.AddListener(() => { UpdateToggle(false); });
        // The publish form starts in new-item mode, so the dropdown and the cancel-update button
        // start hidden.
        createdItemsDropdown.gameObject.SetActive(false);
        cancelUpdateButton.gameObject.SetActive(false);

        SteamWorkshop.createdItemsListUpdated += BuildCreatedItemsListOptions;
    }

    private void OnDisable()
    {
        SteamWorkshop.createdItemsListUpdated -= BuildCreatedItemsListOptions;
        // Only the buttons wired in OnEnable are cleared; play, edit, delete and publish keep the
        // listeners BaseMenuPanel adds once in Start.
        openWorkshopPageButton.onClick.RemoveAllListeners();
        rulesButton.onClick.RemoveAllListeners();
        cancelButton.onClick.RemoveAllListeners();
        updateButton.onClick.RemoveAllListeners();
        cancelUpdateButton.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// Switches the publish form between publishing a new item and updating an already published
    /// one.
    /// </summary>
    private void UpdateToggle(bool isUpdating)
    {
        if (isUpdating)
        {
            workshopSettingsHeaderText.SetKey("menu_ws_update_item");

            //kind of hacky way to force the dropdown's title to up to update

            int storedValue = createdItemsDropdown.value;
            // When the value does change, onValueChanged fires, and BaseMenuPanel routes it to
            // OnItemSelectionChanged, which copies the item's title, description and tags into the
            // form.
            createdItemsDropdown.value = -1;
            createdItemsDropdown.value = storedValue;
        }
        else
        {
            workshopSettingsHeaderText.SetKey("menu_ws_new_item");
        }

        cancelUpdateButton.gameObject.SetActive(isUpdating);
        createdItemsDropdown.gameObject.SetActive(isUpdating);
        // The update button shows only outside update mode and only when at least one published
        // item exists.
        updateButton.gameObject.SetActive(!isUpdating && SteamWorkshop.publishedWorkshopItems.Count > 0);
    }

    /// <summary>
    /// Options come from SteamWorkshop.publishedWorkshopItems in list order, so option index equals
    /// list index; the form is reset to new-item mode first.
    /// </summary>
    private void BuildCreatedItemsListOptions(List<SteamUGCDetails_t> detailsList)
    {
        createdItemsDropdown.ClearOptions();
        UpdateToggle(false);

        if (SteamWorkshop.publishedWorkshopItems.Count == 0)
        {
            // The header rect's height depends on whether published items exist: 23 with none, 11
            // otherwise, when the update button is also shown.
            workshopSettingsHeaderRect.sizeDelta = new Vector2(workshopSettingsHeaderRect.sizeDelta.x, 23);
        }
        else
        {
            workshopSettingsHeaderRect.sizeDelta = new Vector2(workshopSettingsHeaderRect.sizeDelta.x, 11);
            updateButton.gameObject.SetActive(true);
            createdItemsDropdown.AddOptions(SteamWorkshop.publishedWorkshopItems.Select(item => item.m_rgchTitle).ToList());
        }
    }

    /// <summary>
    /// Called from BaseMenuPanel.DisplayRow each time a row is turned on.
    /// </summary>
    public void UpdateViewWithGameData(DataCollection dataCollection)
    {
        Texture2D image;
        string name;
        Sprite sprite;

        // Maps carry a ready texture and a mapName; saves and scenarios get a preview rendered
        // from their gameData by MapUtils.
        if (dataCollection.dataType == DataCollection.DataType.Map)
        {
            image = dataCollection.mapTexture;
            // Premade names are passed through LocalizationSystem as keys, while custom and
            // workshop names are shown as stored.
            name = dataCollection.dataSource == GameData.DataSource.Premade ? LocalizationSystem.Localize(dataCollection.mapName) : dataCollection.mapName;

            // One name fills the showcase, the Workshop view and the title input, so the publish
            // title defaults to the item's name.
            showcaseName.text = workshopShowcaseName.text = itemTitleInput.text = name;
        }
        else
        {
            image = MapUtils.CreatePreviewTexture(dataCollection.gameData, out _);

            name = dataCollection.dataSource == GameData.DataSource.Premade ? LocalizationSystem.Localize(dataCollection.gameData.filename) : dataCollection.gameData.filename;
            showcaseName.text = workshopShowcaseName.text = itemTitleInput.text = name;
        }

        // Point filtering keeps the pixel-based preview sharp when scaled.
        image.filterMode = FilterMode.Point;
        // The sprite covers the whole texture with a centred pivot.
        sprite = Sprite.Create(image, new Rect(Vector2.zero, new Vector2(image.width, image.height)), Vector2.one * 0.5f);

        previewImage.sprite = sprite;
        previewImage.preserveAspect = true;
       
        workshopPreview.sprite = sprite;
        workshopPreview.preserveAspect = true;

        showcaseInfo.text = workshopShowcaseInfo.text = GetInfo(dataCollection);
        itemDescriptionInput.text = "";

        // Turns the buttons back on in case DisableButtons turned them off.
        playButton.interactable = deleteButton.interactable = editButton.interactable = openWorkshopPageButton.interactable = true;

        // Delete is shown only for custom data, Edit for anything but saves, and the Workshop
        // button only for custom maps and scenarios.
        deleteButton.gameObject.SetActive(dataCollection.dataSource == GameData.DataSource.Custom);
        editButton.gameObject.SetActive(dataCollection.dataType != DataCollection.DataType.Save);
        openWorkshopPageButton.gameObject.SetActive(dataCollection.dataType != DataCollection.DataType.Save && dataCollection.dataSource == GameData.DataSource.Custom);

        // Every new selection returns to the normal page in new-item mode.
        SetWorkshopPageOn(false);
        UpdateToggle(false);
    }

    /// <summary>
    /// Builds the info text: a type and source label line, then the size. Maps take their size from
    /// the texture. Others add nation count, city count and date, plus a version line when not
    /// premade. Saves match no label branch, so their text starts at the size line.
    /// </summary>
    private string GetInfo(DataCollection data)
    {
        string dataInfo = "";

        if (data.dataType == DataCollection.DataType.Map && data.dataSource == GameData.DataSource.Premade)
        {
            dataInfo = LocalizationSystem.Localize("menu_default_map") + "\n";
        }
        else if (data.dataType == DataCollection.DataType.Map && data.dataSource == GameData.DataSource.Custom)
        {
            dataInfo = LocalizationSystem.Localize("menu_custom_map") + "\n";
        }
        else if (data.dataType == DataCollection.DataType.Map && data.dataSource == GameData.DataSource.Workshop)
        {
            dataInfo = LocalizationSystem.Localize("menu_workshop_map") + "\n";
        }
        else if (data.dataType == DataCollection.DataType.Scenario && data.dataSource == GameData.DataSource.Premade)
        {
            dataInfo = LocalizationSystem.Localize("menu_default_scenario") + "\n";
        }
        else if (data.dataType == DataCollection.DataType.Scenario && data.dataSource == GameData.DataSource.Custom)
        {
            dataInfo = LocalizationSystem.Localize("menu_custom_scenario") + "\n";
        }
        else if (data.dataType == DataCollection.DataType.Scenario && data.dataSource == GameData.DataSource.Workshop)
        {
            dataInfo = LocalizationSystem.Localize("menu_workshop_scenario") + "\n";
        }


        if (data.dataType == DataCollection.DataType.Map)
        {
            dataInfo += $"{LocalizationSystem.Localize("menu_info_size")}: {data.mapTexture.width}x{data.mapTexture.height}";
        }
        else
        {
            dataInfo +=
            $"{LocalizationSystem.Localize("menu_info_size")}: {data.gameData.width}x{data.gameData.height}\n" +
            $"{LocalizationSystem.Localize("menu_info_nations")}: {data.gameData.GetNationCount()}\n" +
            $"{LocalizationSystem.Localize("menu_info_cities")}: {data.gameData.GetCityCount()}\n" +
            $"{LocalizationSystem.Localize("menu_info_date")}: {TimeFunctions.GetGameDataTimeText(data)}";

            if (data.dataSource != GameData.DataSource.Premade)
            {
                dataInfo += $"\n{LocalizationSystem.Localize("menu_info_version")}: {data.gameData.version}";
            }
        }

        return dataInfo;
    }

    /// <summary>
    /// Shows the rules with only an OK button and records nothing.
    /// </summary>
    private void ShowRules()
    {
        ModalWindowPanel.Instance.Show(
            LocalizationSystem.Localize("menu_ws_rules_h"),
            workshopLogo,
            LocalizationSystem.Localize("menu_ws_rules_d"),
            LocalizationSystem.Localize("ok"),
            "",
            "",
            Utils.DoNothing,
            null, null
            );
    }

    private void OpenWorkshopView()
    {
        // After the rules are accepted once, the Workshop page opens directly.
        if (Settings.workshopRulesAccepted)
        {
            SetWorkshopPageOn(true);
        }
        else
        {
            ModalWindowPanel.Instance.Show(
            LocalizationSystem.Localize("menu_ws_rules_h"),
            workshopLogo,
            LocalizationSystem.Localize("menu_ws_rules_d"),
            LocalizationSystem.Localize("menu_ws_rules_accept"),
            LocalizationSystem.Localize("cancel"),
            "",
            () =>
            {
                // Accepting sets the flag for this session, stores 1 under "workshopRulesAccepted"
                // in PlayerPrefs, then opens the page; cancel passes no callback.
                Settings.workshopRulesAccepted = true;
                PlayerPrefs.SetInt("workshopRulesAccepted", Convert.ToInt32(true));
                SetWorkshopPageOn(true);
            }
            , null, null);
        }
    }

    /// <summary>
    /// The two Workshop pages are always shown together, and the normal showcase page is hidden
    /// while they are on.
    /// </summary>
    public void SetWorkshopPageOn(bool workshopPageOn)
    {
        showcasePage.SetActive(!workshopPageOn);
        workshopShowcasePage.SetActive(workshopPageOn);
        workshopPublishPage.SetActive(workshopPageOn);
    }

    /// <summary>
    /// Buttons stay visible but can't be clicked until UpdateViewWithGameData turns them back on.
    /// </summary>
    internal void DisableButtons()
    {
        playButton.interactable = editButton.interactable = deleteButton.interactable = openWorkshopPageButton.interactable = false;
    }
}
