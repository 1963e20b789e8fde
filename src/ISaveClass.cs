using UnityEngine.Events;

public enum SaveResult { Success, Error }

/// <summary>
/// One way of storing save data; SaveManager hands every call on to the one in use.
/// </summary>
public interface ISaveClass
{
    void Save<T>(T dataToSave, string path, UnityAction<SaveResult, string> CompleteMethod, bool encrypted) where T : class, new();
    void Load<T>(string path, UnityAction<T, SaveResult, string> LoadCompleteMethod, bool encrypted, bool fromResources) where T : class, new();
    void ClearSingleSave(string path);
    void ClearAllData(string path);
}
