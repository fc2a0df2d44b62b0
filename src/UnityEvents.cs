/// <summary>
/// Analytics events; with no analytics service connected they are logged.
/// </summary>
public static class UnityEvents
{
    public static void SendEvent(string name)
    {
        Logger.Log("Analytics event: " + name, Logger.Category.General);
    }
}
