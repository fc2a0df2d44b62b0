// Scene 0, the main menu, built in code with the references a Unity scene file would hold. Nothing is drawn.
using System.Linq;
using AssetKits.ParticleImage;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static class MenuSceneBuilder
    {
        static readonly string[] Languages = { "English", "German", "French", "Italian", "BrazilianPortuguese", "Spanish", "LatinSpanish", "Finnish", "Turkish", "Polish", "Russian" };
        static readonly string[] Native = { "English", "Deutsch", "Français", "Italiano", "Português (Brasil)", "Español", "Español (Latinoamérica)", "Suomi", "Türkçe", "Polski", "Русский" };

        public static void Build()
        {
            Camera cam = Kit.Add<Camera>(Kit.Obj("Main Camera"));
            cam.tag = "MainCamera";
            cam.orthographic = true;
            Kit.Add<EventSystem>(Kit.Obj("EventSystem"));
            GameObject managers = Kit.Obj("Managers"), sounds = Kit.Obj("UI sounds"), music = Kit.Obj("Music");
            Kit.Add<DataLoader>(managers);
            Kit.Add<FontManager>(managers);
            Kit.Set(Kit.Add<AudioLevelManager>(managers), "audioMixer", new AudioMixer());
            Kit.Add<AudioSource>(sounds);
            Kit.Add<UISounds>(sounds);
            Kit.Add<AudioSource>(music).loop = true;
            Kit.Add<MusicStarter>(music);

            Canvas canvas = Kit.Canvas("Menu");
            Transform c = canvas.transform;
            Kit.Add<CanvasSize>(canvas.gameObject);
            Kit.Add<CanvasMatchModeManager>(canvas.gameObject);
            Image bg = Kit.Image("Background", c);
            BackgroundManager background = Kit.Add<BackgroundManager>(bg.gameObject);
            Kit.Set(background, "basicParticles", Kit.Add<ParticleImage>(Kit.UI("Particles", bg.transform)));
            RectTransform logo = Rect(Kit.Image("Logo", c).gameObject, 600, 200, 0, 300);
            RectTransform row = Rect(Kit.UI("Tabs", c), 1400, 80, 0, 100);
            ToggleGroup tabGroup = Kit.Add<ToggleGroup>(row.gameObject);
            tabGroup.allowSwitchOff = true;
            string[] tabKeys = { "new_game", "load_game", "scenarios", "settings", "credits" };
            Toggle[] tabs = new[] { "NewGame", "LoadGame", "Scenarios", "Settings", "Credits" }.Select((t, i) => B.Tgl(row, t + "Tab", "menu_" + tabKeys[i])).ToArray();
            foreach (Toggle t in tabs)
                t.group = tabGroup;
            // Enabled once saves and scenarios have loaded.
            tabs[1].interactable = tabs[2].interactable = false;
            RectTransform languages = Rect(Kit.UI("Languages", c), 400, 600, 700, 0);
            for (int i = 0; i < Languages.Length; i++)
            {
                // The scene's persistent listener: MainMenu.ChangeLanguage with the Language name.
                string lang = Languages[i];
                Button b = B.Btn(languages, lang);
                b.GetComponentInChildren<TextMeshProUGUI>().text = Native[i];
                b.onClick.AddListener(() => c.GetComponent<MainMenu>().ChangeLanguage(lang));
            }
            B.Tooltip = Kit.UI("Tooltip", c, false);
            Kit.Text("Header", B.Tooltip.transform);
            Kit.Text("Content", B.Tooltip.transform);

            GameObject rowPrefab = B.Prefab("List row");
            Kit.Add<Image>(rowPrefab);
            MenuListRow listRow = Kit.Add<MenuListRow>(rowPrefab);
            listRow.selfToggle = Kit.Add<Toggle>(rowPrefab);
            B.Wire(listRow, "icon", Kit.Image("Icon", rowPrefab.transform), "title", Kit.Text("Title", rowPrefab.transform), "timeText", Kit.Text("Time", rowPrefab.transform));
            BaseMenuPanel[] panels = { Panel<NewGamePanel>("NewGame", BaseMenuPanel.ListType.Maps, c, rowPrefab), Panel<LoadGamePanel>("LoadGame", BaseMenuPanel.ListType.Saves, c, rowPrefab),
                Panel<ScenariosPanel>("Scenarios", BaseMenuPanel.ListType.Scenarios, c, rowPrefab) };
            B.Wire(panels[1], "newGameMainTgl", tabs[0], "loadGameMainTgl", tabs[1]);
            B.Wire(panels[2], "newGameMainTgl", tabs[0], "scenariosMainTgl", tabs[2]);

            RectTransform settings = View("Settings", c);
            SettingsMenu sm = Kit.Add<SettingsMenu>(settings.gameObject);
            B.Loc(Kit.Text("Title", settings), "settings_h");
            B.Wire(sm, "scrollView", Rect(Kit.UI("Scroll view", settings), 800, 600, 0, 0), "scrollBar", Rect(Kit.UI("Scroll bar", settings), 20, 600, 420, 0));
            B.Fill(sm, settings, @"zoomSensitivity:settings_scroll_sensitivity;resolutionDropdown:settings_resolution;uiScale:settings_ui_size;fullscreen:settings_fullscreen;
                pixelFont:settings_pixel_font;gameVolume:settings_game_volume;uiVolume:settings_ui_volume;musicVolume:settings_music_volume;richPresence:settings_rich_presence;closeButton:close");
            foreach (var (f, min, max) in new[] { ("zoomSensitivity", 0.1f, 5f), ("uiScale", -3f, 3f), ("gameVolume", 0f, 80f), ("uiVolume", 0f, 80f), ("musicVolume", 0f, 80f) })
            {
                Slider s = Kit.Get<Slider>(sm, f);
                s.minValue = min;
                s.maxValue = max;
            }

            RectTransform credits = View("Credits", c);
            B.Loc(Kit.Text("Title", credits), "menu_credits");
            B.Loc(Kit.Text("Text", credits), "menu_credits_text");

            B.Wire(Kit.Add<MainMenu>(c.gameObject), "backgroundManager", background, "logo", logo, "particleImage", Kit.Add<ParticleImage>(Kit.UI("Particles", logo)),
                "versionNumber", Kit.Text("Version", c), "mainButtonRow", row, "newGameTgl", tabs[0], "loadGameTgl", tabs[1], "scenariosTgl", tabs[2], "settingsTgl", tabs[3],
                "creditsTgl", tabs[4], "quitBtn", B.Btn(row, "Quit", "menu_quit"), "languageButton", B.Btn(row, "Language", "menu_language"), "languageView", languages,
                "newGameView", panels[0].transform, "loadGameView", panels[1].transform, "scenariosView", panels[2].transform, "settingsView", settings, "creditsView", credits);

            Popups();
        }

        // The message box, the alert that slides down from the top edge and the fade screen; game and editor scenes use the same.
        public static void Popups()
        {
            Transform c = Kit.Canvas("Popups").transform;
            ModalWindowPanel modal = Kit.Add<ModalWindowPanel>(Kit.UI("Message box", c));
            Image shade = Kit.Image("Background", modal.transform);
            Transform w = Kit.UI("Window", modal.transform).transform;
            GameObject header = Kit.UI("Header", w), vertical = Kit.UI("Vertical", w), horizontal = Kit.UI("Horizontal", w);
            B.Wire(modal, "_modalWindow", w, "_background", shade, "_headerArea", header, "_headerText", Kit.Text("Title", header.transform), "_verticalLayoutArea", vertical,
                "_verticalImage", Kit.Image("Image", Kit.UI("Image box", vertical.transform).transform), "_verticalText", Kit.Text("Text", vertical.transform),
                "_horizontalLayoutArea", horizontal, "_horizontalImage", Kit.Image("Image", horizontal.transform), "_horizontalText", Kit.Text("Text", horizontal.transform));
            foreach (string f in new[] { "_confirm", "_decline", "_alternate" })
            {
                Button b = B.Btn(w, char.ToUpper(f[1]) + f.Substring(2));
                B.Wire(modal, f + "Button", b, f + "Text", b.GetComponentInChildren<TextMeshProUGUI>());
            }

            ModalAlertPanel alert = Kit.Add<ModalAlertPanel>(Kit.UI("Alert", c));
            // Stretched over the canvas, so the window at rest sits just above the top edge.
            ((RectTransform)alert.transform).anchorMin = Vector2.zero;
            ((RectTransform)alert.transform).anchorMax = Vector2.one;
            RectTransform aw = Rect(Kit.Image("Alert window", alert.transform).gameObject, 600, 150, 0, 0);
            aw.anchorMin = aw.anchorMax = new Vector2(0.5f, 1);
            aw.pivot = new Vector2(0.5f, 0);
            Image head = Kit.Image("Header", aw), content = Kit.Image("Content", aw);
            B.Wire(alert, "_modalWindow", aw, "_greenTextBackground", Color.green, "_redTextBackground", Color.red, "_headerArea", head, "_titleText", Kit.Text("Title", head.transform),
                "_contentArea", content, "_description", Kit.Text("Text", content.transform));

            FadeCanvas fade = Kit.Add<FadeCanvas>(Kit.Canvas("Fade").gameObject);
            Image screen = Kit.Image("Screen", fade.transform);
            screen.color = Color.black;
            fade.fadeMusicIn = fade.fadeMusicOut = true;
            B.Wire(fade, "screen", screen, "loadingText", B.Loc(Kit.Text("Loading", fade.transform), "loading"));
        }

        // One list view: New game, Load game and Scenarios share the layout; each subclass adapts it in SetupUIComponents.
        static T Panel<T>(string name, BaseMenuPanel.ListType type, Transform parent, GameObject rowPrefab) where T : BaseMenuPanel
        {
            RectTransform v = View(name, parent);
            T p = Kit.Add<T>(v.gameObject);
            p.listType = type;
            ScrollRect list = Kit.Add<ScrollRect>(Kit.UI("List", v));
            list.content = Kit.UI("Content", list.transform).GetComponent<RectTransform>();
            // Saves and scenarios load in the background behind a spinning ball.
            if (type != BaseMenuPanel.ListType.Maps)
            {
                GameObject ball = Kit.UI("Loading", v);
                Kit.Image("Ball", ball.transform);
                Kit.Set(p, "loadingBall", Kit.Add<LoadingBall>(ball));
            }
            B.Wire(p, "mapRowPrefab", rowPrefab, "headerText", B.Loc(Kit.Text("Header", v), "menu_ng_list_h").GetComponent<TextLocalizer>(), "searchField", Input(v, "Search", "menu_search"),
                "toggleGroup", Kit.Add<ToggleGroup>(list.gameObject), "listRect", list.GetComponent<RectTransform>(), "listContent", list.content, "showcase", Showcase(v),
                "infoBubble", B.Tip(B.Btn(v, "Info bubble")));
            B.Fill(p, v, "createNewMapButton:menu_create_new_map;workshopNotification=Workshop notice");
            return p;
        }

        // The selected item's pane: preview, name, info and actions, and the Workshop publish pages.
        static DataShowcase Showcase(Transform parent)
        {
            DataShowcase d = Kit.Add<DataShowcase>(Kit.UI("Showcase", parent));
            Transform page = B.Fill(d, d.transform, "showcasePage=Page"), ws = B.Fill(d, d.transform, "workshopShowcasePage=Workshop showcase");
            Transform pub = B.Fill(d, d.transform, "workshopPublishPage=Workshop publish"), head = B.Fill(d, pub, "workshopSettingsHeaderRect=Settings header");
            B.Wire(d, "showcaseName", Kit.Text("Name", page), "showcaseInfo", Kit.Text("Details", page), "workshopShowcaseName", Kit.Text("Name", ws), "workshopShowcaseInfo", Kit.Text("Details", ws),
                "workshopSettingsHeaderText", B.Loc(Kit.Text("Text", head), "menu_ws_new_item").GetComponent<TextLocalizer>(), "itemTitleInput", Input(pub, "Title", "menu_ws_title"),
                "itemDescriptionInput", Input(pub, "Description", "menu_ws_description"));
            // The title names the published file, so path characters are kept out, as in the name prompts.
            Kit.Add<TextValidator>(d.itemTitleInput.gameObject).validationType = TextValidator.ValidationType.ExcludePath;
            B.Fill(d, page, "previewImage=Preview;playButton:menu_play;editButton:menu_edit;deleteButton:menu_delete;openWorkshopPageButton:menu_ws_open_page");
            B.Fill(d, ws, "workshopPreview=Preview");
            B.Fill(d, pub, @"updateButton:menu_ws_update;cancelUpdateButton:menu_ws_cancel_update;createdItemsDropdown=Created items;historicalTag:menu_ws_tag_historical;
                altHistoryTag:menu_ws_tag_alt_history;fantasyTag:menu_ws_tag_fantasy;modernDayTag:menu_ws_tag_modern_day;publishButton:menu_ws_publish;rulesButton:menu_ws_rules;cancelButton:cancel");
            ws.gameObject.SetActive(false);
            pub.gameObject.SetActive(false);
            // Until a row is selected there is nothing to act on.
            d.playButton.interactable = d.editButton.interactable = d.deleteButton.interactable = d.openWorkshopPageButton.interactable = false;
            return d;
        }

        // An input field with a localized placeholder.
        static TMP_InputField Input(Transform parent, string name, string key)
        {
            TMP_InputField f = Kit.Input(name, parent);
            B.Loc((TextMeshProUGUI)f.placeholder, key);
            return f;
        }

        // A panel that MainMenu slides in: screen-wide, parked below the screen until its tab is picked.
        static RectTransform View(string name, Transform parent) => Rect(Kit.UI(name, parent), 1920, 900, 0, -1080);

        static RectTransform Rect(GameObject go, float w, float h, float x, float y)
        {
            RectTransform r = go.GetComponent<RectTransform>();
            r.sizeDelta = new Vector2(w, h);
            r.anchoredPosition = new Vector2(x, y);
            return r;
        }
    }
}
