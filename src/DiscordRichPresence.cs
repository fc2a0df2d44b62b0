/*
 * Shows Discord rich presence for text sent through ActionService.discordRichPresence. Start
 * creates the client and subscribes, and Update pumps RunCallbacks every frame so activity results
 * arrive. Any exception during setup, callbacks or activity calls destroys this object. OnDisable
 * unsubscribes and disposes the client.
 */
using System;
using Discord;
using UnityEngine;

public class DiscordRichPresence : MySingletonPersistent<DiscordRichPresence>
{
    private Discord.Discord discord;
    long clientId = 0; // DISCORD_APPLICATION_ID

    void Start()
    {
        try
        {
            discord = new Discord.Discord(clientId, (ulong)Discord.CreateFlags.NoRequireDiscord);
            ActionService.discordRichPresence += SetPresence;
        }
        catch (ResultException e)
        {
            Logger.Warning("Discord Setup Failed: " + e.Result, Logger.Category.SteamAPI);
            Destroy(gameObject);
        }
    }
    void OnDisable()
    {
        ActionService.discordRichPresence -= SetPresence;
        discord?.Dispose();
    }

    void Update()
    {
        try
        {
            discord.RunCallbacks();
        }
        catch
        {
            Destroy(gameObject);
        }
    }

    void SetPresence(string details, string state, long timestamp)
    {
        // A negative timestamp means now, as whole seconds since the Unix epoch.
        if (timestamp < 0) timestamp = Convert.ToInt64((DateTime.UtcNow - DateTime.UnixEpoch).TotalSeconds);
        var activity = new Activity
        {
            Details = details,
            State = state,
            Assets =
            {
                LargeImage = "game_logo_1",
                LargeText = "Play now on PC or Mobile!",
            },
            Timestamps = {
                Start = timestamp
            }
        };
        // With rich presence turned off, any shown activity is cleared rather than left in place.
        if (Settings.richPresence) 
            UpdateStatus(activity);
        else 
            ClearStatus();
    }
    void UpdateStatus(Activity activity)
    {
        try
        {
            discord.GetActivityManager().UpdateActivity(activity, res =>
            {
                // A non-Ok result only logs a warning; the object is destroyed only on exceptions.
                if (res != Result.Ok) Debug.LogWarning("Failed to connect to Discord");
            });
        }
        catch
        {
            Destroy(gameObject);
        }
    }
    void ClearStatus()
    {
        try
        {
            discord.GetActivityManager().ClearActivity(res =>
            {
                if (res != Result.Ok) Debug.LogWarning("Failed to connect to Discord");
            });
        }
        catch
        {
            Destroy(gameObject);
        }
    }
}
