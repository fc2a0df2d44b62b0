/*
 * NationBase carries a nation's saved fields. Nation adds runtime state: tiles, cities,
 * neighbours, wars, truces, float gold, and the nationMove and nationAttack events that tiles
 * subscribe to. Loading builds a Nation from a NationBase, with area reset to zero for the tile
 * owner setter to rebuild and float gold seeded from the saved integer; ApplySaveData writes gold
 * back. The other methods answer AI and UI questions: alliance eligibility, war enmity, gold
 * modifiers, liege-derived colours, and text forms of gold and combat efficiency.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

[Serializable]
public class NationBase
{
	public int id;
	public string name;
	public bool destroyed;
	public Vector2Int pos;
	public int gold;
	public Color color;
	public float startYear;
	public float endYear;
	public int killerId;
	public int originId;
	public List<int> revoltIds;
	public List<int> killedIds;
	int _area;
	/// <summary>
	/// The setter also raises maxArea when area grows, so it never lowers maxArea.
	/// </summary>
	public int area { 
		get => _area; 
		set
        {
			_area = value;
			maxArea = Mathf.Max(maxArea, _area);
		}
	}
	public int landValue;
	public int maxArea;
	public float revoltPercent;
	public int combatEfficiency = 5;
	public bool aiDisabled;
	public int stress;
	public int totalWars;
	public List<Life> lives;
	public int liegeId;
	public List<int> puppetIds;
	public int puppetIntegration;

	internal NationBase DeepCopy()
    {
		// area is assigned before maxArea, so the copied maxArea wins over the one raised by the
		// setter; lists get new instances.
		NationBase n = new()
		{
			id = id,
			name = name,
			destroyed = destroyed,
			color = color,
			pos = new Vector2Int(pos.x, pos.y),
			startYear = startYear,
			endYear = endYear,
			killerId = killerId,
			originId = originId,
			liegeId = liegeId,
			puppetIntegration = puppetIntegration,
			revoltIds = new List<int>(revoltIds),
			killedIds = new List<int>(killedIds),
			puppetIds = new List<int>(puppetIds),
			gold = gold,
			combatEfficiency = combatEfficiency,
			area = _area,
			landValue = landValue,
			maxArea = maxArea,
			revoltPercent = revoltPercent,
			aiDisabled = aiDisabled,
			stress = stress,
			totalWars = totalWars,

		};
		n.lives = lives?.Select(life => life.DeepCopy()).ToList();
		return n;
	}
}

public class Nation : NationBase
{
	public LandTile capital;
	public Alliance alliance;
	public List<War> wars;
	public List<LandTile> tiles;
	public List<City> cities;
	public List<Nation> neighbours;
	public List<Truce> truces;
	public float goldf;
	public float integrationTimerMax;
	public float integrationTimer;
	public Color puppetColor;

	public void NationMove()
	{
		nationMove?.Invoke();
	}

	public event Action nationMove;

	public void NationAttack()
	{
		nationAttack?.Invoke();
	}

	public event Action nationAttack;

	public Color DisplayColor
    {
		// Puppet colour shows only when the setting is on, the liege id is above 0, and this is
		// not the nation whose colour is being changed.
		get => Settings.displayPuppetColors && liegeId > 0 && !(Session.Instance.isChangingColor && Session.Instance.selectedNation == this) ? puppetColor : color;
	}

	public Nation()
	{
		killedIds = new List<int>();
		revoltIds = new List<int>();
		puppetIds = new List<int>();
		cities = new List<City>();
		tiles = new List<LandTile>();
		neighbours = new List<Nation>();
		wars = new List<War>();
		truces = new List<Truce>();
		lives = new List<Life>();
		goldf = 50f;
		// Int Random.Range excludes 23, so the maximum is 9 to 22 and the timer starts 5 below it;
		// 9 gives 4.
		integrationTimerMax = Random.Range(9, 23);
		integrationTimer = integrationTimerMax - 5;
	}

	public Nation(NationBase b) : base()
    {
		id = b.id;
		name = b.name;
		destroyed = b.destroyed;
		color = b.color;
		startYear = b.startYear;
		endYear = b.endYear;
		originId = b.originId;
		killerId = b.killerId;
		// These four lists are assigned by reference and stay shared with b.
		revoltIds = b.revoltIds;
		killedIds = b.killedIds;
		liegeId = b.liegeId;
		puppetIntegration = b.puppetIntegration;
		puppetIds = b.puppetIds;
		// Starting at 0 lets the LandTile owner setter recount area as tiles are assigned; the
		// saved maxArea is restored next.
		area = 0;
		maxArea = b.maxArea;
		revoltPercent = b.revoltPercent;
		pos = b.pos;
		gold = b.gold;
		goldf = b.gold;
		aiDisabled = b.aiDisabled;
		stress = b.stress;
		totalWars = b.totalWars;
		lives = b.lives;
		combatEfficiency = b.combatEfficiency;

		capital = Map.grid.GetValue(b.pos.x, b.pos.y, false);
		cities = new List<City>();
		tiles = new List<LandTile>();
		neighbours = new List<Nation>();
		wars = new List<War>();
		truces = new List<Truce>();
		integrationTimerMax = Random.Range(9, 23);
		integrationTimer = integrationTimerMax - 5;
	}

	//Used by both puppets and puppet masters
	public void UpdatePuppetColor()
	{
		if (liegeId <= 0)
			return;

		Nation liege = Events.allNations[liegeId];
		// A grey puppet takes the liege hue and moves 60% toward its saturation. A coloured puppet
		// under a coloured liege takes the hue but moves only 10%. Under a grey liege it keeps its
		// hue and moves 75% toward grey.
		Color.RGBToHSV(color, out float pH, out float pS, out float pV);
		Color.RGBToHSV(liege.color, out float lH, out float lS, out float lV);


		//We want to easily distinguish the two unless both are greyscale where we want to mimic the weakening of the liege grayscale color
		//In that case we want to keep the same hue so do nothing in most cases
		if (pS == 0)
		{
			pH = lH;
			pS = Mathf.Lerp(pS, lS, 0.60f); //If liege greyscale only do whitening of puppet
		}
		else if (lS > 0)
		{
			//Liege is normal colored so we can increase the difference of this more
			pH = lH; 
			pS = Mathf.Lerp(pS, lS, 0.1f);
        }
        else
        {
            //Liege is grayscale
            pS = Mathf.Lerp(pS, lS, 0.75f);
        }
        // Brightness always lands halfway: 0.8 under a liege at 0.4 becomes 0.6.
        pV = Mathf.Lerp(pV, lV, 0.5f);


        puppetColor = Color.HSVToRGB(pH, pS, pV);
		Map.Instance.UpdateNationTilesOnMap(this);
    }

	//https://forum.unity.com/threads/hsv-lerp.514806/
	//Test method, "Puppets make shades of their masters color"
	public void UpdatePuppetColor2()
	{
		if (liegeId <= 0)
			return;

		Color.RGBToHSV(color, out float pH, out float pS, out float pV);
		Color.RGBToHSV(Events.allNations[liegeId].color, out float lH, out float lS, out float lV);

		// Puts the puppet 0.2 from the liege in the saturation-value plane, along its own offset;
		// equal values normalize to a zero vector, so it matches the liege.
		Vector2 difference = (new Vector2(pS - lS, pV - lV).normalized) * 0.2f;
		pS = lS + difference.x;
		pV = lV + difference.y;
		pH = lH;

		puppetColor = Color.HSVToRGB(pH, pS, pV);
		Map.Instance.UpdateNationTilesOnMap(this);
	}


	public void UpdateColor(Color color)
	{
		this.color = color;
		Map.Instance.UpdateNationTilesOnMap(this);
		// Recomputes this nation's puppet colour if it has a liege, then each puppet recomputes
		// against the new colour.
		UpdatePuppetColor();

		foreach(int puppetId in puppetIds)
        {
			Events.allNations[puppetId].UpdatePuppetColor();
        }
	}

	public float GetAge()
	{
		if (destroyed)
		{
			return endYear - startYear;
		}

		return Events.Instance.inGameTime - startYear;
	}

	public string GetGoldText()
	{
		// Floors first, so 1234.9 shows as 1,234.
		return Mathf.Floor(goldf).ToString("#,##0");
	}

	public string GetGoldShort()
	{
		// 10000 or more becomes whole thousands: 12345.6 shows as 12k.
		if (goldf >= 10000f)
		{
			return Mathf.Floor(goldf / 1000f).ToString() + "k";
		}

		return GetGoldText();
	}

	public Color GetTextColor()
	{
		Color.RGBToHSV(color, out float h, out float s, out float v);
		// Dark colours (HSV value below 0.33) get white text, others black.
		if (v < 0.33f)
		{
			return Color.white;
		}

		return Color.black;
	}

	/// <summary>
	/// Cores are cities whose rightful owner is their current owner, excluding the capital tile;
	/// GetCityCount counts the other non-capital cities.
	/// </summary>
	public int GetCoreCount()
	{
		//Might be undones at capital moving because it's cities with capital as owner that counted
		return cities.Where(city => city.rightfulOwner == city.owner && !city.tile.isTheCapital()).Count();
	}

	public int GetCityCount()
	{
		return cities.Where(city => city.rightfulOwner != city.owner && !city.tile.isTheCapital()).Count();
	}

	public string GetCEString()
	{
		// Shown inverted: 0 gives 6, 5 gives 4, 11 gives 1.
		return (Mathf.CeilToInt((6f - combatEfficiency * 0.5f))).ToString();
	}

	public void RandomizeCE()
	{
		// Int Random.Range excludes 12, giving 0 to 11, the range ModifyCE clamps to.
		combatEfficiency = Random.Range(0, 12);
	}

	public void ModifyCE(int amount)
	{
		combatEfficiency = Mathf.Clamp(combatEfficiency + amount, 0, 11);
	}

	public override string ToString()
	{
		return name;
	}

	public float GetLandValueGoldModifier()
	{
		// Cube root of (landValue / BASE_LAND_VALUE) * neighbour count + 1. Twice the base value
		// with 4 neighbours gives the cube root of 9, about 2.08; no neighbours give 1.
		return Mathf.Pow((float)landValue / Constants.BASE_LAND_VALUE * neighbours.Count + 1f, 1f / 3f);
	}

	public float GetWarGoldModifier()
	{
		// Cube root of the land value ratio alone: 8 times the base gives 2.
		return Mathf.Pow((float)landValue / Constants.BASE_LAND_VALUE, 1f / 3f);
	}

	public bool CanSeekAlliance()
	{
		// Requires no liege and either no alliance or one below the configured size.
		return liegeId < 1 && (alliance == null || alliance.ids.Count < WorldAISettings.Instance.aiSettings.allianceSize);
	}

	public bool CanGetAlliedTo(Nation b, bool manualAlly = false)
	{
		if (b == null)
		{
			if (!manualAlly)
				Logger.Error("AI tried to ally 'null' nation", Logger.Category.EventStopper, null);
			return false;
		}

		// Manual alliances skip this whole block, including the size limit.
		if (!manualAlly)
		{
			if (b.aiDisabled)
				return false;

			if (!CanSeekAlliance())
			{
				Logger.Log("A can't seek alliance", Logger.Category.EventStopper);
				return false;
			}
			if (!b.CanSeekAlliance())
			{
				Logger.Log("B can't seek alliance", Logger.Category.EventStopper);
				return false;
			}

			if (!WorldAISettings.Instance.aiSettings.createAlliances && alliance == null && b.alliance == null)
				return false;

			if (originId == b.id || id == b.originId)
				return false;

			// Only one alliance is measured: this nation's if it has one, else b's. The members'
			// summed area must not exceed a third of the map's land area.
			int totalArea = 0;
			if (alliance != null)
			{
				foreach (int allyId in alliance.ids)
					totalArea += Events.allNations[allyId].area;

				if (totalArea > Map.Instance.landArea / 3f)
				{
					Logger.Log("A alliance too big " + totalArea, Logger.Category.EventStopper);
					return false;
				}
			}
			else if (b.alliance != null)
			{
				foreach (int allyId in b.alliance.ids)
					totalArea += Events.allNations[allyId].area;

				if (totalArea > Map.Instance.landArea / 3f)
				{
					Logger.Log("B alliance too big " + totalArea, Logger.Category.EventStopper);
					return false;
				}
			}
		}

		// These checks also bind manual alliances: no joining two alliances, no re-adding a
		// member, no puppets or lieges, no war enemies.
		if (alliance != null && b.alliance != null)
		{
			Logger.Log("Alliance canceled: " + this + " & " + b + " are both in an alliance", Logger.Category.EventStopper);
			return false;
		}

		if (alliance != null && alliance.ids.Contains(b.id))
		{
			return false;
		}

		if (liegeId > 0 || b.liegeId > 0)
			return false;

		if (IsWarEnemyOf(b))
			return false;

		return true;
	}

	public bool IsAlliedTo(Nation b)
	{
		return alliance != null && alliance == b.alliance;
	}

	/// <summary>
	/// True when the two are allies, or liege and puppet, and share at least one War object.
	/// </summary>
	public bool IsAlliedAndInWarWith(Nation b)
	{
		//Don't want masters/puppets reverting to peace between each other just because of their ally logic
		return (IsAlliedTo(b) || isPuppetOrMasterTo(b)) &&  wars.Intersect(b.wars).Count() > 0;
	}

	bool isPuppetOrMasterTo(Nation b)
    {
		return liegeId == b.id || id == b.liegeId;
    }

	// Maybe useful to know if at war with anything. ex. peace will be made if not though
	public bool isAtWar()
	{
		return wars.Count > 0;
	}

	public bool IsWarEnemyOf(Nation b)
	{
		// Only wars in this nation's list are checked; b is an enemy when it remains on the
		// opposite side of one of them.
		foreach (War war in wars)
		{
			if (war.attackersLeft.Contains(id))
			{
				if (!war.defendersLeft.Contains(b.id))
					continue;

				return true;
			}

			if (war.defendersLeft.Contains(id))
			{
				if (!war.attackersLeft.Contains(b.id))
					continue;

				return true;
			}
		}
		return false;
	}

	public List<int> GetWarEnemies()
	{
		List<int> enemies = new List<int>();
		foreach (War war in wars)
		{
			// Gathers the remaining opposing side of each war; Distinct lists a nation fought in
			// two wars once.
			if (war.attackersLeft.Contains(id))
				enemies = enemies.Concat(war.defendersLeft).ToList();
			else if (war.defendersLeft.Contains(id))
				enemies = enemies.Concat(war.attackersLeft).ToList();
		}
		return enemies.Distinct().ToList();
	}

	/// <summary>
	/// <para>
	/// Return true if truce found outputs this truce
	/// </para>
	/// <para>
	/// Alliance doesn't remove or change the ex truce
	/// </para>
	/// </summary>
	internal bool HasTruceWith(Nation b, out Truce truce)
	{
		// Takes the first truce for b's id; truce is null when none exists.
		truce = truces.Find(a => a.nationId == b.id);
		return truce != null;
	}

	internal void ApplySaveData()
    {
		// Truncates toward zero: 49.9 saves as 49.
		gold = (int)goldf;
    }
}
