/*
 * Fills the attached TextMeshPro label with the translation of its key and refreshes it whenever
 * the language changes while enabled.
 */
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class TextLocalizer : MonoBehaviour
{
    TextMeshProUGUI textField;
    public string key;

  private void OnEnable() {

      UpdateText();
      LocalizationSystem.languageChanged += UpdateText;
    }

  private void OnDisable() {
      LocalizationSystem.languageChanged -= UpdateText;
    }

  public void SetKey(string key) {
      this.key = key;
      UpdateText();
    }

  void UpdateText() {
      // An empty key leaves the label's current text unchanged.
      if (string.IsNullOrEmpty(key)) {
          return;
        }

      if (textField == null) {
          textField = GetComponent<TextMeshProUGUI>();
        }

      textField.text = LocalizationSystem.Localize(key);
    }
}
