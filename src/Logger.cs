/*
 * Prefixes Unity console messages with a category name. In the editor the prefix is bold and
 * colored through rich-text tags, and in builds plain text is used.
 */
using System;
using UnityEngine;

public static class Logger
{
    public enum Category
    {
        General,
        Timer,
        SteamAPI,
        SteamWorkshop,
        AdMob,
        UnityPurchasing,
        FileReading,
        WorkshopItemPage,
        NationView,
        GameEvents,
        EventStopper,
    }

    /// <summary>
    /// Several store and platform categories share one color. Categories without a case fall back
    /// to white.
    /// </summary>
    public static string GetColorFromCategory(Category category)
    {
        switch (category)
        {
            case Category.General:
                return "#f58d42";

            case Category.EventStopper:
                return "#edce32";

            case Category.SteamAPI:
            case Category.SteamWorkshop:
            case Category.AdMob:
            case Category.UnityPurchasing:
                return "#75c6e6";

            case Category.GameEvents:
                return "#0d630c";

            default:
                return "#ffffff";
        }
    }

    /// <summary>
    /// Forwards to Log unchanged, so API messages are formatted the same way as other log messages.
    /// </summary>
    public static void LogApi(object logObject, Category category)
    {
        Log(logObject, category);
    }

    public static void Log(object logObject, Category category)
    {
        if (!Application.isEditor)
        {
            Debug.Log($"{category}: {logObject}");
        }
        else
        {
            Debug.Log($"<color={GetColorFromCategory(category)}><b>{category}</b></color>: {logObject}");
        }
    }

    public static void Warning(object logObject, Category category)
    {
        if (!Application.isEditor)
        {
            Debug.LogWarning($"{category}: {logObject}");
        }
        else
        {
            Debug.LogWarning($"<color=yellow><b>{category}</b></color>: {logObject}");
        }
    }

    /// <summary>
    /// The message is logged first, and then the exception if given, so the stack trace follows its
    /// description in the console.
    /// </summary>
    public static void Error(object logObject, Category category, Exception e = null)
    {
        if (!Application.isEditor)
        {
            Debug.LogError($"{category}: {logObject}");
        }
        else
        {
            Debug.LogError($"<color=red><b>{category}</b></color>: {logObject}");
        }

        if (e != null)
        {
            Debug.LogException(e);
        }
    }
}
