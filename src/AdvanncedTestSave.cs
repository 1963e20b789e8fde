/*
 * Keeps a user profile in sync between Unity UI controls and a save file, through SaveManager.
 * Awake builds the file path from the persistent data folder and the selected file name, and Start
 * loads that file, so the path exists before the first load. A successful load copies the
 * profile's name and each level's completed flag and time into the UI, while SaveProfile copies
 * the UI back into the profile and saves it. ButtonClicked switches to another profile file and
 * Clear deletes the current one; both then reload.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class AdvanncedTestSave : MonoBehaviour
{
    static string fileName;
    public InputField username;
    public EditorLevelComponents[] levels;
    UserProfiles userProfile;
    static string savePath;
    static string path;

    void Awake()
    {
        fileName = "Profile1";
        savePath = Application.persistentDataPath + "/";
        path = savePath + fileName;
    }
    void Start()
    {
        LoadProfile();
    }

    public void LoadProfile()
    {
         // Asks for encrypted data from a file rather than from Resources; the data and result
         // come back through SaveDataWasLoaded.
         SaveManager.Instance.Load<UserProfiles>(path, SaveDataWasLoaded, true, false);
    }

    void SaveDataWasLoaded(UserProfiles data, SaveResult result, string message)
    {

        if (result == SaveResult.Success)
        {
            userProfile = data;

            username.text = userProfile.name;
            // The loop follows the loaded profile's level count, so the levels array needs at
            // least that many entries; a default profile has two.
            for (int i = 0; i < userProfile.levels.Count; i++)
            {
                levels[i].completed.isOn = userProfile.levels[i].completed;
                levels[i].time.text = userProfile.levels[i].time.ToString();
            }
        }
        else
        {
            Debug.Log(message);
        }
       
        
    }

    public void SaveProfile()
    {
        // SaveProfile needs a successful load first, because userProfile is only assigned in
        // SaveDataWasLoaded.
        userProfile.name = username.text;
        for (int i = 0; i < userProfile.levels.Count; i++)
        {
            userProfile.levels[i].completed = levels[i].completed.isOn;
            // When the text is not a number, TryParse writes 0 into the level's time.
            float.TryParse(levels[i].time.text, out userProfile.levels[i].time);
        }

        SaveManager.Instance.Save<UserProfiles>(userProfile,path, DataWasSaved, true);
    }

    void DataWasSaved(SaveResult error, string message)
    {
        Debug.Log("Save completed-> errors: " + error + " mesage " + message);
    }

    public void Clear()
    {
        SaveManager.Instance.ClearSingleSave(path, false); 
        // Reloading refreshes the UI with whatever the load returns once the file is gone.
        LoadProfile();
    }

    public void ButtonClicked(string buttonName)
    {
        // The button's name is used as the file name, so each button selects its own profile file.
        fileName = buttonName;
        path = savePath + fileName;
        LoadProfile();
        
    }

    public void SetTime(int index)
    {
        // Shows the current second (0 to 59); it is stored only when SaveProfile parses it.
        levels[index].time.text = DateTime.Now.Second.ToString();
    }
}
[Serializable]
public class EditorLevelComponents
{
   [SerializeField] public Toggle completed;
   [SerializeField] public Text time;
}

[Serializable]
public class UserProfiles
{
    public string name = "Unknown";
    /// <summary>
    /// A new profile starts with two levels: time 2 completed, and time 3 not completed.
    /// </summary>
    [SerializeField] public List<Level> levels = new List<Level>() { new Level(2, true), new Level(3, false) };
}

[Serializable]
public class Level
{
    public float time = 0;
    public bool completed = false;

    public Level() { }

    public Level(float _time, bool _completed)
    {
        time = _time;
        completed = _completed;
    }
}
