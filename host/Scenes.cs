// The build's scene list: Engine.SceneBuilder builds scene <index> in code.
namespace Host
{
    public static class Scenes
    {
        public static void Build(int index)
        {
            if (DataPersistenceManager.Instance == null)
                Persistent();
            switch (index)
            {
                case 0:
                    MenuSceneBuilder.Build();
                    break;
                case 1:
                    GameSceneBuilder.Build();
                    break;
                case 2:
                    EditorSceneBuilder.Build();
                    break;
            }
        }

        // The DontDestroyOnLoad singletons (they sit in the first scene loaded; their Awake keeps them across loads).
        public static void Persistent()
        {
            Kit.Obj("SteamManager").AddComponent<SteamManager>();
            Kit.Obj("DataPersistenceManager").AddComponent<DataPersistenceManager>();
            Kit.Obj("WorldAISettings").AddComponent<WorldAISettings>();
            Kit.Obj("SteamRichPresence").AddComponent<SteamRichPresence>();
            Kit.Obj("SteamStatsManager").AddComponent<SteamStatsManager>();
            Kit.Obj("DiscordRichPresence").AddComponent<DiscordRichPresence>();
        }
    }
}
