/*
 * Sets its text's font from FontManager according to the chosen role, choosing the pixel font when
 * that setting is on. It applies the font again each time the object is enabled and whenever
 * FontManager.UpdateAllFonts runs.
 */
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class FontSwitcher : MonoBehaviour
{
    public FontType fontType;
    private TextMeshProUGUI text;

    public enum FontType { NormalText, Title, BoldText, MapText }

    /// <summary>
    /// Awake runs before the first OnEnable, so the component is cached before UpdateFont needs it.
    /// </summary>
    private void Awake()
    {
        text = GetComponent<TextMeshProUGUI>();
    }

    private void OnEnable()
    {
        UpdateFont();
    }

    public void UpdateFont()
    {
        if (fontType == FontType.NormalText)
        {
            text.font = FontManager.Instance.usePixelFont ? FontManager.Instance.pixelFont : FontManager.Instance.normalTextFont;
        }
        else if (fontType == FontType.MapText)
        {
            text.font = FontManager.Instance.usePixelFont ? FontManager.Instance.pixelFont : FontManager.Instance.normalTextFont;
            // Map text also gets an outline material that matches whichever font is active.
            text.fontSharedMaterial = FontManager.Instance.usePixelFont ? FontManager.Instance.mapOutlinePixelMaterial : FontManager.Instance.mapOutlineMaterial;
        }
        else if (fontType == FontType.Title)
        {
            text.font = FontManager.Instance.usePixelFont ? FontManager.Instance.pixelFont : FontManager.Instance.normalTitleFont;

            // For titles, a material is assigned only in pixel mode; with the normal title font,
            // the shared material isn't touched.
            if (FontManager.Instance.usePixelFont)
            { text.fontSharedMaterial = FontManager.Instance.pixelTitleMaterial; }
        }
        else
        {
            // BoldText is the only role that reaches this branch.
            text.font = FontManager.Instance.usePixelFont ? FontManager.Instance.pixelFont : FontManager.Instance.boldTextFont;
        }
    }
}
