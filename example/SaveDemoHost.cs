using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The engine's part of the save plugin's profile screen: builds the scene, turns input lines into
/// typing, toggling and editor-wired button messages, and prints the fields after each line.
/// </summary>
public class SaveDemoHost
{
    public const int LevelCount = 2;

    TextWriter output;
    /// <summary>The profile screen's component in the scene.</summary>
    public AdvanncedTestSave screen;
    /// <summary>The profile the screen works on, as chosen with ButtonClicked.</summary>
    public string profileName = "Profile1";

    public SaveDemoHost(TextWriter output)
    {
        this.output = output;
    }

    /// <summary>
    /// The save file of the current profile.
    /// </summary>
    public string ProfilePath
    {
        get { return Application.persistentDataPath + "/" + profileName; }
    }

    public void Start(string dataPath)
    {
        Engine.Reset();
        Directory.CreateDirectory(dataPath);
        Application.persistentDataPath = dataPath;
        profileName = "Profile1";

        Engine.BeginLoad();
        GameObject root = new GameObject("ProfileScreen");
        screen = root.AddComponent<AdvanncedTestSave>();
        screen.username = RaceScene.Child(root, "Username").AddComponent<InputField>();
        screen.levels = new EditorLevelComponents[LevelCount];
        for (int i = 0; i < LevelCount; i++)
        {
            GameObject level = RaceScene.Child(root, "Level" + i);
            screen.levels[i] = new EditorLevelComponents();
            screen.levels[i].completed = RaceScene.Child(level, "Completed").AddComponent<Toggle>();
            screen.levels[i].time = RaceScene.Child(level, "Time").AddComponent<Text>();
        }
        Engine.EndLoad();
        Engine.Step();
        PrintFields();
    }

    public void Execute(string line)
    {
        string[] words = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return;
        }
        switch (words[0])
        {
            case "type":
                screen.username.text = line.TrimStart().Substring(4).TrimStart();
                break;
            case "type-time":
                screen.levels[int.Parse(words[1])].time.text = words.Length > 2 ? words[2] : "";
                break;
            case "toggle":
                Toggle completed = screen.levels[int.Parse(words[1])].completed;
                completed.isOn = !completed.isOn;
                break;
            case "send":
                // What a button wired in the editor does: SendMessage on the profile screen.
                if (words.Length > 2)
                {
                    screen.SendMessage(words[1], words[2]);
                }
                else
                {
                    screen.SendMessage(words[1]);
                }
                if (words[1] == "ButtonClicked")
                {
                    profileName = words[2];
                }
                break;
            default:
                output.WriteLine("unknown command: " + line);
                return;
        }
        Engine.Step();
        PrintFields();
    }

    void PrintFields()
    {
        string line = "name " + screen.username.text;
        for (int i = 0; i < LevelCount; i++)
        {
            line += " | level " + i + ": completed " + screen.levels[i].completed.isOn + " time " + screen.levels[i].time.text;
        }
        output.WriteLine(line + " | file " + profileName + (File.Exists(ProfilePath) ? " exists" : " missing"));
    }
}
