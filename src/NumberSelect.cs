/*
 * A minus/plus stepper bound to the AI alliance size setting. It reads the setting at Start and
 * writes each change, clamped to minimum..maximum, straight back. Each frame it redraws the number
 * and disables whichever button would leave that range.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NumberSelect : MonoBehaviour
{
    [SerializeField] private Button minus;
    [SerializeField] private Button plus;
    [SerializeField] private TextMeshProUGUI valueText;

    private int value;
    public int minimum;
    public int maximum;

    private void Start()
    {
        minus.onClick.AddListener(() => ModifyValue(-1));
        plus.onClick.AddListener(() => ModifyValue(1));
        value = WorldAISettings.Instance.aiSettings.allianceSize;
    }

    private void ModifyValue(int change)
    {
        value = Mathf.Clamp(value + change, minimum, maximum);
        WorldAISettings.Instance.aiSettings.allianceSize = value;
    }

    private void Update()
    {
        valueText.text = value.ToString();
        minus.interactable = value > minimum;
        plus.interactable = value < maximum;
    }
}
