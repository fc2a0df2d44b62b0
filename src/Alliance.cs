/*
 * Keeps a named group of nation ids, along with a shared stress value and the ne flag. Membership
 * changes write through to the nations in Events.allNations and to the global Events.alliances
 * list. When the alliance view is on, those changes also redraw the whole map.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

[System.Serializable]
public class Alliance
{
    public string name;
    public List<int> ids;
    public int stress;
    public bool ne;

    /// <summary>
    /// Does nothing for a non-member. If only one member is left afterwards, that nation is
    /// released too and the alliance leaves Events.alliances, but its id stays in ids. With two or
    /// more left and ne false, the name is rebuilt from the first remaining member.
    /// </summary>
    public void RemoveFromAlliance(Nation nation)
    {
        if(ids.Contains(nation.id))
        {
            ids.Remove(nation.id);
            nation.alliance = null;
            nation.stress = 0;

            if (ids.Count == 1)
            {
                Events.allNations[ids[0]].alliance = null;
                Events.alliances.Remove(this);
            }
            else if (ids.Count > 1 && !ne) this.name = Names.GetAllianceName(Events.allNations[ids[0]]);

            NationDiplomacy.Instance.CheckDiplomacyUpdate(nation);

            if (Session.Instance.allianceView) Map.Instance.UpdateWholeMap();
        }
    }

    public void Disband()
    {
        ids.ForEach(delegate(int id)
        {
            Events.allNations[id].stress = 0;
            Events.allNations[id].alliance = null;
        });
        ids.Clear();
        Events.alliances.Remove(this);

        if (Session.Instance.allianceView) Map.Instance.UpdateWholeMap();
    }

    /// <summary>
    /// Adds each member's area to the area of its puppets. For example, members of 10 and 20, where
    /// the first has one puppet of 5, give 35.
    /// </summary>
    public int GetArea()
    {
        int area = 0;
        foreach (int id in ids)
        {
            area += Events.allNations[id].area;
            foreach (int puppetId in Events.allNations[id].puppetIds)
            {
                area += Events.allNations[puppetId].area;
            }
        }
        return area;
    }

    /// <summary>
    /// Uses the first member. Once ids is empty, for example after Disband, the indexer throws.
    /// </summary>
    public Color GetColor()
    {
        return Events.allNations[ids[0]].color;
    }

    /// <summary>
    /// ids is copied into a new list, so editing the copy's membership leaves this alliance
    /// unchanged.
    /// </summary>
    internal Alliance DeepCopy()
    {
        return new Alliance()
        {
            name = name,
            ids = new List<int>(ids),
            stress = stress,
            ne = ne
        };
    }

    public Color GetTextColor()
    {
        return Events.allNations[ids[0]].GetTextColor();
    }
}
