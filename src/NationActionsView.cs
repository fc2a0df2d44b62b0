/*
 * Drives a panel of toggles and buttons that apply god-mode actions to the nation selected in
 * Session. Arming a toggle does nothing by itself; the next map click reaches
 * PerformOrCancelAction, which runs the first armed action against the clicked nation and usually
 * clears its toggle. Update re-derives each control's interactable state every frame from the
 * selected nation, and a selection change, once FollowNationChanges has subscribed, resets every
 * toggle. The revolt toggle opens a list built by UpdateRevoltScreen, rebuilt after each revolt
 * until the nation has no cities left.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NationActionsView : MySingleton<NationActionsView>
{
	[SerializeField] GameObject panelObject = null;
	[SerializeField] Button turnOnBtn = null;
	[SerializeField] Button turnOffBtn = null;

	[Header("Action Buttons")]
	[SerializeField] Toggle _wars_attack = null;
	[SerializeField] Toggle _wars_toDeath = null;
	[SerializeField] Toggle _wars_peace = null;
	[SerializeField] Toggle _wars_annex = null;

	[SerializeField] Toggle _alliance_ally = null;
	[SerializeField] Button _alliance_leave = null;
	[SerializeField] Toggle _alliance_donate = null;

	[SerializeField] Toggle _puppet_control = null;
	[SerializeField] Toggle _puppet_release = null;

	[SerializeField] Button _self_name = null;
	[SerializeField] Toggle _self_color = null;
	[SerializeField] Toggle _self_revolt = null;
	[SerializeField] Button _self_die = null;
	[SerializeField] Toggle _self_disableAI = null;

	/// <summary>
	/// Remembers whether the panel is expanded, so OverallShow(true) restores the last state after
	/// a hide.
	/// </summary>
	bool active = false;

	[Header("Color Change")]
	[SerializeField] ColorPickerControl colorPicker = null;

	[Header("Revolt Stuff")]
	[SerializeField] GameObject revoltScreen = null;
	[SerializeField] Button randomRevoltButton = null;
	[SerializeField] Transform revoltList = null;
	[SerializeField] GameObject rowPrefab = null;

	/// <summary>
	/// Read from Session on every access, so lambdas that use it see the selection at the time they
	/// run.
	/// </summary>
	Nation selectedNation => Session.Instance.selectedNation;
	public bool isAllying => _alliance_ally.isOn;
	public bool isAttacking => _wars_attack.isOn || _wars_annex.isOn || _wars_toDeath.isOn;

	public void FollowNationChanges()
    {
		// Start does not subscribe, so PostNationChange runs only after this has been called.
		Session.Instance.selectedNationChanged += PostNationChange;
	}

    private void PostNationChange(Nation nation)
    {
        if (selectedNation != null)
        {
			// Setting isOn fires the toggle's listener, which writes the same value back to the
			// nation.
			_self_disableAI.isOn = selectedNation.aiDisabled;
		}

		CancelManualAction();
    }

    void Start()
    {
		colorPicker.transform.parent.gameObject.SetActive(false);
		revoltScreen.SetActive(false);

		OverallShow(false);

		turnOnBtn.onClick.AddListener(() => ShowGodMode(true));
		turnOffBtn.onClick.AddListener(() => ShowGodMode(false));

		_alliance_leave.onClick.AddListener(ManualBreakAlly);

		_self_revolt.onValueChanged.AddListener(UpdateRevoltScreen);
		_self_die.onClick.AddListener(ManualKill);
		_self_disableAI.onValueChanged.AddListener((bool isOn) =>
		{
			selectedNation.aiDisabled = isOn;
		});
		_self_name.onClick.AddListener(ChangeName);

		_self_color.onValueChanged.AddListener(ChangeColor);
		randomRevoltButton.onClick.AddListener(RandomRevolt);
	}

	void ChangeName()
    {
		// A minimum length of 1 keeps the name from being blank after trimming. The nation whose
		// name the dialog offers is the one renamed, even if another is selected meanwhile.
		Nation nation = selectedNation;
		ModalInputPanel.Instance.Show(LocalizationSystem.Localize("nv_rename"), LocalizationSystem.Localize("setup_s_new_nation_name"), selectedNation.name, 1, name =>
        {
			if (selectedNation == null)
            {
				Logger.Error("Tried renaming nation but selected nation was cleared", Logger.Category.NationView, new System.Exception("Nation View closed during naming"));
				return;
			}
			nation.name = name;

		}, TextValidator.ValidationType.None);
	}

	public bool PerformOrCancelAction(Nation clicked, bool clickedOnMap)
    {
		var selected = Session.Instance.selectedNation;
		// A click off the map or a destroyed selection clears every armed toggle and reports the
		// click as unused.
		if((selected != null && selected.destroyed) || !clickedOnMap)
        {
			CancelManualAction();
			return false;
        }

		// Clicking the selected nation itself consumes nothing and leaves the armed toggle on.
		if (selected == clicked)
			return false;

		// Checks run in a fixed order, so with several toggles armed only the first in this order
		// acts.
		if (_wars_attack.isOn)
		{
			_wars_attack.isOn = false;
			Events.Instance.ManualAttack(selected, clicked, false);
			return true;
		}
		if (_wars_peace.isOn)
		{
			_wars_peace.isOn = false;
			Events.Instance.ManualPeace(selected, clicked);
			return true;
		}
		if (_wars_toDeath.isOn)
		{
			_wars_toDeath.isOn = false;
			Events.Instance.ManualAttack(selected, clicked, true);
			return true;
		}

		if (_puppet_control.isOn)
		{
			// Stays armed when ManualPuppet returns false, so another nation can be clicked; ally
			// and donate below work the same way.
			_puppet_control.isOn = !Events.Instance.ManualPuppet(selected, clicked);
			return true;
		}

		if (_puppet_release.isOn)
		{
			Events.Instance.ManualRelease(selected, clicked);
			_puppet_release.isOn = false;
			return true;
		}

		if (_alliance_ally.isOn)
		{
			_alliance_ally.isOn = !Events.Instance.ManualAlly(selected, clicked);
			return true;
		}

		if (_alliance_donate.isOn)
		{
			_alliance_donate.isOn = !Events.Instance.ManualDonate(selected, clicked);
			return true;
		}

		if (_wars_annex.isOn)
		{
			_wars_annex.isOn = false;
			Events.Instance.ManualAnnex(selected, clicked, true);
			return true;
		}

		// Reached only with nothing armed: any map click closes the colour picker and the revolt
		// list through their toggle listeners.
		_self_color.isOn = false;
		_self_revolt.isOn = false;

		return false;
	}

	void CancelManualAction()
	{
		_wars_attack.isOn = false;
		_wars_peace.isOn = false;
		_wars_toDeath.isOn = false;
		_alliance_donate.isOn = false;
		_alliance_ally.isOn = false;
		_wars_annex.isOn = false;
		_self_color.isOn = false;
		_self_revolt.isOn = false;
		_puppet_control.isOn = false;
		_puppet_release.isOn = false;
	}

	void ShowGodMode(bool on)
	{
		active = on;
		panelObject.SetActive(on);
		turnOnBtn.gameObject.SetActive(!on);
	}

	public void OverallShow(bool on)
	{
		if (!on)
		{
			panelObject.SetActive(false);
			turnOnBtn.gameObject.SetActive(false);
			return;
		}
		ShowGodMode(active);
	}

	void ChangeColor(bool on)
	{
		Session.Instance.isChangingColor = on;
		colorPicker.transform.parent.gameObject.SetActive(on);
		if (on)
		{
			colorPicker.OverhaulColor(Session.Instance.selectedNation.color);
		}
		// Redraws the whole map whenever the toggle changes, opening or closing.
		Map.Instance.UpdateWholeMap();
	}

	void ManualKill()
	{
		// Holding Shift kills at once without the confirm dialog.
		if (Inputs.Instance.isPressingShift())
		{
			Events.Instance.ManualKill(selectedNation);
			return;
		}
		// The dialog does not block map clicks, so the nation it names is kept for the confirm.
		Nation nation = selectedNation;
		ModalWindowPanel.Instance.Show(LocalizationSystem.Localize("ac_die_confirm_h", selectedNation.name), LocalizationSystem.Localize("ac_die_confirm_d"), () =>
		{
			Events.Instance.ManualKill(nation);
		});
	}

	void UpdateRevoltScreen(bool showView)
    {
		List<City> alreadyMade = new List<City>();

		revoltScreen.SetActive(showView);
		if (showView)
		{
			// Old rows are destroyed from the last child down before the list is rebuilt.
			for (int i = revoltList.childCount - 1; i >= 0; i--)
			{
				Destroy(revoltList.GetChild(i).gameObject);
			}

			foreach (var city in selectedNation.cities)
			{
				// Lists cities held by the selected nation whose rightful owner is another nation
				// that is destroyed; capital tiles are skipped and alreadyMade keeps each city to
				// one row.
				if (city.rightfulOwner != null && city.rightfulOwner != selectedNation && city.rightfulOwner.destroyed)
				{
					if (city.tile.isTheCapital() || alreadyMade.Contains(city))
					{
						continue;
					}
					alreadyMade.Add(city);
					var row = Instantiate(rowPrefab, revoltList);
					var link = row.GetComponent<NationLink>();
					link.SetNation(city.rightfulOwner, () =>
					{
						Events.Instance.CreateRevoltNation(city.tile, selectedNation);
						GameSounds.Instance.PlayPeaceSound();
						if (selectedNation.GetCityCount() > 0)
						{
							UpdateRevoltScreen(true);
						}
						else
						{
							// Turning the toggle off fires UpdateRevoltScreen(false), which hides
							// the revolt screen.
							_self_revolt.isOn = false;
						}
					});
				}
			}
		}
	}

	public void RandomRevolt()
	{
		Events.Instance.ManualRevolt(selectedNation);
		// Same refresh as a row click: rebuild the list while cities remain, else close it via the
		// toggle.
		if (selectedNation.GetCityCount() > 0)
		{
			UpdateRevoltScreen(true);
		}
		else
		{
			_self_revolt.isOn = false;
		}
	}
	
	void ManualBreakAlly()
	{
		Events.Instance.ManualBreakAlly(selectedNation);
	}
	
	void Update()
	{
		// With no selection nothing is updated, so controls keep their last states.
		if(selectedNation != null)
        {
			_wars_attack.interactable = !selectedNation.destroyed;
			_wars_peace.interactable = !selectedNation.destroyed && selectedNation.wars.Count > 0;
			// The to-death, donate, annex and disable-AI controls also require
			// Settings.fullVersion.
			_wars_toDeath.interactable = Settings.fullVersion && !selectedNation.destroyed;

			// Ally and puppet control are enabled only while liegeId is 0.
			_alliance_ally.interactable = !selectedNation.destroyed && (selectedNation.liegeId == 0);
			_alliance_donate.interactable = Settings.fullVersion && !selectedNation.destroyed && selectedNation.alliance != null;
			_alliance_leave.interactable = !selectedNation.destroyed && selectedNation.alliance != null;

			_puppet_control.interactable = !selectedNation.destroyed && (selectedNation.liegeId == 0);
			_puppet_release.interactable = !selectedNation.destroyed && (selectedNation.puppetIds.Count > 0);

			_wars_annex.interactable = Settings.fullVersion && !selectedNation.destroyed;

			_self_revolt.interactable = !selectedNation.destroyed && selectedNation.GetCityCount() > 0;
			// Dying needs more than one active nation and AreaPainter to be inactive.
			_self_die.interactable = !selectedNation.destroyed && Events.activeNations.Count > 1 && !AreaPainter.Instance.IsActive();
			_self_disableAI.interactable = Settings.fullVersion;
		}
	}
}
