/*
 * Static settings that live for the whole run, across scene loads. initState and dataToLoadInGame
 * tell the next scene what to start; PauseManager's save path sets initState to PlaySave. Each
 * popup flag gates one group of PopupCommands text methods, and richPresence and the display flags
 * hold the other options with their defaults.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Settings
{
    //Settings that won't change between loads
    //Settings.cs is only for debugging or rare settings!
    public enum InitState { PlayEmptyMap, PlaySave, PlayScenario, EditScenario }
    public static InitState initState;
    public static DataCollection dataToLoadInGame;
    public static bool fullVersion = true;
    public static int randomNationsToSpawn = 100, randomCitiesToSpawn = 0;
    public static float dayZeroTime = 0f;
    public static bool gameOpened = false;
    public static bool workshopRulesAccepted = false;

    //Custom maps
    public static List<Texture2D> customMaps = new();

    //Changeable settings, with defaults
    //View policy
    public static bool diploView = true;
    //Map UI
    public static bool displayCrossings = true;
    public static bool displayTerrain = true, displayIcons = true, displayGold = true, displayNationNames = true, displayCityNames = true;
    public static bool displayPuppetColors = false;
    /// <summary>
    /// Gates every sprite popup in PopupCommands at once, separately from the text popup flags.
    /// </summary>
    public static bool displaySpritePopups = true;
    public static bool autoHideBottomRow = false;
    //Text popup types
    public static bool popupWars = false;
    public static bool popupDefeats = true;
    public static bool popupRevolts = true;
    public static bool popupAlliances = true;
    public static bool popupPuppets = true;
    public static bool popupCities = true;
    public static bool popupDonations = true;
    //Speeds
    public static float scrollSensitivity = 1f;
    //UI
    public static float uiScale = 0f;
    public static bool richPresence = true;
}
