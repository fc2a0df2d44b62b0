using UnityEngine;

public class State_Setup : BaseState
{
    public State_Setup(Session stateMachine) : base("State_Setup", stateMachine) { }

    /// <summary>
    /// Handlers are added here and removed in Exit or with the scene, so setup-play events reach
    /// this state only while it is active.
    /// </summary>
    public override void Enter()
    {
        base.Enter();
        ActionService.randomSetupPlay += PlayRandomSetup;
        ActionService.scenarioSetupPlay += PlayScenario;
        SetupUI.Instance.InitializeSetupUI();
        // Editing an existing scenario skips the method prompt and goes straight to scenario
        // setup.
        if (Settings.initState == Settings.InitState.EditScenario) // Load scenario
        {
            SetupUI.Instance.BeginScenarioSetup();
            return;
        }

        // The three callbacks match the three button keys in order: create scenario, randomize
        // world, quit to scene 0.
        ModalWindowPanel.Instance.Show(LocalizationSystem.Localize("setup_m_method"), null, LocalizationSystem.Localize("setup_m_advice"), "setup_m_create_scenario", "setup_m_randomize_world", "quit",
        () => SetupUI.Instance.BeginScenarioSetup(), () => SetupUI.Instance.BeginRandomSetup(), () => FadeCanvas.Instance.FadeToScene(0));
    }

    public override void Exit()
    {
        base.Exit();
        RemoveHandlers();
        SetupUI.Instance.Unfollow();
        SetupUI.Instance.CloseAnySetupUI();
    }

    /// <summary>
    /// Also called when the game scene is unloaded, since the static events outlive the scene.
    /// </summary>
    public void RemoveHandlers()
    {
        ActionService.randomSetupPlay -= PlayRandomSetup;
        ActionService.scenarioSetupPlay -= PlayScenario;
    }

    public override void LateUpdateLogic()
    {
        base.LateUpdateLogic();
        Map.Instance.LateUpdateMap();
    }

    public override void UpdateLogic()
    {
        base.UpdateLogic();
        SetupUI.Instance.UpdateSetup();
        PauseManager.Instance.HandleShowMenu();
    }

    /// <summary>
    /// Resets the painter to land without erasing and pauses before entering the game state.
    /// </summary>
    private void PlayScenario()
    {
        AreaPainter.Instance.territoryEraseOn = false;
        AreaPainter.Instance.selectedTerrain = LandTile.Type.Land;
        PauseManager.Instance.SetPause(true);
        ModalAlertPanel.Instance.Show("", LocalizationSystem.Localize("press_space"), false, 5f);
        stateMachine.ChangeState(((Session)stateMachine).activeGameState);
    }

    /// <summary>
    /// Nations and cities are spawned before the state change, so the game state starts with them
    /// present.
    /// </summary>
    private void PlayRandomSetup()
    {
        Events.Instance.SpawnRandomNationsAndCities();
        stateMachine.ChangeState(((Session)stateMachine).activeGameState);
    }
}
