/*
 * Shows a ranked bar chart of nations or alliances, one row per entry, with the graph chosen by a
 * set of toggles. Turning a toggle on sets activeGraph and calls RemapGraph, which sorts the
 * current data and then either rebuilds every row, when the row count differs from the ranked
 * list, or rewrites the existing rows in place. StatsUpdate, called from outside, refreshes the
 * chart on a half-second timer and enables the alliance toggle only while alliances exist.
 * Clicking a row focuses and selects a nation.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StatsManager : MySingleton<StatsManager>
{
    private enum GraphType
    {
        Area, MaxArea, Age, MaxAge, Gold, Alliance
    }

    [SerializeField] private Transform rowContainer;
    [SerializeField] private GameObject rowPrefab;
    [Header("Buttons")]
    [SerializeField] private Toggle areaTgl;
    [SerializeField] private Toggle maxAreaTgl;
    [SerializeField] private Toggle ageTgl;
    [SerializeField] private Toggle goldTgl;
    [SerializeField] private Toggle allianceTgl;

    /// <summary>
    /// Graph currently drawn. It changes only when a toggle turns on, and it starts as the enum's
    /// first value, Area.
    /// </summary>
    private GraphType activeGraph;
    private float updateTimer;
    /// <summary>
    /// Latest sort results. Child i of rowContainer shows entry i, so the update paths rely on the
    /// child count matching the list length.
    /// </summary>
    private List<Nation> rankedNations;
    private List<Alliance> rankedAlliances;

    private void Start()
    {
        // Start hides the panel, so RemapGraph does nothing until the object is shown again.
        gameObject.SetActive(false);
        areaTgl.onValueChanged.AddListener(isOn => StatsToggle(isOn, GraphType.Area));
        maxAreaTgl.onValueChanged.AddListener(isOn => StatsToggle(isOn, GraphType.MaxArea));
        ageTgl.onValueChanged.AddListener(isOn => StatsToggle(isOn, GraphType.Age));
        goldTgl.onValueChanged.AddListener(isOn => StatsToggle(isOn, GraphType.Gold));
        allianceTgl.onValueChanged.AddListener(isOn => StatsToggle(isOn, GraphType.Alliance));
    }

    private void StatsToggle(bool isOn, GraphType type)
    {
        // Only a toggle turning on changes the graph. A toggle turning off leaves activeGraph as
        // it was.
        if (isOn)
        {
            activeGraph = type;
            RemapGraph();
        }
    }

    public void RemapGraph()
    {
        // While hidden, this also skips the timer reset below, so the next StatsUpdate call tries
        // again.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        switch (activeGraph)
        {
            case GraphType.Area:
                rankedNations = Events.activeNations.OrderByDescending(o => o.area).ToList();
                break;
            case GraphType.MaxArea:
                // Ranks every entry of Events.allNations except index 0, destroyed ones included,
                // by the largest area each reached. The other nation graphs use only
                // Events.activeNations.
                rankedNations = Events.allNations.GetRange(1, Events.allNations.Count - 1).OrderByDescending(o => o.maxArea).ToList();
                break;
            case GraphType.Age:
                rankedNations = Events.activeNations.OrderByDescending(o => o.GetAge()).ToList();
                break;
            case GraphType.Gold:
                rankedNations = Events.activeNations.OrderByDescending(o => o.goldf).ToList();
                break;
            case GraphType.Alliance:
                rankedAlliances = Events.alliances.OrderByDescending(a => a.GetArea()).ToList();
                break;
        }

        if (activeGraph == GraphType.Alliance)
        {
            if (rowContainer.childCount != rankedAlliances.Count)
            {
                CreateNewAllianceRows();
            }
            else
            {
                UpdateAllianceRows();
            }
        }
        else if (rowContainer.childCount != rankedNations.Count)
        {
            CreateNewNationRows();
        }
        else
        {
            UpdateNationRows();
        }

        // Schedules the next refresh half a second after this one.
        updateTimer = 0.5f;
    }

    public void StatsUpdate()
    {
        allianceTgl.interactable = Events.alliances.Count > 0;
        // Time.unscaledDeltaTime ignores Time.timeScale, so the chart keeps refreshing while the
        // game is paused.
        updateTimer -= Time.unscaledDeltaTime;
        if (updateTimer < 0)
        {
            RemapGraph();
        }
    }

    private void ClickAlliance(Alliance a)
    {
        // An alliance row leads to the nation whose index into Events.allNations is the alliance's
        // first id.
        Nation n = Events.allNations[a.ids[0]];
        ClickNation(n);
    }

    private void ClickNation(Nation n)
    {
        Inputs.Instance.FocusNation(n);
        Session.Instance.SetSelectedNation(n);
    }

    private void CreateNewNationRows()
    {
        // Destroy takes effect at the end of the frame, so the new rows are appended after old
        // children that are still present until then.
        foreach (Transform t in rowContainer)
        {
            Destroy(t.gameObject);
        }

        foreach (Nation n in rankedNations)
        {
            GameObject go = Instantiate(rowPrefab, rowContainer);
            SetNationRowData(n, go);
        }
    }

    private void UpdateNationRows()
    {
        int i = 0;
        foreach (Transform t in rowContainer)
        {
            GameObject rowGO = t.gameObject;
            Nation nation = rankedNations[i];
            SetNationRowData(nation, rowGO);
            ++i;
        }
    }

    private void SetNationRowData(Nation nation, GameObject go)
    {
        // Rows are reused across refreshes, so the old click handler is cleared before adding one
        // bound to the nation now at this rank.
        go.GetComponent<Button>().onClick.RemoveAllListeners();
        go.GetComponent<Button>().onClick.AddListener(() => ClickNation(nation));
        // Destroyed nations get a black bar, their first child shown, and white text with a left
        // margin of 9.
        go.GetComponent<Image>().color = nation.destroyed ? Color.black : nation.color;
        go.transform.GetChild(0).gameObject.SetActive(nation.destroyed);
        go.GetComponentInChildren<TextMeshProUGUI>().margin = nation.destroyed ? new Vector4(9, 0, 1, 0) : new Vector4(1, 0);
        go.GetComponentInChildren<TextMeshProUGUI>().color = nation.destroyed ? Color.white : nation.GetTextColor();

        switch (activeGraph)
        {
            case GraphType.Area:
                // Bars are scaled to the leader, which sorts first. Areas of 200, 120 and 50 give
                // fills of 1, 0.6 and 0.25.
                go.GetComponent<Image>().fillAmount = (float)nation.area / rankedNations[0].area;
                go.GetComponentInChildren<TextMeshProUGUI>().text = string.Format("{0} ({1})", nation.name, nation.area);
                break;
            case GraphType.MaxArea:
                go.GetComponent<Image>().fillAmount = (float)nation.maxArea / rankedNations[0].maxArea;
                go.GetComponentInChildren<TextMeshProUGUI>().text = string.Format("{0} ({1})", nation.name, nation.maxArea);
                break;
            case GraphType.Age:
                go.GetComponent<Image>().fillAmount = nation.GetAge() / rankedNations[0].GetAge();
                go.GetComponentInChildren<TextMeshProUGUI>().text = string.Format("{0} ({1})", nation.name, TimeFunctions.GetNationAge(nation));
                break;
            case GraphType.Gold:
                go.GetComponent<Image>().fillAmount = nation.goldf / rankedNations[0].goldf;
                go.GetComponentInChildren<TextMeshProUGUI>().text = nation.name + " (" + nation.GetGoldText() + ")";
                break;
        }
    }

    private void CreateNewAllianceRows()
    {
        foreach (Transform t in rowContainer)
        {
            Destroy(t.gameObject);
        }

        foreach (Alliance a in rankedAlliances)
        {
            GameObject go = Instantiate(rowPrefab, rowContainer);
            SetAllianceRowData(a, go);
        }
    }

    private void UpdateAllianceRows()
    {
        int i = 0;
        foreach (Transform t in rowContainer)
        {
            GameObject rowGO = t.gameObject;
            Alliance alliance = rankedAlliances[i];
            SetAllianceRowData(alliance, rowGO);
            ++i;
        }
    }

    private void SetAllianceRowData(Alliance alliance, GameObject go)
    {
        go.GetComponent<Button>().onClick.RemoveAllListeners();
        go.GetComponent<Button>().onClick.AddListener(() => ClickAlliance(alliance));
        go.GetComponent<Image>().color = alliance.GetColor();
        go.GetComponentInChildren<TextMeshProUGUI>().color = Color.black;
        // Same scaling as nation rows, using each alliance's area against the largest alliance's
        // area.
        go.GetComponent<Image>().fillAmount = (float)alliance.GetArea() / rankedAlliances[0].GetArea();
        go.GetComponentInChildren<TextMeshProUGUI>().text = string.Format("{0} ({1})", alliance.name, alliance.GetArea());
        go.GetComponentInChildren<TextMeshProUGUI>().color = alliance.GetTextColor();
    }
}
