/*
 * Serializable four-integer record: length is e minus s, age is floored in-game time minus s.
 */
using System;
using UnityEngine;

[Serializable]
public class Life
{
    public int s, e, o, k;

    public int GetLength() => e - s;
    public int GetAge() => Mathf.FloorToInt(Events.Instance.inGameTime) - s;

    internal Life DeepCopy()
    {
        return new Life()
        {
            s = s,
            e = e,
            o = o,
            k = k
        };
    }
}
