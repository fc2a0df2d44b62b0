/*
 * Ties a name and a rightful owner to one LandTile. It follows the tile's onOwnerChanged event so
 * that the owner's cities list always matches the tile's owner. Each city stays registered in
 * Events.allCities until DestroyCity unhooks it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class City
{
    public Nation owner;
    public Nation rightfulOwner { get; private set; }
    public LandTile tile;

    public event System.Action onCityDestroyed;

    /// <summary>
    /// An unowned city is never core, even when rightfulOwner is also null.
    /// </summary>
    public bool isCore()
    {
        return owner != null && owner == rightfulOwner;
    }

    public string name = "";

    /// <summary>
    /// Calling OnOwnerChanged once takes the owner from the tile and adds the city to that owner's
    /// list.
    /// </summary>
    public City(LandTile tile, Nation rightfulOwner, string name)
    {
        tile.city = this;
        this.name = name;
        this.tile = tile;
        this.rightfulOwner = rightfulOwner;

        this.tile.onOwnerChanged += OnOwnerChanged;
        OnOwnerChanged();

        Events.allCities.Add(this);
    }

    /// <summary>
    /// On the constructor's first call owner is still null, so the rightful owner is kept. Later,
    /// outside the active state, a tile losing its owner also drops the rightful owner.
    /// </summary>
    void OnOwnerChanged()
    {
        if(owner != null)
        {
            owner.cities.Remove(this);
            if(!Session.Instance.activeStateOn && tile.owner == null)
            {
                SetRightfulOwner(null);
            }
        }

        owner = tile.owner;

        if (owner != null)
        {
            owner.cities.Add(this);
        }
    }

    /// <summary>
    /// Unsubscribing first stops later tile changes from re-adding the city to an owner's list.
    /// onCityDestroyed listeners run before the city leaves Events.allCities.
    /// </summary>
    public void DestroyCity()
    {
        tile.onOwnerChanged -= OnOwnerChanged;
        if (owner != null) owner.cities.Remove(this);
        tile.city = null;

        onCityDestroyed?.Invoke();

        Events.allCities.Remove(this);
    }

    public void SetRightfulOwner(Nation n)
    {
        rightfulOwner = n;
    }

    public override string ToString()
    {
        return name;
    }
}
