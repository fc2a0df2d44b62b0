/*
 * Acts as a static event hub: each method raises its matching event with the given arguments, and
 * does nothing when no one has subscribed because of the null-conditional invoke. Subscribers
 * attach to the static events directly, so they must detach themselves, as AreaPainterHelp does in
 * OnDisable.
 */
using System;

/// <summary>
/// Class for global actions
/// </summary>
public class ActionService
{
    public static event Action<Nation> luckChanged;
    public static event Action randomSetupPlay;
    public static event Action scenarioSetupPlay;
    public static event Action<AreaPainter.PaintType> paintTypeChanged;
    public static event Action<bool> fullVersionStateChange;
    public static event Action<string, int> steamRichPresence;
    public static event Action<string, string, long> discordRichPresence;
    public static event Action<float> uiScaleChanged;
    public static event Action<bool> dummy;

    public static void Dummy(bool state)
    {
        dummy?.Invoke(state);
    }

    public static void LuckChanged(Nation nation) {
        luckChanged?.Invoke(nation);
    }

    public static void RandomSetupPlay() {
        randomSetupPlay?.Invoke();
    }

    public static void ScenarioSetupPlay() {
        scenarioSetupPlay?.Invoke();
    }

    public static void PaintTypeChanged(AreaPainter.PaintType paintType)
    {
        paintTypeChanged?.Invoke(paintType);
    }

  public static void FullVersionStateChange(bool hasAccess)
  {
    // The setting is stored before the event fires, so handlers that read Settings.fullVersion see
    // the new value.
    Logger.Log($"Full Version Access changed to: {hasAccess}", Logger.Category.UnityPurchasing);
        Settings.fullVersion = hasAccess;
    fullVersionStateChange?.Invoke(hasAccess);
  }

  public static void SteamRichPresence(string token, int year = -1)
  {
      // A year of -1, the default, is passed on unchanged, and subscribers decide how to treat it.
      steamRichPresence?.Invoke(token, year);
  }

    public static void DiscordRichPresence(string details, string state, long timeStamp = -1)
    {
        discordRichPresence?.Invoke(details, state, timeStamp);
    }

    public static void UIScaleChanged(float scale)
    {
        uiScaleChanged?.Invoke(scale);
    }

}
