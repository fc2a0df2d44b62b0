/*
 * Fills one UI list row for a nation with a rank icon, a half-transparent tint in the nation's
 * color and its name. By default, clicking the row focuses the camera on the nation and selects
 * it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class KingdomRow : MonoBehaviour
{
    [SerializeField] private bool showSkull = false;

    [SerializeField] private Sprite empireSprite;
    [SerializeField] private Sprite kingdomSprite;
    [SerializeField] private Sprite princeSprite;
    [SerializeField] private Sprite skullSprite;

    public void Init(Nation nation, bool defaultPress = true)
    {
        // Relies on the row's prefab layout: child index 1 must carry the icon Image.
        var icon = transform.GetChild(1).GetComponent<Image>();

        // Checks go from highest rank down, so a nation at or above empireRank gets the empire
        // icon even though it also passes the kingdom check. Destroyed nations show the skull only
        // when showSkull is set.
        if (showSkull && nation.destroyed)
        {
            icon.sprite = skullSprite;
        }
        else if(nation.maxArea >= Session.Instance.empireRank)
        {
            icon.sprite = empireSprite;
        }
        else if (nation.maxArea >= Session.Instance.kingdomRank)
        {
            icon.sprite = kingdomSprite;
        }
        else
        {
            icon.sprite = princeSprite;
        }

        GetComponent<Image>().color = new Color(nation.color.r, nation.color.g, nation.color.b, 0.5f);
        GetComponentInChildren<TextMeshProUGUI>().text = nation.name;

        if (defaultPress)
        {
            var button = GetComponent<Button>();
            // Clears earlier listeners so that re-initialising a pooled row does not stack click
            // handlers.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                UISounds.Instance.PlaySmallButtonClick();
                Inputs.Instance.FocusNation(nation);
                Session.Instance.SetSelectedNation(nation);
            });
        }
    }
}
