/*
 * Runs a panel that edits world AI options and picks map-editing tools. On Start it wires the tool
 * toggles to the area painter. It then copies the current AI settings into the controls and
 * attaches listeners that write each change straight back, and finally hides the panel. Any tool
 * toggle change pauses the game and chooses a paint type from whichever tool is on; the sliders
 * resize the brush only for their own tool. Each frame a label shows the selected nation's name
 * and colours, or a grey placeholder.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GodModePanel : MySingleton<GodModePanel>
{
    /// <summary>
    /// Root object that SetActive shows or hides.
    /// </summary>
    [Header ("View")]
    [SerializeField] private GameObject _viewObject;

    [Header ("World AI Settings")]
    [SerializeField] private Toggle _wai_loopingMap;
    [SerializeField] private Toggle _wai_startWars;
    [SerializeField] private Toggle _wai_alwaysAnnex;
    [SerializeField] private Toggle _wai_joinAlliances;
    [SerializeField] private Toggle _wai_createAlliances;
    [SerializeField] private Toggle _wai_leaveAlliances;
    [SerializeField] private Slider _wai_allianceSize;
    [SerializeField] private Toggle _wai_corePurchases;
    [SerializeField] private Toggle _wai_donations;
    [SerializeField] private Toggle _wai_unions;
    [SerializeField] private Toggle _wai_revolts;
    [SerializeField] private Toggle _wai_revoltNewNations;
    [SerializeField] private TMP_Dropdown _wai_revoltGeneration;
    [SerializeField] private Toggle _wai_createPuppets;
    [SerializeField] private Toggle _wai_puppetIntegration;
    [SerializeField] private Toggle _wai_puppetRevolts;
    [SerializeField] private Toggle _wai_allowRazing;
    [SerializeField] private Toggle _wai_removeExclaves;
    [SerializeField] private TMP_Dropdown _wai_combatEfficiency;

    [Header("Tools")]
    [SerializeField] private ToggleGroup _t_toggleGroup;
    [SerializeField] private Toggle _t_spawnNations;
    [SerializeField] private Toggle _t_editTerritory;
    [SerializeField] private Toggle _t_spawnCities;
    [SerializeField] private Toggle _t_editTerrain;
    [SerializeField] private Slider _t_territorySlider;
    [SerializeField] private TextMeshProUGUI _t_territorySelectedNation;
    [SerializeField] private Toggle _t_coreToggle;
    [SerializeField] private Slider _t_terrainSlider;

    private void Start()
    {
        SetupTools();
        SetupWorldAISettings();
        // Starts hidden. Turning toggles off with callbacks lets ToolSwitch run for any tool that
        // was on.
        SetActive(false);
    }

    private void Update()
    {
        UpdateTools();
    }

    public void SetActive(bool state)
    {
        // Reopening refreshes the core toggle from the painter, in case the value changed while
        // the panel was hidden.
        if (state)
            _t_coreToggle.isOn = AreaPainter.Instance.spawnCitiesAsCores;
        
        if (!state)
            _t_toggleGroup.SetAllTogglesOff(true);

        _viewObject.SetActive(state);
    }

    private void SetupWorldAISettings()
    {
        // The controls are filled before any listener is added below, so filling them does not
        // fire the write-backs.
        _wai_loopingMap.isOn = WorldAISettings.Instance.aiSettings.loopingMap;
        _wai_startWars.isOn = WorldAISettings.Instance.aiSettings.startWars;
        _wai_alwaysAnnex.isOn = WorldAISettings.Instance.aiSettings.alwaysAnnex;
        _wai_joinAlliances.isOn = WorldAISettings.Instance.aiSettings.joinAlliances;
        _wai_createAlliances.isOn = WorldAISettings.Instance.aiSettings.createAlliances;
        _wai_leaveAlliances.isOn = WorldAISettings.Instance.aiSettings.leaveAlliances;
        _wai_allianceSize.value = WorldAISettings.Instance.aiSettings.allianceSize;
        _wai_corePurchases.isOn = WorldAISettings.Instance.aiSettings.corePurchases;
        _wai_donations.isOn = WorldAISettings.Instance.aiSettings.donations;
        _wai_unions.isOn = WorldAISettings.Instance.aiSettings.unifications;
        _wai_revolts.isOn = WorldAISettings.Instance.aiSettings.revolts;
        _wai_revoltNewNations.isOn = WorldAISettings.Instance.aiSettings.revoltNewNations;
        // The option order must match the enum order, because the selected index is cast straight
        // to and from RevoltGenerationType.
        _wai_revoltGeneration.ClearOptions();
        _wai_revoltGeneration.AddOptions(new System.Collections.Generic.List<string>()
        {
            LocalizationSystem.Localize("was_rg_manhattan"),
            LocalizationSystem.Localize("was_rg_euclidean"),
            LocalizationSystem.Localize("was_rg_random"),
            LocalizationSystem.Localize("was_rg_classic")
        });
        _wai_revoltGeneration.value = (int)WorldAISettings.Instance.aiSettings.revoltGeneration;
        _wai_removeExclaves.isOn = WorldAISettings.Instance.aiSettings.removeExclaves;
        _wai_createPuppets.isOn = WorldAISettings.Instance.aiSettings.createPuppets;
        _wai_puppetIntegration.isOn = WorldAISettings.Instance.aiSettings.puppetIntegration;
        _wai_puppetRevolts.isOn = WorldAISettings.Instance.aiSettings.puppetRevolts;
        _wai_allowRazing.isOn = WorldAISettings.Instance.aiSettings.allowRazing;
        // Same rule as the revolt list: the index maps directly onto CombatEfficiencyType, so
        // reordering these entries changes which mode is stored.
        _wai_combatEfficiency.ClearOptions();
        _wai_combatEfficiency.AddOptions(new System.Collections.Generic.List<string>()
        {
            LocalizationSystem.Localize("was_ce_random"),
            LocalizationSystem.Localize("was_ce_progressive"),
            LocalizationSystem.Localize("was_ce_static"),
        });
        _wai_combatEfficiency.value = (int)WorldAISettings.Instance.aiSettings.combatEfficiency;

        // Add Listeners
        _wai_loopingMap.onValueChanged.AddListener(delegate (bool isOn) { WorldAISettings.Instance.aiSettings.loopingMap = isOn; });
        _wai_startWars.onValueChanged.AddListener(delegate (bool isOn) { WorldAISettings.Instance.aiSettings.startWars = isOn; });
        _wai_alwaysAnnex.onValueChanged.AddListener(delegate (bool isOn) { WorldAISettings.Instance.aiSettings.alwaysAnnex = isOn; });
        _wai_joinAlliances.onValueChanged.AddListener(delegate (bool isOn) { WorldAISettings.Instance.aiSettings.joinAlliances = isOn; });
        _wai_createAlliances.onValueChanged.AddListener(delegate (bool isOn) { WorldAISettings.Instance.aiSettings.createAlliances = isOn; });
        _wai_leaveAlliances.onValueChanged.AddListener(delegate (bool isOn) { WorldAISettings.Instance.aiSettings.leaveAlliances = isOn; });
        // The slider gives a float, and the setting keeps the nearest integer. For example, 3.6 is
        // stored as 4.
        _wai_allianceSize.onValueChanged.AddListener(delegate (float value) { WorldAISettings.Instance.aiSettings.allianceSize = Mathf.RoundToInt(value); });
        _wai_corePurchases.onValueChanged.AddListener(delegate (bool isOn) { WorldAISettings.Instance.aiSettings.corePurchases = isOn; });
        _wai_donations.onValueChanged.AddListener(delegate (bool isOn) { WorldAISettings.Instance.aiSettings.donations = isOn; });
        _wai_unions.onValueChanged.AddListener(delegate (bool isOn) { WorldAISettings.Instance.aiSettings.unifications = isOn; });
        _wai_revolts.onValueChanged.AddListener(delegate (bool isOn) { WorldAISettings.Instance.aiSettings.revolts = isOn; });
        _wai_revoltNewNations.onValueChanged.AddListener(delegate (bool isOn) { WorldAISettings.Instance.aiSettings.revoltNewNations = isOn; });
        _wai_revoltGeneration.onValueChanged.AddListener(delegate (int valueIndex) { WorldAISettings.Instance.aiSettings.revoltGeneration = (AISettings.RevoltGenerationType)valueIndex; });
        _wai_removeExclaves.onValueChanged.AddListener(delegate (bool isOn) { WorldAISettings.Instance.aiSettings.removeExclaves = isOn; });
        _wai_allowRazing.onValueChanged.AddListener(delegate (bool isOn) { WorldAISettings.Instance.aiSettings.allowRazing = isOn; });
        _wai_createPuppets.onValueChanged.AddListener(delegate (bool isOn) { WorldAISettings.Instance.aiSettings.createPuppets = isOn; });
        _wai_puppetIntegration.onValueChanged.AddListener(delegate (bool isOn) { WorldAISettings.Instance.aiSettings.puppetIntegration = isOn; });
        _wai_puppetRevolts.onValueChanged.AddListener(delegate (bool isOn) { WorldAISettings.Instance.aiSettings.puppetRevolts = isOn; });
        _wai_combatEfficiency.onValueChanged.AddListener(delegate (int valueIndex) { WorldAISettings.Instance.aiSettings.combatEfficiency = (AISettings.CombatEfficiencyType)valueIndex; });
    }

    private void SetupTools()
    {
        // Set before its listener is attached below, so this first assignment writes nothing back.
        _t_coreToggle.isOn = AreaPainter.Instance.spawnCitiesAsCores;

        // All four tool toggles share ToolSwitch. A switch between grouped toggles can fire it
        // twice, once for off and once for on. It ignores the argument and reads every toggle, so
        // the last call decides.
        _t_spawnNations.onValueChanged.AddListener(ToolSwitch);

        _t_editTerrain.onValueChanged.AddListener(ToolSwitch);
        _t_terrainSlider.onValueChanged.AddListener(TerrainSizeChanged);

        _t_editTerritory.onValueChanged.AddListener(ToolSwitch);
        _t_territorySlider.onValueChanged.AddListener(TerritorySizeChanged);

        _t_spawnCities.onValueChanged.AddListener(ToolSwitch);
        _t_coreToggle.onValueChanged.AddListener(delegate (bool isOn) { AreaPainter.Instance.spawnCitiesAsCores = isOn; });
    }

    private void ToolSwitch(bool isOn)
    {
        // Pauses on every tool change, including a change to no tool.
        PauseManager.Instance.SetPause(true);

        // If several tools are on at once, this order decides which wins: nations, then terrain,
        // then territory, then cities. Only terrain and territory pass their slider size.
        if (_t_spawnNations.isOn)
            AreaPainter.Instance.SetPaintType(AreaPainter.PaintType.Nation, 0f);
        else if (_t_editTerrain.isOn)
            AreaPainter.Instance.SetPaintType(AreaPainter.PaintType.Terrain, _t_terrainSlider.value);
        else if (_t_editTerritory.isOn)
            AreaPainter.Instance.SetPaintType(AreaPainter.PaintType.Territory, _t_territorySlider.value);
        else if (_t_spawnCities.isOn)
            AreaPainter.Instance.SetPaintType(AreaPainter.PaintType.City, 0f);
        else
            AreaPainter.Instance.SetPaintType(AreaPainter.PaintType.None, 0f);
    }

    private void TerrainSizeChanged(float size)
    {
        // Resizes the brush only while its own tool is active. Otherwise the slider value is
        // picked up on the next ToolSwitch. The size is truncated, so 2.9 becomes 2.
        if (AreaPainter.Instance.paintType == AreaPainter.PaintType.Terrain)
            AreaPainter.Instance.UpdateBrushMesh((int)size);
    }

    private void TerritorySizeChanged(float size)
    {
        if (AreaPainter.Instance.paintType == AreaPainter.PaintType.Territory)
            AreaPainter.Instance.UpdateBrushMesh((int)size);
    }

    private void UpdateTools()
    {
        // A destroyed nation is shown the same as having no selection.
        if (Session.Instance.selectedNation != null && !Session.Instance.selectedNation.destroyed)
        {
            _t_territorySelectedNation.text = Session.Instance.selectedNation.name;
            _t_territorySelectedNation.color = Session.Instance.selectedNation.GetTextColor();
            // The backdrop is the Image on the label's parent, tinted with the nation's colour.
            _t_territorySelectedNation.transform.parent.GetComponent<Image>().color = Session.Instance.selectedNation.color;
        }
        else
        {
            _t_territorySelectedNation.text = LocalizationSystem.Localize("gm_no_nation_selected");
            _t_territorySelectedNation.color = Color.black;
            // Neutral grey backdrop for the no-nation state.
            _t_territorySelectedNation.transform.parent.GetComponent<Image>().color = new Color32(185, 185, 185, 255);
        }
    }
}
