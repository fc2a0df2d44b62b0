// Scene 1 (the game) built in code as the Unity scene holds it, plus B: the table-driven helpers the scene
// builders use. Objects are named as a player reads them (English label of their localization key).
using System;
using System.Collections.Generic;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static class GameSceneBuilder
    {
        public static void Build()
        {
            Transform ui = B.Common();

            B.Wire(Kit.Add<Map>(B.Map), "defaultTexture", Resources.Load<Texture2D>("Maps/twin_continents"), "mapBorber", B.Border, "water", B.Sprite("Map water"));
            GameObject nation = Kit.Prefab("Nation");
            Kit.Add<NationLogic>(nation);
            Transform cities = Kit.Canvas("Cities").transform;
            B.Wire(Kit.Add<Events>(Kit.Obj("Events")), "nationPrefab", nation, "cityPrefab", City(), "cityCanvas", cities);
            Kit.Set(Kit.Add<AreaPainter>(Kit.Obj("Area painter")), "brush", B.Brush.transform);
            GameObject sounds = Kit.Obj("Game sounds");
            Kit.Add<AudioSource>(sounds);
            Kit.Add<GameSounds>(sounds).zoomSoundCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0.3f));
            Kit.Add<RichPresenceTimer>(Kit.Obj("Rich presence"));
            GameObject big = B.Sprite("Biggest nation");
            Kit.Set(Kit.Add<BiggestNationHighlight>(big), "spriteRenderer", big.GetComponent<SpriteRenderer>());
            GameObject hl = Kit.UI("Selected nation highlight", cities);
            Kit.Add<CanvasGroup>(hl);
            Kit.Set(Kit.Add<NationHighlight>(hl), "blackCircle", Kit.Image("Black circle", hl.transform).gameObject);
            Popups(ui);

            Setup(ui);
            Actions(Nation(ui));
            God(ui);
            Stats(ui);
            CityPopup(ui);
            Pause(ui);
            Bottom();
            GameObject help = Kit.UI("Move help", ui);
            Kit.Add<MoveHelpCanvas>(help);
            B.Fill(Kit.Add<AreaPainterHelp>(help), help.transform, "leftClick=Left click");

            // Last, so every other Start has run when the state machine starts the game flow.
            Kit.Set(Kit.Add<Session>(Kit.Obj("Session")), "audioMixer", B.Mixer);
        }

        static GameObject City()
        {
            GameObject city = B.Prefab("City");
            CityLogic c = Kit.Add<CityLogic>(city);
            B.Fill(c, city.transform, "dot=Dot;highlight=Highlight-;cityName=City label;nationName=Nation label");
            B.Fill(c, B.Fill(c, city.transform, "goldRow=Gold row"), "goldText=Capital gold");
            B.Fill(c, B.Fill(c, city.transform, "iconRow=Status icons"), "sleepIcon=Sleeping;puppetIcon=Puppet;brokeIcon=Broke;badLuckIcon=Bad luck;goodLuckIcon=Good luck");
            // Each status icon shows its name as text (for the pictures the game shows there).
            foreach (string f in new[] { "sleepIcon", "puppetIcon", "brokeIcon", "badLuckIcon", "goodLuckIcon" })
                Kit.Add<TextMeshProUGUI>(Kit.Get<GameObject>(c, f)).text = Kit.Get<GameObject>(c, f).name;
            return city;
        }

        static void Popups(Transform ui)
        {
            PopupCommands pc = Kit.Add<PopupCommands>(Kit.Obj("Popup commands"));
            GameObject sword = Pop("Sword", 3);
            Kit.Add<MapSword>(sword);
            Kit.Add<ParticleSystem>(sword);
            Kit.Add<Animator>(sword);
            Kit.Add<AudioSource>(sword);
            Kit.Add<SwordAnimation>(sword);
            GameObject coin = Kit.Prefab("Coin");
            B.Wire(Kit.Add<MapCoin>(coin), "particles", Kit.Add<ParticleSystem>(coin), "coinSprite", B.Sprite("Coin sprite", coin.transform));
            GameObject text = B.Prefab("Text popup");
            Kit.Add<Image>(text);
            Kit.Add<ContentSizeFitter>(text);
            GameObject word = B.Prefab("Word"), link = B.Prefab("Link");
            Kit.Add<TextMeshProUGUI>(word);
            Kit.Add<Image>(link);
            Kit.Add<Button>(link);
            Kit.Text("Text", link.transform);
            TextPopup tp = Kit.Add<TextPopup>(text);
            B.Wire(tp, "textPopupText", word, "textPopupLink", link);
            UnityEventTools.AddPersistentListener(Kit.Add<Button>(text).onClick, tp.ClickPopup);
            B.Wire(pc, "popupWarPrefab", sword, "popupPeacePrefab", Pop("Peace"), "popupDeathPrefab", Pop("Death"), "popupRevoltPrefab", Pop("Revolt"),
                "popupAllyPrefab", Pop("Ally"), "coinPrefab", coin, "textPopupPrefab", text, "textPopupContainer", Kit.UI("Event popups", ui).transform,
                "fire", Pop("Fire", 2, true), "smoke", Pop("Smoke", 2, true));
        }

        // A map sprite or particle effect that removes itself after some unpaused seconds (its animation end).
        static GameObject Pop(string name, float life = 2, bool particles = false)
        {
            GameObject go = Kit.Prefab(name);
            Kit.Add<SpriteRenderer>(go);
            if (particles)
                Kit.Add<ParticleSystem>(go);
            else
                Kit.Add<SpritePopup>(go);
            Kit.Add<SimpleSuicide>(go).destroyTime = life;
            return go;
        }

        static void Setup(Transform ui)
        {
            SetupUI su = Kit.Add<SetupUI>(Kit.UI("Setup", ui));
            Transform p = su.transform;
            B.Fill(su, B.Fill(su, p, "_randomSimulationView=Random world panel"), "_nationCountSlider:setup_r_nations;_cityCountSlider:setup_r_cities;_playRandomButton:setup_r_play");
            // Settings.randomCitiesToSpawn starts at 0: capitals only.
            Kit.Get<Slider>(su, "_cityCountSlider").minValue = 0;
            Transform s = B.Fill(su, p, "_scenarioView=Scenario panel");
            B.Fill(su, B.Fill(su, s, "_territoryNationBackground=Selected nation"), "_territoryNation=Nation name");
            B.Fill(su, s, @"_spawnToggle:setup_s_spawn_button;_territoryToggle:setup_s_territory_button;_territoryBrushSize=Territory brush size;
                _eraseToggle:setup_s_erase;_dontOverrideToggle:setup_s_dont_override;_spawnCitiesToggle:setup_s_spawn_cities_button;
                _coresByDefaultToggle:setup_s_cores_by_default+;_terrainToggle:setup_s_terrain_button;_terrainBrushSize=Terrain brush size;
                _yearInput=Start year;_saveScenarioButton:setup_s_save_scenario;_saveMapButton:setup_s_save_map;_requirementCheckmark=Requirement;
                _playScenarioButton:setup_s_play;_nationsCount=Nations count;_coresCount=Cores count;_citiesCount=Cities count");
            B.Group(su, "_spawnToggle _territoryToggle _spawnCitiesToggle _terrainToggle");
            B.Terrains(s);
            // Wired in the scene: SetupUI adds no listener to the erase toggle.
            Kit.Get<Toggle>(su, "_eraseToggle").onValueChanged.AddListener(on => AreaPainter.Instance.territoryEraseOn = on);
            Transform n = B.Fill(su, p, "_nationView=Nation panel");
            B.Fill(su, B.Fill(su, n, "_nationNameBackground=Name background"), "_nationName=Nation name");
            B.Fill(su, n, "_renameButton:setup_s_rename;_deleteButton:setup_s_delete");
            Kit.Set(su, "colorPicker", B.Picker(n));
        }

        static NationActionsView Nation(Transform ui)
        {
            NationView nv = Kit.Add<NationView>(Kit.UI("Nation view", ui));
            Transform p = B.Fill(nv, nv.transform, "panelObject=Nation info");
            Kit.Set(nv, "nationName", B.Btn(p, "Nation name").transform.GetChild(0).GetComponent<TextMeshProUGUI>());
            B.Fill(nv, p, @"color=Color;age;years;alliance;renameAllianceBtn=Rename alliance;skull=Skull;
                crown=Crown;area;maxArea;gold;goldPlus=Add gold;goldMinus=Remove gold;goldEdit=Edit gold;luck;luckPlus=Add luck;luckMinus=Remove luck;
                revoltChance;revoltChancePlus=Raise revolt chance;revoltChanceMinus=Lower revolt chance;puppetMasterView=Puppets-");
            // A liege's hold on its puppets: the integration timer counts down to 0, and a city is seized at 100.
            B.Fill(nv, Kit.Get<GameObject>(nv, "puppetMasterView").transform, "integrationSlider=Integration;seizeSlider=Seize");
            Kit.Get<Slider>(nv, "integrationSlider").minValue = Kit.Get<Slider>(nv, "seizeSlider").minValue = 0;
            Kit.Get<Slider>(nv, "seizeSlider").maxValue = 100;
            B.Fill(nv, B.Fill(nv, p, "goldEditView=Gold editor-"), "goldInput=Gold input;goldEditAccept=Accept gold");
            B.Wire(nv, "yearsTooltip", B.Tip(Kit.Get<TextMeshProUGUI>(nv, "years")), "allianceTooltip", B.Tip(Kit.Get<TextMeshProUGUI>(nv, "alliance")),
                "origin", B.Link("Origin", p), "killer", B.Link("Killer", p), "puppetMaster", B.Link("Liege", B.Fill(nv, p, "puppetView=Puppet of-")),
                "crownList", new Sprite[3]);
            Transform d = Kit.UI("Diplomacy", p).transform;
            NationDiplomacy nd = Kit.Add<NationDiplomacy>(d.gameObject);
            B.Fill(nd, d, "alliesTgl:nv_allies+;enemiesTgl:nv_enemies;killsTgl:nv_kills;revoltsTgl:nv_revolts;allies;enemies;kills;revolts;kingdomListContent=Kingdoms");
            B.Group(nd, "alliesTgl enemiesTgl killsTgl revoltsTgl", false);
            Kit.Set(nd, "rowPrefab", B.LinkPrefab());
            NationActionsView na = Kit.Add<NationActionsView>(Kit.UI("Nation actions", ui));
            Kit.Set(nv, "actionsPanel", na);
            return na;
        }

        static void Actions(NationActionsView na)
        {
            Transform p = B.Fill(na, na.transform, "turnOnBtn:ac_actions;panelObject=Actions panel");
            B.Fill(na, p, @"turnOffBtn=Hide actions;_wars_attack:ac_attack;_wars_toDeath:ac_war_to_death;_wars_peace:ac_peace;_wars_annex:ac_annex;
                _alliance_ally:ac_ally;_alliance_leave:ac_leave_alliance;_alliance_donate:ac_donate;_puppet_control:ac_puppet_control;
                _puppet_release:ac_puppet_release;_self_name:ac_rename;_self_color:ac_color;_self_revolt:ac_revolt;_self_die:ac_die;_self_disableAI:ac_ai_off");
            B.Group(na, "_wars_attack _wars_toDeath _wars_peace _wars_annex _alliance_ally _alliance_donate _puppet_control _puppet_release");
            Kit.Set(na, "colorPicker", B.Picker(Kit.UI("Color window", p).transform));
            B.Fill(na, B.Fill(na, p, "revoltScreen=Revolt screen"), "randomRevoltButton:ac_random_revolt;revoltList=Revolt cities");
            Kit.Set(na, "rowPrefab", B.LinkPrefab());
        }

        static void God(Transform ui)
        {
            GodModePanel gm = Kit.Add<GodModePanel>(Kit.UI("God mode panel", ui));
            Transform v = B.Fill(gm, gm.transform, "_viewObject=God mode view");
            B.Fill(gm, v, @"_wai_loopingMap:was_looping_map;_wai_startWars:was_start_wars;_wai_alwaysAnnex:was_always_annex;_wai_joinAlliances:was_join_alliances;
                _wai_createAlliances:was_create_alliances;_wai_leaveAlliances:was_leave_alliances;_wai_allianceSize:was_alliance_size;
                _wai_corePurchases:was_core_purchases;_wai_donations:was_donations;_wai_unions:was_unifications;_wai_revolts:was_revolts;
                _wai_revoltNewNations:was_revolt_new_nations;_wai_revoltGeneration:was_revolt_generation;_wai_createPuppets:was_create_puppets;
                _wai_puppetIntegration:was_puppet_integration;_wai_puppetRevolts:was_puppet_revolts;_wai_allowRazing:was_allow_razing;
                _wai_removeExclaves:was_remove_exclaves;_wai_combatEfficiency:was_combat_efficiency");
            NumberSelect ns = Kit.Add<NumberSelect>(Kit.UI("Alliance size stepper", v));
            B.Fill(ns, ns.transform, "minus=Smaller alliances;plus=Larger alliances;valueText=Alliance size value");
            ns.minimum = 2;
            ns.maximum = 20;
            // The stepper is the alliance size the player sets; a second, visible slider would show a stale value beside it.
            Kit.Get<Slider>(gm, "_wai_allianceSize").gameObject.SetActive(false);
            Transform t = Kit.UI("Tools", v).transform;
            B.Fill(gm, Kit.Image("Selected nation", t).transform, "_t_territorySelectedNation=Nation name");
            B.Fill(gm, t, @"_t_spawnNations:gm_spawn_nations;_t_editTerritory:gm_edit_territory;_t_spawnCities:gm_spawn_cities;_t_editTerrain:gm_edit_terrain;
                _t_territorySlider=Territory brush size;_t_coreToggle:gm_cores;_t_terrainSlider=Terrain brush size");
            Kit.Set(gm, "_t_toggleGroup", B.Group(gm, "_t_spawnNations _t_editTerritory _t_spawnCities _t_editTerrain"));
            B.Terrains(t);
        }

        static void Stats(Transform ui)
        {
            StatsManager sm = Kit.Add<StatsManager>(Kit.UI("Statistics panel", ui));
            B.Fill(sm, sm.transform, "areaTgl:st_area+;maxAreaTgl:st_max_area;ageTgl:st_age;goldTgl:st_gold;allianceTgl:st_alliances;rowContainer=Rankings");
            B.Group(sm, "areaTgl maxAreaTgl ageTgl goldTgl allianceTgl", false);
            GameObject row = B.Prefab("Ranking row");
            Kit.Add<Image>(row);
            Kit.Add<Button>(row);
            Kit.Image("Skull", row.transform);
            Kit.Text("Text", row.transform);
            Kit.Set(sm, "rowPrefab", row);
        }

        static void CityPopup(Transform ui)
        {
            CityPopup cp = Kit.Add<CityPopup>(Kit.UI("City popup", ui));
            Transform p = cp.transform;
            B.Fill(cp, Kit.UI("Name row", p).transform, "cityName=City name;renameButton=Rename city");
            B.Fill(cp, Kit.UI("City actions", p).transform, "deleteButton=Delete city;makeCapitalButton=Make capital;coreButton=Make core;revertButton=Revert core");
            B.Fill(cp, p, "giveNameButton=Give name;noOneLabel=No one;revoltButton=Start revolt");
            Kit.Set(cp, "nationLink", B.Link("Rightful owner", p));
        }

        static void Pause(Transform ui)
        {
            PauseManager pm = Kit.Add<PauseManager>(Kit.UI("Pause manager", ui));
            B.Fill(pm, B.Fill(pm, pm.transform, "pauseIcon:pm_paused-;menu=Pause menu-"),
                "resume:pm_resume;save:pm_save;settings:pm_settings;controls:pm_controls;restart:pm_restart;quit:quit_to_menu");
            B.Loc(Kit.Text("Text", pm.pauseIcon.transform, "Paused"), "pm_paused");
            SettingsMenu sm = Kit.Add<SettingsMenu>(Kit.UI("Settings menu", ui, false));
            B.Fill(sm, sm.transform, @"scrollView=Scroll view;scrollBar=Scroll bar;zoomSensitivity:settings_scroll_sensitivity;resolutionDropdown:settings_resolution;
                uiScale:settings_ui_size;fullscreen:settings_fullscreen;pixelFont:settings_pixel_font;gameVolume:settings_game_volume;
                uiVolume:settings_ui_volume;musicVolume:settings_music_volume;richPresence:settings_rich_presence;closeButton:close");
            foreach (var (f, min, max) in new[] { ("zoomSensitivity", 0.1f, 5f), ("uiScale", -3f, 3f), ("gameVolume", 0f, 80f), ("uiVolume", 0f, 80f), ("musicVolume", 0f, 80f) })
            {
                Slider s = Kit.Get<Slider>(sm, f);
                s.minValue = min;
                s.maxValue = max;
                Kit.Set(Kit.Add<SliderValueText>(Kit.Text("Value", s.transform).gameObject), "slider", s);
                if (max > 5 && f != "musicVolume")
                    Kit.Add<SoundSettingSlider>(s.gameObject).playUISound = f == "uiVolume";
            }
            Kit.Set(pm, "settingsMenu", sm.gameObject);
        }

        static void Bottom()
        {
            Canvas c = Kit.Canvas("Bottom bar");
            BottomCanvas bc = Kit.Add<BottomCanvas>(c.gameObject);
            Transform p = c.transform;
            Kit.Set(bc, "bottomCanvas", c);
            B.Fill(bc, B.Fill(bc, p, "displayOptions=Display options;displayOptionsBox=Display options box"),
                @"do_diploView:bb_diplomacy_view;do_crossings:bb_crossings;do_terrain:bb_terrain;do_names:bb_names;do_cityNames:bb_city_names;do_icons:bb_icons;
                do_gold:bb_gold;do_spritePopups:bb_sprite_popups;do_puppet_colors:bb_puppet_colors;do_hideBottomRow:bb_auto_hide");
            B.Fill(bc, B.Fill(bc, p, "popupOptions:bb_popups;popupOptionsBox=Text popups box"),
                @"pu_toggleAll=All popups;pu_wars=War popups;pu_defeats=Defeat popups;pu_alliances=Alliance popups;pu_puppets=Puppet popups;
                pu_revolts=Revolt popups;pu_cities=City popups;pu_donations=Donation popups");
            B.Fill(bc, p, "pause=Pause;allianceView:bb_alliance_view;statistics:bb_statistics;godMode:bb_god_mode;yearCount=Date;nationCount=Nations left;menu=Menu");
            SpeedAdjust sa = Kit.Add<SpeedAdjust>(Kit.UI("Speed", p));
            B.Fill(sa, sa.transform, "slower:bb_slower;faster:bb_faster;speedText=Speed value");
        }
    }

    // Scene-building helpers shared by the scene builders.
    static class B
    {
        public static GameObject Map, Border, Brush, Tooltip;
        public static AudioMixer Mixer;
        static Dictionary<string, string> en;
        static Sprite blank;

        // The objects both scenes hold: fonts, audio, camera, event system, inputs, map quad and border, brush,
        // the main canvas with the tooltip and the text input dialog, and the menu's popups (message box, alert,
        // fade screen). Returns the main canvas.
        public static Transform Common()
        {
            Kit.Add<FontManager>(Kit.Obj("Fonts"));
            GameObject audio = Kit.Obj("UI sounds"), music = Kit.Obj("Music");
            Kit.Set(Kit.Add<AudioLevelManager>(audio), "audioMixer", Mixer = new AudioMixer());
            Kit.Add<AudioSource>(audio);
            Kit.Add<UISounds>(audio);
            Kit.Add<AudioSource>(music).loop = true;
            Kit.Add<MusicStarter>(music);
            GameObject cam = Kit.Obj("Main Camera");
            cam.tag = "MainCamera";
            cam.transform.position = new Vector3(0, 0, -10);
            Kit.Add<Camera>(cam).orthographic = true;
            Kit.Add<Screenshotter>(cam);
            Kit.Add<EventSystem>(Kit.Obj("EventSystem"));
            Kit.Set(Kit.Add<Inputs>(Kit.Obj("Inputs")), "cameraMovement", Kit.Add<CameraMovement>(cam));
            Map = Kit.Obj("Map");
            Kit.Add<MeshFilter>(Map);
            Kit.Add<MeshRenderer>(Map);
            Border = Sprite("Border");
            Brush = Kit.Obj("Brush outline");
            Kit.Add<LineRenderer>(Brush);
            Sprite("Checkers", Brush.transform);

            Canvas c = Kit.Canvas("Canvas");
            Transform ui = c.transform;
            Kit.Add<CanvasSize>(c.gameObject);
            Kit.Add<CanvasMatchModeManager>(c.gameObject);
            Tooltip = Kit.UI("Tooltip", ui, false);
            Kit.Text("Header", Tooltip.transform);
            Kit.Text("Content", Tooltip.transform);

            MenuSceneBuilder.Popups();
            ModalInputPanel mi = Kit.Add<ModalInputPanel>(Kit.UI("Modal input", ui));
            Transform w = Fill(mi, mi.transform, "_background=Background;_modalWindow=Window");
            Fill(mi, Fill(mi, w, "_headerArea=Header"), "_headerText=Title");
            Kit.Add<TextValidator>(Fill(mi, w, "_description=Description;_inputField=Input").gameObject);
            string[] f = { "_confirm", "_decline", "_alternate" }, names = { "Submit", "Cancel", "Other" };
            for (int i = 0; i < 3; i++)
            {
                Button b = Btn(w, names[i]);
                Wire(mi, f[i] + "Button", b, f[i] + "Text", b.transform.GetChild(0).GetComponent<TextMeshProUGUI>());
            }
            return ui;
        }

        // Sets fields of c: name, value, name, value...
        public static void Wire(object c, params object[] kv)
        {
            for (int i = 0; i < kv.Length; i += 2)
                Kit.Set(c, (string)kv[i], kv[i + 1]);
        }

        // Builds under p the object each listed field of c refers to, of the field's type, and sets the field.
        // Entries "field:key" (named by the key's English text, label localized), "field=Name" or "field";
        // a trailing '+' turns a toggle on, '-' makes an object inactive. Returns the last object's transform.
        public static Transform Fill(Component c, Transform p, string spec)
        {
            Transform last = p;
            foreach (string raw in spec.Split(';'))
            {
                string e = raw.Trim(), f = e.TrimEnd('+', '-');
                string[] s = f.Split(':', '=');
                string key = f.Contains(':') ? s[1] : null, name = key != null ? En(key) : s.Length > 1 ? s[1] : s[0];
                Type t = Kit.Field(c, s[0]).FieldType;
                object o = t == typeof(Button) ? Btn(p, name, key)
                    : t == typeof(Toggle) ? Tgl(p, name, key, e.EndsWith("+"))
                    : t == typeof(Slider) ? Slider(Kit.Slider(name, p, 1, 30))
                    : t == typeof(TextMeshProUGUI) ? Loc(Kit.Text(name, p, key != null ? name : ""), key)
                    : t == typeof(TMP_InputField) ? Kit.Input(name, p)
                    : t == typeof(TMP_Dropdown) ? Kit.Dropdown(name, p)
                    : t == typeof(Image) ? Kit.Image(name, p)
                    : t == typeof(GameObject) ? Kit.UI(name, p, !e.EndsWith("-"))
                    : Kit.UI(name, p).transform;
                Kit.Set(c, s[0], o);
                last = o is GameObject g ? g.transform : ((Component)o).transform;
            }
            return last;
        }

        static Slider Slider(Slider s)
        {
            s.value = 5;
            return s;
        }

        public static string En(string key)
        {
            if (en == null)
            {
                LocLoader l = new LocLoader();
                l.LoadCSV();
                en = l.GetDictionaryValues("en");
            }
            return en.TryGetValue(key, out string s) ? s : key;
        }

        public static T Loc<T>(T text, string key) where T : Component
        {
            if (key != null)
            {
                Kit.Add<TextLocalizer>(text.gameObject).key = key;
                Kit.Add<FontSwitcher>(text.gameObject);
            }
            return text;
        }

        public static Button Btn(Transform p, string name, string key = null)
        {
            Button b = Kit.Button(name, p);
            Loc(b.transform.GetChild(0).GetComponent<TextMeshProUGUI>(), key);
            Kit.Add<ButtonSoundTrigger>(b.gameObject);
            return b;
        }

        public static Toggle Tgl(Transform p, string name, string key = null, bool on = false)
        {
            Toggle t = Kit.Toggle(name, p, name, on);
            Loc(t.transform.GetChild(1).GetComponent<TextMeshProUGUI>(), key);
            return t;
        }

        // Puts the listed toggles of c in one ToggleGroup on their parent (by default one that allows all off).
        public static ToggleGroup Group(Component c, string fields, bool off = true)
        {
            ToggleGroup g = null;
            foreach (string f in fields.Split(' '))
            {
                Toggle t = Kit.Get<Toggle>(c, f);
                if (g == null)
                {
                    g = Kit.Add<ToggleGroup>(t.transform.parent.gameObject);
                    g.allowSwitchOff = off;
                }
                t.group = g;
            }
            return g;
        }

        // One toggle per terrain type, selecting what the area painter paints.
        public static void Terrains(Transform p)
        {
            ToggleGroup g = Kit.Add<ToggleGroup>(Kit.UI("Terrain types", p));
            foreach (LandTile.Type type in Enum.GetValues(typeof(LandTile.Type)))
            {
                string key = "terrain_" + type.ToString().ToLower();
                Toggle t = Tgl(g.transform, En(key), key);
                t.group = g;
                Kit.Add<TerrainColorToggle>(t.gameObject).toggleValue = type;
            }
        }

        public static GameObject Sprite(string name, Transform parent = null)
        {
            GameObject go = Kit.Obj(name, parent);
            Kit.Add<SpriteRenderer>(go).sprite = blank ??= UnityEngine.Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.one * 0.5f);
            return go;
        }

        public static GameObject Prefab(string name)
        {
            GameObject go = Kit.Prefab(name);
            go.AddComponent<RectTransform>();
            return go;
        }

        public static TooltipTrigger Tip(Component c)
        {
            TooltipTrigger t = Kit.Add<TooltipTrigger>(c.gameObject);
            Wire(t, "tooltip", Tooltip, "headerText", Tooltip.transform.GetChild(0).GetComponent<TextMeshProUGUI>(),
                "contentText", Tooltip.transform.GetChild(1).GetComponent<TextMeshProUGUI>());
            return t;
        }

        // A button showing a nation on its colour with its rank icon; clicking selects and focuses it.
        public static NationLink Link(string name, Transform p)
        {
            Button b = p != null ? Btn(p, name) : null;
            if (b == null)
            {
                GameObject go = Prefab(name);
                Kit.Add<Image>(go);
                b = Kit.Add<Button>(go);
                Kit.Text("Text", go.transform);
            }
            NationLink l = Kit.Add<NationLink>(b.gameObject);
            l.showCrown = l.showSkull = l.changeColor = l.blackIfDestroyed = true;
            Wire(l, "icon", Kit.Image("Icon", b.transform), "background", b.GetComponent<Image>(), "text", b.transform.GetChild(0).GetComponent<TextMeshProUGUI>(), "button", b);
            return l;
        }

        public static GameObject LinkPrefab() => Link("Nation row", null).gameObject;

        public static ColorPickerControl Picker(Transform p)
        {
            ColorPickerControl c = Kit.Add<ColorPickerControl>(Kit.UI("Color picker", p));
            Fill(c, c.transform, "hueSlider=Hue;saturationSlider=Saturation;valueSlider=Brightness;preview=Preview");
            foreach (Slider s in c.GetComponentsInChildren<Slider>(true))
            {
                s.maxValue = 1;
                s.minValue = 0;
            }
            return c;
        }
    }
}
