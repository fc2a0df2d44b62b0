/*
 * Builds the settings panel by filling each control from the screen state, PlayerPrefs or the
 * audio and font managers. It then wires each control to a handler that applies the change and
 * saves it. Values are assigned before their listeners are added, so filling the controls does not
 * call the handlers. In the first scene of the build, the close button is hidden and the scroll
 * area is shortened.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SettingsMenu : MonoBehaviour
{
    [SerializeField] private RectTransform scrollView, scrollBar;

    [SerializeField, Space] private Slider zoomSensitivity;
    [Space, SerializeField] private TMP_Dropdown resolutionDropdown;
    [SerializeField] private Slider uiScale;
    [SerializeField] private Toggle fullscreen;
    [SerializeField] private Toggle pixelFont;
    [SerializeField, Space] private Slider gameVolume;
    [SerializeField] private Slider uiVolume;
    [SerializeField] private Slider musicVolume;
    [SerializeField, Space] private Toggle richPresence;
    [SerializeField, Space] private Button closeButton;

    /// <summary>
    /// Distinct sizes from Screen.resolutions in the same order as the dropdown options, so a
    /// dropdown index is also an index into this list.
    /// </summary>
    private List<Resolution> resolutions;
    
    void Start() 
    {
        // Create a list of all resolutions the screen supports, without duplicate sizes
        resolutions = new List<Resolution>();
        for(int i = 0; i < Screen.resolutions.Length; i++)
        {
            // Only neighbouring entries are compared, so a size is skipped only when it repeats
            // the one just before it; 1920x1080 at 60Hz followed by 1920x1080 at 144Hz keeps only
            // the first.
            if(i <= 0 || Screen.resolutions[i].width != Screen.resolutions[i - 1].width ||
                         Screen.resolutions[i].height != Screen.resolutions[i - 1].height)
            {
                resolutions.Add(Screen.resolutions[i]);
            }
        }

        // Create Menu UI and find the current resolution as we create the UI elements.
        resolutionDropdown.ClearOptions();
        int currentResolutionIndex = 0;
        List<string> options = new List<string>();
        for(int i = 0; i < resolutions.Count; i++)
        {
            // Create the displayed options
            string option = resolutions[i].width.ToString() + " x " + resolutions[i].height.ToString();
            options.Add(option);

            // Save the current resolution
            if(Screen.fullScreen)
            {
                if( resolutions[i].width == Screen.currentResolution.width &&
                    resolutions[i].height == Screen.currentResolution.height)
                {
                    currentResolutionIndex = i;
                }
            }
            else if( resolutions[i].width == Screen.width &&
                     resolutions[i].height == Screen.height)
            {
                currentResolutionIndex = i;
            }
        }

        resolutionDropdown.AddOptions(options);
        // Select the current resolution
        resolutionDropdown.value = currentResolutionIndex;
        resolutionDropdown.RefreshShownValue();
        resolutionDropdown.onValueChanged.AddListener(SetResolution);

        zoomSensitivity.value = PlayerPrefs.GetFloat("Scroll Sensitivity", 1);
        zoomSensitivity.onValueChanged.AddListener(SetScrollSensitivity);
        // Settings takes the value read back from the slider, which a Slider keeps within its min
        // and max, rather than the raw stored value.
        Settings.scrollSensitivity = zoomSensitivity.value;

        fullscreen.isOn = Screen.fullScreen;
        fullscreen.onValueChanged.AddListener(SetFullScreen);

        // With no saved "UI Size" this reads 0, which the slider limits to its minimum. SetUIScale
        // is then called directly to save and announce that value, since assigning it before the
        // listener existed called nothing.
        uiScale.value = PlayerPrefs.GetFloat("UI Size");
        uiScale.onValueChanged.AddListener(SetUIScale);
        SetUIScale(uiScale.value);

        pixelFont.isOn = FontManager.Instance.usePixelFont;
        // Saves the choice and updates FontManager's flag, then calls UpdateAllFonts so the new
        // flag takes effect.
        pixelFont.onValueChanged.AddListener((bool isOn) =>
        {
            PlayerPrefs.SetInt("Use Pixel Font", isOn ? 1 : 0);
            FontManager.Instance.usePixelFont = isOn;
            FontManager.Instance.UpdateAllFonts();
        });

        gameVolume.value = AudioLevelManager.Instance.GetValue(AudioLevelManager.gameAudioKey);
        gameVolume.onValueChanged.AddListener(SetGameVolume);
        
        uiVolume.value = AudioLevelManager.Instance.GetValue(AudioLevelManager.uiAudioKey);
        uiVolume.onValueChanged.AddListener(SetUIVolume);
        
        musicVolume.value = AudioLevelManager.Instance.GetValue(AudioLevelManager.musicAudioKey);
        musicVolume.onValueChanged.AddListener(SetMusicVolume);
        
        // Defaults to on when nothing has been saved.
        richPresence.isOn = PlayerPrefs.GetInt("Rich Presence", 1) > 0;
        richPresence.onValueChanged.AddListener( (bool isOn)=> 
        {
            Settings.richPresence = isOn;
            PlayerPrefs.SetInt("Rich Presence", isOn ? 1 : 0);
        });

        // Build index 0 is treated as the main menu: the close button is hidden, and both the
        // scroll view and its bar are set to a height of 180.
        if (SceneManager.GetActiveScene().buildIndex == 0) // MAIN MENU
        {
            closeButton.gameObject.SetActive(false);
            scrollView.sizeDelta = new Vector2(scrollView.sizeDelta.x, 180f);
            scrollBar.sizeDelta = new Vector2(scrollBar.sizeDelta.x, 180f);
        }
        else
        {
            closeButton.onClick.AddListener(OnCancel);
        }
    }

    /// <summary>
    /// Saves the scale and stores it in Settings, then raises the UI scale change through
    /// ActionService.
    /// </summary>
    void SetUIScale(float value)
    {
        PlayerPrefs.SetFloat("UI Size", value);
        Settings.uiScale = value;
        ActionService.UIScaleChanged(Settings.uiScale);
    }

    private void SetScrollSensitivity(float value)
    {
        Settings.scrollSensitivity = value;
        PlayerPrefs.SetFloat("Scroll Sensitivity", value);
    }

    void SetMusicVolume(float value)
    {
        AudioLevelManager.Instance.SetValue(AudioLevelManager.musicAudioKey, value);
    }
    
    void SetUIVolume(float value)
    {
        AudioLevelManager.Instance.SetValue(AudioLevelManager.uiAudioKey, value);
    }
    
    void SetGameVolume(float value)
    {
        AudioLevelManager.Instance.SetValue(AudioLevelManager.gameAudioKey, value);
    }

    void OnCancel()
    {
        gameObject.SetActive(false);
    }

    // Set it to fullscreen or window mode 
    void SetFullScreen (bool isOn) 
    {
        Screen.fullScreen = isOn;
        PlayerPrefs.SetInt("Fullscreen", isOn ? 1 : 0);
    }

    // Set the game resolution
    void SetResolution (int resolutionIndex) 
    {
        // The dropdown index maps directly into resolutions. The current fullscreen mode is kept,
        // and the chosen size is saved as "Width" and "Height".
        Resolution resolution = resolutions[resolutionIndex];
        Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen);

        PlayerPrefs.SetInt("Width", resolution.width);
        PlayerPrefs.SetInt("Height", resolution.height);
    }
}
