/*
 * Reads and writes game data as JSON .aoc files and loads custom map images, under three root
 * folders passed to the constructor. A scenario is a single file named after its data's filename.
 * A save is a folder of that name holding Save.aoc, so every method that builds a path branches on
 * this difference. The Load methods wrap parsed GameData or a map texture in a DataCollection
 * marked Custom, along with the file's path. LoadFile returns null for a missing or unreadable
 * file, and LoadSave and LoadScenario then return null too.
 */
using System.IO;
using UnityEngine;
using System.Linq;

public class FileDataHandler
{
    private string dataSavePath = "";
    private string dataScenarioPath = "";
    private string dataMapPath = "";

    public FileDataHandler(string dataSavePath, string dataScenarioPath, string dataMapPath)
    {
        this.dataSavePath = dataSavePath;
        this.dataScenarioPath = dataScenarioPath;
        this.dataMapPath = dataMapPath;
    }

    public bool DoesCustomFileExist(string filename, bool isScenario)
    {
        // For filename "Alpha", a scenario is at <scenario root>/Alpha.aoc and a save is at <save
        // root>/Alpha/Save.aoc.
        string filePath = isScenario
            ? Path.Combine(dataScenarioPath, filename + ".aoc")
            : Path.Combine(dataSavePath, filename, "Save.aoc");

        return File.Exists(filePath);
    }

    public bool DoesCustomMapExist(string filename)
    {
        return File.Exists(Path.Combine(dataMapPath, filename + ".png"));
    }

    #region LoadFunctions
    public DataCollection LoadMap(string filePath)
    {
        byte[] bytes = File.ReadAllBytes(filePath);
        Texture2D mapImage = new Texture2D(1, 1);
        // LoadImage resizes the 1x1 texture to the decoded image. The size check then accepts
        // 800x600 (480,000 pixels) but rejects 1000x600 (600,000) or any side under 50. A rejected
        // texture is destroyed and null is returned.
        ImageConversion.LoadImage(mapImage, bytes);

        // Remove maps that are too big or too small to prevent crashes
        if (mapImage.width * mapImage.height > 500000 || mapImage.width < 50 || mapImage.height < 50)
        { Object.Destroy(mapImage); return null; }

        // Point filtering keeps each map pixel crisp when scaled instead of blending it with its
        // neighbours.
        mapImage.filterMode = FilterMode.Point;

        return new DataCollection(mapImage, Path.GetFileNameWithoutExtension(filePath), GameData.DataSource.Custom, filePath);
    }

    /// <summary>
    /// Takes the save's folder, not the Save.aoc file inside it.
    /// </summary>
    public DataCollection LoadSave(string folderPath)
    {
        string filePath = Path.Combine(folderPath, "Save.aoc");

        GameData loadedData = LoadFile(filePath);

        if (loadedData == null)
        { return null; }

        // The save's name comes from its folder, so .../Alpha gives Alpha. This overrides any
        // filename stored in the JSON.
        loadedData.filename = Path.GetFileName(folderPath);
        loadedData.dataSource = GameData.DataSource.Custom;

        DataCollection collection = new DataCollection(loadedData, DataCollection.DataType.Save, GameData.DataSource.Custom, filePath);
        FileInfo fileInfo = new FileInfo(filePath);
        // The file's last write time goes on the collection, not into the GameData itself.
        collection.lastEdited = fileInfo.LastWriteTime;
        return collection;
    }

    public DataCollection LoadScenario(string filePath)
    {
        GameData loadedData = LoadFile(filePath);

        if (loadedData == null)
        { return null; }

        // The scenario's name is its file name without .aoc, replacing any stored filename.
        loadedData.filename = Path.GetFileNameWithoutExtension(filePath);
        loadedData.dataSource = GameData.DataSource.Custom;

        DataCollection collection = new DataCollection(loadedData, DataCollection.DataType.Scenario, GameData.DataSource.Custom, filePath);
        FileInfo fileInfo = new FileInfo(filePath);
        collection.lastEdited = fileInfo.LastWriteTime;
        return collection;
    }

