/*
 * Builds a timed notification from a localized template. Each nation argument becomes a clickable
 * coloured link, and the text between links becomes plain word objects. After layout, narrow
 * popups are widened to a minimum size. The popup destroys itself after 20 seconds of unpaused
 * game time.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TextPopup : MonoBehaviour
{
    [SerializeField] private GameObject textPopupText;
    [SerializeField] private GameObject textPopupLink;

    private Vector2Int customGridPos;
    private Nation nationToFocus;

    public void Init(Color color, Vector2Int customGridPos, string translatedText, params object[] parameters)
    {
        GetComponent<Image>().color = new Color(color.r, color.g, color.b, 0.5f);
        this.customGridPos = customGridPos;

        // Only a Nation in the first argument becomes the target of a click on the whole popup.
        if (parameters.Length > 0 && parameters[0] is Nation nation)
        {
            nationToFocus = nation;
        }

        string text = "";
        for (int i = 0; i < translatedText.Length; i++)
        {
            // A placeholder is read as '{' plus a single-digit index, and i += 2 skips the digit
            // and the closing brace. For "{0} attacked {1}" with two nations, this produces a
            // link, the word "attacked" and a second link.
            if (translatedText[i] == '{')
            {
                var parameterIndex = int.Parse(translatedText[i + 1].ToString());
                var parameter = parameters[parameterIndex];

                if (parameter is Nation)
                {
                    // Pending plain text is emitted first so words and links keep their order.
                    if (text.Length > 0)
                    {
                        SpawnWord(text);
                        text = "";
                    }

                    GameObject spawnedWord = Instantiate(textPopupLink, this.transform);
                    Nation n = (Nation)parameter;
                    spawnedWord.GetComponentInChildren<TextMeshProUGUI>().text = n.name;
                    spawnedWord.GetComponentInChildren<TextMeshProUGUI>().color = n.GetTextColor();
                    spawnedWord.GetComponent<Image>().color = n.color;
                    spawnedWord.GetComponent<Button>().onClick.AddListener(() => ClickNation(n));
                    i += 2;
                }
                else
                {
                    // Other arguments are merged into the surrounding plain text, and a null adds
                    // nothing.
                    text += parameter?.ToString();
                    i += 2;
                }
            }
            else
            {
                text += translatedText[i].ToString();
            }
        }

        if (text.Length > 0)
        {
            SpawnWord(text);
            text = "";
        }

        StartCoroutine(UpdateWidth());
    }

    private void SpawnWord(string word)
    {
        GameObject go = Instantiate(textPopupText, this.transform);
        TextMeshProUGUI tmproText = go.GetComponent<TextMeshProUGUI>();
        tmproText.text = word.Trim();
    }

    private IEnumerator UpdateWidth()
    {
        // Waiting until the end of the frame lets the layout size the popup from its new children
        // before the width is checked.
        yield return new WaitForEndOfFrame();
        var rectTransform = GetComponent<RectTransform>();
        // A popup narrower than 360 is fixed at width 360 and a height of at least 30. The fitter
        // is turned off so it does not resize it back.
        if (rectTransform.sizeDelta.x < 360)
        {
            GetComponent<ContentSizeFitter>().enabled = false;
            rectTransform.sizeDelta = new Vector2(360, Mathf.Max(rectTransform.sizeDelta.y, 30));
        }
    }

    private float timer = 20;

    private void Update()
    {
        if (!Session.Instance.gamePaused)
        {
            timer -= Time.deltaTime;
            if (timer < 0)
            {
                Destroy(gameObject);
            }
        }
    }

    public void ClickNation(Nation n)
    {
        UISounds.Instance.PlaySmallButtonClick();
        Inputs.Instance.FocusNation(n);
        Session.Instance.SetSelectedNation(n);
    }

    public void ClickPopup()
    {
        UISounds.Instance.PlaySmallButtonClick();
        // A zero grid position means there is no point to focus.
        if (customGridPos != Vector2Int.zero)
        {
            Inputs.Instance.FocusPoint(customGridPos);
        }
        if (nationToFocus != null)
        {
            Session.Instance.SetSelectedNation(nationToFocus);
        }
    }
}
