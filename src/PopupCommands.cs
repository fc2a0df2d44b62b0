/*
 * Spawns map feedback for world events: smoke and fire particles on a tile, sprite popups at
 * nations' capitals, and text popups under a shared container. Each sprite method returns early
 * when Settings.displaySpritePopups is off. Each text method checks its own Settings.popup flag,
 * then hands a colour, a grid position, a localization key and its arguments to CreateTextPopup.
 * CreateTextPopup localizes the key and passes everything to the new TextPopup.
 */
using UnityEngine;

public class PopupCommands : MonoBehaviour
{
    //Sprites
    [SerializeField] private GameObject popupWarPrefab, popupPeacePrefab, popupDeathPrefab, 
        popupRevoltPrefab, popupAllyPrefab, coinPrefab;
    //Text
    [SerializeField] private GameObject textPopupPrefab;
    [SerializeField] private Transform textPopupContainer;
    //Particles
    [SerializeField] private GameObject fire, smoke;

    public static PopupCommands Instance { get; private set; }

    void Awake()
    {
        // The first instance to wake is kept; a later one destroys its own component and leaves
        // Instance pointing at the first.
        if (Instance != null && Instance != this) {
            Destroy(this);
        } else {
            Instance = this;
        }
    }

    public void Smoke(LandTile tile)
    {
        // The particle object is created at the tile's world position, and nothing here keeps a
        // reference to it.
        Instantiate(smoke, Map.grid.GetWorldPosition(tile, true), Quaternion.identity);
    }

    public void Fire(LandTile tile)
    {
        Instantiate(fire, Map.grid.GetWorldPosition(tile, true), Quaternion.identity);
    }

    #region Sprites
    public void WarSprite(Nation attacker, Nation target)
    {
        if (!Settings.displaySpritePopups) return;
        GameObject sword = Instantiate(popupWarPrefab);
        // The sword gets both ends, the attacker's capital as start and the target's as end, and
        // MapSword.Init takes it from there.
        Vector3 start = Map.grid.GetWorldPosition(attacker.capital, false);
        Vector3 end = Map.grid.GetWorldPosition(target.capital, false);
        sword.GetComponent<MapSword>().Init(start, end);
    }

    public void PeaceSprite(Nation n)
    {
        if (!Settings.displaySpritePopups) return;
        GameObject table = Instantiate(popupPeacePrefab);
        // These sprites are placed once at the nation's capital; only the war and money sprites
        // receive a start and an end.
        table.transform.position = Map.grid.GetWorldPosition(n.capital, false);
    }
    
    public void DeathSprite(Nation n)
    {
        if (!Settings.displaySpritePopups) return;
        GameObject skull = Instantiate(popupDeathPrefab);
        skull.transform.position = Map.grid.GetWorldPosition(n.capital, false);
    }
    
    public void RevoltSprite(Nation n)
    {
        if (!Settings.displaySpritePopups) return;
        GameObject revolt = Instantiate(popupRevoltPrefab);
        revolt.transform.position = Map.grid.GetWorldPosition(n.capital, false);
    }

    public void AllySprite(Nation n)
    {
        if (!Settings.displaySpritePopups) return;
        GameObject ally = Instantiate(popupAllyPrefab);
        ally.transform.position = Map.grid.GetWorldPosition(n.capital, false);
    }

    public void MoneySprite(Nation a, Nation b)
    {
        if (!Settings.displaySpritePopups) return;
        GameObject coin = Instantiate(coinPrefab);
        Vector3 start = Map.grid.GetWorldPosition(a.capital, false);
        Vector3 end = Map.grid.GetWorldPosition(b.capital, false);
        // The coin's start is a's capital and its end is b's, handed to MapCoin.Init.
        coin.GetComponent<MapCoin>().Init(start, end);
    }
    #endregion Sprites

    #region Text
    public void WarText(Nation attacker, Nation target)
    {
        // Unlike the other text popups, war text is off by default in Settings.
        if (!Settings.popupWars) return;
        CreateTextPopup(Color.grey, attacker.pos, "tpt_war", attacker, target);
    }

    public void RevoltText(Nation target, Nation revolt)
    {
        if (!Settings.popupRevolts) return;
        CreateTextPopup(Color.red, target.pos, "tpt_revolt", target, revolt);
    }

