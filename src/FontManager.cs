/*
 * Holds the shared fonts and materials and the pixel-font setting, which is read from PlayerPrefs
 * at startup. Any positive stored value turns the setting on. After usePixelFont changes,
 * UpdateAllFonts makes each active FontSwitcher apply it again.
 */
using UnityEngine;
using TMPro;

public class FontManager : MySingleton<FontManager>
{
    public TMP_FontAsset normalTextFont;
    public TMP_FontAsset normalTitleFont;
    public TMP_FontAsset boldTextFont;
    public TMP_FontAsset pixelFont;

    public Material pixelTitleMaterial;
    public Material mapOutlineMaterial;
    public Material mapOutlinePixelMaterial;

    public bool usePixelFont;

    public override void Awake()
    {
        base.Awake();

        usePixelFont = PlayerPrefs.GetInt("Use Pixel Font", 0) > 0;
    }

    public void UpdateAllFonts()
    {
        foreach (FontSwitcher switcher in FindObjectsOfType<FontSwitcher>())
        {
            switcher.UpdateFont();
        }
    }
}
