using System.IO;
using UnityEngine.Events;

/// <summary>
/// Entry point of the save plugin: saves and loads through BinarySerializationFileSave.
/// </summary>
public class SaveManager
{
    private static SaveManager instance;
    public static SaveManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SaveManager();
            }
            return instance;
        }
    }

    private ISaveClass saveMethod = new BinarySerializationFileSave();

    public void Save<T>(T dataToSave, string path, UnityAction<SaveResult, string> CompleteMethod, bool encrypted) where T : class, new()
    {
        saveMethod.Save<T>(dataToSave, path, CompleteMethod, encrypted);
    }

    public void Load<T>(string path, UnityAction<T, SaveResult, string> LoadCompleteMethod, bool encrypted, bool fromResources) where T : class, new()
    {
        saveMethod.Load<T>(path, LoadCompleteMethod, encrypted, fromResources);
    }

    /// <summary>
    /// Deletes the save at path, or with allSaves every save in its folder.
    /// </summary>
    public void ClearSingleSave(string path, bool allSaves)
    {
        if (allSaves)
        {
            saveMethod.ClearAllData(Path.GetDirectoryName(path));
        }
        else
        {
            saveMethod.ClearSingleSave(path);
        }
    }
}
