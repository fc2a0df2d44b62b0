/*
 * Holds the one GameData currently in play and writes it through FileDataHandler. NewGame or
 * SelectDataFromMenu sets it. SaveGame then has every IDataPersistence MonoBehaviour, including
 * inactive ones, write into it, then saves a deep copy and shows a localized alert with the
 * outcome. Deletion and existence checks go straight to the handler.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;

public class DataPersistenceManager : MySingletonPersistent<DataPersistenceManager> {
	private GameData gameData;
	private List<IDataPersistence> dataPersistenceObjects;
	private FileDataHandler dataHandler;
	private string[] compatibleVersions;

	public override void Awake() {
		base.Awake();
		dataHandler = new FileDataHandler(Constants.SAVE_PATH, Constants.SCENARIO_PATH, Constants.MAP_PATH);
		var versionData = JsonConvert.DeserializeObject<Dictionary<string, string[]>>(Resources.Load<TextAsset>("versionData").text);
		versionData.TryGetValue("workingVersions", out compatibleVersions);
	}

	public void NewGame() {
		gameData = new GameData();
		// The name is the map name plus a random number from 100 to 999, because the int Range max
		// is exclusive; e.g. "Islands 347". With no map selected the null concatenates as empty,
		// giving " 347".
		gameData.filename = Settings.dataToLoadInGame?.mapName + " " + UnityEngine.Random.Range(100,1000);
	}
	public void SelectDataFromMenu(GameData data) {
		gameData = data;
	}
	public void SetFilename(string filename) {
		if(gameData == null) 
			Debug.LogError("You have no saveData created/loaded");
		else
			gameData.filename = filename;
	}
	public GameData GetLoadedData() {
		if(gameData == null)
			Debug.LogWarning("No currently loaded data available");
		return gameData;
	}
	public void SaveGame(bool scenario) {
		// A whitespace-only filename counts as no data, so nothing is collected or written.
		if(gameData == null || string.IsNullOrWhiteSpace(gameData.filename)) {
			Debug.LogError("No data was found. A new game needs to be started before data can be saved.");
			return;
		}

		// Collected again on every save so objects created since the last save are included.
		dataPersistenceObjects = FindAllDataPersistenceObjects();

		foreach(IDataPersistence dataPersistenceObject in dataPersistenceObjects) {
			dataPersistenceObject.SaveData(gameData, scenario);
		}   

		// gameData now refers to a fresh copy, and it is this copy that is written to disk.
		gameData = gameData.DeepCopy();

		if(dataHandler.Save(gameData, scenario))
			ModalAlertPanel.Instance.Show(LocalizationSystem.Localize("save_successful"), LocalizationSystem.Localize("file_saved", gameData.filename), false);
		else
			ModalAlertPanel.Instance.Show(LocalizationSystem.Localize("save_failed"), LocalizationSystem.Localize("error_occured"), true);

	}
	public void DeleteProfileData(GameData data, bool isScenario) {
		if(dataHandler.Delete(data, isScenario)) {
			ModalAlertPanel.Instance.Show(LocalizationSystem.Localize("deletion_successful"), LocalizationSystem.Localize("file_deleted", data.filename), false);
		}
		else {
			ModalAlertPanel.Instance.Show(LocalizationSystem.Localize("deletion_failed"), LocalizationSystem.Localize("file_deletion_failed", data.filename), true);
		}
	}
	private List<IDataPersistence> FindAllDataPersistenceObjects() {
		// The true argument includes inactive objects; OfType keeps only those implementing
		// IDataPersistence.
		return new List<IDataPersistence>(FindObjectsOfType<MonoBehaviour>(true).OfType<IDataPersistence>());
	}
	public bool DoesCustomFileExist(string filename, bool isScenario) {
		return dataHandler.DoesCustomFileExist(filename, isScenario);
	}
	public bool DoesCustomMapExist(string filename) {
		return dataHandler.DoesCustomMapExist(filename);
	}
}
