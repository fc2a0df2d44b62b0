using System;

/// <summary>
/// Rules the AI nations follow. The enum orders match the god-mode dropdowns, which cast their
/// option index to and from these enums.
/// </summary>
[Serializable]
public class AISettings
{
    public enum RevoltGenerationType { Manhattan, Euclidean, Random, Classic }
    public enum CombatEfficiencyType { Random, Progressive, Static }

    public bool loopingMap = false;
    public bool startWars = true;
    public bool alwaysAnnex = false;
    public bool joinAlliances = true;
    public bool createAlliances = true;
    public bool leaveAlliances = true;
    public int allianceSize = Constants.DEFAULT_ALLIANCE_SIZE;
    public bool corePurchases = true;
    public bool donations = true;
    public bool unifications = true;
    public bool revolts = true;
    public bool revoltNewNations = true;
    public RevoltGenerationType revoltGeneration = RevoltGenerationType.Manhattan;
    public bool removeExclaves = true;
    public bool createPuppets = true;
    public bool puppetIntegration = true;
    public bool puppetRevolts = true;
    public bool allowRazing = false;
    public CombatEfficiencyType combatEfficiency = CombatEfficiencyType.Random;
}
