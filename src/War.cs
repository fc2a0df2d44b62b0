/*
 * Serializable record of a war between nation ids, holding the full sides plus the members still
 * fighting. WarEnded removes this war from every remaining member and adds truces between the
 * remaining sides; DeepCopy gives the copy its own lists.
 */
using System.Collections.Generic;

[System.Serializable]
public class War {
    public List<int> attackers = null;
    public List<int> attackersLeft = null;
    public List<int> defenders = null;
    public List<int> defendersLeft = null;

    public float targetLength = 0;
    public float startTime = 0;
    public int aInitArea = 0;
    public int dIntiArea = 0;

    public void WarEnded() {
        foreach (int nationId in attackersLeft)
        {
            // Ids index Events.allNations, and only the Left lists are used. With attackersLeft
            // {1,2} and defendersLeft {5}, nations 1 and 2 each get a truce with 5, and nation 5
            // gets truces with 1 and 2.
            Events.allNations[nationId].wars.Remove(this);
            foreach (int enemyNationId in defendersLeft)
            {
                Events.allNations[nationId].truces.Add(new Truce(enemyNationId));
            }
        }
        foreach (int nationId in defendersLeft)
        {
            Events.allNations[nationId].wars.Remove(this);
            foreach (int enemyNationId in attackersLeft)
            {
                Events.allNations[nationId].truces.Add(new Truce(enemyNationId));
            }
        }
    }

    internal War DeepCopy() {
        // New lists keep the copy's sides from being shared with this instance.
        return new War {
            attackers = new List<int>(attackers),
            attackersLeft = new List<int>(attackersLeft),
            defenders = new List<int>(defenders),
            defendersLeft = new List<int>(defendersLeft),
            targetLength = targetLength,
            startTime = startTime,
            aInitArea = aInitArea,
            dIntiArea = dIntiArea
        };
    }
}
