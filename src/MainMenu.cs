/*
 * Runs the title screen. On the first visit in a run it plays a logo-and-button intro; on later
 * visits it snaps the button row into place one frame late. Five main toggles each open one
 * content panel. ShowScreen slides each panel in from the left or right, based on its place in the
 * order new game, load game, scenarios, settings, credits relative to the panel now showing. The
 * first panel opened also lifts the logo and pins the button row to the top edge. currentScreen is
 * the only record of which panel is showing.
 */
using System;
using System.Collections;
using AssetKits.ParticleImage;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;


public class MainMenu : MonoBehaviour
{
    #region Serialized Fields

    [SerializeField] private BackgroundManager backgroundManager;

    [SerializeField] private RectTransform logo;
    [SerializeField] private ParticleImage particleImage;
    [SerializeField] private TextMeshProUGUI versionNumber;
    [SerializeField] private RectTransform mainButtonRow;

    [SerializeField] private Toggle newGameTgl;
    [SerializeField] private Toggle loadGameTgl;
    [SerializeField] private Toggle scenariosTgl;
    [SerializeField] private Toggle settingsTgl;
    [SerializeField] private Toggle creditsTgl;
    [SerializeField] private Button quitBtn;
    [SerializeField] private Button languageButton;

    [SerializeField] private RectTransform languageView;
    [SerializeField] private RectTransform newGameView;
    [SerializeField] private RectTransform loadGameView;
    [SerializeField] private RectTransform scenariosView;
    [SerializeField] private RectTransform settingsView;
    [SerializeField] private RectTransform creditsView;

    #endregion

    private Sequence introSequence;
    private RectTransform currentScreen;
    /// <summary>
    /// Set once by ShowScreen, so the intro-to-menu layout change runs only for the first panel
    /// opened.
    /// </summary>
    private bool firstClick;
    const float TRANSITION_TIME = 0.25f;


    #region Startup Logic

    private void Start()
    {
        Cursor.visible = true;
        // Time.timeScale persists across scene loads; resetting it lets the scaled-time tweens
        // below advance.
        Time.timeScale = 1;

        // Settings.gameOpened is static, so the intro plays only the first time this menu starts
        // in a run, and coming back from another scene skips it.
        if (!Settings.gameOpened)
        {
            // Logo intro sequence
            introSequence = DOTween.Sequence();
            // Intro start state: logo at zero scale, row at y=-10. After a 0.5 s delay the logo
            // grows over 1 s, then the row rises to y=100 over 1 s, and only then is it
            // re-anchored.
            logo.localScale = Vector3.zero;
            mainButtonRow.anchoredPosition = new Vector2(0, -10f);
            introSequence
                .SetDelay(0.5f)
                .Append(logo.DOScale(Vector3.one, 1f))
                .Append(mainButtonRow.DOAnchorPos(new Vector2(0, 100f), 1f))
                .OnComplete(TransitionButtonRowAnchors);

            Settings.gameOpened = true;
        }
        else
        {
            StartCoroutine(UpdatePosition());
        }

        FadeCanvas.Instance.FadeIn();

        // Stored as an int, so any nonzero value reads as true and a missing key reads as false.
        Settings.workshopRulesAccepted = Convert.ToBoolean(PlayerPrefs.GetInt("workshopRulesAccepted", 0));

        HideLanguageBox();

        SetVersionNumber();

        SteamWorkshop.LoadCreatedItems();

        ActionService.SteamRichPresence("#Status_AtMainMenu", -1);
        ActionService.DiscordRichPresence("At the Main Menu", "", -1);
    }

    // Fixes 1 frame glitch
    private IEnumerator UpdatePosition()
    {
        // One frame later the row takes the intro's final y=100 and is re-anchored, ending in the
        // same state the intro's OnComplete leaves.
        yield return null;
        mainButtonRow.anchoredPosition = new Vector2(0, 100f);
        TransitionButtonRowAnchors();
    }

    private void TransitionButtonRowAnchors()
    {
        // Switching to top-stretch anchors would shift the row on screen. Saving the world
        // position and writing it back keeps it still, while anchoredPosition now counts from the
        // top edge.
        Vector3 posBeforeAnchor = mainButtonRow.position;
        mainButtonRow.anchorMin = new Vector2(0, 1);
        mainButtonRow.anchorMax = new Vector2(1, 1);
        mainButtonRow.position = posBeforeAnchor;
    }

    void HideLanguageBox()
    {
        languageView.gameObject.SetActive(false);
    }

    #endregion

    #region Listeners and Actions

    private void OnEnable()
    {
        newGameTgl.onValueChanged.AddListener(NewGame);
        loadGameTgl.onValueChanged.AddListener(LoadGame);
        scenariosTgl.onValueChanged.AddListener(Scenarios);
        settingsTgl.onValueChanged.AddListener(Options);
        creditsTgl.onValueChanged.AddListener(Credits);
        quitBtn.onClick.AddListener(QuitGame);
        // Flips the language box open or closed. Being an anonymous lambda, it can only be taken
        // off with RemoveAllListeners in OnDisable.
        languageButton.onClick.AddListener(() => { languageView.gameObject.SetActive(!languageView.gameObject.activeSelf); });
    }

