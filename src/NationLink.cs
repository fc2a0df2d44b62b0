/*
 * A clickable nation label. SetNation stores a nation and an optional click action, then paints
 * the name, text colour, background and rank icon as the public flags allow. With keepUpdated set,
 * Update repaints it every frame so changes to the nation show up. A click runs the given action
 * if there is one; otherwise it focuses on the nation and selects it.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class NationLink : MonoBehaviour
{
    public bool showCrown;
    public bool showSkull;
    public bool changeColor;
    public bool blackIfDestroyed;
    public bool keepUpdated = false;
    [SerializeField] private Sprite dukedomCrown;
    [SerializeField] private Sprite kingdomCrown;
    [SerializeField] private Sprite empireCrown;
    [SerializeField] private Sprite skull;
    [SerializeField] private Image icon;
    [SerializeField] private Image background;
    [SerializeField] private TextMeshProUGUI text;
    [SerializeField] private Button button;

    private Nation nation;
    private Action onClickAction;

    public void SetNation(Nation _nation, Action onClick = null)
    {
        nation = _nation;
        onClickAction = onClick;
        UpdateInfo();
    }

    private void UpdateInfo()
    {
        // A null nation shows a placeholder and hides the icon, leaving the text and background
        // colours as they were.
        if (nation == null)
        {
            text.text = "---";
            icon.gameObject.SetActive(false);
            return;
        }

        text.text = nation.name;
        text.color = nation.GetTextColor();

        if (changeColor)
        {
            // Black replaces the nation's colour only when both changeColor and blackIfDestroyed
            // are set and the nation is destroyed.
            if (blackIfDestroyed && nation.destroyed)
            {
                background.color = Color.black;
            }
            else
            {
                background.color = nation.color;
            }
        }

        // The skull replaces the crown only when showSkull is set as well; otherwise rank is
        // checked empire first, then kingdom, else dukedom.
        if (showCrown)
        {
            icon.gameObject.SetActive(true);
            if (showSkull && nation.destroyed)
            {
                icon.sprite = skull;
            }
            else if (Session.Instance.isEmpireRank(nation))
            {
                icon.sprite = empireCrown;
            }
            else if (Session.Instance.isKingdomRank(nation))
            {
                icon.sprite = kingdomCrown;
            }
            else
            {
                icon.sprite = dukedomCrown;
            }
        }
        else
        {
            // Without showCrown the icon is only emptied; its active state is left untouched.
            icon.sprite = null;
        }
    }

    private void OnEnable()
    {
        // The listener is added every time the object is enabled and removed when it is disabled.
        button.onClick.AddListener(ClickLink);
    }

    private void OnDisable()
    {
        button.onClick.RemoveListener(ClickLink);
    }

    private void ClickLink()
    {
        if (nation is null)
        {
            return;
        }
        // A supplied action replaces the default focus-and-select behaviour entirely.
        if (onClickAction != null)
        {
            onClickAction();
            return;
        }
        // Focus first: selecting re-points the nation panel's links, this one among them.
        Inputs.Instance.FocusNation(nation);
        Session.Instance.SetSelectedNation(nation);
    }

    private void Update()
    {
        if (keepUpdated && nation != null)
        {
            UpdateInfo();
        }
    }
}
