/*
 * One row in a menu list. Init fills its title, its icon and, for saves, a timestamp from a
 * DataCollection, while previous and next link it to neighbouring rows so a deleted row can pass
 * selection on.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class MenuListRow : MonoBehaviour
{
    #region Serialized Fields

    [SerializeField] private Image icon;
    [SerializeField] private TextMeshProUGUI title;
    [SerializeField] private TextMeshProUGUI timeText;

    [SerializeField] [Space] private Sprite defaultIcon;
    [SerializeField] private Sprite customIcon;
    [SerializeField] private Sprite workshopIcon;

    #endregion

    #region Public Variables

    public Toggle selfToggle;
    [Space] public DataCollection data;
    [Space] public MenuListRow previous;
    public MenuListRow next;

    #endregion


    /// <summary>
    /// Unlinks this row by joining its neighbours to each other, then turns on the previous row's
    /// toggle, or the next row's if this one is first. A lone row selects nothing, and its own
    /// links are left unchanged.
    /// </summary>
    public void SelectNeighbour_And_UpdateTheirNeighbours()
    {
        if (previous != null)
        {
            previous.next = next;
        }

        if (next != null)
        {
            next.previous = previous;
        }

        if (previous != null)
        {
            previous.selfToggle.isOn = true;
        }
        else if (next != null)
        {
            next.selfToggle.isOn = true;
        }
    }


    private void OnDestroy()
    {
        selfToggle.onValueChanged.RemoveAllListeners();
    }


    public void Init(DataCollection data)
    {
        this.data = data;

        switch (data.dataSource)
        {
            case GameData.DataSource.Premade:
                // Premade names are localization keys, so a TextLocalizer drives the title instead
                // of setting the text directly.
                title.gameObject.AddComponent<TextLocalizer>().SetKey(data.GetDataName());
                icon.sprite = defaultIcon;
                icon.color = Color.yellow;
                break;

            case GameData.DataSource.Custom:
                title.text = data.GetDataName();
                icon.sprite = customIcon;
                break;

            case GameData.DataSource.Workshop:
                title.text = data.GetDataName();
                icon.sprite = workshopIcon;
                break;
        }

        if (data.dataType == DataCollection.DataType.Save)
        {
            // In this custom format '/' becomes the current culture's date separator, and HH is a
            // 24-hour clock.
            timeText.text = data.lastEdited.ToString("MM/dd/yyyy HH:mm");
        }
    }
}