    private void OnDisable()
    {
        newGameTgl.onValueChanged.RemoveListener(NewGame);
        loadGameTgl.onValueChanged.RemoveListener(LoadGame);
        scenariosTgl.onValueChanged.RemoveListener(Scenarios);
        settingsTgl.onValueChanged.RemoveListener(Options);
        creditsTgl.onValueChanged.RemoveListener(Credits);
        quitBtn.onClick.RemoveListener(QuitGame);
        languageButton.onClick.RemoveAllListeners();
    }

    void QuitGame()
    {
        ModalWindowPanel.Instance.ShowLoc("quit_game", "are_you_sure", () =>
        {
            FadeCanvas.Instance.FadeToScene(-1);
        });
    }

    void Credits(bool isOn)
    {
        // onValueChanged also fires with false when a toggle turns off. Those calls, and
        // reselecting the panel already showing, are ignored.
        if (!isOn || creditsView == currentScreen)
            return;

        ShowScreen(creditsView);
    }

    void Options(bool isOn)
    {
        if (!isOn || settingsView == currentScreen)
            return;

        ShowScreen(settingsView);
    }

    void Scenarios(bool isOn)
    {
        if (!isOn || scenariosView == currentScreen)
            return;

        ShowScreen(scenariosView);
        scenariosView.GetComponent<ScenariosPanel>().SelectFirst();
    }

    void LoadGame(bool isOn)
    {
        if (!isOn || loadGameView == currentScreen)
            return;

        ShowScreen(loadGameView);
        loadGameView.GetComponent<LoadGamePanel>().SelectFirst();
    }

    void NewGame(bool isOn)
    {
        if (!isOn || newGameView == currentScreen)
            return;

        ShowScreen(newGameView);
        newGameView.GetComponent<NewGamePanel>().SelectFirst();
    }

    #endregion

    #region View Logic

    void ShowScreen(RectTransform newScreen)
    {
        if (!firstClick)
        {
            firstClick = true;
            // On the first panel opened: stop the intro wherever it is, raise the logo by half its
            // height, and move the re-anchored row to y=-30 from the top edge, all over 0.25 s.
            introSequence.Kill();
            logo.DOAnchorPos(new Vector2(0, logo.sizeDelta.y * 0.5f), TRANSITION_TIME);
            mainButtonRow.DOKill();
            TransitionButtonRowAnchors();
            mainButtonRow.DOAnchorPos(new Vector2(0, -30f), TRANSITION_TIME);
        }

        if (currentScreen == null)
        {
            // With no panel showing yet, the new one rises from one full height below its resting
            // place.
            newScreen.anchoredPosition = new Vector2(0, -newScreen.rect.height);
            newScreen.DOAnchorPos(Vector2.zero, TRANSITION_TIME);
        }
        else if (newScreen == newGameView ||
                 (newScreen == loadGameView && currentScreen != newGameView) ||
                 (newScreen == scenariosView && (currentScreen == settingsView || currentScreen == creditsView)) ||
                 (newScreen == settingsView && currentScreen == creditsView))
        {
            // A target left of the current panel enters from the left. For example, with settings
            // showing and load game chosen, load game starts at -width and settings leaves to
            // +width.
            MoveLeft(newScreen);
        }
        else if ((newScreen == loadGameView && currentScreen == newGameView) ||
                 (newScreen == scenariosView && (currentScreen == loadGameView || currentScreen == newGameView)) ||
                 (newScreen == settingsView && currentScreen != creditsView) ||
                 (newScreen == creditsView))
        {
            // A target right of the current panel enters from the right and pushes the current one
            // out to the left.
            MoveRight(newScreen);
        }

        currentScreen = newScreen;
    }

    void MoveLeft(RectTransform newScreen)
    {
        newScreen.anchoredPosition = new Vector2(-newScreen.rect.width, 0);
        newScreen.DOAnchorPos(Vector2.zero, TRANSITION_TIME);
        currentScreen.DOAnchorPos(new Vector2(currentScreen.rect.width, 0), TRANSITION_TIME);
    }

    void MoveRight(RectTransform newScreen)
    {
        newScreen.anchoredPosition = new Vector2(newScreen.rect.width, 0);
        newScreen.DOAnchorPos(Vector2.zero, TRANSITION_TIME);
        currentScreen.DOAnchorPos(new Vector2(-currentScreen.rect.width, 0), TRANSITION_TIME);
    }

    #endregion

    #region Misc

    public void ChangeLanguage(string lang)
    {
        // Enum.Parse is case-sensitive and throws if lang is neither a Language member name nor a
        // number.
        LocalizationSystem.ChangeLanguage((LocalizationSystem.Language)Enum.Parse(typeof(LocalizationSystem.Language), lang));
    }

    void SetVersionNumber()
    {
        versionNumber.text = "v" + Application.version;
    }

    #endregion
}
