// Stand-in for the Discord GameSDK (not its code): the activity is printed, callbacks run in RunCallbacks.
using System;
using System.Collections.Generic;

namespace Discord
{
    public enum CreateFlags { NoRequireDiscord = 1 }

    public enum Result { Ok = 0 }

    public class ResultException : Exception
    {
        public readonly Result Result;
    }

    public struct ActivityTimestamps
    {
        public long Start;
    }

    public struct ActivityAssets
    {
        public string LargeImage;
        public string LargeText;
    }

    public struct Activity
    {
        public string State;
        public string Details;
        public ActivityTimestamps Timestamps;
        public ActivityAssets Assets;
    }

    public class ActivityManager
    {
        public delegate void UpdateActivityHandler(Result result);
        public delegate void ClearActivityHandler(Result result);
        readonly Discord discord;

        internal ActivityManager(Discord discord)
        {
            this.discord = discord;
        }

        public void UpdateActivity(Activity activity, UpdateActivityHandler callback)
        {
            Console.WriteLine($"[Discord] activity: details=\"{activity.Details}\" state=\"{activity.State}\" start={activity.Timestamps.Start} " +
                $"large_image={activity.Assets.LargeImage} large_text=\"{activity.Assets.LargeText}\"");
            // The callback always gets Result.Ok on the next RunCallbacks, whatever the activity
            // holds.
            discord.pending.Add(() => callback(Result.Ok));
        }

        public void ClearActivity(ClearActivityHandler callback)
        {
            Console.WriteLine("[Discord] activity cleared");
            discord.pending.Add(() => callback(Result.Ok));
        }
    }

    public class Discord : IDisposable
    {
        internal readonly List<Action> pending = new List<Action>();
        readonly ActivityManager activityManager;

        /// <summary>
        /// This constructor never throws and ignores flags, while the real one throws
        /// ResultException when it cannot reach Discord.
        /// </summary>
        public Discord(long clientId, ulong flags)
        {
            activityManager = new ActivityManager(this);
            Console.WriteLine($"[Discord] client {clientId} started");
        }

        public ActivityManager GetActivityManager() => activityManager;

        public void RunCallbacks()
        {
            Action[] due = pending.ToArray();
            pending.Clear();
            foreach (Action callback in due) callback();
        }

        public void Dispose()
        {
            pending.Clear();
            Console.WriteLine("[Discord] client closed");
        }
    }
}
