using UnityEngine;

/// <summary>
/// Game time is counted in months, 12 to a year: Events.gameStartTime is the starting date and
/// Events.inGameTime the months played since. Years round down, so months -1 to -12 are year -1.
/// </summary>
public static class TimeFunctions
{
    public static int MonthsToYears(float months)
    {
        return Mathf.FloorToInt(months / 12f);
    }

    public static float YearsToMonths(this int years)
    {
        return years * 12f;
    }

    /// <summary>
    /// Calendar year of a date given in months since the game started.
    /// </summary>
    public static int MonthsToYearsInGame(float months)
    {
        return MonthsToYears(Events.Instance.gameStartTime + months);
    }

    public static int GetCurrentYear()
    {
        return MonthsToYearsInGame(Events.Instance.inGameTime);
    }

    /// <summary>
    /// Month of the year, 0 for January to 11 for December, as in the "month_" localization keys.
    /// </summary>
    public static int GetCurrentMonth()
    {
        return MonthOfYear(Events.Instance.gameStartTime + Events.Instance.inGameTime);
    }

    public static int GetNationAge(Nation nation)
    {
        return MonthsToYears(nation.GetAge());
    }

    /// <summary>
    /// Date a save or scenario has reached, e.g. "March 1444".
    /// </summary>
    public static string GetGameDataTimeText(DataCollection data)
    {
        float months = data.gameData.startingYear.YearsToMonths() + data.gameData.currentGameTime;
        return LocalizationSystem.Localize("month_" + MonthOfYear(months)) + " " + MonthsToYears(months);
    }

    static int MonthOfYear(float months)
    {
        return Mathf.FloorToInt(months) - MonthsToYears(Mathf.FloorToInt(months)) * 12;
    }
}
