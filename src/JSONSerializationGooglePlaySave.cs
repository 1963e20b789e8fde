/*
 * Implements the save interface without touching any storage: the clear methods do nothing.
 */
using UnityEngine;
using UnityEngine.Events;

public class JSONSerializationGooglePlaySave : MonoBehaviour, ISaveClass
{
    public void ClearAllData(string path)
    {

    }

    public void ClearSingleSave(string path)
    {
       
    }

    public void Load<T>(string path, UnityAction<T, SaveResult, string> LoadCompleteMethod, bool encrypted, bool fromResources) where T : class, new()
    {
        // Callers get null data with an Error result, so they must check the result before using
        // the data.
        LoadCompleteMethod(null, SaveResult.Error, "GOOGLE PLAY GAMES LOAD NOT IMPLEMENTED");
    }

    public void Save<T>(T dataToSave, string path, UnityAction<SaveResult, string> CompleteMethod, bool encrypted) where T : class, new()
    {
        // Save reports Error through its callback, which is called without a null check.
        CompleteMethod(SaveResult.Error, "GOOGLE PLAY GAMES SAVE NOT IMPLEMENTED");

    }
}
