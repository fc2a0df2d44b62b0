/*
 * Fills the diplomacy panel for the selected nation. Four toggles choose which id list is turned
 * into rows under the list container: alliance members, war enemies, killed nations or revolts.
 * Handlers act only when their toggle switches on, so switching one off does nothing.
 * CheckDiplomacyUpdate re-runs whichever list toggle is on when it is given the selected nation.
 * SetupDiplomacyList rebuilds the rows from scratch by looking each id up in Events.allNations,
 * and Update rewrites the four count labels every frame.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NationDiplomacy : MySingleton<NationDiplomacy>
{
    [SerializeField] private Toggle alliesTgl;
    [SerializeField] private Toggle enemiesTgl;
    [SerializeField] private Toggle killsTgl;
    [SerializeField] private Toggle revoltsTgl;
    [Header("Diplomacy")]
    [SerializeField] private TextMeshProUGUI allies;
    [SerializeField] private TextMeshProUGUI enemies;
    [SerializeField] private TextMeshProUGUI kills;
    [SerializeField] private TextMeshProUGUI revolts;
    [Header("Kingdom List")]
    [SerializeField] private Transform kingdomListContent;
    [SerializeField] private GameObject rowPrefab;

    private void Start()
    {
        alliesTgl.onValueChanged.AddListener(ListAllies);
        enemiesTgl.onValueChanged.AddListener(ListEnemies);
        killsTgl.onValueChanged.AddListener(ListKills);
        revoltsTgl.onValueChanged.AddListener(ListRevolts);
    }

    public void CheckDiplomacyUpdate(Nation nation)
    {
        // Only changes to the nation being shown matter; a null nation or any other nation leaves
        // the current rows alone.
        if (nation is null || nation != Session.Instance.selectedNation)
        {
            return;
        }

        // The toggles are checked in a fixed order and only the first one that is on gets rebuilt;
        // if none is on, nothing is drawn.
        if (alliesTgl.isOn)
        {
            ListAllies(true);
        }
        else if (enemiesTgl.isOn)
        {
            ListEnemies(true);
        }
        else if (killsTgl.isOn)
        {
            ListKills(true);
        }
        else if (revoltsTgl.isOn)
        {
            ListRevolts(true);
        }
    }

    private void ListRevolts(bool isOn)
    {
        if (isOn)
        {
            SetupDiplomacyList(Session.Instance.selectedNation.revoltIds);
        }
    }

    private void ListKills(bool isOn)
    {
        if (isOn)
        {
            SetupDiplomacyList(Session.Instance.selectedNation.killedIds);
        }
    }

    private void ListEnemies(bool isOn)
    {
        if (isOn)
        {
            SetupDiplomacyList(Session.Instance.selectedNation.GetWarEnemies());
        }
    }

    private void ListAllies(bool isOn)
    {
        if (isOn)
        {
            // A nation with no alliance gets an empty list, which just clears the rows. The
            // alliance id list holds the nation itself too, and SetupDiplomacyList skips it.
            SetupDiplomacyList(Session.Instance.selectedNation.alliance != null ? Session.Instance.selectedNation.alliance.ids : new List<int>());
        }
    }

    public void SetupDiplomacyList(List<int> ids)
    {
        if (Session.Instance.selectedNation == null)
        {
            return;
        }

        // Existing rows are all destroyed, back to front, before the new ones are created.
        for (int i = kingdomListContent.childCount - 1; i > -1; i--)
        {
            Destroy(kingdomListContent.GetChild(i).gameObject);
        }

        foreach (int id in ids)
        {
            // Every id must be a key of Events.allNations; the selected nation itself never gets a
            // row.
            Nation nation = Events.allNations[id];
            if (nation != Session.Instance.selectedNation)
            {
                Instantiate(rowPrefab, kingdomListContent).GetComponent<NationLink>().SetNation(nation);
            }
        }
    }

    private void Update()
    {
        // With no nation selected the counts are left as they are.
        if (Session.Instance.selectedNation == null)
        {
            return;
        }

        // The alliance id count includes the nation itself, hence minus one: an alliance of three
        // members shows 2.
        allies.text = Session.Instance.selectedNation.alliance != null ? (Session.Instance.selectedNation.alliance.ids.Count - 1).ToString() : "0";
        // Current wars followed by the lifetime total in brackets, e.g. "1 (4)".
        enemies.text = $"{Session.Instance.selectedNation.wars.Count} ({Session.Instance.selectedNation.totalWars})";
        kills.text = Session.Instance.selectedNation.killedIds.Count.ToString();
        revolts.text = Session.Instance.selectedNation.revoltIds.Count.ToString();
    }
}
