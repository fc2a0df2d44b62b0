/*
 * Drives the info panel of the selected nation. FollowNationChanges subscribes to the session's
 * selection event. On each change, the link fields and the diplomacy list are refreshed and the
 * panel and actions panel are shown; both are hidden when the selection is cleared. While the
 * panel is active, Update rewrites every label from the selected nation each frame. SetupButtons
 * wires the edit controls, which change the gold, combat efficiency and revolt percent of
 * whichever nation is selected at click time.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NationView : MySingleton<NationView>
{
    [SerializeField] private GameObject panelObject;
    [Header("Nation Info")]
    [SerializeField] private TextMeshProUGUI nationName;
    [SerializeField] private Image color;
    [SerializeField] private TextMeshProUGUI age;
    [SerializeField] private TextMeshProUGUI years;
    [SerializeField] private TooltipTrigger yearsTooltip;
    [SerializeField] private NationLink origin;
    [SerializeField] private NationLink killer;
    [SerializeField] private TextMeshProUGUI alliance;
    [SerializeField] private TooltipTrigger allianceTooltip;
    [SerializeField] private Button renameAllianceBtn;
    [SerializeField] private GameObject puppetView;
    [SerializeField] private NationLink puppetMaster;
    [SerializeField] private GameObject puppetMasterView;
    [SerializeField] private Slider integrationSlider;
    [SerializeField] private Slider seizeSlider;
    [Header("Crown Icon")]
    [SerializeField] private Image skull;
    [SerializeField] private Image crown;
    [SerializeField] private Sprite[] crownList;
    [Header("Resources")]
    [SerializeField] private TextMeshProUGUI area;
    [SerializeField] private TextMeshProUGUI maxArea;
    [SerializeField] private TextMeshProUGUI gold;
    [SerializeField] private Button goldPlus;
    [SerializeField] private Button goldMinus;
    [SerializeField] private Button goldEdit;
    [SerializeField] private GameObject goldEditView;
    [SerializeField] private TMP_InputField goldInput;
    [SerializeField] private Button goldEditAccept;
    [SerializeField] private TextMeshProUGUI luck;
    [SerializeField] private Button luckPlus;
    [SerializeField] private Button luckMinus;
    [SerializeField] private TextMeshProUGUI revoltChance;
    [SerializeField] private Button revoltChancePlus;
    [SerializeField] private Button revoltChanceMinus;
    [Header("Externals")]
    [SerializeField] private NationActionsView actionsPanel;
    private bool initialDestroyedState;
    private Session session;
    private void Start()
    {
        session = Session.Instance;
        SetupButtons();
        // Stays hidden until a nation is selected.
        panelObject.SetActive(false);
    }

    private void SetupButtons()
    {
        // The name's parent object carries the button that focuses on the nation.
        nationName.transform.parent.GetComponent<Button>().onClick.AddListener(ClickName);
        renameAllianceBtn.onClick.AddListener(RenameAlliance);
        // Shift raises the step from 200 to 1000; subtraction is floored at 0.
        goldPlus.onClick.AddListener(() => session.selectedNation.goldf += Inputs.Instance.isPressingShift() ? 1000 : 200);
        goldMinus.onClick.AddListener(() => session.selectedNation.goldf = Mathf.Max(session.selectedNation.goldf - (Inputs.Instance.isPressingShift() ? 1000 : 200), 0));
        goldEdit.onClick.AddListener(() =>
        {
            goldEditView.SetActive(true);
            // The editor opens with the current gold rounded to a whole number.
            goldInput.SetTextWithoutNotify(Mathf.Round(session.selectedNation.goldf).ToString());
            goldInput.Select();
        });
        goldEditAccept.onClick.AddListener(() => SubmitGoldInput());
        // Enter in the field and the accept button both submit; the submitted string is ignored
        // and the field's text is read instead.
        goldInput.onSubmit.AddListener(SubmitGoldInput);
        luckPlus.onClick.AddListener(() =>
        {
            // Plus lowers combat efficiency by 2 and minus raises it, both within 0..11. Notifying
            // LuckChanged resets the nation's 10-second efficiency timer in NationLogic.
            session.selectedNation.combatEfficiency = Mathf.Clamp(session.selectedNation.combatEfficiency - 2, 0, 11);
            ActionService.LuckChanged(session.selectedNation);
        });
        luckMinus.onClick.AddListener(() =>
        {
            session.selectedNation.combatEfficiency = Mathf.Clamp(session.selectedNation.combatEfficiency + 2, 0, 11);
            ActionService.LuckChanged(session.selectedNation);
        });
        // Revolt percent moves in steps of 25 within 0..100.
        revoltChancePlus.onClick.AddListener(() => session.selectedNation.revoltPercent = Mathf.Clamp(session.selectedNation.revoltPercent + 25f, 0f, 100f));
        revoltChanceMinus.onClick.AddListener(() => session.selectedNation.revoltPercent = Mathf.Clamp(session.selectedNation.revoltPercent - 25f, 0f, 100f));
    }

    private void SubmitGoldInput(string _ = "")
    {
        // Text that is not a whole number leaves gold unchanged, but the editor closes either way.
        if (int.TryParse(goldInput.text, out int value))
        {
            session.selectedNation.goldf = value;
        }
        goldEditView.SetActive(false);
    }

    void OnSelectedNationChanged(Nation nation)
    {
        // A cleared selection hides both panels and skips the rest.
        if (nation is null)
        {
            panelObject.SetActive(false);
            actionsPanel.OverallShow(false);
            return;
        }

        // An id of 0 or below means there is no such nation, and the link shows its placeholder.
        origin.SetNation(nation.originId > 0 ? Events.allNations[nation.originId] : null);
        killer.SetNation(nation.killerId > 0 ? Events.allNations[nation.killerId] : null);
        puppetMaster.SetNation(nation.liegeId > 0 ? Events.allNations[nation.liegeId] : null);
        goldEditView.SetActive(false);

        // Passing the new selection makes the diplomacy list rebuild for whichever toggle is on.
        NationDiplomacy.Instance.CheckDiplomacyUpdate(nation);
        initialDestroyedState = session.selectedNation.destroyed;

        panelObject.SetActive(true);
        actionsPanel.OverallShow(true);
    }

    void Update()
    {
        if (panelObject.activeInHierarchy && session.selectedNation != null)
        {
            nationName.text = session.selectedNation.name;
            nationName.color = session.selectedNation.GetTextColor();
            color.color = session.selectedNation.color;

            // The highest area ever held picks the crown, so crownList is indexed with empire at
            // 0, kingdom at 1 and dukedom at 2.
            if (session.selectedNation.maxArea >= Session.Instance.empireRank)
            {
                crown.sprite = crownList[0];
            }
            else if (session.selectedNation.maxArea >= Session.Instance.kingdomRank)
            {
                crown.sprite = crownList[1];
            }
            else
            {
                crown.sprite = crownList[2];
            }

            skull.enabled = session.selectedNation.destroyed;

            age.text = TimeFunctions.GetNationAge(session.selectedNation).ToString();
            // Start and end are game months offset by the game start time; a living nation shows
            // localized text in place of an end year.
            years.text = TimeFunctions.MonthsToYears(Events.Instance.gameStartTime + session.selectedNation.startYear) + " - " + (session.selectedNation.destroyed ? TimeFunctions.MonthsToYears(Events.Instance.gameStartTime + session.selectedNation.endYear).ToString() : LocalizationSystem.Localize("nv_lives_now"));
            CombineYears();

            alliance.text = session.selectedNation.alliance != null ? session.selectedNation.alliance.name : "---";
            allianceTooltip.content = session.selectedNation.alliance != null ? session.selectedNation.alliance.name : "";
            renameAllianceBtn.gameObject.SetActive(session.selectedNation.alliance != null);

            // The views are only switched when their state differs, so the link below is set once
            // each time the puppet view appears.
            if ((session.selectedNation.puppetIds.Count > 0) && (!puppetMasterView.activeSelf))
            {
                puppetMasterView.SetActive(true);
            }
            else if ((session.selectedNation.puppetIds.Count == 0) && (puppetMasterView.activeSelf))
            {
                puppetMasterView.SetActive(false);
            }

            if ((session.selectedNation.liegeId > 0) && (!puppetView.activeSelf))
            {
                puppetView.SetActive(true);
                puppetMaster.SetNation(Events.allNations[session.selectedNation.liegeId]);
            }
            else if ((session.selectedNation.liegeId <= 0) && (puppetView.activeSelf))
            {
                puppetView.SetActive(false);
            }

            integrationSlider.maxValue = session.selectedNation.integrationTimerMax;
            integrationSlider.value = session.selectedNation.integrationTimer;
            // The seize bar closes 4 * deltaTime of the gap each frame instead of jumping: about a
            // fifteenth per frame at 60 fps.
            seizeSlider.value = Mathf.Lerp(seizeSlider.value, session.selectedNation.puppetIntegration, 4 * Time.deltaTime);

            // Current area on the first line, highest area ever on the second.
            area.text = $"{session.selectedNation.area}\n<color=#52B5DB>{session.selectedNation.maxArea}</color>";
            gold.text = session.selectedNation.GetGoldShort();
            // Gold shows red during any war, while NationLogic drains it.
            gold.color = session.selectedNation.wars.Count > 0 ? Color.red : Color.white;

            luck.text = session.selectedNation.GetCEString();
            // Combat efficiency above 9 shows red and below 2 green.
            luck.color = session.selectedNation.combatEfficiency > 9 ? Color.red : session.selectedNation.combatEfficiency < 2 ? Color.green : Color.white;
            revoltChance.text = Mathf.Round(session.selectedNation.revoltPercent).ToString() + " %";
        }
    }

    private void CombineYears()
    {
        // With no recorded lives the tooltip is blank. Otherwise it is a localized header followed
        // by one start-end line per life.
        if (session.selectedNation.lives.Count < 1)
        {
            yearsTooltip.content = "";
            return;
        }

        yearsTooltip.content = LocalizationSystem.Localize("nv_lives_tooltip", session.selectedNation.name);

        foreach (Life life in session.selectedNation.lives)
        {
            yearsTooltip.content += $"\n{TimeFunctions.MonthsToYearsInGame(life.s)} - {TimeFunctions.MonthsToYearsInGame(life.e)}";
        }
    }

    public void ClickName()
    {
        UISounds.Instance.PlaySmallButtonClick();
        Inputs.Instance.FocusNation(session.selectedNation);
    }

    private void RenameAlliance()
    {
        if (session.selectedNation.alliance != null)
        {
            // The alliance whose name the dialog offers is the one renamed, even if another nation
            // is selected meanwhile.
            Alliance renamed = session.selectedNation.alliance;
            ModalInputPanel.Instance.Show(LocalizationSystem.Localize("nv_rename_alliance_h"), LocalizationSystem.Localize("nv_rename_alliance_d"), session.selectedNation.alliance.name, 3, name =>
            {
                if (session.selectedNation is null)
                {
                    Logger.Error("Tried renaming alliance but selected nation was cleared", Logger.Category.NationView, new System.Exception("Nation View closed during naming alliance"));
                    return;
                }

                renamed.name = name;
                renamed.ne = true;
            }, TextValidator.ValidationType.None);
        }
    }
    /// <summary>
    /// The panel reacts to selection only after this is called, and each call adds another
    /// subscription.
    /// </summary>
    internal void FollowNationChanges()
    {
        Session.Instance.selectedNationChanged += OnSelectedNationChanged;

    }
}
