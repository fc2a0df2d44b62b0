/*
 * Runs the game session as a single state machine on top of BaseStateMachine, with one instance
 * reachable through Instance. Awake builds the state objects once, and Start then enters the
 * create-map state, or no state in editor mode. Its public fields hold the flags and speed that
 * the states and UI scripts read and write between frames. SetSelectedNation is the one way to
 * change the selection, and it raises selectedNationChanged for panels such as SetupUI to react.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

public class Session : BaseStateMachine
{
    /// <summary>
    /// Assigned in Awake; a later duplicate removes itself and leaves this reference pointing at
    /// the first instance.
    /// </summary>
    public static Session Instance;
    
    [SerializeField] private AudioMixer audioMixer = null;

    /// <summary>
    /// SpeedAdjust writes this and mirrors it into Time.timeScale, and State_CreateMap resets it to
    /// 1.
    /// </summary>
    [HideInInspector] public float gameSpeed = 1;
    
    [HideInInspector] public State_CreateMap createMapState;
    [HideInInspector] public State_Setup setupState;
    /// <summary>
    /// This is a separate State_Setup object from setupState, so each keeps its own handlers and
    /// both are cleaned up in OnDestroy.
    /// </summary>
    [HideInInspector] public State_Setup manualSpawnState;
    [HideInInspector] public State_ActiveGame activeGameState;
    /// <summary>
    /// Set true by State_ActiveGame.Enter; while it is false, DisplayCrossings and DisplayTerrain
    /// return true whatever the settings say.
    /// </summary>
    [HideInInspector] public bool activeStateOn = false;
    [HideInInspector] public bool musicStarted = false;
    [HideInInspector] public bool gamePaused = false;
    [HideInInspector] public bool showMenu = false;
    [HideInInspector] public bool isChangingColor = false;
    [HideInInspector] public string scenarioName = null;
    [HideInInspector] public bool allianceView;

    /// <summary>
    /// Compared with a nation's maxArea using &gt;=, so a maxArea of 3000 counts as kingdom rank
    /// but not empire rank.
    /// </summary>
    [HideInInspector] public int kingdomRank = 2000;
    [HideInInspector] public int empireRank = 5000;
    
    public Nation selectedNation { get; private set; }
    
    public bool isEditor;
    
    public event Action<Nation> selectedNationChanged;

    public void SetSelectedNation(Nation nation)
    {
        selectedNation = nation;
        Logger.Log("Selected nation is no " + (nation != null ? nation.ToString() : "NULL"), Logger.Category.GameEvents);

        // The whole map is redrawn only under the diplomatic view setting or while territory is
        // being painted, and this happens before any listener hears of the change.
        if (Settings.diploView || AreaPainter.Instance.IsPaintingTerritory())
        {
            Map.Instance.UpdateWholeMap();
        }

        // Listeners get the new selection, which can be null.
        selectedNationChanged?.Invoke(selectedNation);
    }
    
    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            // Only this component is removed, not its GameObject.
            Destroy(this);
            return;
        }

        Instance = this;
        
        //in case of failure, we unpause
        Time.timeScale = 1;

        // Start runs after Awake, so the states exist by the time GetInitialState returns
        // createMapState.
        createMapState = new State_CreateMap(this);
        setupState = new State_Setup(this);
        manualSpawnState = new State_Setup(this);
        activeGameState = new State_ActiveGame(this);
    }

    private void OnDestroy()
    {
        // The null checks cover a duplicate that returned from Awake before creating any states.
        setupState?.RemoveHandlers();
        manualSpawnState?.RemoveHandlers();
    }

    protected override BaseState GetInitialState()
    {
        if (isEditor)
        {
            // With no initial state, Start skips Enter, and Update and LateUpdate do nothing until
            // ChangeState is called.
            return null;
        }
        else
        {
            return createMapState;
        }
    }

    public bool DisplayCrossings()
    {
        return !this.activeStateOn || Settings.displayCrossings;
    }
    
    public bool DisplayTerrain()
    {
        return !this.activeStateOn || Settings.displayTerrain;
    }
    
    public void SetAudio()
    {
        // Stored volumes are passed straight to the exposed mixer parameters; a missing key reads
        // as 0, or as -10 for music, as in AudioLevelManager.
        audioMixer.SetFloat(AudioLevelManager.gameAudioKey, PlayerPrefs.GetInt(AudioLevelManager.gameAudioKey));
        audioMixer.SetFloat(AudioLevelManager.uiAudioKey, PlayerPrefs.GetInt(AudioLevelManager.uiAudioKey));
        audioMixer.SetFloat(AudioLevelManager.musicAudioKey, PlayerPrefs.GetInt(AudioLevelManager.musicAudioKey, -10));
    }

    public bool isEmpireRank(Nation nation)
    {
        return nation.maxArea >= empireRank;
    }

    public bool isKingdomRank(Nation nation)
    {
        return nation.maxArea >= kingdomRank;
    }
}
