/*
 * Shows a slider's value plus a suffix in this object's text, once at Start and again on every
 * change; a value of 50 with "%" reads "50%".
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class SliderValueText : MonoBehaviour
{
    [SerializeField] private Slider slider;
    [SerializeField] private string suffix;
    private TextMeshProUGUI text;
    
    void Start()
    {
        text = GetComponent<TextMeshProUGUI>();
        text.text = slider.value + suffix;

        slider.onValueChanged.AddListener((float value) =>
        {
            text.text = value + suffix;
        });
    }
}
