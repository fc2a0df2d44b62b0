/*
 * Runs the map editor scene's UI. Start shows either the size setup canvas for a new map or goes
 * straight into editing a loaded map. Update enables saving only when the painted land count
 * reaches the minimum. Saving asks for a name, asks for confirmation before overwriting an
 * existing PNG, writes the editor texture and returns to scene 0.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MapEditorHandler : MySingleton<MapEditorHandler>
{
    [SerializeField] private Canvas setupCanvas;
    [SerializeField] private Canvas editorCanvas;

    [SerializeField] private Image requirementCheckmark;
    [SerializeField] private TextMeshProUGUI requirementText;
    [SerializeField] private TextMeshProUGUI landCountText;

    [SerializeField] private Button saveBtn;
    [SerializeField] private Button quitBtn;

    private void Start()
    {
        requirementText.text = LocalizationSystem.Localize("editor_min_land_tiles", Constants.MIN_LAND_COUNT_IN_MAP);

        saveBtn.onClick.AddListener(SaveMap);
        quitBtn.onClick.AddListener(QuitToMenu);

        // A non-null dataToLoadInGame means an existing map is being edited. In that case setup is
        // skipped and the editor canvas stays on.
        if(Settings.dataToLoadInGame != null)
        {
            // Editing a saved map
            setupCanvas.enabled = false;

            TerrainEditor.Instance.EditExistingMap();
        }
        else
        {
            // Creating a new map
            editorCanvas.enabled = false;
            // The brush stays hidden until a size is chosen in the setup canvas.
            TerrainEditor.Instance.brush.gameObject.SetActive(false);
        }


        FadeCanvas.Instance.FadeIn();
    }

    private void QuitToMenu()
    {
        ModalWindowPanel.Instance.ShowLoc("quit_to_menu", "editor_quit_description", () =>
        {
            FadeCanvas.Instance.FadeToScene(0);
        });
    }

    public void Quit()
    {
        FadeCanvas.Instance.FadeToScene(0);
    }

    public void SaveMap()
    {
        // New maps get a localized default name plus a timestamp. Existing maps default to their
        // current name, so saving without edits overwrites them.
        string defaultValue = Settings.dataToLoadInGame == null ?
            LocalizationSystem.Localize("editor_my_map") + " " + System.DateTime.Now.ToString("MM-dd_HH-mm-ss")
            : Settings.dataToLoadInGame.GetDataName();

        ModalInputPanel.Instance.Show(LocalizationSystem.Localize("editor_map_name_h"), LocalizationSystem.Localize("editor_map_name_d"), defaultValue, 3, (string newName) =>
        {
            // The file name is the entered name plus .png in the map folder. The same path check
            // here and in DoSaving decides whether to ask before overwriting.
            if (File.Exists(Path.Combine(Constants.MAP_PATH, newName + ".png")))
            {
                ModalWindowPanel.Instance.ShowLoc("editor_replace_map_h", "editor_replace_map_d", () =>
                {
                    DoSaving(newName);
                });
            }
            else
            {
                DoSaving(newName);
            }
        }, TextValidator.ValidationType.ExcludePath);
    }

    private void DoSaving(string name)
    {
        byte[] mapPNG = TerrainEditor.Instance.drawTexture.EncodeToPNG();
        File.WriteAllBytes(Path.Combine(Constants.MAP_PATH, name + ".png"), mapPNG);

        // Leaves the editor right after writing, so each save ends the session.
        FadeCanvas.Instance.FadeToScene(0);
    }

    public void TurnOnEditor()
    {
        setupCanvas.enabled = false;
        editorCanvas.enabled = true;
    }

    private void Update()
    {
        // Recomputed every frame because the land count changes as the brush paints.
        saveBtn.interactable = TerrainEditor.Instance.LandCount >= Constants.MIN_LAND_COUNT_IN_MAP;
        landCountText.text = LocalizationSystem.Localize("editor_current_land_tiles", TerrainEditor.Instance.LandCount);
        requirementCheckmark.enabled = TerrainEditor.Instance.LandCount >= Constants.MIN_LAND_COUNT_IN_MAP;
    }
}
