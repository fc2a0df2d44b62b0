/*
 * Drives the pause state and the in-game menu. Pausing only shows the icon and sets
 * Session.gamePaused. Resuming also restores Time.timeScale from the session's game speed and
 * starts the music the first time the game runs. Opening the menu sets Session.showMenu, adds a
 * movement blocker and pauses a game in its active state; closing undoes all three. The buttons
 * are wired in Start, and restart and quit go through a confirmation window before fading to
 * another scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class PauseManager : MySingleton<PauseManager>
{
    [Header("Normal Pause")]
    public GameObject pauseIcon;
    [Header("Main Menu")]
    public GameObject menu;
    public Button resume;
    public Button save;
    public Button settings;
    public Button controls;
    public Button restart;
    public Button quit;
    [SerializeField] private GameObject settingsMenu;

    void Start()
    {
        resume.onClick.AddListener(HideMenu);
        restart.onClick.AddListener(OnRestart);
        settings.onClick.AddListener(OnSettings);
        controls.onClick.AddListener(OnControls);
        quit.onClick.AddListener(OnQuit);
        save.onClick.AddListener(SaveGame);
    }

    void OnControls()
    {
        ModalWindowPanel.Instance.ShowContinue(LocalizationSystem.Localize("pm_controls"), LocalizationSystem.Localize("pm_controls_explain"), delegate { return; });
    }

    void OnSettings()
    {
        settingsMenu.SetActive(true);
    }

    void SaveGame()
    {
        // The input window opens with the loaded save's filename. The filename is set before the
        // existence check, so both branches save under the chosen name. An existing file is
        // overwritten only after confirmation, and either way initState becomes PlaySave.
        ModalInputPanel.Instance.Show(LocalizationSystem.Localize("pm_save"), LocalizationSystem.Localize("pm_save_name"), DataPersistenceManager.Instance.GetLoadedData().filename, 3, delegate (string name) {
            DataPersistenceManager.Instance.SetFilename(name);
                if (DataPersistenceManager.Instance.DoesCustomFileExist(name, false)) {
                ModalWindowPanel.Instance.Show(LocalizationSystem.Localize("pm_save_replace_h"), LocalizationSystem.Localize("pm_save_replace_d", name), delegate {
                    DataPersistenceManager.Instance.SaveGame(false);
                    Settings.initState = Settings.InitState.PlaySave;
                });
            } else {
                DataPersistenceManager.Instance.SaveGame(false);
                Settings.initState = Settings.InitState.PlaySave;
            }
        }, TextValidator.ValidationType.ExcludePath);
    }

    public void TogglePause()
    {
        // Toggling does nothing while the text input window, the menu or the area painter is
        // active.
        if (ModalInputPanel.Instance.isActive ||
            Session.Instance.showMenu ||
            AreaPainter.Instance.IsActive()) {
            return;
        }
        SetPause(!Session.Instance.gamePaused);
    }

    public void SetPause(bool state)
    {
        if (state) {
            PauseGame();
        } else {
            ResumeGame();
        }
    }

    void PauseGame()
    {
        // Only the icon and the flag change here; Time.timeScale is left as it is.
        pauseIcon.SetActive(true);
        Session.Instance.gamePaused = true;
    }

    void ResumeGame()
    {
        pauseIcon.SetActive(false);
        Session.Instance.gamePaused = false;
        Time.timeScale = Session.Instance.gameSpeed;
        // Music starts on the first resume of a game in its active state, and musicStarted keeps
        // later resumes from starting it again.
        if (!Session.Instance.musicStarted && Session.Instance.activeStateOn) {
            MusicStarter.Instance.FadeMusicIn(3f);
            Session.Instance.musicStarted = true;
        }
    }

    public void HandleShowMenu()
    {
        // Escape is ignored while either modal window or the settings menu is open, so it does not
        // toggle the menu underneath them.
        if (Input.GetKeyDown(KeyCode.Escape) &&
            !ModalInputPanel.Instance.isActive &&
            !ModalWindowPanel.Instance.isActive &&
            !settingsMenu.activeSelf) {
            if (Session.Instance.showMenu) {
                HideMenu();
            } else {
                ShowMenu();
            }
        }
    }

    public void ShowMenu()
    {
        Session.Instance.showMenu = true;
        // The manager itself is the blocker entry, and the Remove in HideMenu matches it.
        Inputs.Instance.movementBlockers.Add(this);
        menu.SetActive(true);
        // Saving is offered only while the game is in its active state, and only then does opening
        // the menu pause it.
        save.interactable = Session.Instance.activeStateOn;
        if (Session.Instance.activeStateOn)
            PauseGame();
    }

    public void HideMenu()
    {
        Session.Instance.showMenu = false;
        Inputs.Instance.movementBlockers.Remove(this);
        menu.SetActive(false);
        // The game that opening the menu paused goes on again.
        if (Session.Instance.activeStateOn)
            ResumeGame();
    }

    public void OnRestart()
    {
        ModalWindowPanel.Instance.ShowLoc("pm_restart", "pm_restart_d", delegate {
            FadeCanvas.Instance.FadeToScene((int)GameScene.Type.Game);
        });
    }

    public void OnQuit()
    {
        ModalWindowPanel.Instance.ShowLoc("quit_to_menu", "pm_quit_d", delegate {
            FadeCanvas.Instance.FadeToScene((int)GameScene.Type.Main);
        });
    }
}
