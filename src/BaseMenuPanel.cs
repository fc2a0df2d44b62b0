/*
 * Base behaviour for the menu panels that list maps, saves or scenarios and show the selected one
 * in a DataShowcase. Start runs the subclass's SetupUIComponents hook first, then wires the
 * showcase buttons, the created-items dropdown, the search field and the create button. A subclass
 * fills dataCollections and calls CreateRows, which builds one row per matching collection and
 * puts it in the shared toggle group. Turning a row's toggle on sets selectedRow and pushes its
 * data to the showcase. PlayItem and EditItem then hand selectedRow's data to the game through
 * static Settings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using Steamworks;
using System.Linq;

public class BaseMenuPanel : MonoBehaviour
{
    /// <summary>
    /// Chooses the label in log lines and which Settings.InitState PlayItem sets.
    /// </summary>
    public enum ListType
    {
        Maps, Saves, Scenarios
    } 

    [Header("Base Menu View Info")]
    public ListType listType;

    [SerializeField] protected GameObject mapRowPrefab;
    [Header("List contents")]
    [SerializeField] protected TextLocalizer headerText;
    [SerializeField] protected TMP_InputField searchField;
    [SerializeField] protected ToggleGroup toggleGroup;
    [SerializeField] protected RectTransform listRect;
    [SerializeField] protected Transform listContent;
    [SerializeField] protected DataShowcase showcase;
    [SerializeField] protected Button createNewMapButton;
    [SerializeField] protected Button workshopNotification;
    [SerializeField] protected TooltipTrigger infoBubble;
    [SerializeField] protected LoadingBall loadingBall;

    /// <summary>
    /// Filled by the subclass before CreateRows, which iterates it, so it has to be assigned first.
    /// </summary>
    protected List<DataCollection> dataCollections;
    /// <summary>
    /// Set only by DisplayRow; PlayItem, EditItem and the subclass delete handlers read it without
    /// a null check, so a row must have been selected.
    /// </summary>
    protected MenuListRow selectedRow;

    private Stopwatch watch;
    /// <summary>
    /// Always false here, so PlayItem and EditItem localize only premade data.
    /// </summary>
    private bool turn_names_to_keys = false;

    /// <summary>
    /// Empty hooks for subclasses to override; the base panel does nothing for them.
    /// </summary>
    protected virtual void SetupUIComponents()
    {
    }

    protected virtual void CreateNewItem()
    {
    }

    protected virtual void DeleteItem()
    {
    }

    protected virtual void RenameItem()
    {
    }

    protected virtual void ApplyTags(string tagsList)
    {
    }

    protected virtual void PublishToWorkshop()
    {
    }

    protected virtual void DisplayDefaultWorkshopItemInfo()
    {
    }

    protected virtual void Start()
    {
        // Runs before any listener is added, so a subclass can hide or resize components and start
        // loading data first.
        SetupUIComponents();

        showcase.playButton.onClick.AddListener(PlayItem);
        showcase.editButton.onClick.AddListener(EditItem);
        showcase.deleteButton.onClick.AddListener(DeleteItem);
        showcase.publishButton.onClick.AddListener(PublishToWorkshop);
        showcase.createdItemsDropdown.onValueChanged.AddListener(OnItemSelectionChanged);

        searchField.onValueChanged.AddListener(OnSearch);

        //editor
        createNewMapButton.onClick.AddListener(CreateNewItem);


        // infobubble
        
        infoBubble.GetComponent<Button>().onClick.AddListener(() => { GUIUtility.systemCopyBuffer = Application.persistentDataPath; });
        // The tooltip shows the persistent data folder, and clicking the bubble copies that same
        // path to the clipboard.
        infoBubble.SetLocParameters(null, "menu_data_folder_tooltip", Application.persistentDataPath);
    }

    protected void OnSearch(string searchText)
    {
        // The field turns cyan only when the text is non-blank after trimming, so "  " counts as
        // an empty search.
        searchField.GetComponent<Image>().color = searchText.Trim().Length > 0 ? Color.cyan : Color.white;

        CreateRows();
        // Rebuilding drops the old selection, so the first match is selected to refill the
        // showcase.
        SelectFirst();
    }

    protected void CreateRows()
    {
        // Destroy is deferred to the end of the frame, so the old rows are also detached and no
        // longer count as children.
        foreach (Transform t in listContent)
        {
            Destroy(t.gameObject);
        }
        listContent.DetachChildren();

        MenuListRow previous = null;

        foreach (DataCollection data in dataCollections)
        {
            MenuListRow newRow;

            // A blank search keeps every row; otherwise the localized name must contain the
            // trimmed text, ignoring case, so "isl" matches "Island".
            if ((searchField.text.Trim().Length <= 0 || data.GetDataNameLocalized().Contains(searchField.text.Trim(), StringComparison.OrdinalIgnoreCase)))
            {
                GameObject row = Instantiate(mapRowPrefab, listContent);
                newRow = row.GetComponent<MenuListRow>();
               
                newRow.Init(data);

                // Links each row to the one above, giving a previous/next chain in list order that
                // holds only the rows that passed the filter.
                if (previous != null)
                {
                    newRow.previous = previous;
                    previous.GetComponent<MenuListRow>().next = newRow;
                }
                previous = newRow;

                // Each lambda captures its own newRow because it is declared inside the loop.
                newRow.selfToggle.onValueChanged.AddListener((bool isOn) => { DisplayRow(isOn, newRow); });
                // The group lets only one row be on, so turning a new row on turns the old one
                // off.
                newRow.selfToggle.group = toggleGroup;
            }
        }
    }

    private void DisplayRow(bool isOn, MenuListRow current)
    {
        // The group fires false on the row being turned off; only the row turning on updates the
        // showcase.
        if (!isOn) return;

        Logger.Log($"selected {listType} {current.data.GetDataName()}", Logger.Category.General);

        selectedRow = current;

        showcase.UpdateViewWithGameData(current.data);
    }

    public void SelectFirst()
    {
        // Scrolls the list back to the top.
        toggleGroup.GetComponent<ScrollRect>().verticalNormalizedPosition = 1.0f;

        if (listContent.childCount > 0)
        {
            // CreateRows detaches the old rows, so child 0 is the first row that matches.
            if (listContent.GetChild(0).TryGetComponent(out Toggle toggle))
            {
                if (toggle != null)
                {
                    // Toggle fires onValueChanged only when its value changes, so going false then
                    // true makes DisplayRow run even if the first row was already on.
                    toggle.isOn = false;
                    toggle.isOn = true;
                }
            }
        }
    }

    private void PlayItem()
    {
        // Localization is applied to the collection before it is handed over, which happens here
        // only for premade data.
        if (selectedRow.data.dataSource == GameData.DataSource.Premade || turn_names_to_keys)
        {
           selectedRow.data.ApplyLocalizationToDataCollection(turn_names_to_keys);
        }
        
        Settings.dataToLoadInGame = selectedRow.data;

        // Saves and scenarios carry gameData that is also registered with DataPersistenceManager;
        // maps are passed only through Settings.
        if (selectedRow.data.dataType != DataCollection.DataType.Map)
        {
            DataPersistenceManager.Instance.SelectDataFromMenu(selectedRow.data.gameData);
        }

        // Maps start a new game; saves and scenarios each take their own load path.
        Settings.initState = listType == ListType.Maps ? Settings.InitState.PlayEmptyMap : listType == ListType.Saves ? Settings.InitState.PlaySave : Settings.InitState.PlayScenario;
        // Settings are all set before the scene fade starts.
        FadeCanvas.Instance.FadeToScene(1);
    }

    /// <summary>
    /// Does the same handoff as PlayItem but sets no init state and changes no scene; overrides can
    /// add that.
    /// </summary>
    protected virtual void EditItem()
    {
        if (selectedRow.data.dataSource == GameData.DataSource.Premade || turn_names_to_keys)
        {
           selectedRow.data.ApplyLocalizationToDataCollection(turn_names_to_keys);
        }

        Settings.dataToLoadInGame = selectedRow.data;

        if (selectedRow.data.dataType != DataCollection.DataType.Map)
        {
            DataPersistenceManager.Instance.SelectDataFromMenu(selectedRow.data.gameData);
        }
    }

    /// <summary>
    /// The index maps straight into SteamWorkshop.publishedWorkshopItems, because DataShowcase
    /// builds the dropdown options from that list in the same order.
    /// </summary>
    private void OnItemSelectionChanged(int index)
    {
        UnityEngine.Debug.Log("created item selected " + index);
        showcase.itemTitleInput.text = SteamWorkshop.publishedWorkshopItems[index].m_rgchTitle;
        showcase.itemDescriptionInput.text = SteamWorkshop.publishedWorkshopItems[index].m_rgchDescription;
        ApplyTags(SteamWorkshop.publishedWorkshopItems[index].m_rgchTags);
    }

    /// <summary>
    /// Needs StartTimer to have run first, since watch is created there; the count logged is
    /// dataCollections.Count at that moment.
    /// </summary>
    protected void EndTimer()
    {
        watch.Stop();
        Logger.Log(string.Format("Loading {0} {1} Completed in {2}ms", dataCollections.Count, listType, watch.ElapsedMilliseconds), Logger.Category.Timer);
    }

    protected void StartTimer()
    {
        watch = new Stopwatch();
        watch.Start();
    }

    /// <summary>
    /// Logs only the message, not the stack trace.
    /// </summary>
    protected void LogError(Exception exception)
    {
        UnityEngine.Debug.LogError(exception.Message);
    }
}
