/*
 * Shows a localized left-click hint that follows the map editor's paint mode, updating whenever
 * ActionService reports a new paint type.
 */
using TMPro;
using UnityEngine;

public class AreaPainterHelp : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI leftClick;

    void OnEnable()
    {
        ActionService.paintTypeChanged += UpdateTexts;
        // The hint starts with the None text and only changes on the next paint-type event.
        UpdateTexts(AreaPainter.PaintType.None);
    }
    
    void UpdateTexts(AreaPainter.PaintType type)
    {
        // Each of the five paint types maps to one localization key.
        switch(type)
        {
            case AreaPainter.PaintType.Nation:
                leftClick.text = LocalizationSystem.Localize("move_help_spawn");
                break;
            case AreaPainter.PaintType.City:
                leftClick.text = LocalizationSystem.Localize("setup_s_spawn_cities_button");
                break;
            case AreaPainter.PaintType.Territory:
                leftClick.text = LocalizationSystem.Localize("setup_s_territory_button");
                break;
            case AreaPainter.PaintType.Terrain:
                leftClick.text = LocalizationSystem.Localize("setup_s_terrain_button");
                break;
            case AreaPainter.PaintType.None:
                leftClick.text = LocalizationSystem.Localize("move_help_select");
                break;
        }
    }

    void OnDisable()
    {
        // The event is static, so without this the handler would keep firing on a disabled object.
        ActionService.paintTypeChanged -= UpdateTexts;
    }
}
