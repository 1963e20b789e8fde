using UnityEngine;
using UnityEngine.Events;


/// <summary>
/// Skeleton for a new save backend with empty bodies. Save only reports Success when a callback is
/// given. Load never calls its callback, and the clear methods do nothing.
/// </summary>
public class NewSaveMethodTemplate : ISaveClass
{

    public void Save<T>(T dataToSave, string path, UnityAction<SaveResult, string> CompleteMethod, bool encrypted) where T : class, new()
    {
        if(encrypted)
        {
        }

        if (CompleteMethod != null)
            CompleteMethod(SaveResult.Success, string.Empty);
    }

    public void Load<T>(string path, UnityAction<T, SaveResult, string> LoadCompleteMethod, bool encrypted, bool fromResources) where T : class, new()
    {
        if(encrypted)
        {
        }

    }

    public void ClearAllData(string path)
    {
    }

    public void ClearSingleSave(string path)
    {
    }

}
