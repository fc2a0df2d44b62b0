using Steamworks;

/// <summary>
/// Starts the Steam API once for the whole run: Initialized tells whether it came up, callbacks
/// run every frame, and it shuts down when the game quits.
/// </summary>
public class SteamManager : MySingletonPersistent<SteamManager>
{
    public static bool Initialized { get; private set; }

    public override void Awake()
    {
        base.Awake();

        // A duplicate brought by a reloaded scene leaves the running API alone.
        if (Instance != this || Initialized) return;

        Initialized = SteamAPI.Init();
        if (!Initialized)
        {
            Logger.Warning("SteamAPI.Init failed, Steam features are off", Logger.Category.SteamAPI);
        }
    }

    private void Update()
    {
        if (Initialized && Instance == this)
        {
            SteamAPI.RunCallbacks();
        }
    }

    private void OnApplicationQuit()
    {
        if (Initialized && Instance == this)
        {
            Initialized = false;
            SteamAPI.Shutdown();
        }
    }
}
