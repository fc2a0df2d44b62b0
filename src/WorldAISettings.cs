/// <summary>
/// Holds the world AI rules across scene loads, so rules chosen in one game carry into the next.
/// </summary>
public class WorldAISettings : MySingletonPersistent<WorldAISettings>
{
    public AISettings aiSettings = new AISettings();
}