    /// <summary>
    /// Every subfolder counts, even one without Save.aoc; LoadSave returns null for those.
    /// </summary>
    public string[] GetSaveFolderPaths()
    {
        return Directory.GetDirectories(dataSavePath);
    }

    public string[] GetScenarioPaths()
    {
        return Directory.GetFiles(dataScenarioPath, "*.aoc");
    }
    #endregion LoadFunctions

    #region LoadSaveDelete
    /// <summary>
    /// Returns null when the file doesn't exist or when reading, parsing or the upgrade step
    /// throws. The exception is logged, not rethrown.
    /// </summary>
    public GameData LoadFile(string filePath)
    {
        GameData loadedData = null;

        if (File.Exists(filePath))
        {
            try
            {
                string dataToLoad = "";
                using (FileStream stream = new FileStream(filePath, FileMode.Open))
                {
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        dataToLoad = reader.ReadToEnd();
                    }
                }

                // The parsed data goes through ApplyDifferencesFromOlderVersions before it is
                // returned. An exception thrown there is caught below, just like a parse error.
                loadedData = JsonUtility.FromJson<GameData>(dataToLoad);
                loadedData.ApplyDifferencesFromOlderVersions();
            }
            catch (System.Exception e)
            {
                Logger.Warning(string.Format("Error occured when trying to load data from file: {0}\n{1}", filePath, e), Logger.Category.FileReading);
                Debug.LogException(e);
            }
        }
        return loadedData;
    }

    // Saves one file
    public bool Save(GameData data, bool scenario)
    {
        // The filename names the file or folder, so an empty or whitespace-only name is refused
        // before any path is built.
        if (string.IsNullOrWhiteSpace(data.filename))
        {
            Debug.LogException(new System.Exception("I/O: Tried to save without a profileId"));
            return false;
        }

        string fullPath = scenario
            ? Path.Combine(dataScenarioPath, data.filename + ".aoc")
            : Path.Combine(dataSavePath, data.filename, "Save.aoc");
            
        // Any failure in creating the folder, serializing or writing is logged and reported as
        // false.
        try
        {
            // Creates the save folder, or the scenario root, if it is missing; FileStream can't
            // create directories.
            Directory.CreateDirectory(Path.GetDirectoryName(fullPath));

            // Serialize file
            string dataToStore = JsonUtility.ToJson(data, false);

            // Write file
            using (FileStream stream = new FileStream(fullPath, FileMode.Create))
            {
                // The stream was opened with FileMode.Create, which truncates an existing file, so
                // a shorter save leaves no old bytes behind.
                using (StreamWriter writer = new StreamWriter(stream))
                {
                    writer.Write(dataToStore);
                }
            }
            Debug.Log("I/O: File saved to " + fullPath);
            return true;
        }
        catch (System.Exception e)
        {
            Debug.LogError("I/O: Error occured when trying to save data to file: " + fullPath);
            Debug.LogException(e);
            return false;
        }
    }

    /// <summary>
    /// Returns true only when the target existed and was removed. A missing target or an exception
    /// gives false.
    /// </summary>
    public bool Delete(GameData data, bool scenario)
    {
        if (data.filename == null) 
        { return false; }

        // Declared outside the try so the catch can report which path failed.
        string fullPath = "";

        try
        {
            if (scenario)
            {
                fullPath = Path.Combine(dataScenarioPath, data.filename + ".aoc");
                if (File.Exists(fullPath))
                {
                    File.Delete(fullPath);
                    return true;
                }
                // A missing scenario is logged as an exception but isn't thrown.
                Debug.LogException(new System.Exception("I/O: Found no scenario to delete"));
                return false;
            }

            else
            {
                fullPath = Path.Combine(dataSavePath, data.filename, "Save.aoc");
                if (File.Exists(fullPath))
                {
                    // Deletes the whole save folder recursively, including any files beside
                    // Save.aoc.
                    Directory.Delete(Path.GetDirectoryName(fullPath), true);
                    return true;
                }
                Debug.LogException(new System.Exception("I/O: Found no savefile to delete"));
                return false;
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("I/O: Failed to delete save file: " + fullPath);
            Debug.LogException(e);
            return false;
        }
    }
    #endregion LoadSaveDelete
}
