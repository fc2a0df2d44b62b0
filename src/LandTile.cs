/*
 * Models one grid tile: terrain, owner, four neighbour links, a city, path-search costs and a
 * health counter that delays conquest. Every owner change goes through UpdateOwner, whose flags
 * choose the side effects; the public paint, seize, annex, revolt and setup methods are fixed flag
 * sets. A tile bordering another owner is unsafe and subscribes OnNationAttack to its owner's
 * nationAttack event. Each raise makes it attack a random neighbour through AttemptToTakeTile.
 * Once all four neighbours share its owner, it unsubscribes and marks itself safe.
 */
using System;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class LandTile
{
	public static bool _insertDelegatesDuringSafetyCheck = false;
	public Type type { get; private set; }
	public bool isLand { get; private set; }
	public bool isOwnable { get; private set; }

	/// <summary>
	/// gCost, hCost, fCost and cameFromNode are path-search scratch values; CalculateFCost keeps
	/// fCost as gCost + hCost.
	/// </summary>
	public int gCost;
	public int hCost;
	public int fCost;
	public LandTile cameFromNode;
	public readonly int x;
	public readonly int y;
	/// <summary>
	/// isSafe, WakeUpEnemies and AlertSurroundingTiles read all four links without null checks, so
	/// they must be set before those run.
	/// </summary>
	public LandTile pright;
	public LandTile pleft;
	public LandTile pup;
	public LandTile pdown;
	public City city;

	public int defensiveness;
	/// <summary>
	/// True means the tile is not subscribed to its owner's nationAttack; the methods below keep
	/// this flag and the subscription in step.
	/// </summary>
	public bool safe = false;

	public int landValue;

	/// <summary>
	/// Hits absorbed before conquest: 4 on Hill, 2 on Desert, 0 elsewhere, reset on every owner
	/// change.
	/// </summary>
	int _health;

	public bool isOwnableLand()
	{
		return isLand && isOwnable;
	}

	public void SetType(Color color)
	{
		SetType(MapUtils.GetLandType(color));
	}

	public void SetType(Type terrain)
	{
		type = terrain;
		landValue = MapUtils.GetLandValue(type);
		// Mountains are land but unownable. Crossings are ownable but not land, so they never add
		// to a nation's area or land value.
		isOwnable = (type != Type.Water && type != Type.Mountain);
		isLand = (type != Type.Water && type != Type.Crossing);
		_health = type == Type.Hill ? 4 : (type == Type.Desert ? 2 : 0);
	}

	public void CalculateFCost()
	{
		fCost = gCost + hCost;
	}

	public LandTile(int x, int y)
	{
		this.x = x;
		this.y = y;
		// One stored delegate is used for every += and -=, so removal always matches what was
		// added.
		cachedNationAttack = OnNationAttack;
	}

	public Vector2Int position => new(x, y);

	event Action cachedNationAttack;

	Nation _owner;
	public Nation owner 
	{
		get => _owner;
		private set
		{
			// Assigning the same owner returns early, leaving area, land value, health and
			// onOwnerChanged untouched.
			if (value == _owner)
			{
				return; // Skip all this no change needed
			}
			if (_owner != null && isLand)
			{
				// Area and land value move only for land tiles; a Crossing changes hands without
				// touching either nation's totals.
				_owner.area--;
				//if we are in editor mode update map so get total area
				if (!Session.Instance.activeStateOn)
                    _owner.maxArea = _owner.area;

                _owner.landValue -= landValue;
            }
            if (value != null)
            {
                if (isLand)
                {
                    value.area++;
                    value.maxArea = Mathf.Max(value.area, value.maxArea);
                    value.landValue += landValue;
                }
                // previousOwner keeps the last non-null owner, so clearing a tile does not erase
                // it; ConquestWouldCauseStealing relies on this.
                previousOwner = value;
            }
			_health = type == Type.Hill ? 4 : (type == Type.Desert ? 2 : 0);
			_owner = value;
			onOwnerChanged?.Invoke();
		}
	}
	public Nation previousOwner { get; private set; }
	public event Action onOwnerChanged;

	void UpdateOwner(Nation newOwner, bool tileLists, bool neighbours, bool alertSurroundings, bool updateMap, bool updateCallbacks = true, bool onlyAddCallbackIfUnsafe = false)
	{
		// Tile lists, neighbours and callbacks run before the assignment because they read the old
		// owner through this.owner. Run after it, the tile would be removed from the wrong list
		// and left subscribed to the old nation. Alerting runs after the assignment, so neighbours
		// compare against the new owner.
		if (tileLists)
		{
			UpdateInTileLists(newOwner);
		}
		if (neighbours)
		{
			UpdateNeighbours(newOwner);
		}
		if (updateCallbacks)
		{
			UpdateCallbacks(newOwner, onlyAddCallbackIfUnsafe);
		}
		owner = newOwner;
		if (alertSurroundings)
		{
			AlertSurroundingTiles();
		}
		if (updateMap)
		{
			Map.Instance.AddToUpdateTiles(this);
		}
	}

	void UpdateInTileLists(Nation newNation)
	{
		if (owner != null)
		{
			owner.tiles.Remove(this);
		}
		if (newNation != null)
		{
			newNation.tiles.Add(this);
		}
	}

	void UpdateNeighbours(Nation nation)
	{
		if (nation == null || owner == null)
		{
			return;
		}
		//Check if already contains neighbour so to now have duplicates
		if (!owner.neighbours.Contains(nation))
		{
			owner.neighbours.Add(nation);
		}
		if (!nation.neighbours.Contains(owner))
		{
			nation.neighbours.Add(owner);
		}
	}

	void UpdateCallbacks(Nation newOwner, bool onlyAddCallbackIfUnsafe)
	{
		// An unsafe tile drops its old subscription. The new owner gets a subscription, making the
		// tile unsafe, unless onlyAddCallbackIfUnsafe is set and the tile is safe; then it stays
		// unsubscribed.
		if (newOwner == owner)
		{
			return;
		}
		if (owner != null && !safe)
		{
			owner.nationAttack -= cachedNationAttack;
		}
		if (newOwner != null)
		{
			if (!onlyAddCallbackIfUnsafe || !safe)
			{
				safe = false;
				newOwner.nationAttack += cachedNationAttack;
			}
		}
	}

	void AlertSurroundingTiles(bool onlyEnemies = false)
	{
		// Marks the tile unsafe without subscribing; in the calls here, UpdateCallbacks has
		// already done that. With onlyEnemies, only differently owned neighbours are woken.
		safe = false;
		if (onlyEnemies)
		{
			if (pdown.owner != owner)
				pdown.WakeUp();
			if (pleft.owner != owner)
				pleft.WakeUp();
			if (pup.owner != owner)
				pup.WakeUp();
			if (pright.owner != owner)
				pright.WakeUp();
		}
		else
		{
			pdown.WakeUp();
			pleft.WakeUp();
			pup.WakeUp();
			pright.WakeUp();
		}
	}

	public void WakeUp()
	{
		// Only a safe, owned tile acts: it resubscribes, becomes unsafe and is queued for redraw.
		// A second call does nothing because safe is then false.
		if (safe && owner != null)
		{
			owner.nationAttack += cachedNationAttack;
			safe = false;
			Map.Instance.AddToUpdateTiles(this);
		}
	}

	public bool isTheCapital()
	{
		return city != null && owner != null && position.Equals(owner.pos);
	}

	public void AnnexTile(Nation attacker)
	{
		//Loop leaving
		UpdateOwner(attacker,
			tileLists: false,
			neighbours: false,
			alertSurroundings: false,
			updateMap: false,
			updateCallbacks: true,
			onlyAddCallbackIfUnsafe: true
			);
	}

	public void SeizeTile(Nation nation)
	{
		// Moves the tile between tiles lists and records both nations as neighbours, but wakes no
		// surrounding tile.
		UpdateOwner(nation,
			tileLists: true,
			neighbours: true,
			alertSurroundings: false,
			updateMap: true,
			updateCallbacks: true,
			onlyAddCallbackIfUnsafe: true);
	}

	public void KillTile()
	{
		// Clears the owner and drops an unsafe tile's subscription; the tiles lists are not
		// touched.
		UpdateOwner(null,
			tileLists: false,
			neighbours: false,
			alertSurroundings: false,
			updateMap: false,
			updateCallbacks: true,
			onlyAddCallbackIfUnsafe: false);
	}

	public void SetupTile(Nation nation)
	{
		// Sets the owner and tiles list with no subscription. SetupInitialDelegates must run
		// afterwards, once every neighbour has its owner.
		UpdateOwner(nation,
			tileLists: true,
			neighbours: false,
			alertSurroundings: false,
			updateMap: false,
			updateCallbacks: false,
			onlyAddCallbackIfUnsafe: false);
	}

	public void PaintTile(Nation nation)
	{
		if (!isOwnable || owner == nation)
		{
			return;
		}
		// Set here as well as in the setter so that painting a tile empty also clears
		// previousOwner, which the setter alone would keep.
		previousOwner = nation;

		UpdateOwner(nation,
			tileLists: true,
			neighbours: true,
			alertSurroundings: true,
			updateMap: true,
			updateCallbacks: true,
			onlyAddCallbackIfUnsafe: false);

	}

	public void RevoltOnTile(Nation revolt)
	{
		if (!isOwnable || owner == revolt)
		{
			return;
		}
		//Loop at revolt cleanup phase
		if (owner != null && !safe)
		{
			owner.nationAttack -= cachedNationAttack;
			safe = true;
		}

		UpdateOwner(revolt,
			tileLists: true,
			neighbours: true,
			alertSurroundings: false,
			updateMap: false,
			updateCallbacks: false,
			onlyAddCallbackIfUnsafe: false);
	}

	public void UpdateRevoltSafety()
	{
		// Expects the unsubscribed state RevoltOnTile leaves. A tile with a differently owned
		// neighbour subscribes and wakes those neighbours.
		if (isSafe())
			return;


		owner.nationAttack += cachedNationAttack;
		safe = false;
		WakeUpEnemies();
	}

	public void NewNationOnTile(Nation nation)
	{
        // Capital tiles are skipped, so a new nation cannot take another nation's capital here.
        if (!isOwnable || owner == nation || isTheCapital())
			return;

		UpdateOwner(nation,
			tileLists: true,
			neighbours: true,
			alertSurroundings: true,
			updateMap: true,
			updateCallbacks: true,
			onlyAddCallbackIfUnsafe: false);
	}

	public void AttemptToTakeTile(Nation attacker)
	{
		//handled in UpdateOwner but double checking as this is called when attempting to attack then attached to attack delegate
		if (!isOwnable || owner == attacker)
		{
			return;
		}


        // An unowned tile falls at once with no health check, unless ConquestWouldCauseStealing
        // blocks it.
        if (owner == null)
        {
            if (ConquestWouldCauseStealing(attacker))
                return;

            UpdateOwner(attacker, 
                tileLists: true,
                neighbours: false,
                alertSurroundings: true,
                updateMap: true,
                updateCallbacks: true, 
                onlyAddCallbackIfUnsafe: false);
            return;
        }

        // Same as AddNeighbour
        //All target nations must have attacker as neighour, not guaranteed with multithreaded pathfinding so temp patch
        if (!owner.neighbours.Contains(attacker))
		{
			owner.neighbours.Add(attacker);
		}
		if (!attacker.neighbours.Contains(owner))
		{
			attacker.neighbours.Add(owner);
		}

		// Same as IsWarEnemy
		if (!attacker.IsWarEnemyOf(owner)) 
		{
			return;
		}
		// A Hill starts at 4, so four war attacks only lower health and the fifth conquers; a Land
		// tile falls on the first.
		if (_health > 0)
		{
			//Risk of a unfinished colors if divides by 0
			_health--;
			return;
		}

		ConquestThisTile(attacker);
	}

	void ConquestThisTile(Nation attacker)
	{
		// Taking a capital either moves it, when cores remain, or ends the defending nation.
		if (isTheCapital())
		{
			if (owner.GetCoreCount() > 0)
			{
				MoveCapitalToNewCore(attacker);
				return;
			}

			PopupCommands.Instance.DeathText(attacker, owner);
			PopupCommands.Instance.PeaceSprite(attacker);
			//Still revolt because these attacks are because of revolts
			if (attacker.revoltIds.Contains(owner.id))
			{
				// revoltPercent drops by 12, floored at 0 (8 becomes 0), and the capital city's
				// rightful owner becomes the attacker.
				attacker.revoltPercent = Mathf.Max(attacker.revoltPercent - 12f, 0);
				owner.cities.Find(city => city.tile.isTheCapital()).SetRightfulOwner(attacker);
			}
			owner.killerId = attacker.id;
			attacker.killedIds.Add(owner.id);

			// The attacker gains half the defender's gold; the defender's total is not reduced
			// here.
			attacker.goldf += owner.goldf / 2f;

			// Random.Range(0, 2) returns 0 or 1, so with razing on, the city is destroyed half the
			// time and a city is spawned inside the attacker's borders.
			if (WorldAISettings.Instance.aiSettings.allowRazing && Random.Range(0, 2) == 1)
			{
				Events.Instance.SpawnCityWithinBorders(attacker);
				PopupCommands.Instance.Fire(this);
				city.DestroyCity();
			}
			if (WorldAISettings.Instance.aiSettings.alwaysAnnex)
            {
				Events.Instance.NaturalAnnex(attacker, owner);
            }
			else
            {
				Events.Instance.DestroyNation(owner, attacker);
			}

			NationDiplomacy.Instance.CheckDiplomacyUpdate(attacker);
			NationDiplomacy.Instance.CheckDiplomacyUpdate(owner);
		}
		else
		{
			// A defender with gold and combatEfficiency 9 or less (range 0 to 11) pays 0.1, and
			// the attacker pays 0.2; the tile becomes unowned instead of changing hands. Otherwise
			// the attacker takes it and only differently owned neighbours are woken.
			if (owner.goldf > 0 && owner.combatEfficiency <= 9)
			{
				attacker.goldf -= 0.2f;
				owner.goldf -= 0.1f;
				UpdateOwner(null,
					tileLists: true,
					neighbours: false,
					alertSurroundings: true,
					updateMap: true,
					updateCallbacks: true,
					onlyAddCallbackIfUnsafe: false);
			}
			else
			{
				UpdateOwner(attacker,
					tileLists: true,
					neighbours: false,
					alertSurroundings: false,
					updateMap: true,
					updateCallbacks: true,
					onlyAddCallbackIfUnsafe: false);
				AlertSurroundingTiles(true);
			}
		}
	}

	void MoveCapitalToNewCore(Nation attacker)
	{
		// 100 defender gold gives the attacker 25 and leaves the defender 75.
		attacker.goldf += owner.goldf / 4;
		owner.goldf -= owner.goldf / 4;
		// capital and pos move before the owner changes, so this tile is no longer the capital
		// when UpdateOwner runs.
		City newCapitalCity = owner.cities.Find(city => city.owner == owner && city.rightfulOwner == owner && city.tile != this);
		owner.capital = newCapitalCity.tile;
		owner.pos = newCapitalCity.tile.position;

		UpdateOwner(attacker,
			tileLists: true,
			neighbours: true,
			alertSurroundings: true,
			updateMap: true,
			updateCallbacks: true,
			onlyAddCallbackIfUnsafe: false);
	}

	void OnNationAttack()
	{
		if (safe)
			return;

		if (owner == null || owner.destroyed)
		{
			return;
		}

		// Random.Range(0, 5) yields 0 to 4; 4 has no case, so about one raise in five attacks
		// nothing.
		switch (Random.Range(0, 5))
		{
			case 0:
				// A tile in column 0 attacks left only on a looping map; likewise a right
				// neighbour in column 0 is the wrap-around and is skipped unless looping.
				if (x > 0 || WorldAISettings.Instance.aiSettings.loopingMap)
				{
					pleft?.AttemptToTakeTile(owner);
				}
				break;

			case 1:
				pup?.AttemptToTakeTile(owner);
				break;

			case 2:
				if (pright.x > 0 || WorldAISettings.Instance.aiSettings.loopingMap)
				{
					pright?.AttemptToTakeTile(owner);
				}
				break;

			case 3:
				pdown?.AttemptToTakeTile(owner);
				break;
		}
		// Once surrounded by its own nation the tile leaves the event, so only border tiles stay
		// subscribed.
		if (isSafe())
		{
			owner.nationAttack -= cachedNationAttack;
			safe = true;
		}

		Map.Instance.AddToUpdateTiles(this);
	}

	void WakeUpEnemies()
	{
		if (pdown.owner != owner)
			pdown.WakeUp();
		if (pleft.owner != owner)
			pleft.WakeUp();
		if (pup.owner != owner)
			pup.WakeUp();
		if (pright.owner != owner)
			pright.WakeUp();
	}

	bool isSafe()
	{
		// Unowned tiles count as safe; an owned tile is safe only when all four neighbours share
		// its owner.
		return owner == null || (pleft.owner == owner && pup.owner == owner && pright.owner == owner && pdown.owner == owner);
	}

	bool IsThirdParty(LandTile tile, Nation attacker)
	{
		return tile.owner != owner && tile.owner != attacker;
	}

	bool ConquestWouldCauseStealing(Nation attacker)
    {
		//Add last owner so cant steal conquer
		//Need the destoryed check for when last owner has been destoryed.
		//Also checked that it works when this tile's last owner has been destoryed
		return attacker != null && previousOwner != null && !previousOwner.destroyed && previousOwner != attacker && previousOwner.isAtWar() && !attacker.IsWarEnemyOf(previousOwner);
	}

	public void SetupInitialDelegates()
	{
		// Owned border tiles subscribe and become unsafe; interior and unowned tiles are marked
		// safe with no subscription.
		if (owner != null && (pleft.owner != owner || pup.owner != owner || pright.owner != owner || pdown.owner != owner))
		{
			owner.nationAttack += cachedNationAttack;
			safe = false;
		}
		else
		{
			safe = true;
		}
	}

	public enum Type
	{
		Water,
		Land,
		Crossing,
		Desert,
		Hill,
		Mountain
	}
}
