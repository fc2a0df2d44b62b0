/*
 * Keeps in-memory caches of saves, maps and scenarios from three sources: built-in Resources,
 * local folders and downloaded Steam Workshop items. The disk-backed caches are keyed by path and
 * refreshed incrementally. Each refresh drops paths that have gone, reloads entries whose cached
 * lastEdited differs from the file's last write time, and adds new paths, so unchanged files
 * aren't parsed again. Saves and scenarios refresh on a background task and are delivered through
 * static events, while maps load synchronously and are returned. Awake must run first, since it
 * creates every collection and reads the compatible-version list.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Steamworks;
using System.IO;
using System.Threading.Tasks;
using System.IO.Compression;
using System.Linq;
using UnityEngine;


public class DataLoader : MySingleton<DataLoader> {
    private FileDataHandler loader;
    private Dictionary<string, DataCollection> saves;
    private List<DataCollection> defaultMaps;
    private Dictionary<string, DataCollection> customMaps;
    private Dictionary<string, DataCollection> workshopMaps;
    private List<DataCollection> defaultScenarios;
    private Dictionary<string, DataCollection> customScenarios;
    private Dictionary<string, DataCollection> workshopScenarios;
    /// <summary>
    /// Filled from the "workingVersions" array of the versionData resource; a save or scenario
    /// whose gameData.version isn't listed is skipped or dropped.
    /// </summary>
    private string[] compatibleVersions;

    /// <summary>
    /// Receives the cached saves sorted newest first by lastEdited once the background refresh
    /// completes.
    /// </summary>
    static public event Action<List<DataCollection>> onSavesLoaded;
    static public event Action<List<DataCollection>> onScenariosLoaded;

    public override void Awake() {
        base.Awake();
        loader = new FileDataHandler(Constants.SAVE_PATH, Constants.SCENARIO_PATH, Constants.MAP_PATH);
        
		var versionData = JsonConvert.DeserializeObject<Dictionary<string, string[]>>(Resources.Load<TextAsset>("versionData").text);
		versionData.TryGetValue("workingVersions", out compatibleVersions);


		defaultMaps = new();
		customMaps = new();
        workshopMaps = new();
        saves = new();
        defaultScenarios = new();
        customScenarios = new();
        workshopScenarios = new();

		// Creating the folders up front means Directory.GetFiles on MAP_PATH finds an existing
		// directory, because GetFiles throws when the directory is missing.
		if (!Directory.Exists(Constants.MAP_PATH)) {
			Directory.CreateDirectory(Constants.MAP_PATH);
		}
		if (!Directory.Exists(Constants.SAVE_PATH)) {
			Directory.CreateDirectory(Constants.SAVE_PATH);
		}
		if (!Directory.Exists(Constants.SCENARIO_PATH)) {
			Directory.CreateDirectory(Constants.SCENARIO_PATH);
		}
	}
	public void LoadAllSaves() {
		// LoadSaves runs on a thread-pool task; the first callback given to Await sends the sorted
		// list to subscribers, and the second logs any exception.
		Task.Run(() => {
			LoadSaves();
		}).Await(() => {
			onSavesLoaded?.Invoke(saves.Values.OrderByDescending(save => save.lastEdited).ToList());
		}, e => {Debug.LogException(e);});
	}
	/// <summary>
	/// Returns default maps first, then custom, then workshop; within the two dictionaries the
	/// order is whatever enumeration gives, not sorted.
	/// </summary>
	public List<DataCollection> LoadAllMaps() {
		LoadDefaultMaps();
		LoadCustomMaps();
		LoadWorkshopMaps();
		return defaultMaps.Concat(customMaps.Values).Concat(workshopMaps.Values).ToList();
	}
    public void LoadAllScenarios() {
        // Resources calls are Unity API calls meant for the main thread, so the built-in scenarios
        // load here before the background task starts.
        LoadDefaultScenarios();
        Task.Run(() => {
            LoadScenarios();
        }).Await(() => {
            onScenariosLoaded?.Invoke(defaultScenarios.Concat(customScenarios.Values).Concat(workshopScenarios.Values).ToList());
        }, e => {Debug.LogException(e);});
    }
    private void LoadScenarios() {
        LoadCustomScenarios();
        LoadWorkshopScenarios();
    }
    private void LoadDefaultMaps() {
		// Built-in maps load once; a non-empty list means they're already cached, while an empty
		// Resources folder is retried on every call.
		if (defaultMaps.Count > 0) return;
		defaultMaps = Resources.LoadAll<SO_CommonDataObject>("DefaultMaps")
			.Select(so => new DataCollection(so.dataCollection.mapTexture, so.dataCollection.mapName, GameData.DataSource.Premade, null)).ToList();
	}
	private void LoadCustomMaps() {
		// Only .png files directly in the map folder count, and their full paths returned here are
		// the cache keys.
		string[] mapPaths = Directory.GetFiles(Constants.MAP_PATH, "*.png");
		// Stale keys are gathered first because removing from a Dictionary while enumerating its
		// Keys throws InvalidOperationException.
		List<string> pathsToRemove = new();
		foreach (string path in customMaps.Keys) {
			if (!mapPaths.Contains(path)) {
				pathsToRemove.Add(path);
			}
		}
		foreach (string path in pathsToRemove) {
			customMaps.Remove(path);
		}
		foreach (string path in mapPaths) {
			if (customMaps.TryGetValue(path, out DataCollection map)) {
				FileInfo fileInfo = new(path);
				// Reloads only on a changed write time: a cached 10:00 entry for a file rewritten
				// at 10:05 is reloaded, and a failed reload removes it.
				if(!map.lastEdited.Equals(fileInfo.LastWriteTime)) {
					DataCollection outMap = loader.LoadMap(path);
					if(outMap != null)
						customMaps[path] = outMap;
					else
						customMaps.Remove(path);
				}
			}
			else {
				// A new path that fails to load is left out and tried again on the next call.
				DataCollection outMap = loader.LoadMap(path);
				if(outMap != null)
					customMaps.Add(path, outMap);
			}
		}
	}
    private void LoadWorkshopMaps() {
        // Passing false here and true in LoadWorkshopScenarios is what separates the map item
        // paths from the scenario item paths.
        List<string>itemPaths = SteamWorkshop.GetDownloadedItemPaths(false);
        List<string> pathsToRemove = new();
		foreach (string path in workshopMaps.Keys) {
			if (!itemPaths.Contains(path)) {
				pathsToRemove.Add(path);
			}
		}
		foreach (string path in pathsToRemove) {
			workshopMaps.Remove(path);
		}
		foreach (string path in itemPaths) {
			if (workshopMaps.TryGetValue(path, out DataCollection map)) {
				FileInfo fileInfo = new(path);
				if(!map.lastEdited.Equals(fileInfo.LastWriteTime)) {
					DataCollection outMap = loader.LoadMap(path);
					if(outMap != null) {
						// The source is set to Workshop on both reload and first load, so every
						// cached workshop map carries it.
						outMap.dataSource = GameData.DataSource.Workshop;
						workshopMaps[path] = outMap;
					}
					else
						workshopMaps.Remove(path);
				}
			}
			else {
				DataCollection outMap = loader.LoadMap(path);
				if(outMap != null) {
					outMap.dataSource = GameData.DataSource.Workshop;
					workshopMaps.Add(path, outMap);
				}
			}
		}
 	}
    private void LoadSaves() {
		// Each save is a folder; change detection reads the write time of Save.aoc inside it.
		string[] savePaths = loader.GetSaveFolderPaths();
		List<string> pathsToRemove = new();
		foreach (string path in saves.Keys) {
			if (!savePaths.Contains(path)) {
				pathsToRemove.Add(path);
			}
		}
		foreach (string path in pathsToRemove) {
			saves.Remove(path);
		}
		foreach (string path in savePaths) {
			if (saves.TryGetValue(path, out DataCollection save)) {
				string saveFile = System.IO.Path.Combine(path, "Save.aoc");
				// If the folder is still there but Save.aoc isn't, the cached entry is left
				// untouched.
				if (File.Exists(saveFile)) {
					FileInfo fileInfo = new(saveFile);
					if (!save.lastEdited.Equals(fileInfo.LastWriteTime)) {
						DataCollection outSave = loader.LoadSave(path);
						// A save that fails to load or whose version is no longer compatible is
						// removed from the cache.
						if (outSave != null && compatibleVersions.Contains(outSave.gameData.version))
							saves[path] = outSave;
						else 
							saves.Remove(path);
					}
				}
			}
			else {
				DataCollection outData = loader.LoadSave(path);
				if (outData != null && compatibleVersions.Contains(outData.gameData.version))
					saves.Add(path, outData);
			}
		}
	}
	private void LoadDefaultScenarios()
	{
		if (defaultScenarios.Count > 0)
			return;
        // The order of default scenarios follows the list in this asset.
        SO_ScenarioOrder so = Resources.Load<SO_ScenarioOrder>("Scenarios/PC Scenario Order");
		for (int i = 0; i < so.scenarios.Count; i++)
		{
			var data = JsonUtility.FromJson<GameData>(so.scenarios[i].text);
			// Built-in scenarios are upgraded with ApplyDifferencesFromOlderVersions and, unlike
			// disk scenarios, aren't checked against compatibleVersions.
			data.ApplyDifferencesFromOlderVersions();
			data.filename = so.scenarios[i].name;
            data.dataSource = GameData.DataSource.Premade;
            DataCollection collection = new(DataCollection.DataType.Scenario, GameData.DataSource.Premade, null, null, data);
            defaultScenarios.Add(collection);
		}
	}
	private void LoadCustomScenarios()
	{
		string[] scenarioPaths = loader.GetScenarioPaths();
		List<string> pathsToRemove = new();
		foreach (string path in customScenarios.Keys) {
			if (!scenarioPaths.Contains(path)) {
				pathsToRemove.Add(path);
			}
		}
		foreach (string path in pathsToRemove) {
			customScenarios.Remove(path);
		}
		foreach (string path in scenarioPaths) {
			if (customScenarios.TryGetValue(path, out DataCollection scenario)) {
				FileInfo fileInfo = new(path);
				// Here a failed or incompatible reload keeps the previous entry rather than
				// removing it.
				if(!scenario.lastEdited.Equals(fileInfo.LastWriteTime)) {
					DataCollection outScenario = loader.LoadScenario(path);
					if(outScenario != null && compatibleVersions.Contains(outScenario.gameData.version))
						customScenarios[path] = outScenario;
				}
			}
			else {
				DataCollection outScenario = loader.LoadScenario(path);
				if(outScenario != null && compatibleVersions.Contains(outScenario.gameData.version))
					customScenarios.Add(path, outScenario);
			}
		}
	}
	private void LoadWorkshopScenarios()
	{
		List<string>itemPaths = SteamWorkshop.GetDownloadedItemPaths(true);
		List<string> pathsToRemove = new();
		foreach (string path in workshopScenarios.Keys) {
			if (!itemPaths.Contains(path)) {
				pathsToRemove.Add(path);
			}
		}
		foreach (string path in pathsToRemove) {
			workshopScenarios.Remove(path);
		}
		foreach (string path in itemPaths) {
			if (workshopScenarios.TryGetValue(path, out DataCollection scenario)) {
				FileInfo fileInfo = new(path);
				if(!scenario.lastEdited.Equals(fileInfo.LastWriteTime)) {
					DataCollection outScenario = loader.LoadScenario(path);
					if(outScenario != null && compatibleVersions.Contains(outScenario.gameData.version)) {
						// Both the GameData and its collection are marked Workshop.
						outScenario.gameData.dataSource = GameData.DataSource.Workshop;
						outScenario.dataSource = GameData.DataSource.Workshop;
						workshopScenarios[path] = outScenario;
					}
					else
						workshopScenarios.Remove(path);
				}
			}
			else {
				DataCollection outScenario = loader.LoadScenario(path);
				if(outScenario != null && compatibleVersions.Contains(outScenario.gameData.version)) {
					outScenario.gameData.dataSource = GameData.DataSource.Workshop;
					outScenario.dataSource = GameData.DataSource.Workshop;
					workshopScenarios.Add(path, outScenario);
				}
			}
		}
 	}
}
