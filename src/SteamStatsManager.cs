/*
 * Counts how often each kind of map, scenario or save is played, as Steam user stats. Start
 * registers the Steam callbacks, subscribes IncrementMapStats to the static steamStatsUpdate event
 * and requests the current stats, and OnUserStatsReceived then marks them as received. Each
 * SteamStatsUpdate call raises the event. IncrementMapStats then picks one stat name from how the
 * game was started and where its data came from, increments that stat and stores it.
 */
using Steamworks;
using System;

public class SteamStatsManager : MySingletonPersistent<SteamStatsManager>
{
    /// <summary>
    /// Held in fields so the callback registrations stay referenced for the life of this object.
    /// </summary>
    private Callback<UserStatsReceived_t> userStatsRequestCallback;
    private Callback<UserStatsStored_t> userStatsStoredCallback;

    private bool statsReceived;

    private void Start()
    {
        if (SteamManager.Initialized)
        {
            userStatsRequestCallback = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
            userStatsStoredCallback = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
            steamStatsUpdate += IncrementMapStats;
            // Stats must be received before GetStat and SetStat. OnUserStatsReceived sets
            // statsReceived when they arrive.
            SteamUserStats.RequestCurrentStats();
        }
        else
        {
            Logger.Warning("Steamworks not initialized", Logger.Category.SteamAPI);
        }
    }

    /// <summary>
    /// Static entry point for other code. It does nothing when no handler is subscribed, as happens
    /// when Steamworks was not initialized at Start.
    /// </summary>
    public static void SteamStatsUpdate()
    {
        steamStatsUpdate?.Invoke();
    }

    public static event Action steamStatsUpdate;

    private void IncrementMapStats()
    {
        // Stays empty when no branch below matches, such as an unlisted init state or data source,
        // and then nothing is written.
        string statToIncrement = "";

        if (SteamManager.Initialized && statsReceived)
        {
            // An empty map takes its source from Settings.dataToLoadInGame, while scenarios read
            // it from the data DataPersistenceManager has loaded.
            if (Settings.initState == Settings.InitState.PlayEmptyMap)
            {
                if (Settings.dataToLoadInGame.dataSource == GameData.DataSource.Premade)
                {
                    statToIncrement = "map_default_plays";
                }
                else if (Settings.dataToLoadInGame.dataSource == GameData.DataSource.Custom)
                {
                    statToIncrement = "map_custom_plays";
                }
                else if (Settings.dataToLoadInGame.dataSource == GameData.DataSource.Workshop)
                {
                    statToIncrement = "map_workshop_plays";
                }
            }
            else if (Settings.initState == Settings.InitState.EditScenario || Settings.initState == Settings.InitState.PlayScenario)
            {
                GameData.DataSource source = DataPersistenceManager.Instance.GetLoadedData().dataSource;

                if (source == GameData.DataSource.Premade)
                {
                    statToIncrement = "sce_default_plays";
                }
                else if (source == GameData.DataSource.Custom)
                {
                    statToIncrement = "sce_custom_plays";
                }
                else if (source == GameData.DataSource.Workshop)
                {
                    statToIncrement = "sce_workshop_plays";
                }
            }
            else if (Settings.initState == Settings.InitState.PlaySave)
            {
                statToIncrement = "save_plays";
            }

            if (!string.IsNullOrEmpty(statToIncrement))
            {
                // A stat is written only if its current value could be read. The value is
                // incremented locally, so a stored count of 4 becomes 5.
                if (SteamUserStats.GetStat(statToIncrement, out int value))
                {
                    value++;
                    SteamUserStats.SetStat(statToIncrement, value);
                    // Records the interface language with each play: 0 for English, 1 for any
                    // other language.
                    SteamUserStats.SetStat("language", LocalizationSystem.GetCurrentLanguage() == LocalizationSystem.Language.English ? 0 : 1);
                    Logger.LogApi($"Stat {statToIncrement} saved with value of {value}", Logger.Category.SteamAPI);
                    // Uploads the changed stats. The outcome arrives later in OnUserStatsStored.
                    SteamUserStats.StoreStats();
                }
            }
        }
        else
        {
            Logger.Warning("SteamManager not Initialized. Stats will not be saved", Logger.Category.SteamAPI);
        }
    }

    private void OnDisable()
    {
        // The event is static and outlives this object, so the handler is removed here.
        steamStatsUpdate -= IncrementMapStats;
    }

    private void OnUserStatsStored(UserStatsStored_t pCallback)
    {
        if (pCallback.m_eResult == EResult.k_EResultOK)
        {
            Logger.LogApi("User Stats Stored Successfully", Logger.Category.SteamAPI);
        }
        else
        {
            Logger.Error("User stats storing failed", Logger.Category.SteamAPI);
        }
    }

    private void OnUserStatsReceived(UserStatsReceived_t pCallback)
    {
        if (pCallback.m_eResult == EResult.k_EResultOK)
        {
            Logger.LogApi("User Stats Requested Successfully", Logger.Category.SteamAPI);
            statsReceived = true;
        }
        else
        {
            Logger.Error("STEAM: User stats request failed", Logger.Category.SteamAPI);
        }
    }
}
