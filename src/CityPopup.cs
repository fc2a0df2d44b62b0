/*
 * A singleton popup anchored just below a city's tile on screen, offering rename, delete, capital,
 * core, revert and revolt actions. Activate loads a CityLogic's city and shows the popup. Update
 * then keeps it in place and enables buttons by ownership. A click outside the UI hides it once a
 * short delay has passed and the pointer is not over it.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CityPopup : MySingleton<CityPopup>, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    TextMeshProUGUI cityName;
    [SerializeField]
    Button renameButton;
    [SerializeField]
    Button giveNameButton;
    [SerializeField]
    Button deleteButton;
    [SerializeField]
    Button makeCapitalButton;
    [SerializeField]
    Button coreButton;
    [SerializeField]
    Button revertButton;
    [SerializeField]
    [Header("Rightful Owner")]
    GameObject noOneLabel;
    [SerializeField]
    NationLink nationLink;
    [SerializeField]
    Button revoltButton;

    City cityToFollow;
    /// <summary>
    /// Counts down in unscaled seconds from 0.1 after each Activate, so a non-UI click arriving
    /// within that time is ignored even when game time is scaled.
    /// </summary>
    float closeTimer = 0.1f;
    bool mouseIsOver = false;
    bool canClose = false;

    /// <summary>
    /// The popup starts hidden, and both rename buttons open the same dialog.
    /// </summary>
    private void Start()
    {
        gameObject.SetActive(false);
        deleteButton.onClick.AddListener(DeleteCity);
        makeCapitalButton.onClick.AddListener(TurnIntoCapital);
        coreButton.onClick.AddListener(MakeCore);
        revertButton.onClick.AddListener(RevertCore);
        revoltButton.onClick.AddListener(SpawnRevolt);
        renameButton.onClick.AddListener(RenameCity);
        giveNameButton.onClick.AddListener(RenameCity);
    }

    /// <summary>
    /// Subscribing only while active means a hidden popup ignores map clicks.
    /// </summary>
    private void OnEnable()
    {
        Inputs.onNonUIClick += OnMouseClick;
    }

    private void OnDisable()
    {
        Inputs.onNonUIClick -= OnMouseClick;
    }

    void OnMouseClick()
    {
        if (canClose && closeTimer < 0 && !mouseIsOver)
        {
            canClose = false;
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The dialog is prefilled with the current name. An empty result hides the rename row and
    /// shows the give-name button instead.
    /// </summary>
    void RenameCity()
    {
        ModalInputPanel.Instance.Show(LocalizationSystem.Localize("ac_rename_city"), "", cityToFollow.name, 0, delegate (string value)
        {
            cityToFollow.name = value;
            renameButton.transform.parent.gameObject.SetActive(value.Length > 0);
            giveNameButton.gameObject.SetActive(value.Length == 0);
            cityName.text = value;
        }, TextValidator.ValidationType.None);
    }

    public void DeleteCity()
    {
        cityToFollow.DestroyCity();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The peace sound plays only when a revolt nation is actually returned; the popup closes
    /// either way.
    /// </summary>
    public void SpawnRevolt()
    {
        if(Events.Instance.CreateRevoltNation(cityToFollow.tile, cityToFollow.owner) != null) GameSounds.Instance.PlayPeaceSound();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The label is updated here directly rather than waiting for the next Activate.
    /// </summary>
    public void MakeCore()
    {
        cityToFollow.SetRightfulOwner(cityToFollow.owner);
        nationLink.gameObject.SetActive(true);
        nationLink.SetNation(cityToFollow.rightfulOwner, null);
        noOneLabel.SetActive(false);
    }

    public void RevertCore()
    {
        cityToFollow.SetRightfulOwner(null);
        nationLink.gameObject.SetActive(false);
        noOneLabel.SetActive(true);
    }

    /// <summary>
    /// Update disables this button while the city has no owner, since owner is dereferenced here.
    /// </summary>
    public void TurnIntoCapital()
    {
        cityToFollow.owner.capital = cityToFollow.tile;
        cityToFollow.owner.pos = cityToFollow.tile.position;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The screen position is the tile's world position shifted down by one cell size. For a
    /// capital, the delete, capital, core, revert and revolt controls are all hidden.
    /// </summary>
    public void Activate(CityLogic cityLogic)
    {
        cityToFollow = cityLogic.city;
        transform.position = Camera.main.WorldToScreenPoint(Map.grid.GetWorldPosition(cityToFollow.tile, true) + Vector3.up * -Map.grid.cellSize);

        renameButton.transform.parent.gameObject.SetActive(cityToFollow.name.Length > 0);
        giveNameButton.gameObject.SetActive(cityToFollow.name.Length == 0);
        cityName.text = cityToFollow.name;

        bool isNotCapital = !cityToFollow.tile.isTheCapital();
        deleteButton.transform.parent.gameObject.SetActive(isNotCapital);
        makeCapitalButton.transform.parent.gameObject.SetActive(isNotCapital);
        coreButton.transform.parent.gameObject.SetActive(isNotCapital);
        revertButton.transform.parent.gameObject.SetActive(isNotCapital);
        revoltButton.gameObject.SetActive(isNotCapital);

        if (cityLogic.city.rightfulOwner != null)
        {
            nationLink.gameObject.SetActive(true);
            nationLink.SetNation(cityLogic.city.rightfulOwner, null);
            noOneLabel.SetActive(false);
        }
        else
        {
            nationLink.gameObject.SetActive(false);
            noOneLabel.SetActive(true);
        }

        gameObject.SetActive(true);
        closeTimer = 0.1f;
        canClose = true;
    }

    /// <summary>
    /// Repositioning every frame keeps the popup under the tile as the camera moves. Core is
    /// offered only when the owner is not already rightful, revert only when it is, and revolt
    /// additionally needs the active state on.
    /// </summary>
    private void Update()
    {
        if(cityToFollow != null)
        {
            transform.position = Camera.main.WorldToScreenPoint(Map.grid.GetWorldPosition(cityToFollow.tile, true) + Vector3.up * -Map.grid.cellSize);

            makeCapitalButton.interactable = cityToFollow.owner != null;
            coreButton.interactable = cityToFollow.owner != null && cityToFollow.rightfulOwner != cityToFollow.owner;
            revertButton.interactable = cityToFollow.owner != null && cityToFollow.rightfulOwner == cityToFollow.owner;

            revoltButton.interactable = coreButton.interactable && Session.Instance.activeStateOn;
        }
        // The timer keeps falling below zero until the next Activate resets it.
        closeTimer -= Time.unscaledDeltaTime;
    }

    /// <summary>
    /// Pointer tracking keeps a click on the popup itself from closing it.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        mouseIsOver = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        mouseIsOver = false;
    }
}
