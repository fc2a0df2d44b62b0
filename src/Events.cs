/*
 * Holds the session's shared world state in static lists of nations, wars, alliances and cities,
 * and applies every change to it: wars, peace, alliances, puppets, annexation, destruction,
 * revolts, and spawning nations and cities. The Manual* methods check the selected pair and then
 * call the same routines the automatic simulation uses, such as TryWar, DoAlliance,
 * TryEstablishingPuppet, DestroyNation and TryRevolt. A nation's id is its index in allNations,
 * and slot 0 holds a placeholder, so an id of 0 means "no nation". MakeMoves drives the automatic
 * side by letting a random nation act on a timer. EndWars closes finished wars and then runs peace
 * effects, revolts and exclave removal for each nation that took part.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

// Events.cs handles the logic of causing things to happen in the game.
// For example, attacking a neighbour or forming an alliance are Events.
public class Events : MySingleton<Events>, IDataPersistence
{
    /// <summary>
    /// Instantiated once per nation by SpawnNationAndCapital, at the world position of the nation's
    /// capital.
    /// </summary>
    [SerializeField] GameObject nationPrefab;
    /// <summary>
    /// Instantiated for each City by SpawnCity, parented under cityCanvas.
    /// </summary>
    [SerializeField] GameObject cityPrefab;
    [SerializeField] Transform cityCanvas;
    /// <summary>
    /// Indexed by nation id: CreateNewNation and CreateRevoltNation assign id = Count before
    /// adding. Index 0 holds the placeholder Nation added in Awake, so id 0 can stand for "none".
    /// </summary>
    public static List<Nation> allNations;          // List of all the nations in the session. Nations which have been wiped out are removed.
    /// <summary>
    /// DestroyNation removes a nation from this list, and CreateRevoltNation adds a restored or new
    /// revolt nation back into it.
    /// </summary>
    public static List<Nation> activeNations;       // List of all the active nations
    public static List<War> activeWars;             // List of all currently happening wars
    public static List<Alliance> alliances;         // List of all currently active alliances
    public static List<City> allCities;             // List of all cities. Nations might own them as cores, or they are free city states

    public float inGameTime;  // How many months of the simulation has currently passed
    /// <summary>
    /// Stored in months, because SaveData converts it to years with MonthsToYears.
    /// </summary>
    public float gameStartTime;
    /// <summary>
    /// Seconds of real time, reduced by Time.deltaTime in MakeMoves, until a random nation gets its
    /// next move; the first move waits 5 seconds.
    /// </summary>
    float startWarTimer = 5;

    /// <summary>
    /// Builds fresh empty lists each time the singleton wakes, so a new scene starts with no world
    /// state; no other method here creates these lists.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        activeNations = new List<Nation>();
        activeWars = new List<War>();
        allNations = new List<Nation>();
        alliances = new List<Alliance>();
        allCities = new List<City>();
        // Placeholder at index 0, so the first real nation gets id 1 and ids keep matching list
        // indices.
        allNations.Add(new Nation());
    }

    private void Start()
    {
        Settings.dayZeroTime = Time.time;
    }

    /// <summary>
    /// Copies world state into the save data. The alliance and war lists are stored as the live
    /// lists, not as copies. Each city is reduced to its tile coordinates, name and rightful owner
    /// id.
    /// </summary>
    public void SaveData(GameData data, bool scenario)
    { // For persistence 

        data.startingYear = TimeFunctions.MonthsToYears(gameStartTime);
        data.currentGameTime = inGameTime;
        data.nations = new();
        data.alliances = alliances;
        data.wars = activeWars;

        // Starts at 1 to leave out the placeholder nation in slot 0.
        for (int i = 1; i < allNations.Count; i++)
        {
            // Prepares the nation's own save fields before it is added to the saved list.
            allNations[i].ApplySaveData();
            data.nations.Add(allNations[i]);
        }

        data.cities = new();
        foreach (var item in allCities)
        {
            Nation rightfulOwner = item.rightfulOwner;
            // A free city with no rightful owner is saved as owner id 0, the same "none" value
            // used everywhere else.
            int id = rightfulOwner != null ? rightfulOwner.id : 0;
            data.cities.Add(new SaveCity(item.tile.x, item.tile.y, id, item.name));
        }
    }

    #region MANUAL EVENTS

    public void ManualAttack(Nation a, Nation b, bool toDeath)
    {
        // Null or self targets are ignored. TryWar checks everything else.
        if (b == null || b == a) return;
        // The manual flag lets TryWar skip the startWars setting, the truce check and the ban on
        // attacking one's own liege. toDeath sets a war length of 10000 months, which is far
        // longer than a normal war.
        TryWar(a, b, true, toDeath);
    }

    /// <summary>
    /// Only nation a leaves the war; b stays in it. The war remains in activeWars until EndWars
    /// sees that one side is empty. Example: if a was the only attacker, attackersLeft becomes
    /// empty and the next EndWars call closes the war.
    /// </summary>
    public void ManualPeace(Nation a, Nation b)
    {
        if (b == null || b == a) return;

        if (a.IsWarEnemyOf(b))
        {
            bool warEnded = false;
            // Removes from a's war list every war in which a and b are on opposite sides. a is
            // taken out of its own side's remaining list, so a single call can end a's part in
            // several wars.
            a.wars.RemoveAll((War activeWar) =>
            {
                if (activeWar.attackersLeft.Contains(a.id) && activeWar.defendersLeft.Contains(b.id))
                {
                    activeWar.attackersLeft.Remove(a.id);
                    warEnded = true;
                    return true;
                }
                else if (activeWar.defendersLeft.Contains(a.id) && activeWar.attackersLeft.Contains(b.id))
                {
                    activeWar.defendersLeft.Remove(a.id);
                    warEnded = true;
                    return true;
                }
                return false;
            });
            // The peace effects run once, however many wars were left. Exclave removal is tried
            // only for a, and only if a has no wars left.
            if (warEnded)
            {
                PopupCommands.Instance.PeaceSprite(a);
                PopupCommands.Instance.PeaceSprite(b);
                if (Settings.diploView) Map.Instance.UpdateWholeMap();
                RemoveExclaves(a);
                NationDiplomacy.Instance.CheckDiplomacyUpdate(a);
            }
        }
    }

    public bool ManualAlly(Nation a, Nation b)
    {
        // A null target counts as success, so the caller treats it as nothing to do rather than as
        // a refusal.
        if (b == null) return true;
        // The second argument distinguishes this manual request from the automatic call in
        // TryAlliance, which passes false.
        if (a.CanGetAlliedTo(b, true))
        {
            DoAlliance(a, b);
            StatsManager.Instance.RemapGraph();
            return true;
        }
        else
        {
            // Failure is reported with a localized modal, and false tells the caller that nothing
            // changed.
            ModalAlertPanel.Instance.ShowLoc("ac_ally_warning", "ac_ally_warning_info", true);
            return false;
        }
    }

    /// <summary>
    /// Only acts when the nation is in an alliance. Leaving the alliance is delegated to
    /// Alliance.RemoveFromAlliance.
    /// </summary>
    public void ManualBreakAlly(Nation n)
    {
        if (n.alliance != null)
        {
            PopupCommands.Instance.AllyBreakText(n);
            n.alliance.RemoveFromAlliance(n);
            if (Settings.diploView) Map.Instance.UpdateWholeMap();
            StatsManager.Instance.RemapGraph();
        }
    }

    public bool ManualPuppet(Nation liege, Nation puppet)
    {
        // A null puppet counts as success. TryEstablishingPuppet refuses if the liege has a liege
        // of its own, or if the puppet already has a liege or puppets.
        if (puppet == null) return true;
        else if (TryEstablishingPuppet(liege, puppet)) return true;
        else
        {
            ModalAlertPanel.Instance.ShowLoc("ac_puppet_control_fail", "ac_puppet_control_fail_info", true);
            return false;
        }
    }
    public bool ManualRelease(Nation liege, Nation puppet)
    {
        // Returns true in every case. The release only happens when the puppet really belongs to
        // this liege.
        if (puppet == null) return true;
        else if (puppet.liegeId == liege.id)
        {
            // Both sides of the link are cleared: the puppet's liegeId and the liege's puppetIds
            // entry.
            puppet.liegeId = 0;
            liege.puppetIds.Remove(puppet.id);
            Map.Instance.UpdateNationTilesOnMap(puppet);
            PopupCommands.Instance.ReleasePuppetText(liege, puppet);
            return true;
        }
        return true;
    }

    internal bool ManualDonate(Nation selected, Nation clicked)
    {
        // Donations are allowed only between members of the same non-null alliance.
        if (clicked != null && selected.alliance != null && selected.alliance == clicked.alliance)
        {
            DoDonation(selected, clicked, true);
            return true;
        }
        return false;
    }

    public void DoDonation(Nation a, Nation b, bool manual)
    {
        // Gives 20% of the donor's gold, capped at 5000. Example: 10000 gold gives 2000, and 40000
        // gold gives 5000 rather than 8000.
        float amount = Mathf.Min(a.goldf * 0.2f, 5000);
        a.goldf -= amount;
        b.goldf += amount;
        // Unless combat efficiency is set to Static, the recipient's combat efficiency drops by 2
        // with each donation.
        if (WorldAISettings.Instance.aiSettings.combatEfficiency != AISettings.CombatEfficiencyType.Static)
            b.ModifyCE(-2);
        PopupCommands.Instance.WarSupportText(a, b, amount);
        PopupCommands.Instance.MoneySprite(a, b);
        // The coin sound always plays for manual donations, and plays for automatic ones only when
        // the popupDonations setting is on.
        if (Settings.popupDonations || manual) GameSounds.Instance.PlayCoinSound();
    }

    public void ManualRevolt(Nation n)
    {
        // A nation with no cities has nothing that could break away.
        if (n.GetCityCount() == 0) return;

        // force=true skips the random chance, but a revolt still needs a suitable non-core city.
        // If none exists, the error modal is shown.
        if (TryRevolt(n, true))
        {
            GameSounds.Instance.PlayPeaceSound();
            RemoveExclaves(n);
        }
        else
        {
            ModalAlertPanel.Instance.ShowLoc("ac_revolt_error_h", "ac_revolt_error_d", true);
        }
    }

    public void ManualKill(Nation n)
    {
        PopupCommands.Instance.DeathTextManual(n);
        // Diplomacy is updated while the nation is still intact, before DestroyNation tears down
        // its wars, alliance and puppets.
        NationDiplomacy.Instance.CheckDiplomacyUpdate(n);
        DestroyNation(n);
        StatsManager.Instance.RemapGraph();
    }

    #endregion

    #region AUTOMATIC EVENTS

    public void SimpleNationKill(Nation n)
    { // Destroys a nation without updating diplomacy or the stats graph.
        DestroyNation(n);
    }

    // Ends wars that are due to end (timed out or no participants)
    public void EndWars()
    {
        // dontPlayPeaceSound is overwritten by each war that ends, so it reflects the last war
        // closed in this call.
        bool warsEnded = false;
        bool dontPlayPeaceSound = false;
        List<int> nationsWithEndingWars = new();
        activeWars.RemoveAll(delegate (War war)
        {
            // A war ends when its random length has run out, when either side has no participants
            // left, or when both sides are nearly out of gold (see BothAreBroke).
            if ((inGameTime - war.startTime) > war.targetLength || war.attackersLeft.Count < 1 || war.defendersLeft.Count < 1 || BothAreBroke(war))
            {
                warsEnded = true;
                // Participant ids are gathered from the remaining lists before WarEnded runs. The
                // same id may appear more than once across wars, so they are de-duplicated later.
                nationsWithEndingWars = nationsWithEndingWars.Concat(war.attackersLeft).Concat(war.defendersLeft).ToList();
                // Returns true when the war produced a new puppet. In that case the puppet sound
                // replaces the peace sound.
                dontPlayPeaceSound = CheckPuppetActions(war);
                war.WarEnded();

                if (Settings.diploView && Session.Instance.selectedNation != null
                    && (war.attackersLeft.Contains(Session.Instance.selectedNation.id)
                        || war.defendersLeft.Contains(Session.Instance.selectedNation.id)))
                    Map.Instance.UpdateWholeMap();
                return true;
            }
            return false;
        });

        if (warsEnded)
        {
            if (!dontPlayPeaceSound) GameSounds.Instance.PlayPeaceSound();
            // Distinct ensures that a nation which was in several ending wars is processed once.
            // Ids are used directly as indices into allNations.
            nationsWithEndingWars.Distinct().ToList().ForEach(nationId =>
            {
                PopupCommands.Instance.PeaceSprite(allNations[nationId]);
                NationDiplomacy.Instance.CheckDiplomacyUpdate(allNations[nationId]);
                // Not forced, so each nation revolts only if it wins a roll against its
                // revoltPercent, which grows with every war it joins.
                TryRevolt(allNations[nationId]);
                RemoveExclaves(allNations[nationId]);
            });
        }
    }

    // Take ownership of the liege's territory or release puppets that they didn't reclaim before the puppetmaster
    private bool CheckPuppetActions(War war)
    {
        // Acts only when the first listed participant on each side is still in the war. These two
        // are the ones compared for release or puppeting.
        if (war.attackersLeft.Count > 0 && war.defendersLeft.Count > 0 && war.attackers[0] == war.attackersLeft[0] && war.defenders[0] == war.defendersLeft[0])
        {
            Nation a = allNations[war.attackersLeft[0]];
            Nation d = allNations[war.defendersLeft[0]];

            // If a puppet fought its own liege and ended no smaller than its area when the war
            // began, it is freed.
            if (a.liegeId == d.id && a.area >= war.aInitArea)
            { // Attacker is a puppet, but grew large compared to the master
                a.liegeId = 0;
                d.puppetIds.Remove(a.id);
                Map.Instance.UpdateNationTilesOnMap(a);
                PopupCommands.Instance.ReleasePuppetText(d, a);
            }
            else
            { // Create a puppet if -
                // Example: the defender started the war at 250 area and ends at 190, while the
                // attacker holds 700. Since 700 > 190 × 3.5 = 665, the defender becomes a puppet,
                // provided it is free.
                if (WorldAISettings.Instance.aiSettings.createPuppets // - they are enabled in settings
                    && d.liegeId < 1 // - and defender is a free nation
                    && d.area < war.dIntiArea // - and defender dindt grow during the war 
                    && a.area > d.area * 3.5f) // - and the attacker won substantially
                    return TryEstablishingPuppet(a, d);

                else if (WorldAISettings.Instance.aiSettings.createPuppets // - same but for attacker
                    && a.liegeId < 1
                    && a.area < war.aInitArea
                    && d.area > a.area * 3.5f)
                    return TryEstablishingPuppet(d, a);
            }
        }
        // False means no puppet was created, so EndWars plays the peace sound.
        return false;
    }

    /// <summary>
    /// Each side counts as broke when its combined gold is below 20 per remaining member. Example:
    /// two attackers with 15 and 20 gold have 35, which is below 40. The war ends only if both
    /// sides are broke.
    /// </summary>
    private bool BothAreBroke(War war)
    {
        float attackerCash = 0;
        war.attackersLeft.ForEach((attacker) => attackerCash += allNations[attacker].goldf);
        float defenderCash = 0;
        war.defendersLeft.ForEach((defender) => defenderCash += allNations[defender].goldf);
        return attackerCash < (war.attackersLeft.Count * 20) && defenderCash < (war.defendersLeft.Count * 20);
    }

    // Conquer A nation
    public void ManualAnnex(Nation a, Nation b, bool overrideRightfulOwner = true)
    {
        // Moves all of b's land to a and then destroys b. Null or self targets are ignored.
        if (b == null || b == a) return;

        // With the override on, every city that was a core of b becomes a core of a. Without it,
        // b's cores keep b as their rightful owner, so they can later revolt and restore b.
        if (overrideRightfulOwner)
        {
            foreach (var city in b.cities)
            {
                if (city.rightfulOwner == b)
                {
                    city.SetRightfulOwner(a);
                }
            }
        }
        Logger.Log($"Manual annex {b}'s {b.tiles.Count} tiles to {a}", Logger.Category.GameEvents);
        // a's tile list gains b's tiles first, then each tile is switched to a. The loop walks
        // b.tiles from the end.
        a.tiles = a.tiles.Concat(b.tiles).ToList();
        for (int i = b.tiles.Count - 1; i >= 0; i--)
        {
            b.tiles[i].AnnexTile(a);
        }
        b.tiles.Clear();
        // Every neighbour of b except a becomes a mutual neighbour of a, so a can border and
        // attack them at once.
        foreach (Nation n in b.neighbours)
        {
            if (n != a)
            {
                if (!a.neighbours.Contains(n)) a.neighbours.Add(n);
                if (!n.neighbours.Contains(a)) n.neighbours.Add(a);
            }
        }

        // The killer is recorded before DestroyNation, because DestroyNation copies killerId into
        // the nation's Life history entry.
        a.killedIds.Add(b.id);
        b.killerId = a.id;
        // b.tiles is already empty here, so DestroyNation's own tile-clearing loop has nothing to
        // clear for b.
        DestroyNation(b);
        Map.Instance.UpdateNationTilesOnMap(a);
        StatsManager.Instance.RemapGraph();
        NationDiplomacy.Instance.CheckDiplomacyUpdate(a);
    }

    /// <summary>
    /// Works like ManualAnnex but adds smoke effects. It leaves rightful owners unchanged and sets
    /// neither killedIds nor killerId; the attacker is passed to DestroyNation only for its log
    /// line.
    /// </summary>
    public void NaturalAnnex(Nation a, Nation b)
    {
        Logger.Log($"{a} annexed {b}'s {b.tiles.Count} tiles", Logger.Category.GameEvents);

        // Transfer Land
        a.tiles = a.tiles.Concat(b.tiles).ToList();
        int ctr = 0;
        // The smoke interval grows with area: ceil(area/100), so 250 area gives 3. The counter is
        // wrapped by that bound and smoke appears only when it is 0, which keeps large annexations
        // from spawning a puff on every tile.
        int smokeAmount = (int)Mathf.Ceil(b.area / 100f);
        for (int i = b.tiles.Count - 1; i >= 0; i--)
        {
            ctr = ctr.IncreaseIndexLoop(smokeAmount - 1);
            if (ctr == 0) PopupCommands.Instance.Smoke(b.tiles[i]);
            b.tiles[i].AnnexTile(a);
        }
        b.tiles.Clear();
        foreach (Nation n in b.neighbours)
        {
            if (n != a)
            {
                if (!a.neighbours.Contains(n)) a.neighbours.Add(n);
                if (!n.neighbours.Contains(a)) n.neighbours.Add(a);
            }
        }
        DestroyNation(b, a);
        Map.Instance.UpdateNationTilesOnMap(a);
        StatsManager.Instance.RemapGraph();
    }

    /// <summary>
    /// Marks the nation as destroyed and cuts all of its links. Outside the active state it also
    /// removes the nation from the session entirely and renumbers ids (see
    /// ClearNationFromSessionHistory).
    /// </summary>
    public void DestroyNation(Nation nation, Nation attacker = null)
    {
        if (attacker != null) Logger.Log(nation.name + " was destroyed by " + attacker.name, Logger.Category.GameEvents);
        // Outside the active state the capital city is destroyed. In active state it stays, so a
        // later revolt can restore the nation.
        if (!Session.Instance.activeStateOn) nation.capital.city.DestroyCity();
        PopupCommands.Instance.DeathSprite(nation);
        GameSounds.Instance.PlayDeathSound();

        // The nation is taken out of both remaining-participant lists of each war. A war whose
        // side empties this way is closed by the next EndWars call.
        foreach (War war in nation.wars)
        {
            war.attackersLeft.Remove(nation.id);
            war.defendersLeft.Remove(nation.id);
        }
        nation.wars.Clear();

        // Mark as destroyed
        nation.destroyed = true;
        // The end time, revoltPercent and gold are reset so that a destroyed nation cannot revolt
        // or fund anything.
        nation.endYear = inGameTime;
        nation.revoltPercent = 0;
        nation.goldf = 0;

        // Save nation history
        Life life = new Life();
        // Each death adds a Life entry at the front of the nation's history: start and end in
        // whole months, origin id and killer id. Nations restored by revolt can collect several
        // entries.
        life.s = Mathf.FloorToInt(nation.startYear);
        life.e = Mathf.FloorToInt(inGameTime);
        life.o = nation.originId;
        life.k = nation.killerId;
        nation.lives.Insert(0, life);

        // Links are cut in both directions: alliance membership, the liege's puppet list, and each
        // of this nation's puppets, which become free.
        if (nation.alliance != null)
            nation.alliance.RemoveFromAlliance(nation);
        if (nation.liegeId > 0)
        {
            allNations[nation.liegeId].puppetIds.Remove(nation.id);
            nation.liegeId = 0;
        }
        foreach (int id in nation.puppetIds)
        {
            allNations[id].liegeId = 0;
            Map.Instance.UpdateNationTilesOnMap(allNations[id]);
        }
        nation.puppetIds.Clear();
        // activeNations no longer includes the nation, but it stays in allNations, so its id stays
        // valid unless the history is cleared below.
        activeNations.Remove(nation);

        // Only update the nations lands
        int ctr = 0;
        // Same smoke spacing as in NaturalAnnex, but only land tiles other than the capital count
        // towards it.
        int smokeAmount = (int)Mathf.Ceil(nation.area / 100f);
        // Tiles are redrawn for the nation before they are killed.
        Map.Instance.UpdateNationTilesOnMap(nation);
        Logger.Log($"Clear {nation.name}'s {nation.tiles.Count} tiles", Logger.Category.GameEvents);
        for (int i = nation.tiles.Count - 1; i >= 0; i--)
        {
            if (nation.tiles[i].isLand && !nation.tiles[i].isTheCapital())
            {
                ctr = ctr.IncreaseIndexLoop(smokeAmount - 1);
                if (ctr == 0) PopupCommands.Instance.Smoke(nation.tiles[i]);
            }
            // Every tile the nation still holds is killed, whether land or not.
            nation.tiles[i].KillTile();
        }
        nation.tiles.Clear();

        // Only outside the active state, after which the nation's id and its index in allNations
        // no longer exist.
        if (!Session.Instance.activeStateOn)
            ClearNationFromSessionHistory(nation);

        if (Settings.diploView && Session.Instance.selectedNation == nation) Map.Instance.UpdateWholeMap();
    }

    /// <summary>
    /// Removes the nation from allNations and renumbers every stored id to match the shifted
    /// indices. Example: when id 3 is removed, id 5 becomes 4, id 2 stays, and any reference to 3
    /// becomes 0.
    /// </summary>
    private void ClearNationFromSessionHistory(Nation nation)
    {
        foreach (var item in allNations)
        {
            if (item != nation)
            {
                // Each remaining nation's own id is shifted as well, which keeps id equal to index
                // after the Remove at the end.
                item.id = RemoveOrFixId(item.id, nation.id);
                item.originId = RemoveOrFixId(item.originId, nation.id);
                item.killerId = RemoveOrFixId(item.killerId, nation.id);
                item.liegeId = RemoveOrFixId(item.liegeId, nation.id);
                // In lists, references to the removed nation become 0 and are then filtered out.
                // Single-value fields such as originId keep 0, which means "none".
                item.puppetIds = item.puppetIds.Select((id) => RemoveOrFixId(id, nation.id)).Where((id) => id > 0).ToList();
                item.killedIds = item.killedIds.Select((id) => RemoveOrFixId(id, nation.id)).Where((id) => id > 0).ToList();
                item.revoltIds = item.revoltIds.Select((id) => RemoveOrFixId(id, nation.id)).Where((id) => id > 0).ToList();
            }
        }

        // War and alliance member lists get the same renumbering, so indexing allNations by these
        // ids stays valid.
        foreach (var war in activeWars)
        {
            war.attackers = war.attackers.Select((id) => RemoveOrFixId(id, nation.id)).Where((id) => id > 0).ToList();
            war.defenders = war.defenders.Select((id) => RemoveOrFixId(id, nation.id)).Where((id) => id > 0).ToList();
            war.attackersLeft = war.attackersLeft.Select((id) => RemoveOrFixId(id, nation.id)).Where((id) => id > 0).ToList();
            war.defendersLeft = war.defendersLeft.Select((id) => RemoveOrFixId(id, nation.id)).Where((id) => id > 0).ToList();
        }

        foreach (var alliance in alliances)
        {
            alliance.ids = alliance.ids.Select((id) => RemoveOrFixId(id, nation.id)).Where((id) => id > 0).ToList();
        }

        // Cities whose rightful owner was the removed nation become cities without a rightful
        // owner.
        foreach (var city in allCities)
        {
            if (city.rightfulOwner == nation)
                city.SetRightfulOwner(null);
        }

        // Must come last: the loops above compare references against the nation and need the old
        // ids to decide what to shift.
        allNations.Remove(nation);
    }

    /// <summary>
    /// Maps an id after a deletion: the deleted id becomes 0, larger ids drop by one, and smaller
    /// ids stay. Callers treat 0 as "none".
    /// </summary>
    private int RemoveOrFixId(int idToCheck, int deletedId)
    {
        if (idToCheck == deletedId) return 0;
        if (idToCheck > deletedId) return idToCheck - 1;
        return idToCheck;
    }

    /// <summary>
    /// Checks a long list of rules and, if all pass, builds a war that pulls in the alliance
    /// members, liege and puppets on each side that border the opponent.
    /// </summary>
    public void TryWar(Nation attacker, Nation target, bool manualAttack = false, bool toDeath = false)
    {
        // Expired truces are cleared on every call, even when the target turns out to be null.
        attacker.truces.RemoveAll((Truce truce) => truce.endDate < inGameTime);
        if (target == null) return;

        // Adjacency must hold in both neighbour lists, except when the target is the attacker's
        // own liege.
        if (attacker.liegeId != target.id)
        { // Not attacking your master
            if (!attacker.neighbours.Contains(target) || !target.neighbours.Contains(attacker))
            {
                return;
            }
        }

        // Trying to attack an ally never starts a war. Instead it adds stress and may end in
        // leaving the alliance, disbanding it, or a peaceful unification.
        if (attacker.alliance != null && attacker.alliance.ids.Contains(target.id))
        { // Attacking your ally
            attacker.stress++;
            attacker.alliance.stress++;
            Debug.Log(attacker.name + " tried to attack ally " + target.name + ", stress " + attacker.stress + ", alliance stress " + attacker.alliance.stress);
            // Checked in order: the attacker leaves at 10 personal stress, otherwise the alliance
            // disbands at 30 alliance stress, and both need the leaveAlliances setting.
            if (attacker.stress >= 10 && WorldAISettings.Instance.aiSettings.leaveAlliances)
            {
                PopupCommands.Instance.AllyBreakText(attacker);
                attacker.alliance.RemoveFromAlliance(attacker);
            }
            else if (attacker.alliance.stress >= 30 && WorldAISettings.Instance.aiSettings.leaveAlliances)
            {
                PopupCommands.Instance.AllianceDisbandedText(attacker.alliance);
                attacker.alliance.Disband();
            }
            else if (WorldAISettings.Instance.aiSettings.unifications
                && attacker.stress > 4
                && target.wars.Count == 0 && attacker.goldf > target.goldf
                && attacker.area > target.area * 1.5f
                && attacker.goldf > target.area)
            {
                // Example: an attacker with 300 area and 500 gold against an ally with 180 area
                // and 200 gold at peace. 300 > 270, 500 > 200 and 500 > 180, so the attacker
                // annexes the ally, with stress above 4 and unifications enabled.
                PopupCommands.Instance.UniteText(attacker, target);
                ManualAnnex(attacker, target);
            }
            // Every path through the ally branch ends here without a war.
            return;
        }

        // Blocked in this order: AI attacking its own liege, a liege attacking its puppet, puppets
        // of the same liege, attacking a puppet whose liege is the attacker's ally, a puppet
        // attacking an ally of its liege, and puppets whose lieges are allied. For AI only, the
        // startWars setting and truces also block; an existing war blocks everyone.
        if (!manualAttack && attacker.liegeId > 0 && attacker.liegeId == target.id) return;
        else if (target.liegeId > 0 && attacker.id == target.liegeId) return;
        else if (attacker.liegeId > 0 && attacker.liegeId == target.liegeId) return;
        else if (target.liegeId > 0 && attacker.alliance != null && attacker.alliance.ids.Contains(target.liegeId)) return;
        else if (attacker.liegeId > 0 && target.id != attacker.liegeId && target.alliance != null && target.alliance.ids.Contains(attacker.liegeId)) return;
        else if (attacker.liegeId > 0 && target.liegeId > 0 && allNations[attacker.liegeId].alliance != null && allNations[attacker.liegeId].alliance.ids.Contains(target.liegeId)) return;
        else if (!manualAttack && !WorldAISettings.Instance.aiSettings.startWars) return;
        else if (attacker.IsWarEnemyOf(target)) return;
        else if (!manualAttack && attacker.HasTruceWith(target, out _)) return;

        // From here on the war is certain. Sound and sprite play before the sides are built.
        GameSounds.Instance.PlayWarSound();
        PopupCommands.Instance.WarSprite(attacker, target);

        War war = new War();
        war.attackers = new();
        war.defenders = new();
        // When the attacker is in an alliance, only alliance members that border the target join.
        // The attacker gets in through the alliance list, not separately.
        if (attacker.alliance != null)
        {
            foreach (var item in attacker.alliance.ids)
            {
                if (allNations[item].neighbours.Contains(target))
                {
                    war.attackers.Add(item);
                }
            }
        }
        else war.attackers.Add(attacker.id);
        // The attacker's liege joins only if it borders the target, and the same holds for the
        // attacker's puppets. Puppets already at war with the attacker are left out.
        if (attacker.liegeId > 0)
        {
            if (allNations[attacker.liegeId].neighbours.Contains(target))
            {
                war.attackers.Add(attacker.liegeId);
            }
        }
        foreach (var item in attacker.puppetIds)
        {
            if (item != attacker.id && !attacker.IsWarEnemyOf(allNations[item]) && allNations[item].neighbours.Contains(target))
            {
                war.attackers.Add(item);
            }
        }

        // The defending side is built the same way, but members must border the attacker rather
        // than the target.
        if (target.alliance != null)
        {
            foreach (var item in target.alliance.ids)
            {
                if (allNations[item].neighbours.Contains(attacker))
                {
                    war.defenders.Add(item);
                }
            }
        }
        else war.defenders.Add(target.id);
        if (target.liegeId > 0)
        {
            if (allNations[target.liegeId].neighbours.Contains(attacker))
            {
                war.defenders.Add(target.liegeId);
            }
        }
        foreach (var item in target.puppetIds)
        {
            if (allNations[item].neighbours.Contains(attacker))
            {
                war.defenders.Add(item);
            }
        }
        // The remaining lists start as copies. Deaths and separate peace shrink them, while
        // attackers and defenders keep the original lineup.
        war.attackersLeft = new List<int>(war.attackers);
        war.defendersLeft = new List<int>(war.defenders);
        // Starting areas are stored for CheckPuppetActions, which compares them with the areas
        // when the war ends.
        war.aInitArea = attacker.area;
        war.dIntiArea = target.area;
        // The random length is the square of a value between 2 and 8, so 4 to 64 months. Squaring
        // makes short wars more likely. Example: 5 gives 25 months.
        war.targetLength = toDeath ? 10000 : Mathf.Pow(UnityEngine.Random.Range(2f, 8f), 2);
        war.startTime = inGameTime;
        // Computed once before the lists are used, so the map redraws only if the selected nation
        // takes part while diplomacy view is on.
        bool updateMap = Settings.diploView && Session.Instance.selectedNation != null && (war.attackersLeft.Contains(Session.Instance.selectedNation.id) || war.defendersLeft.Contains(Session.Instance.selectedNation.id));
        foreach (var item in war.attackers)
        {
            allNations[item].wars.Add(war);
            allNations[item].totalWars++;
            // Attackers gain max(2, cities × 3) revolt percent, and defenders below gain only
            // max(2, cities). Both are capped at 90. Example: with 4 cities an attacker gains 12
            // and a defender gains 4.
            if (WorldAISettings.Instance.aiSettings.revolts)
                allNations[item].revoltPercent = Mathf.Min(allNations[item].revoltPercent + Mathf.Max(2, allNations[item].GetCityCount() * 3), 90);
            NationDiplomacy.Instance.CheckDiplomacyUpdate(allNations[item]);
            if (updateMap)
                Map.Instance.UpdateNationTilesOnMap(allNations[item]);
        }
        foreach (var item in war.defenders)
        {
            allNations[item].wars.Add(war);
            allNations[item].totalWars++;
            if (WorldAISettings.Instance.aiSettings.revolts)
                allNations[item].revoltPercent = Mathf.Min(allNations[item].revoltPercent + Mathf.Max(2, allNations[item].GetCityCount()), 90);
            NationDiplomacy.Instance.CheckDiplomacyUpdate(allNations[item]);
            if (updateMap)
                Map.Instance.UpdateNationTilesOnMap(allNations[item]);
        }
        // The war becomes visible to EndWars only after every participant holds a reference to it.
        activeWars.Add(war);

        if (attacker.liegeId == target.id) PopupCommands.Instance.PuppetWarText(attacker, target);
        else PopupCommands.Instance.WarText(attacker, target);

        // Only manual attacks redraw both nations' tiles here.
        if (manualAttack)
        {
            Map.Instance.UpdateNationTilesOnMap(attacker);
            Map.Instance.UpdateNationTilesOnMap(target);
        }
    }

    private bool TryEstablishingPuppet(Nation master, Nation puppet)
    {
        // A nation that is itself a puppet cannot take puppets. This keeps the liege-puppet
        // relation one level deep.
        if (master.liegeId > 0) return false;
        // A nation that already has a liege or has puppets of its own cannot become a puppet.
        if (puppet.puppetIds.Count > 0 || puppet.liegeId > 0)
        {
            return false;
        }
        EstablishPuppet(master, puppet);
        return true;
    }

    public void EstablishPuppet(Nation master, Nation puppet)
    {
        // The puppet leaves any alliance before its liegeId is set. TryWar's rules then govern its
        // wars through the liege.
        master.puppetIds.Add(puppet.id);
        if (puppet.alliance != null)
            puppet.alliance.RemoveFromAlliance(puppet);
        puppet.liegeId = master.id;
        puppet.UpdatePuppetColor();
        Map.Instance.UpdateNationTilesOnMap(master);
        Map.Instance.UpdateNationTilesOnMap(puppet);
        PopupCommands.Instance.NewPuppetText(master, puppet);
        GameSounds.Instance.PlayPuppetSound();

    }

    public void SeizeTerritory(Nation master, Nation puppet, City city)
    {
        // No city means there is no centre for the seizure, so nothing changes.
        if (city == null) return;
        // Take territory close to city
        List<LandTile> transferredTiles = new();
        // Iterates over a snapshot of puppet.tiles, so ownership changes made by SeizeTile don't
        // affect which tiles are visited. A tile is taken when, by Manhattan distance, no other
        // puppet city is strictly closer than the given city.
        foreach (var tile in new List<LandTile>(puppet.tiles))
        {
            if (tile.isOwnable && IsNearRevoltCity(tile, puppet, city, true))
            {
                tile.SeizeTile(master);
                transferredTiles.Add(tile);
            }
        }
        // Revolt safety is updated after all transfers, so each tile is checked against the final
        // ownership.
        foreach (var tile in transferredTiles)
            tile.UpdateRevoltSafety();
        PopupCommands.Instance.SeizeTerritoryText(master, puppet, city);
    }

    // returns true if alliance was created;
    public bool TryAlliance(Nation n)
    {
        // Sorts all active nations by capital distance from n, then proposes an alliance to one of
        // the nearest.
        List<Nation> nationsByDistance = new List<Nation>(activeNations);
        nationsByDistance.Sort(delegate (Nation a, Nation b)
        {
            float aDist = Utils.DistanceSimple(n.capital.position, a.capital.position);
            float bDist = Utils.DistanceSimple(n.capital.position, b.capital.position);
            if (aDist > bDist) return 1;
            else if (aDist < bDist) return -1;
            return 0;
        });
        // Range's upper bound is exclusive, so with 10 nations the pick is one of sorted indices 1
        // to 6. Index 0, the closest entry, is never chosen.
        var target = nationsByDistance[UnityEngine.Random.Range(1, Mathf.Min(7, nationsByDistance.Count))];

        if (n.CanGetAlliedTo(target, false))
        {// Nation attempts to ally with some unknown nation
            DoAlliance(n, target);
            return true;
        }
        return false;
    }

    /// <summary>
    /// If a is in an alliance, b joins it; otherwise if b is in an alliance, a joins it; otherwise
    /// a new alliance named after a is created and registered.
    /// </summary>
    private void DoAlliance(Nation a, Nation b)
    { // Alliance formed
        if (a.alliance != null)
        { // a has an alliance, b joins it
            a.alliance.ids.Add(b.id);
            b.alliance = a.alliance;
            PopupCommands.Instance.AllyJoinText(b);
        }
        else if (b.alliance != null)
        { // b has an alliance, a joins it
            b.alliance.ids.Add(a.id);
            a.alliance = b.alliance;
            PopupCommands.Instance.AllyJoinText(a);
        }
        else
        { // neither has an alliance, they ally.
            a.alliance = new Alliance();
            a.alliance.name = Names.GetAllianceName(a);
            a.alliance.ids = new List<int>
            {
                a.id,
                b.id
            };
            b.alliance = a.alliance;
            alliances.Add(a.alliance);
            PopupCommands.Instance.AllyCreationText(a, b);
        }
        PopupCommands.Instance.AllySprite(a);
        PopupCommands.Instance.AllySprite(b);
        GameSounds.Instance.PlayAllyJoinSound();
        NationDiplomacy.Instance.CheckDiplomacyUpdate(a);
        NationDiplomacy.Instance.CheckDiplomacyUpdate(b);
        // The whole map is redrawn in alliance view, or in diplomacy view when the selected nation
        // belongs to the resulting alliance.
        if (Session.Instance.allianceView ||
            (Settings.diploView && Session.Instance.selectedNation != null && a.alliance.ids.Contains(Session.Instance.selectedNation.id)))
            Map.Instance.UpdateWholeMap();
    }

    /// <summary>
    /// Chooses a neighbour to attack and returns null when there is no valid one.
    /// </summary>
    public Nation GetWarTarget(Nation source)
    {
        Nation rebel = null;
        // Destroyed neighbours are pruned from source's list. A neighbour that revolted from
        // source is remembered as the preferred target; if there are several, the last one found
        // wins.
        source.neighbours.RemoveAll(
            delegate (Nation n)
            {
                if (n.destroyed) return true;
                if (n.originId == source.id) rebel = n;
                return false;
            });
        if (source.neighbours.Count < 1) return null;

        // A rebel is always chosen over a random neighbour.
        Nation target = (rebel != null) ? rebel : source.neighbours[UnityEngine.Random.Range(0, source.neighbours.Count)];
        target.neighbours.RemoveAll((Nation n) => n.destroyed);
        // The target also drops destroyed entries, and it must list source back. One-sided
        // adjacency returns null, as TryWar would reject it anyway.
        if (target.neighbours.Contains(source)) return target;
        return null;
    }

    public void SpawnCityWithinBorders(Nation nation)
    {
        // Candidates are land tiles without a city that are not a capital.
        List<LandTile> citylessLand = nation.tiles.Where((tile) => tile.isLand && tile.city == null && !tile.isTheCapital()).ToList();

        Logger.Log($"{nation.name} razed city and spawned a new one. {citylessLand.Count} of {nation.tiles.Count} are usable.", Logger.Category.GameEvents);

        // With no usable tile the exception is only logged, and no city is spawned.
        if (citylessLand.Count < 1)
        {
            Debug.LogException(new Exception("Tried to Spawn city within borders, but no tiles"));
            return;
        }
        LandTile t = citylessLand[UnityEngine.Random.Range(0, citylessLand.Count)];
        SpawnCity(t);
    }

    /// <summary>
    /// Called repeatedly with frame time. Each time the timer runs out, one random active nation
    /// acts.
    /// </summary>
    public void MakeMoves()
    {
        startWarTimer -= Time.deltaTime;
        if (startWarTimer < 0)
        {
            // More nations mean shorter gaps between moves. Example: 60 active nations give a next
            // delay between 0.1 and 2.75 seconds.
            if (activeNations.Count < 25)
            {
                startWarTimer = UnityEngine.Random.Range(0.5f, 4.5f);
            }
            else if (activeNations.Count < 50)
            {
                startWarTimer = UnityEngine.Random.Range(0.1f, 3.5f);
            }
            else if (activeNations.Count < 75)
            {
                startWarTimer = UnityEngine.Random.Range(0.1f, 2.75f);
            }
            else
            {
                startWarTimer = UnityEngine.Random.Range(0.1f, 2f);
            }
            activeNations[UnityEngine.Random.Range(0, activeNations.Count)].NationMove();
            // After the move, every active nation's neighbour list is emptied, so later neighbour
            // checks see only entries added after this point.
            foreach (Nation n in activeNations) n.neighbours.Clear();
        }
    }

    #endregion

    public void SpawnRandomNationsAndCities()
    {
        List<LandTile> ownableLands = Map.GetOwnableLandTiles();
        // Allows twice as many attempts as nations wanted, because CreateNewNation returns null on
        // capital, water or unownable tiles. It stops once activeNations reaches the target.
        for (int i = 0; i < Settings.randomNationsToSpawn * 2; i++)
        {
            if (activeNations.Count >= Settings.randomNationsToSpawn) break;
            LandTile target = ownableLands[UnityEngine.Random.Range(0, ownableLands.Count)];
            CreateNewNation(target.x, target.y);
        }

        for (int i = 0; i < Settings.randomCitiesToSpawn * 2; i++)
        {
            // The city target includes the capital cities of the spawned nations. Example: 10
            // nations and 20 cities stop at 30 cities in total.
            if (allCities.Count >= Settings.randomCitiesToSpawn + Settings.randomNationsToSpawn) break;
            LandTile target = ownableLands[UnityEngine.Random.Range(0, ownableLands.Count)];
            if (target.city == null && !target.isTheCapital())
            {
                SpawnCity(target);
            }
        }
    }

    public Nation CreateNewNation(int x, int y)
    {
        LandTile t = Map.grid.GetValue(x, y);
        // Rejects tiles that are already a capital, unownable, or not land.
        if (t.isTheCapital() || !t.isOwnable || !t.isLand) return null;

        // id = Count must be set before the Add below, so the new nation's id equals its index in
        // allNations.
        Nation newNation = new()
        {
            id = allNations.Count,
            startYear = inGameTime,
            capital = t,
            pos = t.position,
            color = MapUtils.GetRandomColor(),
            name = Names.ParseNameCode(Names.GetRandomNameCode())
        };

        // A new nation starts with its capital tile plus the four orthogonal neighbours.
        t.NewNationOnTile(newNation);
        t.pdown.NewNationOnTile(newNation);
        t.pleft.NewNationOnTile(newNation);
        t.pup.NewNationOnTile(newNation);
        t.pright.NewNationOnTile(newNation);

        activeNations.Add(newNation);
        allNations.Add(newNation);

        Map.Instance.UpdateWholeMap();

        // A city is created only if the capital tile has none; it is a core of the new nation. An
        // existing city on the tile is kept.
        SpawnNationAndCapital(newNation, t.city == null);
        return newNation;
    }

    #region Rebellions

    /// <summary>
    /// Breaks away one city as a revolt nation and then chains further revolts. force applies only
    /// to the first revolt.
    /// </summary>
    private bool TryRevolt(Nation nation, bool force = false)
    {
        // Range(1, 100) gives an integer from 1 to 99. Example: with revoltPercent 30, the values
        // 1 to 29 pass, a 29-in-99 chance.
        if (force || (WorldAISettings.Instance.aiSettings.revolts && UnityEngine.Random.Range(1, 100) < nation.revoltPercent))
        {
            City target;
            // With revoltNewNations, any non-capital city that is not a core of the nation can
            // break away, including free cities. Without it, only cities whose rightful owner is a
            // destroyed nation qualify, and that nation is restored.
            if (WorldAISettings.Instance.aiSettings.revoltNewNations)
                target = nation.cities.Find((c) => c.rightfulOwner != nation && !c.tile.isTheCapital()); // Gain an independant core
            else
                target = nation.cities.Find((c) => c.rightfulOwner != nation && c.rightfulOwner != null && c.rightfulOwner.destroyed && !c.tile.isTheCapital()); // Regain a core the player owned

            if (target != null)
            {
                CreateRevoltNation(target.tile, nation);
                // Each revolt lowers revoltPercent in CreateRevoltNation, so the unforced chain
                // grows less likely with each step. It stops when a roll fails or no target is
                // left.
                TryRevolt(nation);
                return true;
            }
        }
        return false;
    }

    public Nation CreateRevoltNation(LandTile t, Nation origin)
    {
        // Same tile checks as CreateNewNation. The city must belong to origin and must not be one
        // of origin's cores.
        if (t.isTheCapital() || !t.isOwnable || !t.isLand) return null;
        City targetCity = origin.cities.Find((city) => city.tile == t);
        if (targetCity == null)
        {
            Logger.Error("Origin city isn't part of origin nation's city list", Logger.Category.GameEvents);
            return null;
        }
        if (targetCity.rightfulOwner == origin)
        {
            Logger.Error($"Tried to revolt on a core", Logger.Category.GameEvents);
            return null;
        }

        Nation revoltNation;

        // Recreate destroyed nation
        if (targetCity.rightfulOwner != null && targetCity.rightfulOwner.destroyed)
        {
            // The destroyed nation object is reused, so its id, name and lives history carry over.
            // Its capital moves to the revolting tile and it is marked alive with no killer.
            revoltNation = targetCity.rightfulOwner;
            revoltNation.capital = t;
            revoltNation.pos = t.position;
            revoltNation.startYear = inGameTime;

            revoltNation.destroyed = false;
            revoltNation.killerId = 0;
        }
        // Create new nation
        else
        {
            // A new nation takes the city's name if it has one, and a random name otherwise.
            revoltNation = new()
            {
                id = allNations.Count,
                color = MapUtils.GetRandomColor(),
                name = targetCity.name.Length > 0 ? targetCity.name : Names.ParseNameCode(Names.GetRandomNameCode()),
                capital = t,
                pos = t.position,
                startYear = inGameTime
            };
            allNations.Add(revoltNation);
            // A free city that breaks away gets origin as its rightful owner.
            if (targetCity.rightfulOwner == null) targetCity.SetRightfulOwner(origin);
        }

        activeNations.Add(revoltNation);
        // Origin's area is captured before any tiles move, so the gold share below uses the
        // pre-revolt size.
        int originArea = origin.area;

        t.RevoltOnTile(revoltNation);

        // Classic mode claims a diamond around the city. Every other mode uses the nearest-city
        // split in VoronoiExpand.
        if (WorldAISettings.Instance.aiSettings.revoltGeneration == AISettings.RevoltGenerationType.Classic)
            DiamondExpand(revoltNation, origin, t);
        else
            VoronoiExpand(revoltNation, origin, targetCity);

        // Revolt safety is recomputed only after all tiles have moved to the revolt nation.
        foreach (var tile in revoltNation.tiles)
        {
            tile.UpdateRevoltSafety();
        }

        Map.Instance.UpdateNationTilesOnMap(revoltNation);

        // Give a percentage of nation's gold
        float goldShare = origin.goldf * Mathf.Min(revoltNation.area / (float)originArea, 0.4f);
        // The revolt takes origin's gold in proportion to the area it took, capped at 40%.
        // Example: 150 of 1000 area and 2000 gold gives 300.
        revoltNation.goldf = goldShare;
        origin.goldf -= goldShare;
        Debug.Log("revolt " + revoltNation.name + " from " + origin.name + " with gold gained " + goldShare);

        // Reduce revolt chance
        float revoltReduction = Mathf.Max(5f, 30f / (origin.GetCityCount() + 1));
        // The reduction is max(5, 30/(cities+1)) and uses origin's city count after the revolt.
        // Example: 2 cities give 10, while 9 cities give 3, which is raised to 5. revoltPercent
        // does not go below 0.
        origin.revoltPercent = Mathf.Max(origin.revoltPercent - revoltReduction, 0);

        // originId makes GetWarTarget prefer this revolt nation as origin's target.
        revoltNation.originId = origin.id;
        origin.revoltIds.Add(revoltNation.id);

        // false, because the revolting city already exists on the capital tile.
        SpawnNationAndCapital(revoltNation, false);

        PopupCommands.Instance.RevoltText(origin, revoltNation);
        PopupCommands.Instance.RevoltSprite(revoltNation);
        NationDiplomacy.Instance.CheckDiplomacyUpdate(origin);
        return revoltNation;
    }
    private void VoronoiExpand(Nation revolt, Nation origin, City originCity)
    {
        // Manhattan distance is used in Manhattan mode, or half the time in Random mode. Otherwise
        // squared Euclidean distance is used.
        bool useManhattan = WorldAISettings.Instance.aiSettings.revoltGeneration == AISettings.RevoltGenerationType.Manhattan ||
            (WorldAISettings.Instance.aiSettings.revoltGeneration == AISettings.RevoltGenerationType.Random && UnityEngine.Random.Range(0, 2) < 1);
        // Works on a copy of origin's tiles, because RevoltOnTile moves tiles away from origin
        // during the loop.
        List<LandTile> originTiles = new List<LandTile>(origin.tiles);
        foreach (var tile in originTiles)
        {
            if (tile.isOwnable)
                if (IsNearRevoltCity(tile, origin, originCity, useManhattan))
                    tile.RevoltOnTile(revolt);
        }
    }

    // Return True if given tile is closer to the revolt city than any other of originNation's cities
    bool IsNearRevoltCity(LandTile t, Nation originNation, City originCity, bool useManhattan)
    {
        // The tile stays with origin only if some origin city is strictly closer. A tie, including
        // the revolt city itself at equal distance, gives the tile to the revolt.
        float distToRevolt = useManhattan ? ManhattanDistance(originCity.tile, t) : EuclideanDistance(originCity.tile, t);
        for (int i = 0; i < originNation.cities.Count; i++)
        {
            float distToThis = useManhattan ? ManhattanDistance(originNation.cities[i].tile, t) : EuclideanDistance(originNation.cities[i].tile, t);
            if (distToThis < distToRevolt) return false;
        }
        return true;
    }

    /// <summary>
    /// Distance in grid steps along the axes. Example: (2,3) to (5,1) gives 3 + 2 = 5.
    /// </summary>
    float ManhattanDistance(LandTile a, LandTile b)
    {
        return (Mathf.Abs(a.x - b.x) + Mathf.Abs(a.y - b.y));
    }
    /// <summary>
    /// Returns the squared distance without a root. Callers only compare values, and squaring keeps
    /// the order of non-negative distances.
    /// </summary>
    float EuclideanDistance(LandTile a, LandTile b)
    {
        return (Mathf.Pow(a.x - b.x, 2) + Mathf.Pow(a.y - b.y, 2));
    }

    /// <summary>
    /// Claims origin tiles in a diamond around the revolting city. Its radius comes from the gap to
    /// origin's nearest other city.
    /// </summary>
    private void DiamondExpand(Nation revoltNation, Nation origin, LandTile centerTile)
    {
        // Stays 9999 when origin has no other city, which gives a very large diamond.
        float distance = 9999;
        // The origin's other cities: the center city has already moved to the revolt nation.
        List<City> cities = new List<City>(origin.cities);
        // The revolting city is taken out of the list, so it doesn't count as the nearest city at
        // distance zero.
        cities.Remove(centerTile.city);
        foreach (var item in cities)
        {
            float dist = Vector2.Distance(Map.grid.GetWorldPosition(centerTile), Map.grid.GetWorldPosition(item.tile));
            if (dist < distance) distance = dist;
        }
        // World distance is converted to whole cells. Example: 5.5 world units with cellSize 1
        // gives 5.
        int distCells = Mathf.FloorToInt(distance / Map.grid.cellSize);
        // i + j < distCells, mirrored into four quadrants, gives a diamond. The i != 0 and j != 0
        // checks keep axis tiles from being visited twice. Example: distCells 3 covers the 13
        // offsets with |dx| + |dy| ≤ 2.
        for (int i = 0; i < distCells; i++)
        {
            for (int j = 0; j < distCells - i; j++)
            {
                LandTile t = Map.grid.GetValue(centerTile.x + i, centerTile.y + j);
                if (t.owner == origin && !t.isTheCapital()) t.RevoltOnTile(revoltNation);
                if (i != 0)
                {
                    t = Map.grid.GetValue(centerTile.x - i, centerTile.y + j);
                    if (t.owner == origin && !t.isTheCapital()) t.RevoltOnTile(revoltNation);
                }
                if (j != 0)
                {
                    t = Map.grid.GetValue(centerTile.x + i, centerTile.y - j);
                    if (t.owner == origin && !t.isTheCapital()) t.RevoltOnTile(revoltNation);
                    if (i != 0)
                    {
                        t = Map.grid.GetValue(centerTile.x - i, centerTile.y - j);
                        if (t.owner == origin && !t.isTheCapital()) t.RevoltOnTile(revoltNation);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Creates the nation's scene object at its capital and, on request, a core city on the capital
    /// tile.
    /// </summary>
    public void SpawnNationAndCapital(Nation n, bool spawnNewCity)
    {
        GameObject spawnedNation = Instantiate(nationPrefab);
        spawnedNation.transform.position = Map.grid.GetWorldPosition(n.capital, true);
        spawnedNation.GetComponent<NationLogic>().Setup(n);
        if (spawnNewCity) SpawnCity(n.capital, n.id);
    }

    public void SpawnCity(LandTile t, int rightfulOwnerId = 0, string name = "")
    {
        // rightfulOwnerId 0 creates a free city. Any other value is looked up as an index into
        // allNations.
        City newCity = new City(t, rightfulOwnerId > 0 ? allNations[rightfulOwnerId] : null, name);
        GameObject cityObj = Instantiate(cityPrefab, cityCanvas);
        cityObj.GetComponent<CityLogic>().Setup(newCity);
    }
    #endregion

    #region Remove Exclaves
    /// <summary>
    /// Removes land that no longer connects to the capital or a core city through orthogonal
    /// neighbours.
    /// </summary>
    public void RemoveExclaves(Nation nation)
    {
        // Runs only when the removeExclaves setting is on and the nation has no wars, so territory
        // is never trimmed mid-war.
        if (WorldAISettings.Instance.aiSettings.removeExclaves && nation.wars.Count == 0)
        {
            // checkTiles holds tiles not yet reached, toCheckTiles is the search queue, and
            // connectedTiles collects reached tiles.
            List<LandTile> checkTiles = new List<LandTile>(nation.tiles);
            List<LandTile> connectedTiles = new List<LandTile>() { nation.capital };
            List<LandTile> toCheckTiles = new List<LandTile>() { nation.capital };
            checkTiles.Remove(nation.capital);
            // Core cities are extra starting points, so a detached group of tiles around a core
            // survives.
            foreach (City city in nation.cities)
            {
                if (city.rightfulOwner == nation)
                {
                    toCheckTiles.Add(city.tile);
                    checkTiles.Remove(city.tile);
                    connectedTiles.Add(city.tile);
                }
            }
            // Breadth-first search: each queued tile adds any unreached tile among its four
            // neighbours, then leaves the queue. Only tiles in nation.tiles can be reached.
            while (toCheckTiles.Count > 0)
            {
                if (checkTiles.Contains(toCheckTiles[0].pdown))
                {
                    toCheckTiles.Add(toCheckTiles[0].pdown);
                    connectedTiles.Add(toCheckTiles[0].pdown);
                    checkTiles.Remove(toCheckTiles[0].pdown);
                }
                if (checkTiles.Contains(toCheckTiles[0].pup))
                {
                    toCheckTiles.Add(toCheckTiles[0].pup);
                    connectedTiles.Add(toCheckTiles[0].pup);
                    checkTiles.Remove(toCheckTiles[0].pup);
                }
                if (checkTiles.Contains(toCheckTiles[0].pleft))
                {
                    toCheckTiles.Add(toCheckTiles[0].pleft);
                    connectedTiles.Add(toCheckTiles[0].pleft);
                    checkTiles.Remove(toCheckTiles[0].pleft);
                }
                if (checkTiles.Contains(toCheckTiles[0].pright))
                {
                    toCheckTiles.Add(toCheckTiles[0].pright);
                    connectedTiles.Add(toCheckTiles[0].pright);
                    checkTiles.Remove(toCheckTiles[0].pright);
                }
                toCheckTiles.RemoveAt(0);
            }
            // Whatever the search did not reach is an exclave, so those tiles are killed and
            // removed from the nation.
            foreach (LandTile tile in checkTiles)
            {
                tile.KillTile();
                nation.tiles.Remove(tile);
            }
        }
    }
    #endregion
}
