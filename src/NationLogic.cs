/*
 * Runs the AI and economy of one nation. Setup binds it to a nation, subscribes Move to that
 * nation's nationMove event and listens for luck changes. On each move, Move tries in order a core
 * purchase, an alliance, a donation to an ally at war and a new war, and it stops at the first
 * that acts. While the session is active and unpaused, Update ticks timers: it triggers expansion
 * attacks, changes combat efficiency every 10 seconds and adds peacetime gold or war costs. It
 * also runs the puppet cycle, which either pulls tribute or seizes a puppet city.
 */
using System.Collections.Generic;
using UnityEngine;

public class NationLogic : MonoBehaviour
{
    Nation me;

    /// <summary>
    /// Seconds until the next Expand call; Setup re-rolls it to 0..0.3, which spreads nations'
    /// first attacks over different frames.
    /// </summary>
    float expandTimer = 0.2f;
    /// <summary>
    /// Seconds until the next combat efficiency change; it starts at 0, so the first unpaused frame
    /// changes it.
    /// </summary>
    float combatEfficiencyTimer;

    public void Setup(Nation n)
    {
        me = n;
        gameObject.name = n.name;

        me.nationMove += Move;

        expandTimer = Random.Range(0f, 0.3f);

        ActionService.luckChanged += LuckChanged;
    }

    private void Move()
    {
        // A purchase needs at least one city, gold above the cost plus 100, and a 1 in 4 roll.
        // With two cores the cost is 3 * 750 = 2250, so more than 2350 gold is needed.
        if (!me.aiDisabled && WorldAISettings.Instance.aiSettings.corePurchases
            && me.GetCityCount() > 0 && me.goldf > CorePurchaseCost() + 100 && Random.Range(0, 4) == 0)
        {
            // Takes the first non-capital city whose rightful owner is another nation.
            City buyCity = me.cities.Find(city => city.rightfulOwner != me && !city.tile.isTheCapital());
            if (buyCity != null)
            {
                PopupCommands.Instance.CorePurchaseText(buyCity.tile.x, buyCity.tile.y, me, CorePurchaseCost());
                me.goldf -= CorePurchaseCost();
                
                if (Settings.popupCities)
                {
                    GameSounds.Instance.PlayCoinSound();
                }

                buyCity.SetRightfulOwner(me);
                return;
            }
        }

        // Alliances, donations and new wars are only considered while the nation has no wars.
        if (!me.aiDisabled && me.wars.Count < 1)
        {
            if (ShouldTryAlliance())
            {
                if (Events.Instance.TryAlliance(me))
                    return;
            }

            if (ShouldSupportAlly())
            {
                return;
            }

            Nation target = Events.Instance.GetWarTarget(me);
            if (target is null)
            {
                return;
            }

            // War needs more than 50 gold and more than a fifth of the target's gold: against 1000
            // gold that means over 200.
            if (me.goldf > target.goldf * 0.2f && me.goldf > 50)
            {
                Events.Instance.TryWar(me, target);
            }
        }
    }

    void Update()
    {
        if (me.destroyed)
        {
            Destroy(gameObject);
        }

        // Timers, income and puppet cycles all freeze while the active state is off or the game is
        // paused.
        if (!Session.Instance.activeStateOn || Session.Instance.gamePaused)
        {
            return;
        }

        expandTimer -= Time.deltaTime;
        combatEfficiencyTimer -= Time.deltaTime;
        if (expandTimer < 0f)
        {
            Expand();
        }

        if (combatEfficiencyTimer < 0f)
        {
            if (WorldAISettings.Instance.aiSettings.combatEfficiency == AISettings.CombatEfficiencyType.Progressive)
            {
                // Progressive mode shifts the value by Utils.RandomOne() times an integer from 1
                // to 3.
                me.ModifyCE(Utils.RandomOne() * Random.Range(1, 4));
            }
            else if (WorldAISettings.Instance.aiSettings.combatEfficiency == AISettings.CombatEfficiencyType.Random)
            {
                me.RandomizeCE();
            }
            // Reset to 10 seconds in every mode; LuckChanged resets it too, so a manual change
            // holds for at least 10 seconds.
            combatEfficiencyTimer = 10f;
        }

        if (me.wars.Count < 1)
        {
            // In peace, gold grows by the land value modifier per second and revolt percent falls
            // by 0.1 per second, floored at 0.
            me.goldf += Time.deltaTime * me.GetLandValueGoldModifier();
            me.revoltPercent -= Time.deltaTime * 0.1f;
            if (me.revoltPercent < 0)
            {
                me.revoltPercent = 0;
            }
        }
        else
        {
            // At war, gold drains by a fifth of the war gold modifier per second; the floor below
            // keeps it from going negative.
            me.goldf -= Time.deltaTime * me.GetWarGoldModifier() / 5;
        }

        if (me.goldf < 0)
        {
            me.goldf = 0;
        }

        if (me.puppetIds.Count > 0)
        {
            me.integrationTimer -= Time.deltaTime;
            if (me.integrationTimer < 0f)
            {
                // Each cycle lasts a whole number of 9 to 21 seconds, which is also the
                // integration bar's maximum.
                me.integrationTimer = me.integrationTimerMax = Random.Range(9, 22);

                // Once integration has reached 100, the cycle seizes a city instead of taking
                // tribute and starts integration over from 0.
                if (me.puppetIntegration >= 100)
                {
                    me.puppetIntegration = 0;
                    City seizedCity = FindCityToTake();
                    Nation originalOwner = seizedCity.owner;

                    // The revolt roll uses area and gold as they stand before any seizure.
                    bool shouldPuppetRevolt = PuppetWillRevolt(originalOwner);

                    // The city is taken only with integration enabled, when the owner is neither
                    // an enemy nor an ally at war with this nation, and when the city is not a
                    // capital.
                    if (WorldAISettings.Instance.aiSettings.puppetIntegration
                        && !me.IsAlliedAndInWarWith(originalOwner)
                        && !me.IsWarEnemyOf(originalOwner)
                        && !seizedCity.tile.isTheCapital())
                    {
                        Events.Instance.SeizeTerritory(me, originalOwner, seizedCity);
                        GameSounds.Instance.PlayPuppetSound();
                    }

                    // A revolt makes the puppet attack its master. Otherwise, if the chosen city
                    // was the puppet's capital, the whole puppet is annexed instead.
                    if (!originalOwner.aiDisabled
                        && WorldAISettings.Instance.aiSettings.puppetRevolts
                        && !originalOwner.destroyed
                        && shouldPuppetRevolt)
                    {
                        Events.Instance.ManualAttack(originalOwner, me, false);
                    }
                    else if (WorldAISettings.Instance.aiSettings.puppetIntegration
                        && !originalOwner.destroyed && seizedCity.tile.isTheCapital())
                    {
                        PopupCommands.Instance.SeizeTerritoryText(me, originalOwner, seizedCity);
                        Events.Instance.ManualAnnex(me, originalOwner);
                    }
                }
                else
                {
                    foreach (int id in me.puppetIds)
                    {
                        Nation puppet = Events.allNations[id];
                        if (!puppet.IsWarEnemyOf(me))
                        {
                            // Each puppet not at war with its master hands over a tenth of its
                            // gold: 500 gold gives 50.
                            float moneyTransfer = puppet.goldf / 10f;
                            me.goldf += moneyTransfer;
                            puppet.goldf -= moneyTransfer;
                            PopupCommands.Instance.MoneySprite(puppet, me);
                        }
                    }
                    // Rises by 10..59 per tribute cycle, so 100 is reached after 2 to 10 cycles
                    // (59 + 59 = 118; 10 * 10 = 100).
                    me.puppetIntegration += Random.Range(10, 60);
                }
            }
        }
    }

