/*
 * Save-list version of the menu panel. Setup hides the Workshop notice and the create button,
 * grows the list into their space, subscribes to DataLoader.onSavesLoaded and starts loading
 * saves. When saves arrive it stores them, removes the loading ball, enables the load tab if any
 * exist and builds the rows. Deleting asks for confirmation, then removes the save file, its data
 * entry and its row.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LoadGamePanel : BaseMenuPanel
{
    [SerializeField][Space] private Toggle newGameMainTgl;
    [SerializeField]private Toggle loadGameMainTgl;

    protected override void SetupUIComponents()
    {
        
        headerText.SetKey("menu_lg_list_h");
        workshopNotification.gameObject.SetActive(false);
        createNewMapButton.gameObject.SetActive(false);

        // The list grows by both hidden heights plus 5.
        listRect.sizeDelta = new Vector2(listRect.sizeDelta.x, listRect.sizeDelta.y +
            workshopNotification.GetComponent<RectTransform>().sizeDelta.y +
            createNewMapButton.GetComponent<RectTransform>().sizeDelta.y + 5);
        // Subscribing before LoadAllSaves ensures the handler is attached even if the loader
        // raises the event during that call.
        DataLoader.onSavesLoaded += OnSavesLoaded;
        DataLoader.Instance.LoadAllSaves();
    }

    private void OnDisable()
    {
         DataLoader.onSavesLoaded -= OnSavesLoaded;
    }

    private void OnSavesLoaded(List<DataCollection> list)
    {
        dataCollections = list;

        loadingBall.Kill();

        // The load tab is enabled only when at least one save exists.
        if(dataCollections.Count > 0)
        {
            loadGameMainTgl.interactable = true;
        }

        CreateRows();
    }

    protected override void DeleteItem()
    {
        ModalWindowPanel.Instance.Show(
            LocalizationSystem.Localize("menu_lg_delete_save_h"),
            LocalizationSystem.Localize("menu_lg_delete_save_d") + "\n'" + selectedRow.data.gameData.filename + "'",
            () =>
            {
                DataPersistenceManager.Instance.DeleteProfileData(selectedRow.data.gameData, false);

                GameObject deletedRowObject = selectedRow.gameObject;
                dataCollections.Remove(selectedRow.data);

                // One child left means the row being deleted is the last, so the showcase buttons
                // are disabled.
                if (listContent.childCount <= 1)
                {
                    showcase.DisableButtons();
                }

                // Neighbour selection runs while the row still exists, and Destroy is deferred to
                // the end of the frame.
                selectedRow.SelectNeighbour_And_UpdateTheirNeighbours();
                Destroy(deletedRowObject);

                // With no saves left, the load tab is disabled and the view switches to the
                // new-game tab.
                if (dataCollections.Count < 1)
                {
                    loadGameMainTgl.interactable = false;
                    newGameMainTgl.isOn = true;
                }
            });
    }
}
