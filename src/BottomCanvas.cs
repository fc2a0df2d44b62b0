/*
 * Drives the bottom bar of the UI. On start it loads the saved popup and puppet-colour choices
 * from PlayerPrefs into both the static Settings and the matching toggles, copies the other
 * Settings values into the display toggles, and only then connects each toggle and button to
 * Settings, Session or another singleton; several of those handlers redraw the whole map. Each
 * frame it refreshes the localized date and the count of remaining nations. With auto-hide on,
 * pointer enter and exit fade the bar's CanvasGroup in and out through one replaceable DOTween
 * sequence, and the saved choices are written back when the object is destroyed.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Singleton bar that must sit on a GameObject with a CanvasGroup, because Start reads that
/// component and every fade targets its alpha.
/// </summary>
public class BottomCanvas : MySingleton<BottomCanvas>, IPointerEnterHandler, IPointerExitHandler
{
    #region VARIABLES

    [HeaderAttribute("Display Options Box")]
    [SerializeField]
    private Toggle displayOptions;

    [SerializeField] private GameObject displayOptionsBox;

    [SerializeField] private Toggle do_diploView;
    [SerializeField] private Toggle do_crossings;
    [SerializeField] private Toggle do_terrain;
    [SerializeField] private Toggle do_names;
    [SerializeField] private Toggle do_cityNames;
    [SerializeField] private Toggle do_icons;
    [SerializeField] private Toggle do_gold;
    [SerializeField] private Toggle do_spritePopups;
    [SerializeField] private Toggle do_puppet_colors;
    [SerializeField] private Toggle do_hideBottomRow;

    [HeaderAttribute("Text Popups")]
    [SerializeField] private Toggle popupOptions;
    [SerializeField] private GameObject popupOptionsBox;
    [SerializeField] private Button pu_toggleAll;
    [SerializeField] private Toggle pu_wars;
    [SerializeField] private Toggle pu_defeats;
    [SerializeField] private Toggle pu_alliances;
    [SerializeField] private Toggle pu_puppets;
    [SerializeField] private Toggle pu_revolts;
    [SerializeField] private Toggle pu_cities;
    [SerializeField] private Toggle pu_donations;

    [HeaderAttribute("Left Buttons")]
    [SerializeField]
    private Button pause;

    [SerializeField]
    private Toggle allianceView;

    [HeaderAttribute("Right Buttons")]
    [SerializeField]
    private Toggle statistics;

    [SerializeField]
    private Toggle godMode;

    [SerializeField]
    private TextMeshProUGUI yearCount;

    [SerializeField]
    private TextMeshProUGUI nationCount;

    [SerializeField]
    private Button menu;

    [HeaderAttribute("Others")]
    public Canvas bottomCanvas;

    [SerializeField] private CanvasGroup popupsCanvas;
    private CanvasGroup canvasGroup;
    /// <summary>
    /// Holds the running fade. It is killed and replaced on every hover change, so at most one fade
    /// drives the alpha at a time.
    /// </summary>
    private Sequence fadeSequence;

    #endregion
    #region METHODS
    void Start()
    {
        // An empty sequence is created so the first Kill in either pointer handler has something
        // to act on.
        fadeSequence = DOTween.Sequence();
        canvasGroup = GetComponent<CanvasGroup>();
        // Toggle values are assigned here and in the lines below before any listener is added. The
        // starting assignments therefore trigger no map redraws and no Settings writes.
        LoadSettings();
        //Display Options Box
        displayOptionsBox.SetActive(false);
        do_diploView.isOn = Settings.diploView;
        do_crossings.isOn = Settings.displayCrossings;
        do_terrain.isOn = Settings.displayTerrain;
        do_names.isOn = Settings.displayNationNames;
        do_cityNames.isOn = Settings.displayCityNames;
        do_icons.isOn = Settings.displayIcons;
        do_gold.isOn = Settings.displayGold;
        do_spritePopups.isOn = Settings.displaySpritePopups;
        do_puppet_colors.isOn = Settings.displayPuppetColors;
        do_hideBottomRow.isOn = Settings.autoHideBottomRow;


        //Text Popups
        popupOptionsBox.SetActive(false);
        // With auto-hide on, the bar starts invisible. A CanvasGroup at alpha 0 still receives
        // pointer events, so OnPointerEnter can bring it back.
        canvasGroup.alpha = Settings.autoHideBottomRow ? 0 : 1;
        allianceView.isOn = Session.Instance.allianceView;

        displayOptions.onValueChanged.AddListener((bool isOn) => { displayOptionsBox.SetActive(isOn); });
        do_diploView.onValueChanged.AddListener(ToggleDiploView);
        do_crossings.onValueChanged.AddListener(ToggleCrossings);
        do_terrain.onValueChanged.AddListener(ToggleTerrain);
        do_names.onValueChanged.AddListener((bool isOn) =>
        {
            Settings.displayNationNames = isOn;
        });
        do_cityNames.onValueChanged.AddListener((bool isOn) =>
        {
            Settings.displayCityNames = isOn;
        });
        do_icons.onValueChanged.AddListener((bool isOn) =>
        {
            Settings.displayIcons = isOn;
        });
        do_gold.onValueChanged.AddListener((bool isOn) =>
        {
            Settings.displayGold = isOn;
        });
        do_spritePopups.onValueChanged.AddListener((bool isOn) =>
        {
            Settings.displaySpritePopups = isOn;
        });
        // Puppet colours change map colouring, so the whole map is redrawn. The names, icons and
        // gold flags are only stored here because map markers such as CityLogic read them every
        // frame.
        do_puppet_colors.onValueChanged.AddListener((bool isOn) => { 
            Settings.displayPuppetColors = isOn; 
            Map.Instance.UpdateWholeMap(); 
        });
        // Only the flag changes here; the current alpha stays as it is until the next pointer exit
        // or enter.
        do_hideBottomRow.onValueChanged.AddListener((bool isOn) => { Settings.autoHideBottomRow = isOn; });


        popupOptions.onValueChanged.AddListener((bool isOn) => { popupOptionsBox.SetActive(isOn); });
        pu_toggleAll.onClick.AddListener(ToggleAllPopups);
        pu_wars.onValueChanged.AddListener((bool isOn) => { Settings.popupWars = isOn; });
        pu_defeats.onValueChanged.AddListener((bool isOn) => { Settings.popupDefeats = isOn; });
        pu_alliances.onValueChanged.AddListener((bool isOn) => { Settings.popupAlliances = isOn; });
        pu_puppets.onValueChanged.AddListener((bool isOn) => { Settings.popupPuppets = isOn; });
        pu_revolts.onValueChanged.AddListener((bool isOn) => { Settings.popupRevolts = isOn; });
        pu_cities.onValueChanged.AddListener((bool isOn) => { Settings.popupCities = isOn; });
        pu_donations.onValueChanged.AddListener((bool isOn) => { Settings.popupDonations = isOn; });

        // Outside the full version, the alliance view toggle cannot be clicked, but its listener
        // is still registered.
        allianceView.interactable = Settings.fullVersion;
        allianceView.onValueChanged.AddListener((bool isOn) =>
        {
            Session.Instance.allianceView = isOn;
            Map.Instance.UpdateWholeMap();
        });
        pause.onClick.AddListener(() => { PauseManager.Instance.TogglePause(); });
        statistics.onValueChanged.AddListener(ToggleStatistics);
        godMode.onValueChanged.AddListener((bool isOn) => { GodModePanel.Instance.SetActive(isOn); });
        menu.onClick.AddListener(() => { PauseManager.Instance.ShowMenu(); });
    }
    void Update()
    {
        yearCount.text = GetTime();
        nationCount.text = LocalizationSystem.Localize("bb_nations_left", Events.activeNations.Count);
    }
    string GetTime()
    {
        // Builds "<month>, <year label> <year>". The month key is "month_" followed by the value
        // from TimeFunctions, so a month value of 3 is looked up as "month_3".
        return string.Format("{0}, {1} {2}", LocalizationSystem.Localize("month_" + TimeFunctions.GetCurrentMonth()), LocalizationSystem.Localize("bb_year"), TimeFunctions.GetCurrentYear());
    }

    /// <summary>
    /// Works as a switch over the seven popup toggles. If every one is on, all are turned off; if
    /// even one is off, all are turned on. Example: wars off and the rest on gives all on.
    /// </summary>
    private void ToggleAllPopups()
    {
        bool turnOn = true;

        if (pu_wars.isOn && pu_defeats.isOn && pu_alliances.isOn && pu_revolts.isOn
            && pu_cities.isOn && pu_donations.isOn && pu_puppets.isOn)
            turnOn = false;
        // Each isOn change fires that toggle's listener, which keeps the matching Settings flag in
        // step without writing it here.
        pu_wars.isOn = pu_defeats.isOn = pu_alliances.isOn = pu_puppets.isOn = pu_revolts.isOn
            = pu_cities.isOn = pu_donations.isOn = turnOn;
    }

    /// <summary>
    /// Persists exactly the eight values that LoadSettings reads, each bool stored as 0 or 1. Other
    /// display settings are not written by this method.
    /// </summary>
    public void SaveSettings()
    {
        PlayerPrefs.SetInt("pu_wars", Convert.ToInt32(Settings.popupWars));
        PlayerPrefs.SetInt("pu_defeats", Convert.ToInt32(Settings.popupDefeats));
        PlayerPrefs.SetInt("pu_alliances", Convert.ToInt32(Settings.popupAlliances));
        PlayerPrefs.SetInt("pu_puppets", Convert.ToInt32(Settings.popupPuppets));
        PlayerPrefs.SetInt("pu_revolts", Convert.ToInt32(Settings.popupRevolts));
        PlayerPrefs.SetInt("pu_cities", Convert.ToInt32(Settings.popupCities));
        PlayerPrefs.SetInt("pu_donations", Convert.ToInt32(Settings.popupDonations));
        PlayerPrefs.SetInt("do_puppet_colors", Convert.ToInt32(Settings.displayPuppetColors));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Writes each value to both Settings and the toggle. When a key is missing, wars and puppet
    /// colours default to off and the other popups default to on. Any nonzero stored int reads as
    /// true.
    /// </summary>
    private void LoadSettings()
    {
        pu_wars.isOn = Settings.popupWars = Convert.ToBoolean(PlayerPrefs.GetInt("pu_wars", 0));
        pu_defeats.isOn = Settings.popupDefeats = Convert.ToBoolean(PlayerPrefs.GetInt("pu_defeats", 1));
        pu_alliances.isOn = Settings.popupAlliances = Convert.ToBoolean(PlayerPrefs.GetInt("pu_alliances", 1));
        pu_puppets.isOn = Settings.popupPuppets = Convert.ToBoolean(PlayerPrefs.GetInt("pu_puppets", 1));
        pu_revolts.isOn = Settings.popupRevolts = Convert.ToBoolean(PlayerPrefs.GetInt("pu_revolts", 1));
        pu_cities.isOn = Settings.popupCities = Convert.ToBoolean(PlayerPrefs.GetInt("pu_cities", 1));
        pu_donations.isOn = Settings.popupDonations = Convert.ToBoolean(PlayerPrefs.GetInt("pu_donations", 1));
        do_puppet_colors.isOn = Settings.displayPuppetColors = Convert.ToBoolean(PlayerPrefs.GetInt("do_puppet_colors", 0));
    }

    private void ToggleDiploView(bool isOn)
    {
        Settings.diploView = isOn;
        // In diplomatic view the map only changes while a nation is selected, so the redraw is
        // skipped otherwise.
        if (Session.Instance.selectedNation != null)
            Map.Instance.UpdateWholeMap();
    }

    private void ToggleCrossings(bool state)
    {
        Settings.displayCrossings = state;
        Map.Instance.UpdateWholeMap();
    }

    private void ToggleTerrain(bool isOn)
    {
        Settings.displayTerrain = isOn;
        Map.Instance.UpdateWholeMap();
    }

    private void ToggleStatistics(bool state)
    {
        StatsManager.Instance.gameObject.SetActive(state);
        // The graph is rebuilt only when the statistics panel is being shown, not when it is
        // hidden.
        if (state)
            StatsManager.Instance.RemapGraph();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Killing the old sequence stops a fade-out that is still running, together with its
        // pending OnComplete. Otherwise it would fight the fade-in and could close the option
        // boxes after the bar reappears.
        fadeSequence.Kill();
        fadeSequence = DOTween.Sequence();
        fadeSequence.Append(canvasGroup.DOFade(1f, 0.25f));
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Without auto-hide, leaving the bar does nothing, so it stays at the alpha set by the
        // last enter.
        if (Settings.autoHideBottomRow)
        {
            fadeSequence.Kill();
            fadeSequence = DOTween.Sequence();
            fadeSequence.Append(canvasGroup.DOFade(0f, 0.5f)).OnComplete(() =>
            {
                // The boxes close only after a full fade-out. Setting isOn to false fires the box
                // listeners, which deactivate both boxes.
                displayOptions.isOn = false;
                popupOptions.isOn = false;
            });
        }
    }

    private void OnDestroy()
    {
        // Saving on destroy means changes made during the session persist without a separate save
        // call.
        SaveSettings();
    }

    #endregion
}