    /// <summary>
    /// Walks every puppet's cities, in forward or reversed order at random, keeping the last
    /// capital, core and other city seen. If no puppet has a city, the result is null.
    /// </summary>
    private City FindCityToTake() // Non-rightful owner first, then core, then finally the capital
    {
        City newClaim = null;
        City core = null;
        City capital = null;
        List<int> puppetIds = new List<int>(me.puppetIds);
        if (Random.Range(0, 2) < 1)
            puppetIds.Reverse();
        foreach (int id in puppetIds)
        {
            Nation puppet = Events.allNations[id];

            foreach (City city in puppet.cities)
            {
                if (city.tile.isTheCapital())
                {
                    capital = city;
                }
                else if (city.isCore())
                {
                    core = city;
                }
                else
                {
                    newClaim = city;
                }
            }
        }
        if (newClaim != null)
        {
            return newClaim;
        }
        else if (core != null)
        {
            return core;
        }
        return capital;
    }
    private bool PuppetWillRevolt(Nation puppet)
    {
        if (!WorldAISettings.Instance.aiSettings.puppetRevolts)
        {
            return false;
        }
        // The chance is the area ratio plus the gold ratio: a puppet with half the area and a
        // quarter of the gold revolts with chance 0.75, and a sum above 1 always revolts.
        float revoltChance = (float)puppet.area / me.area + puppet.goldf / me.goldf;

        return Random.Range(0f, 1f) < revoltChance;
    }

    /// <summary>
    /// Raised for any nation's luck change; only changes to this nation reset its timer.
    /// </summary>
    void LuckChanged(Nation nation)
    {
        if (nation == me)
        {
            combatEfficiencyTimer = 10f;
        }
    }

    private void OnDestroy()
    {
        // The event is static and outlives this component, so the handler is removed here.
        ActionService.luckChanged -= LuckChanged;
    }

    bool ShouldSupportAlly()
    {
        // Only the first ally found at war is considered. If a fifth of the gold is under 100,
        // i.e. gold under 500, the search stops without a donation.
        if (WorldAISettings.Instance.aiSettings.donations && me.alliance != null && me.wars.Count == 0)
        {
            foreach (int id in me.alliance.ids)
            {
                Nation ally = Events.allNations[id];
                if (ally.wars.Count > 0)
                {
                    if (me.goldf * 0.2f < 100)
                    {
                        return false;
                    }

                    Events.Instance.DoDonation(me, ally, false);
                    return true;
                }
            }
        }

        return false;
    }

    bool ShouldTryAlliance()
    {
        // Needs more than two active nations and no wars. Nations younger than 60 try with a
        // chance of about 40% per move, older ones about 60%.
        return WorldAISettings.Instance.aiSettings.joinAlliances
            && Events.activeNations.Count > 2 && me.wars.Count == 0 && me.CanSeekAlliance()
            && ((me.GetAge() < 60 && Random.Range(0f, 1f) > 0.6f) || (me.GetAge() >= 60 && Random.Range(0f, 1f) > 0.4f));
    }

    int CorePurchaseCost()
    {
        // Each owned core adds 750 to the price: with no cores it costs 750.
        return (me.GetCoreCount() + 1) * 750;
    }

    void Expand()
    {
        if (me.isAtWar())
        {
            // At war, the next attack waits 0.08 s plus 0.02 s per combat efficiency point (0.18 s
            // at 5); in peace it waits 0.1 s.
            expandTimer = 0.02f * (4 + me.combatEfficiency);
        }
        else
        {
            expandTimer = 0.1f;
        }

        // Attacking needs more than 1 gold; the timer has already been reset either way.
        if (me.goldf > 1)
        {
            me.NationAttack();
        }
    }
}
