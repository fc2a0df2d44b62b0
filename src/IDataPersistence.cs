/// <summary>
/// Scene objects that write their state into the shared GameData when the game or a scenario is
/// saved.
/// </summary>
public interface IDataPersistence
{
    void SaveData(GameData data, bool scenario);
}
