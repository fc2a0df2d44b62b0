using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Shows header and content in the tooltip object while the pointer is over this element; the
/// header line is hidden when empty.
/// </summary>
public class TooltipTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public string header;
    public string content;

    [SerializeField] private GameObject tooltip;
    [SerializeField] private TextMeshProUGUI headerText;
    [SerializeField] private TextMeshProUGUI contentText;

    private string headerKey, contentKey;
    private object[] args;

    /// <summary>
    /// Texts given as localization keys (headerKey may be null for no header); they are localized
    /// again each time the tooltip shows, so they follow language changes.
    /// </summary>
    public void SetLocParameters(string headerKey, string contentKey, params object[] args)
    {
        this.headerKey = headerKey;
        this.contentKey = contentKey;
        this.args = args;
        Localize();
    }

    private void Localize()
    {
        header = headerKey != null ? LocalizationSystem.Localize(headerKey, args) : "";
        content = contentKey != null ? LocalizationSystem.Localize(contentKey, args) : "";
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (headerKey != null || contentKey != null)
        {
            Localize();
        }
        headerText.text = header;
        headerText.gameObject.SetActive(!string.IsNullOrEmpty(header));
        contentText.text = content;
        tooltip.SetActive(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        tooltip.SetActive(false);
    }

    private void OnDisable()
    {
        tooltip.SetActive(false);
    }
}
