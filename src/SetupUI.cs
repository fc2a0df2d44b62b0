/*
 * Drives the setup screen's three panels: random-simulation sliders, scenario painting tools with
 * save and play buttons, and a panel for the selected nation. InitializeSetupUI wires every
 * listener and hides each panel, and BeginRandomSetup or BeginScenarioSetup then shows the
 * matching one. The toggles and sliders pass their choices to AreaPainter and Settings, and
 * UpdateSetup refreshes labels and button availability from the current selection and nation
 * counts. Unfollow removes the random-simulation and nation-view listeners, and CloseAnySetupUI
 * stops painting and hides every panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SetupUI : MySingleton<SetupUI>
{    
    [Header("Random Simulation")]
    [SerializeField] private GameObject _randomSimulationView = null;
    [SerializeField] private Slider _nationCountSlider = null;
    [SerializeField] private Slider _cityCountSlider = null;
    [SerializeField] private Button _playRandomButton = null;

    [Header("Scenario")] 
    [SerializeField] private GameObject _scenarioView = null;
    [SerializeField] private Toggle _spawnToggle = null;
    [SerializeField] private Toggle _territoryToggle = null;
    [SerializeField] private Slider _territoryBrushSize = null;
    [SerializeField] private Image _territoryNationBackground = null;
    [SerializeField] private TextMeshProUGUI _territoryNation = null;
    [SerializeField] private Toggle _eraseToggle = null;
    [SerializeField] private Toggle _dontOverrideToggle = null;
    [SerializeField] private Toggle _spawnCitiesToggle = null;
    [SerializeField] private Toggle _coresByDefaultToggle = null;

    [SerializeField] private Toggle _terrainToggle = null;
    [SerializeField] private Slider _terrainBrushSize = null;

    [SerializeField] private TMP_InputField _yearInput = null;
    
    [SerializeField] private Button _saveScenarioButton = null;
    [SerializeField] private Button _saveMapButton = null;
    
    [SerializeField] private GameObject _requirementCheckmark;
    [SerializeField] private Button _playScenarioButton = null;

    /// <summary>
    /// Filled from the loaded data and from each scenario save dialog, and used as the default text
    /// in both save dialogs.
    /// </summary>
    private string _scenarioName;
    /// <summary>
    /// Until a scenario save completes, PlayScenario asks for confirmation before playing.
    /// </summary>
    private bool scenarioSavedOnce;
    
    [SerializeField] private TextMeshProUGUI _nationsCount = null;
    [SerializeField] private TextMeshProUGUI _coresCount = null;
    [SerializeField] private TextMeshProUGUI _citiesCount = null;
    
    [Header("Nation View")]
    [SerializeField] private GameObject _nationView = null;
    [SerializeField] private Image _nationNameBackground = null;
    [SerializeField] private TextMeshProUGUI _nationName = null;
    [SerializeField] private ColorPickerControl colorPicker = null;
    [SerializeField] private Button _renameButton = null;
    [SerializeField] private Button _deleteButton = null;

    private void InitRandomSimulationUI()
    {
        // Slider values are cast to int before being stored in Settings, so a fractional 37.8
        // becomes 37.
        _nationCountSlider.onValueChanged.AddListener((float value) =>
        {
            Settings.randomNationsToSpawn = (int)value;
        });
        
        _cityCountSlider.onValueChanged.AddListener((float value) =>
        {
            Settings.randomCitiesToSpawn = (int)value;
        });

        _playRandomButton.onClick.AddListener(ActionService.RandomSetupPlay);
        
        _randomSimulationView.SetActive(false);
    }
    
    private void DisableRandomSimulationUI()
    {
        _nationCountSlider.onValueChanged.RemoveAllListeners();
        _cityCountSlider.onValueChanged.RemoveAllListeners();
        _playRandomButton.onClick.RemoveAllListeners();
    }
    
    public void BeginRandomSetup()
    {
        // The nation slider's range and default come from land-area bands with strict comparisons.
        // A landArea of 60000 gives max 200 and value 50, and exactly 80000 also falls into that
        // second band.
        if (Map.Instance.landArea > 80000)
        {
            _nationCountSlider.maxValue = 200;
            _nationCountSlider.value = 75;

        }
        else if (Map.Instance.landArea > 50000)
        {
            _nationCountSlider.maxValue = 200;
            _nationCountSlider.value = 50;
        }
        else if (Map.Instance.landArea > 10000)
        {
            _nationCountSlider.maxValue = 100;
            _nationCountSlider.value = 50;
        }
        else
        {
            _nationCountSlider.maxValue = 50;
            _nationCountSlider.value = 20;
        }
        
        // The city slider follows the nation slider, with half its maximum and a fifth of its
        // default. For 200 and 50 that gives max 100 and value 10, and for 50 and 20 it gives max
        // 25 and value 4.
        _cityCountSlider.maxValue = Mathf.RoundToInt(_nationCountSlider.maxValue / 2f);
        _cityCountSlider.value = Mathf.RoundToInt(_nationCountSlider.value / 5f);
        
        _randomSimulationView.SetActive(true);
    }
    
    private void InitScenarioToolsUI()
    {
        // All four tool toggles share ToolSwitched, which ignores the passed value and reads every
        // toggle again.
        _spawnToggle.onValueChanged.AddListener(ToolSwitched);
        _spawnCitiesToggle.onValueChanged.AddListener(ToolSwitched);
        _territoryToggle.onValueChanged.AddListener(ToolSwitched);
        _terrainToggle.onValueChanged.AddListener(ToolSwitched);

        _coresByDefaultToggle.onValueChanged.AddListener((bool isOn) =>
        {
            AreaPainter.Instance.spawnCitiesAsCores = isOn;
        });

        _dontOverrideToggle.onValueChanged.AddListener((bool isOn) =>
        {
            AreaPainter.Instance.dontPaintOverExisting = isOn;
        });
        
        _territoryBrushSize.onValueChanged.AddListener(TerritorySizeChanged);
        _terrainBrushSize.onValueChanged.AddListener(TerrainSizeChanged);

        _yearInput.onValueChanged.AddListener((string year) =>
        {
            // An empty field resets the start time to zero; text that is no whole year yet, such as
            // a lone minus sign, leaves it as it is.
            Events.Instance.gameStartTime = year.Length > 0 ? (int.TryParse(year, out int value) ? TimeFunctions.YearsToMonths(value) : Events.Instance.gameStartTime) : 0;
        });
        
        _saveScenarioButton.onClick.AddListener(SaveScenario);
        _saveMapButton.onClick.AddListener(TrySaveMap);
        _playScenarioButton.onClick.AddListener(PlayScenario);
        
        _scenarioView.SetActive(false);
    }
    
    public void BeginScenarioSetup()
    {
        // The toggle is set from the painter's current setting, so showing the panel does not
        // change that setting.
        _coresByDefaultToggle.isOn = AreaPainter.Instance.spawnCitiesAsCores;
        
        GameData gameData = DataPersistenceManager.Instance.GetLoadedData();

        // Without loaded data, the scenario name and year field keep their previous contents.
        if (gameData != null)
        {
            _scenarioName = gameData.filename;
            _yearInput.text = gameData.startingYear.ToString();
        }
        
        _scenarioView.SetActive(true);
        Inputs.Instance.EnableInputs();
        
        ActionService.SteamRichPresence("#Status_EditingScenario", -1);
        ActionService.DiscordRichPresence("Editing a Scenario", "");
    }
    
    private void ToolSwitched(bool isOn = true)
    {        
        // The toggles are checked in order: spawn, territory, cities, terrain. If several were on,
        // the first in that order wins, and with none on, painting is switched off.
        if (this._spawnToggle.isOn)
        {
            // With at most one nation present, the view zooms to 8 before nation painting starts.
            if (Events.allNations.Count <= 1)
            {
                Inputs.Instance.SetZoom(8f);
            }
            AreaPainter.Instance.SetPaintType(AreaPainter.PaintType.Nation);
        }
        else if (this._territoryToggle.isOn)
        {
            // Territory and terrain tools take their brush size from their own slider when
            // selected.
            AreaPainter.Instance.SetPaintType(AreaPainter.PaintType.Territory, this._territoryBrushSize.value);
        }
        else if (this._spawnCitiesToggle.isOn)
        { 
            AreaPainter.Instance.SetPaintType(AreaPainter.PaintType.City);
        }
        else if (this._terrainToggle.isOn)
        {
            AreaPainter.Instance.SetPaintType(AreaPainter.PaintType.Terrain, this._terrainBrushSize.value);
        }
        else
        {
            AreaPainter.Instance.SetPaintType(AreaPainter.PaintType.None);
        }
    }

    private void TerrainSizeChanged(float size)
    {
        // A size change reaches the brush only while its own tool is active, cast to int;
        // otherwise the slider keeps the value for ToolSwitched to pass later.
        if(AreaPainter.Instance.paintType == AreaPainter.PaintType.Terrain)
            AreaPainter.Instance.UpdateBrushMesh((int)size);
    }
    
    private void TerritorySizeChanged(float size)
    {
        if (AreaPainter.Instance.paintType == AreaPainter.PaintType.Territory)
        {
            AreaPainter.Instance.UpdateBrushMesh((int)size);
        }
    }

    private void PlayScenario()
    {
        if (!scenarioSavedOnce)
        {
            // Before the first save, the warning dialog receives ScenarioSetupPlay as its confirm
            // action.
            ModalWindowPanel.Instance.ShowLoc("setup_s_no_save_h", "setup_s_no_save_d", ActionService.ScenarioSetupPlay);
        }
        else
        {
            ActionService.ScenarioSetupPlay();   
        }
    }
    
    private void SaveScenario()
    {
        // _scenarioName is updated as soon as a name is entered, so it keeps the new name even if
        // the overwrite is declined.
        ModalInputPanel.Instance.Show(LocalizationSystem.Localize("setup_s_give_name"), "", 
            _scenarioName,3, (string name) =>
            {
                _scenarioName = name;

                //check if scenario exists
                if (DataPersistenceManager.Instance.DoesCustomFileExist(_scenarioName, true))
                {
                    // An existing name is saved only after confirmation; declining leaves
                    // scenarioSavedOnce as it was.
                    ModalWindowPanel.Instance.ShowLoc("setup_s_replace_scenario_h", "setup_s_replace_scenario_d", () =>
                    {
                        // The filename is set before SaveGame so the save goes under the chosen
                        // name.
                        DataPersistenceManager.Instance.SetFilename(_scenarioName);
                        DataPersistenceManager.Instance.SaveGame(true);
                        scenarioSavedOnce = true;
                    });
                }
                else
                {
                    DataPersistenceManager.Instance.SetFilename(_scenarioName);
                    DataPersistenceManager.Instance.SaveGame(true);
                    scenarioSavedOnce = true;
                }
            }, TextValidator.ValidationType.ExcludePath);
    }
    
    private void TrySaveMap()
    {
        // The map name from this dialog goes straight to SaveMap and does not change
        // _scenarioName.
        ModalInputPanel.Instance.Show(LocalizationSystem.Localize("setup_s_give_map_name"), "", 
            _scenarioName, 3, (string name) =>
            {
                //check if map exists
                if (DataPersistenceManager.Instance.DoesCustomMapExist(name))
                {
                    ModalWindowPanel.Instance.ShowLoc("editor_replace_map_h", "editor_replace_map_d", () =>
                    {
                        SaveMap(name);
                    });
                }
                else
                {
                    SaveMap(name);
                }
            }, TextValidator.ValidationType.ExcludePath);
    }
    
    private void SaveMap(string name)
    {
        // The terrain texture is encoded as PNG and written to MAP_PATH as name.png, replacing any
        // existing file. If the write throws, the success alert is never shown.
        byte[] bytes = Map.GetMapTerrainTexture().EncodeToPNG();
        System.IO.File.WriteAllBytes(System.IO.Path.Combine(Constants.MAP_PATH, name + ".png"), bytes);

        ModalAlertPanel.Instance.ShowLoc("save_successful", "setup_s_edited_map_saved", false);
    }

    private void InitNationViewUI()
    {
        _renameButton.onClick.AddListener(RenameNation);
        _deleteButton.onClick.AddListener(DeleteNation);
        
        _nationView.SetActive(false);
        // Session.Instance must exist when this runs; DisableNationViewUI removes the same
        // handler.
        Session.Instance.selectedNationChanged += ActivateNationView;
    }

    private void DisableNationViewUI()
    {
        _renameButton.onClick.RemoveAllListeners();
        _deleteButton.onClick.RemoveAllListeners();
        Session.Instance.selectedNationChanged -= ActivateNationView;
    }

    public void ActivateNationView(Nation nation)
    {
        // A null selection hides the panel; otherwise the color picker is loaded with the nation's
        // color.
        if (nation == null)
        {
            _nationView.SetActive(false);
        }
        else
        {
            _nationView.SetActive(true);
            colorPicker.OverhaulColor(nation.color);
        }
    }
    
    private void DeleteNation()
    {
        Events.Instance.SimpleNationKill(Session.Instance.selectedNation);
        // Clearing the selection after the kill raises selectedNationChanged, which hides the
        // panel through ActivateNationView while it is subscribed.
        Session.Instance.SetSelectedNation(null);
    }
    
    private void RenameNation()
    {
        // The rename applies to the nation the dialog names, even if another is selected before
        // it is confirmed.
        Nation nation = Session.Instance.selectedNation;
        // The dialog's title and default text come from _nationName, which UpdateSetup fills from
        // the selection.
        ModalInputPanel.Instance.Show(LocalizationSystem.Localize("setup_s_rename_nation", _nationName.text), LocalizationSystem.Localize("setup_s_new_nation_name"), 
            _nationName.text, 1, (string name) =>
            {
                nation.name = name;
            }, TextValidator.ValidationType.None);
    }
    
    #region Public Zone
    
    public void InitializeSetupUI()
    {
        // The panels are wired in turn, and each is left hidden until its Begin method or a
        // selection shows it.
        InitRandomSimulationUI();
        InitScenarioToolsUI();
        InitNationViewUI();
    }
    
    public void Unfollow()
    {
        // The scenario tool listeners are not removed here.
        DisableRandomSimulationUI();
        DisableNationViewUI();
    }
    
    public void CloseAnySetupUI()
    {
        // Painting is switched off before the panels are hidden.
        AreaPainter.Instance.SetPaintType(AreaPainter.PaintType.None);
        
        _scenarioView.SetActive(false);
        _nationView.SetActive(false);
        _randomSimulationView.SetActive(false);
    }
    
    public void UpdateSetup()
    {
        // A selected nation's name and colors fill both labels. Without a selection, the territory
        // label shows a localized placeholder on grey.
        if (Session.Instance.selectedNation != null)
        {
            _nationNameBackground.color = Session.Instance.selectedNation.color;
            _nationName.text = Session.Instance.selectedNation.name;
            _nationName.color = Session.Instance.selectedNation.GetTextColor();

            _territoryNation.text = Session.Instance.selectedNation.name;
            _territoryNation.color = Session.Instance.selectedNation.GetTextColor();
            _territoryNationBackground.color = Session.Instance.selectedNation.color;
        }
        else
        {
            _territoryNation.text = LocalizationSystem.Localize("gm_no_nation_selected");
            _territoryNation.color = Color.black;
            _territoryNationBackground.color = new Color32(185, 185, 185, 255);
        }

        // The territory tool needs at least two nations, while saving and playing a scenario need
        // three. With two nations, territory painting is enabled but saving is not.
        _territoryToggle.interactable = Events.allNations.Count > 1;
        _saveMapButton.interactable = Map.Instance.landArea >= Constants.MIN_LAND_COUNT_IN_MAP;
        _saveScenarioButton.interactable = Events.allNations.Count > 2;
        _requirementCheckmark.SetActive(Events.allNations.Count > 2);
        _playScenarioButton.interactable = Events.allNations.Count > 2;
        
        // The shown count uses activeNations, while the thresholds above use allNations.
        _nationsCount.text = Events.activeNations.Count.ToString();
        // Capitals are left out, and the remaining cities are split by isCore into the plain city
        // and core counts.
        _citiesCount.text = Events.allCities.FindAll(city => !city.tile.isTheCapital() && !city.isCore()).Count.ToString();
        _coresCount.text = Events.allCities.FindAll(city => !city.tile.isTheCapital() && city.isCore()).Count.ToString();
    }
    
    #endregion
}
