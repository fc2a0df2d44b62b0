/*
 * Builds the map according to Settings.initState and hands off immediately from Enter. Saved games
 * and scenarios load paused and go to the active game state, while scenario editing and empty maps
 * go to setup. Exit clears the LandTile flag set in Enter, fades the screen in and applies the
 * stored audio levels.
 */
using UnityEngine;

public class State_CreateMap : BaseState
{
    public State_CreateMap(Session stateMachine) : base("State_CreateMap", stateMachine){}
    
    public override void Enter()
    {
        base.Enter();

        // This flag stays set for the whole map build and is cleared in Exit.
        LandTile._insertDelegatesDuringSafetyCheck = true;

        BottomCanvas.Instance.bottomCanvas.enabled = false;
        Session.Instance.gameSpeed = 1;
        
        // An initState that matches none of these branches leaves the session in this state, and
        // its update hooks do nothing.
        if (Settings.initState == Settings.InitState.PlaySave)
        {
            PauseManager.Instance.SetPause(true);
            Map.Instance.CreateMapFromGameData();
            ModalAlertPanel.Instance.Show("", LocalizationSystem.Localize("press_space"), false, 5f);
            // ChangeState is called from inside Enter, so this state's Exit and the next state's
            // Enter both finish before this Enter returns.
            stateMachine.ChangeState(((Session)stateMachine).activeGameState);
        }
        else if (Settings.initState == Settings.InitState.PlayScenario)
        {
            PauseManager.Instance.SetPause(true);
            Map.Instance.CreateMapFromGameData();
            ModalAlertPanel.Instance.Show("", LocalizationSystem.Localize("press_space"), false, 5f);
            stateMachine.ChangeState(((Session)stateMachine).activeGameState);
        }
        else if (Settings.initState == Settings.InitState.EditScenario)
        {
            Map.Instance.CreateMapFromGameData();
            stateMachine.ChangeState(((Session)stateMachine).setupState);
        }
        else if (Settings.initState == Settings.InitState.PlayEmptyMap)
        {
            DataPersistenceManager.Instance.NewGame();
            Map.Instance.CreateEmptyMap();
            stateMachine.ChangeState(((Session)stateMachine).setupState);
        }
    }

    public override void Exit()
    {
        base.Exit();

        LandTile._insertDelegatesDuringSafetyCheck = false;

        FadeCanvas.Instance.FadeIn();
        
        Session.Instance.SetAudio();
    }

    public override void LateUpdateLogic()
    {
        base.LateUpdateLogic();
    }

    public override void UpdateLogic()
    {
        base.UpdateLogic();
    }
}
