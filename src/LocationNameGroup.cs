/*
 * Plain data record that groups an array of fixed names with a position and a range.
 */
using UnityEngine;

public class LocationNameGroup
{
    public Vector2 pos;
    public int range;
    public FixedName[] names;

    public LocationNameGroup(Vector2 pos, int range, FixedName[] names)
    {
        this.pos = pos;
        this.range = range;
        this.names = names;
    }
}
