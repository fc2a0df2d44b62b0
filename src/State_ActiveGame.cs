/*
 * Runs the game itself. Enter closes the setup UI, shows the bottom canvas, clears the selection,
 * marks the session active, sets up ranks, enables input and fades music in unless the game is
 * paused. While unpaused, each frame advances game time, makes moves and updates stats, and each
 * frame handles the menu and the space-bar pause toggle. Each late frame ends wars and updates the
 * map.
 */
using UnityEngine;

public class State_ActiveGame : BaseState
{
    public State_ActiveGame(Session stateMachine) : base("State_ActiveGame", stateMachine){}

    public override void Enter()
    {
        base.Enter();
        SetupUI.Instance.CloseAnySetupUI();
        
        BottomCanvas.Instance.bottomCanvas.enabled = true;
        
        NationView.Instance.FollowNationChanges();
        NationActionsView.Instance.FollowNationChanges();
        Session.Instance.SetSelectedNation(null);

        Session.Instance.activeStateOn = true;
        Map.Instance.SetupRanks();
        Inputs.Instance.EnableInputs();
        
        // When entering paused, as the saved-game and scenario paths do, music is not started and
        // musicStarted stays false.
        if (!Session.Instance.gamePaused)
        {
            MusicStarter.Instance.FadeMusicIn(3f);
            Session.Instance.musicStarted = true;
        }
        
        SteamStatsManager.SteamStatsUpdate();
    }

    public override void Exit()
    {
        base.Exit();

    }

    public override void LateUpdateLogic()
    {
        base.LateUpdateLogic();

        Events.Instance.EndWars();
        Map.Instance.LateUpdateMap();
    }

    public override void UpdateLogic()
    {
        base.UpdateLogic();
        
        if (!Session.Instance.gamePaused)
        {
            Events.Instance.inGameTime += Time.deltaTime;
            Events.Instance.MakeMoves();
            
            StatsManager.Instance.StatsUpdate();
        }
        
        PauseManager.Instance.HandleShowMenu();
        
        if (Input.GetKeyDown(KeyCode.Space))
        {
            PauseManager.Instance.TogglePause();
        }
    }
}
