/*
 * Tests that SaveManager round-trips a UserProfiles object through a file with and without
 * encryption. They also check that a missing file yields a default profile, that a cleared save is
 * deleted, and that an encrypted profile registered as a resource can be loaded. Tests run one at
 * a time because each one rewrites the static persistent data path.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SaveTests
{
    string folder;

    /// <summary>
    /// Before each test, the engine is reset and a new empty temporary folder becomes the
    /// persistent data path.
    /// </summary>
    public SaveTests()
    {
        Engine.Reset();
        folder = Path.Combine(Path.GetTempPath(), "save-tests-" + System.Guid.NewGuid());
        Directory.CreateDirectory(folder);
        UnityEngine.Application.persistentDataPath = folder;
    }

    /// <summary>
    /// The callback asserts Success and captures the data and message. They are returned
    /// afterwards, so this relies on the callback running before Load returns.
    /// </summary>
    static UserProfiles Load(string path, bool encrypted, bool fromResources, out string message)
    {
        UserProfiles loaded = null;
        string text = null;
        SaveManager.Instance.Load<UserProfiles>(path, (data, result, m) => { Assert.Equal(SaveResult.Success, result); loaded = data; text = m; }, encrypted, fromResources);
        message = text;
        return loaded;
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void SaveThenLoadGivesTheProfileBack(bool encrypted)
    {
        string path = Application.persistentDataPath + "/Profile1";
        UserProfiles profile = new UserProfiles() { name = "Ana" };
        profile.levels[1].time = 7.5f;
        SaveResult saved = SaveResult.Error;
        SaveManager.Instance.Save(profile, path, (result, message) => saved = result, encrypted);

        Assert.Equal(SaveResult.Success, saved);
        byte[] plain = BinarySerializationUtility.SerializeProperties(profile);
        // Without encryption the file must equal the plain serialized bytes, and with encryption
        // it must differ from them.
        Assert.Equal(!encrypted, File.ReadAllBytes(path).SequenceEqual(plain));
        string message;
        UserProfiles loaded = Load(path, encrypted, false, out message);
        Assert.Equal("Ana", loaded.name);
        Assert.Equal(7.5f, loaded.levels[1].time);
        // Nothing in this test sets levels[0].completed, so true must come from the UserProfiles
        // defaults.
        Assert.True(loaded.levels[0].completed);
        Assert.Equal(string.Empty, message);
    }

    [Fact]
    public void MissingFileGivesANewProfileAndClearDeletesTheFile()
    {
        string path = Application.persistentDataPath + "/Profile2";
        string message;
        UserProfiles fresh = Load(path, true, false, out message);
        Assert.Equal("Unknown", fresh.name);
        Assert.Equal("File Was Created", message);

        SaveManager.Instance.Save(new UserProfiles(), path, null, true);
        Assert.True(File.Exists(path));
        SaveManager.Instance.ClearSingleSave(path, false);
        Assert.False(File.Exists(path));
    }

    [Fact]
    public void LoadFromResourcesReadsTheTextAsset()
    {
        byte[] data = BinarySerializationUtility.SerializeProperties(new UserProfiles() { name = "Shipped" });
        // The data is encrypted in place, matching the encrypted flag passed to Load below.
        BinarySerializationUtility.EncryptData(ref data);
        Resources.Register("Profiles/Default", TextAsset.FromBytes(data));

        string message;
        Assert.Equal("Shipped", Load("Profiles/Default", true, true, out message).name);
    }
}
