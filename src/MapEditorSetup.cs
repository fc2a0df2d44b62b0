/*
 * Lets the player choose a new map's width and height with sliders, previews the aspect ratio
 * through ImageScalerEditor, and on confirm creates an empty map of that size and switches to the
 * editor canvas.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapEditorSetup : MySingleton<MapEditorSetup>
{
    [SerializeField] private Slider widthSlider;
    [SerializeField] private Slider heightSlider;

    [SerializeField] private int width = 450;
    [SerializeField] private int height = 450;

    [SerializeField] private ImageScalerEditor previewImage;
    [SerializeField] private Button startMapButton;

    private void Start()
    {
        // Values are set before the listeners are added, so the initial assignment does not
        // trigger a preview update.
        widthSlider.value = width;
        heightSlider.value = height;

        widthSlider.onValueChanged.AddListener(UpdateWidth);
        heightSlider.onValueChanged.AddListener(UpdateHeight);

        startMapButton.onClick.AddListener(CreateEmptyMap);

        ActionService.SteamRichPresence("#Status_PaintingMap", -1);
        ActionService.DiscordRichPresence("Painting a Map", "", -1L);
    }

    private void CreateEmptyMap()
    {
        TerrainEditor.Instance.CreateEmptyMap(width, height);
        MapEditorHandler.Instance.TurnOnEditor();
    }

    private void UpdateWidth(float value)
    {
        // Slider values arrive as floats and are truncated to whole tiles. Both dimensions go to
        // the preview, so it shows the combined aspect ratio.
        width = (int)value;
        previewImage.UpdateMap(width, height);
    }

    private void UpdateHeight(float value)
    {
        height = (int)value;
        previewImage.UpdateMap(width, height);
    }
}
