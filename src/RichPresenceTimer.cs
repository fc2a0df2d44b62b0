/*
 * While the session is in its active state, sends Steam and Discord presence every ten real
 * seconds, showing the current year and the nation with the largest area. The start time is taken
 * once, as Unix seconds, and sent to Discord as the session start.
 */
using System;
using System.Linq;
using UnityEngine;

public class RichPresenceTimer : MonoBehaviour
{
    private float timer = 0f;
    private long startTime = 0;
    private bool startTimeSet = false;

    // Update is called once per frame
    void Update()
    {
        if (!Session.Instance.activeStateOn) return;
        if (!startTimeSet) {
            startTime = Convert.ToInt64((DateTime.UtcNow - DateTime.UnixEpoch).TotalSeconds);
            startTimeSet = true;
        }
        // Unscaled time keeps the interval independent of game speed. Because timer starts at
        // zero, the first active frame sends at once.
        timer -= Time.unscaledDeltaTime;
        if (timer < 0f) {
            ActionService.SteamRichPresence("#Status_SimulatingWorldInTheYearX", TimeFunctions.GetCurrentYear());
            Nation leader = Events.activeNations.OrderByDescending(o => o.area).First();
            ActionService.DiscordRichPresence($"Simulating a World in {TimeFunctions.GetCurrentYear()}", $"{leader.name} is in the lead!", startTime);
            timer = 10f;
        }
    }
}
