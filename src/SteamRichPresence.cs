/*
 * Publishes the game's status to Steam rich presence when ActionService.steamRichPresence is
 * raised, provided Steamworks was up at Start. The saved "Rich Presence" preference, on by
 * default, gates it: when it is off, steam_display is cleared, and a negative year leaves
 * currentYear unchanged.
 */
using Steamworks;
using UnityEngine;

public class SteamRichPresence : MySingletonPersistent<SteamRichPresence>
{
    private void Start()
    {
        Settings.richPresence = PlayerPrefs.GetInt("Rich Presence", 1) > 0;
        if (SteamManager.Initialized)
        {
            ActionService.steamRichPresence += UpdateRichPresence;
        }
    }

    private void UpdateRichPresence(string token, int year)
    {
        if (!Settings.richPresence)
        {
            SteamFriends.SetRichPresence("steam_display", null);
            return;
        }

        if (year >= 0)
        {
            SteamFriends.SetRichPresence("currentYear", year.ToString());
        }
        SteamFriends.SetRichPresence("steam_display", token);
    }

    private void OnDisable()
    {
        ActionService.steamRichPresence -= UpdateRichPresence;
    }
}
