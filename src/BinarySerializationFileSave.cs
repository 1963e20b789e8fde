/*
 * Saves and loads objects as local files, or reads them from Resources, using
 * BinarySerializationUtility to serialize them. Save serializes, can encrypt, and then writes the
 * bytes. Load reverses these steps in the opposite order. When there is no data to read, Load
 * returns a fresh default object.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine.Events;
using UnityEngine;

public class BinarySerializationFileSave : ISaveClass
{
    string fileCreatedMessage;

    public void Save<T>(T dataToSave, string path, UnityAction<SaveResult, string> CompleteMethod, bool encrypted) where T : class, new()
    {
        byte[] data = BinarySerializationUtility.SerializeProperties<T>(dataToSave);
        if (encrypted)
            BinarySerializationUtility.EncryptData(ref data);

        File.WriteAllBytes(path, data);

        // For Save the callback is optional and skipped when it is null.
        if (CompleteMethod != null)
            CompleteMethod(SaveResult.Success, string.Empty);
    }

    

    public void Load<T>(string path, UnityAction<T, SaveResult, string> LoadCompleteMethod, bool encrypted, bool fromResources) where T : class, new() 
    {
        byte[] data = ReadFromFile<T>(path, fromResources);
        if(data != null)
        {
            // Decryption has to run before deserialization, the mirror of Save's order.
            if (encrypted)
                BinarySerializationUtility.DecryptData(ref data);

            LoadCompleteMethod(BinarySerializationUtility.DeserializeProperties<T>(data), SaveResult.Success, string.Empty);
        }
        else
        {
            // A missing file or resource still reports Success, with a new default T; nothing is
            // written until Save is called.
            LoadCompleteMethod(new T(), SaveResult.Success, "File Was Created");
        }
    }

    public void ClearSingleSave(string path) 
    {
        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }

    public void ClearAllData(string path)
    {
        if(Directory.Exists(path))
        {
            // Only the files directly inside the folder are deleted; subfolders are left alone.
            string[] filePaths = Directory.GetFiles(path);
            foreach(string filePath in filePaths)
            {
                File.Delete(filePath);
            }
        }
    }

    byte[] ReadFromFile<T>(string path, bool fromResources) where T : class, new()
    {
        if (fromResources)
        {
            // If the asset is missing or is not a TextAsset, the cast gives null and the method
            // returns null.
            TextAsset textAsset = Resources.Load(path) as TextAsset;
            if (textAsset != null)
            {
                return textAsset.bytes;
            }
        }
        else
        {
            if (File.Exists(path))
            {
                return File.ReadAllBytes(path);
            }
        }
        return null;
    }
}