    public void DeathText(Nation killer, Nation killed)
    {
        if (!Settings.popupDefeats) return;
        // The killed nation is passed before the killer, and the popup sits at the killed nation's
        // position; DeathDestroyedText differs only in its key.
        CreateTextPopup(Color.black, killed.pos, "tpt_conquered", killed, killer);
    }

    public void DeathDestroyedText(Nation killer, Nation killed)
    {
        if (!Settings.popupDefeats) return;
        CreateTextPopup(Color.black, killed.pos, "tpt_destroyed", killed, killer);
    }

    public void AllyCreationText(Nation a, Nation b)
    {
        if (!Settings.popupAlliances) return;
        CreateTextPopup(new Color(0.2f, 0.6f, 1f), a.pos, "tpt_alliance_form", a, b);
    }

    public void AllyJoinText(Nation a)
    {
        if (!Settings.popupAlliances) return;
        // The second argument is the name of the alliance the nation belongs to at call time, so
        // a.alliance must already be set.
        CreateTextPopup(new Color(0.2f, 0.6f, 1f), a.pos, "tpt_alliance_join", a, a.alliance.name);
    }

    public void AllyBreakText(Nation a)
    {
        if (!Settings.popupAlliances) return;
        CreateTextPopup(Color.grey, a.pos, "tpt_alliance_leave", a, a.alliance.name);
    }

    public void AllianceDisbandedText(Alliance a)
    {
        if (!Settings.popupAlliances) return;
        // An alliance carries no position here, so the popup is anchored at grid origin (0, 0).
        CreateTextPopup(Color.grey, Vector2Int.zero, "tpt_alliance_disbanded", a.name);
    }

    public void DeathTextManual(Nation a)
    {
        if (!Settings.popupDefeats) return;
        CreateTextPopup(Color.grey, a.pos, "tpt_fell", a);
    }

    public void UniteText(Nation nationToGain, Nation nationToGo)
    {
        if (!Settings.popupAlliances) return;
        // nationToGo comes first in the arguments, while the popup sits at nationToGain's
        // position.
        CreateTextPopup(Color.green, nationToGain.pos, "tpt_united", nationToGo, nationToGain);
    }

    public void CorePurchaseText(int coreX, int coreY, Nation a, int value)
    {
        if (!Settings.popupCities) return;
        CreateTextPopup(Color.yellow, new Vector2Int(coreX, coreY), "tpt_core", a, value);
    }

    public void WarSupportText(Nation a, Nation b, float value)
    {
        if (!Settings.popupDonations) return;
        // The donated amount is floored before display, so 12.8 is passed as 12.
        CreateTextPopup(Color.yellow, a.pos, "tpt_donate", a, b, Mathf.Floor(value));
    }

    public void NewPuppetText(Nation master, Nation puppet)
    {
        if (!Settings.popupPuppets) return;
        CreateTextPopup(Color.magenta, puppet.pos, "tpt_became_puppet", puppet, master);
    }

    public void ReleasePuppetText(Nation master, Nation puppet)
    {
        if (!Settings.popupPuppets) return;
        // Release passes master before puppet, the reverse of NewPuppetText; both popups sit at
        // the puppet's position.
        CreateTextPopup(Color.magenta, puppet.pos, "tpt_released_puppet", master, puppet);
    }

    public void SeizeTerritoryText(Nation master, Nation puppet, City city)
    {
        if (!Settings.popupPuppets) return;
        // An unnamed city uses a key that takes only the two nations; a named city also passes the
        // City itself, between master and puppet.
        if (string.IsNullOrEmpty(city.name)) {
            CreateTextPopup(Color.magenta, city.tile.position, "tpt_seized_puppet_territory", master, puppet);
        } else {
            CreateTextPopup(Color.magenta, city.tile.position, "tpt_seized_puppet_city", master, city, puppet);
        }
    }    
    
    public void PuppetWarText(Nation puppet, Nation master)
    {
        if (!Settings.popupPuppets) return;
        CreateTextPopup(Color.magenta, puppet.pos, "tpt_independance_war", puppet, master);
    }
    #endregion Text

    private void CreateTextPopup(Color color, Vector2Int basePos, string text_key, params object[] parameters)
    {
        // The popup is parented to the container with worldPositionStays false, so it takes the
        // container's local space.
        GameObject popup = Instantiate(textPopupPrefab, textPopupContainer, false);
        TextPopup textPopup = popup.GetComponent<TextPopup>();
        textPopup.Init(color, basePos, LocalizationSystem.Localize(text_key), parameters);
    }
}
