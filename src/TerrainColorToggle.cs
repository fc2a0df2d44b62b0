/*
 * Ties a UI toggle to one terrain type for AreaPainter. It starts on only if that type is already
 * selected, turning it on selects the type, and turning it off changes nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class TerrainColorToggle : MonoBehaviour
{
    Toggle toggle;
    public LandTile.Type toggleValue;

    private void Start()
    {
        toggle = GetComponent<Toggle>();
        toggle.isOn = AreaPainter.Instance.selectedTerrain == toggleValue;
        toggle.onValueChanged.AddListener(isOn =>
        {
            if (isOn)
            {
                AreaPainter.Instance.selectedTerrain = toggleValue;
            }
        });
    }
}
