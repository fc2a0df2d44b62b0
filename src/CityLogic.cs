/*
 * Keeps one city marker in step with its City. Setup places the marker at the tile's world
 * position and subscribes to selection changes and to the city's destruction; OnDisable removes
 * both subscriptions. Every frame it recolours the dot, shows the capital's gold and status icons,
 * and shows or hides the city and nation labels according to camera zoom and display settings.
 * Hovering enlarges and highlights the marker, and clicking opens the city popup in the full
 * version.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CityLogic : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler
{
    public City city;

    [SerializeField] private TextMeshProUGUI goldText;
    [SerializeField] private TextMeshProUGUI nationName;
    [SerializeField] private TextMeshProUGUI cityName;
    [SerializeField] private Image dot;
    [SerializeField] private GameObject highlight;

    [SerializeField] private GameObject goldRow;
    [SerializeField] private GameObject iconRow;
    [SerializeField] private GameObject sleepIcon;
    [SerializeField] private GameObject puppetIcon;
    [SerializeField] private GameObject brokeIcon;
    [SerializeField] private GameObject badLuckIcon;
    [SerializeField] private GameObject goodLuckIcon;

    Camera mainCamera;

    /// <summary>
    /// Must run before the first Update, which reads city and mainCamera. The subscriptions made
    /// here are undone in OnDisable.
    /// </summary>
    public void Setup(City _city)
    {
        mainCamera = Camera.main;

        city = _city;
        transform.position = Map.grid.GetWorldPosition(_city.tile, true);
        UpdateGraphic();
        name = city.name;
        Session.Instance.selectedNationChanged += OnSelectedNationChanged;
        city.onCityDestroyed += CityDestroyed;
    }

    private void OnSelectedNationChanged(Nation nation)
    {
        // Highlights cities that the selected nation rightfully owns but does not hold now. For
        // example, a nation's lost former cities light up when that nation is selected. A null
        // selection always clears the highlight.
        if (nation != null && nation != city.owner && city.rightfulOwner == nation)
            highlight.SetActive(true);
        else
            highlight.SetActive(false);
    }

    void CityDestroyed()
    {
        // Destroying the GameObject runs OnDisable, which unsubscribes from both events.
        Destroy(gameObject);
    }

    private void OnDisable()
    {
        Session.Instance.selectedNationChanged -= OnSelectedNationChanged;
        city.onCityDestroyed -= CityDestroyed;
    }

    void Update()
    {
        // The dot takes clicks only when the area painter is idle or placing cities, so painting
        // over a tile is not swallowed by the marker.
        dot.raycastTarget = !AreaPainter.Instance.IsActive() || AreaPainter.Instance.IsSpawningCities();
        UpdateGraphic();
        UpdateNameTexts();
    }

    /// <summary>
    /// Each label is checked only from its current state, so text is set and SetActive is called
    /// only on a change. The city name shows when orthographicSize is 10 or less and either city
    /// names are enabled or activeStateOn is false. At size 12 it is always hidden.
    /// </summary>
    void UpdateNameTexts()
    {
        //Hiding or displaying name texts
        if (cityName.gameObject.activeSelf)
        {
            if (!cityName.text.Equals(city.name))
                cityName.text = city.name;

            if (mainCamera.orthographicSize > 10f || (!Settings.displayCityNames && Session.Instance.activeStateOn))
                cityName.gameObject.SetActive(false);
        }
        else
        {
            if (mainCamera.orthographicSize <= 10f)
            {
                if (Settings.displayCityNames || !Session.Instance.activeStateOn)
                {
                    if (!cityName.text.Equals(city.name))
                        cityName.text = city.name;

                    cityName.gameObject.SetActive(true);
                }
            }
        }

        if (nationName.gameObject.activeSelf)
        {
            if (city.owner == null && string.IsNullOrEmpty(nationName.text))
                nationName.text = "";
            else if ((city.owner != null && !nationName.text.Equals(city.owner.name)))
                nationName.text = city.owner.name;

            // && binds tighter than ||, so a non-capital city always hides the nation label,
            // whatever the zoom or settings.
            if (mainCamera.orthographicSize > 55f || (!Settings.displayNationNames && Session.Instance.activeStateOn || !city.tile.isTheCapital()))
                nationName.gameObject.SetActive(false);
        }
        else
        {
            // The nation label shows only for capitals, at orthographicSize 55 or less. It is
            // empty when the city has no owner.
            if (mainCamera.orthographicSize <= 55f)
            {
                if (Settings.displayNationNames || !Session.Instance.activeStateOn)
                {
                    if (city.tile.isTheCapital())
                    {
                        nationName.text = city.owner != null ? city.owner.name : "";
                        nationName.gameObject.SetActive(true);
                    }
                }
            }
        }
    }

    private void UpdateGraphic()
    {
        // An owned capital gets a red dot. Gold and icons are shown only while activeStateOn is
        // true, and each only if its display setting is on.
        if (city.owner != null && city.tile.isTheCapital())
        {
            dot.color = Color.red;
            if (Session.Instance.activeStateOn)
            {
                goldRow.SetActive(Settings.displayGold);
                goldText.text = Settings.displayGold ? city.owner.GetGoldText() : "";
                iconRow.SetActive(Settings.displayIcons);
            }
            else
            {
                goldRow.SetActive(false);
                iconRow.SetActive(false);
            }
        }
        else
        {
            // A non-capital is green when held by its rightful owner, and white when unowned or
            // held by someone else.
            dot.color = city.owner != null && city.owner == city.rightfulOwner ? Color.green : Color.white;
            goldRow.SetActive(false);
            iconRow.SetActive(false);
        }

        // The icon row can only be active after the owned-capital branch, so city.owner is
        // non-null here. activeInHierarchy also skips this block when a parent object is hidden.
        if (iconRow.activeInHierarchy)
        {
            sleepIcon.SetActive(city.owner.aiDisabled);
            puppetIcon.SetActive(city.owner.liegeId > 0);
            brokeIcon.SetActive(city.owner.goldf < 1);
            // A combatEfficiency above 9 shows bad luck and one below 2 shows good luck. Values
            // from 2 to 9 show neither icon.
            badLuckIcon.SetActive(city.owner.combatEfficiency > 9);
            goodLuckIcon.SetActive(city.owner.combatEfficiency < 2);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Outside the full version, clicks on a city do nothing.
        if (Settings.fullVersion)
        {
            CityPopup.Instance.Activate(this);
            UISounds.Instance.PlaySmallButtonClick();
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        dot.rectTransform.DOScale(2, 0.3f);
        // Moving the marker to the last sibling draws the hovered city above overlapping markers.
        gameObject.transform.SetAsLastSibling();
        nationName.color = cityName.color = Color.yellow;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        dot.rectTransform.DOScale(1, 0.3f);
        nationName.color = cityName.color = Color.white;
    }
}
