// Stand-in for UnityEngine's Time and Debug (not Unity's code): Engine.Step advances the clock; logs go to the console.
using System;

namespace UnityEngine
{
    public static class Time
    {
        static float scale = 1f;

        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get { return scale; }
            set { scale = Math.Max(0f, value); }
        }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            // The step is scaled but never capped, unlike Unity, which limits deltaTime to
            // Time.maximumDeltaTime.
            deltaTime = dt * scale;
            time += deltaTime;
            unscaledTime += dt;
            frameCount++;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    }
}
