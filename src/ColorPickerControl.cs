using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Hue, saturation and brightness sliders with a preview. OverhaulColor only shows a colour; a
/// colour picked on the sliders becomes the selected nation's colour.
/// </summary>
public class ColorPickerControl : MonoBehaviour
{
    [SerializeField] private Slider hueSlider;
    [SerializeField] private Slider saturationSlider;
    [SerializeField] private Slider valueSlider;
    [SerializeField] private Image preview;

    private void Awake()
    {
        hueSlider.onValueChanged.AddListener(OnSliderChanged);
        saturationSlider.onValueChanged.AddListener(OnSliderChanged);
        valueSlider.onValueChanged.AddListener(OnSliderChanged);
    }

    public void OverhaulColor(Color color)
    {
        Color.RGBToHSV(color, out float h, out float s, out float v);
        // Without notify, so showing a colour does not pick it.
        hueSlider.SetValueWithoutNotify(h);
        saturationSlider.SetValueWithoutNotify(s);
        valueSlider.SetValueWithoutNotify(v);
        preview.color = color;
    }

    private void OnSliderChanged(float _)
    {
        Color color = Color.HSVToRGB(hueSlider.value, saturationSlider.value, valueSlider.value);
        preview.color = color;
        Session.Instance.selectedNation?.UpdateColor(color);
    }
}
