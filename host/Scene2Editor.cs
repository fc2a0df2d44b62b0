// Scene 2 (the map editor) built in code as the Unity scene holds it: size setup screen, then the paint tools.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class EditorSceneBuilder
    {
        public static void Build()
        {
            B.Common();
            TerrainEditor te = Kit.Add<TerrainEditor>(Kit.Obj("Terrain editor"));
            B.Wire(te, "map", B.Map, "mapBorber", B.Border);
            te.brush = B.Brush.transform;

            Canvas setup = Kit.Canvas("Setup canvas");
            MapEditorSetup ms = Kit.Add<MapEditorSetup>(Kit.UI("Map size", setup.transform));
            B.Fill(ms, ms.transform, "widthSlider:editor_width;heightSlider:editor_height;startMapButton:editor_start");
            // Passing true includes inactive children, so every slider under the size setup gets
            // the 50 to 600 range even if its object is disabled when the scene is built.
            foreach (Slider s in ms.GetComponentsInChildren<Slider>(true))
            {
                s.minValue = 50;
                s.maxValue = 600;
            }
            ImageScalerEditor preview = Kit.Add<ImageScalerEditor>(Kit.UI("Preview", ms.transform));
            // The inner call's result becomes the outer call's second argument, so "Map image" is
            // filled in relative to what the first fill returns, not relative to the preview's own
            // transform.
            B.Fill(preview, B.Fill(preview, preview.transform, "maskTransform=Mask"), "mapImage=Map image");
            // The long-side value of 600 equals the sliders' maximum of 600 set above.
            B.Wire(preview, "mapTransform", Kit.Get<Image>(preview, "mapImage").rectTransform, "mapTextureLongSide", 600);
            Kit.Set(ms, "previewImage", preview);

            Canvas editor = Kit.Canvas("Editor canvas");
            Transform tools = Kit.UI("Tools", editor.transform).transform;
            // The explicit cast throws InvalidCastException if the Tools object's transform is not
            // a RectTransform.
            te.toolsWindow = (RectTransform)tools;
            B.Fill(te, tools, @"landTgl:terrain_land+;desertTgl:terrain_desert;hillsTgl:terrain_hill;mountainsTgl:terrain_mountain;crossingTgl:terrain_crossing;
                waterTgl:terrain_water;brushTgl=Brush+;maskTgl:editor_mask;bucketTgl:editor_bucket;revertButton:editor_undo;brushSlider:editor_brush_size");
            B.Group(te, "landTgl desertTgl hillsTgl mountainsTgl crossingTgl waterTgl", false);
            B.Group(te, "brushTgl bucketTgl", false);
            B.Fill(te, Kit.UI("Move camera row", tools).transform, "moveCameraTgl=Move camera");
            MapEditorHandler mh = Kit.Add<MapEditorHandler>(Kit.UI("Map editor", editor.transform));
            B.Fill(mh, mh.transform, "requirementCheckmark=Requirement;requirementText=Requirement text;landCountText=Land count;saveBtn:editor_save;quitBtn:quit");
            // The handler gets both canvases built in this method: the setup canvas holding the
            // size sliders and the editor canvas holding the tools.
            B.Wire(mh, "setupCanvas", setup, "editorCanvas", editor);
            // Wired in the scene: the setup screen's way back to the menu.
            B.Btn(ms.transform, "Back", "back").onClick.AddListener(() => MapEditorHandler.Instance.Quit());
        }
    }
}
