/*
 * Exercises the profile save demo through its host. xUnit builds a new instance for each test, so
 * every test starts the host on a fresh temporary folder and saved profiles never carry over. The
 * profile test types, toggles and saves, then switches and clears profiles while reading the
 * screen's fields. The other tests round-trip a changed profile through JSON and binary
 * serialization and check that login answers its callback.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SaveDemoTests
{
    SaveDemoHost host = new SaveDemoHost(TextWriter.Null);

    public SaveDemoTests()
    {
        host.Start(Path.Combine(Path.GetTempPath(), "save-demo-tests-" + System.Guid.NewGuid()));
    }

    void AssertFields(string name, bool completed0, string time0, bool completed1, string time1)
    {
        AdvanncedTestSave screen = GameObject.Find("ProfileScreen").GetComponent<AdvanncedTestSave>();
        Assert.Equal(name, screen.username.text);
        Assert.Equal(completed0, screen.levels[0].completed.isOn);
        Assert.Equal(time0, screen.levels[0].time.text);
        Assert.Equal(completed1, screen.levels[1].completed.isOn);
        Assert.Equal(time1, screen.levels[1].time.text);
    }

    [Fact]
    public void ProfileScreenSavesSwitchesAndClearsProfiles()
    {
        host.Execute("type Ana");
        host.Execute("toggle 1");
        host.Execute("send SaveProfile");
        UserProfiles profile = new UserProfiles() { name = "Ana" };
        profile.levels[1].completed = true;
        Assert.True(File.Exists(host.ProfilePath));
        // The saved bytes must differ from the plain property serialization of the same profile,
        // so the file is not written in that raw form.
        Assert.False(File.ReadAllBytes(host.ProfilePath).SequenceEqual(BinarySerializationUtility.SerializeProperties(profile)));

        host.Execute("send ButtonClicked Profile2");
        AssertFields("Unknown", true, "2", false, "3");
        host.Execute("send ButtonClicked Profile1");
        // Switching back to Profile1 reloads Ana with level 1 completed, the values saved earlier.
        AssertFields("Ana", true, "2", true, "3");
        host.Execute("send Clear");
        Assert.False(File.Exists(host.ProfilePath));
        // After Clear the screen falls back to the same defaults as an unused profile.
        AssertFields("Unknown", true, "2", false, "3");
    }

    static UserProfiles ChangedProfile()
    {
        UserProfiles profile = new UserProfiles() { name = "Ana" };
        profile.levels[1].time = 7.5f;
        return profile;
    }

    static void AssertChanged(UserProfiles profile)
    {
        Assert.Equal("Ana", profile.name);
        Assert.Equal(2, profile.levels.Count);
        Assert.Equal(7.5f, profile.levels[1].time);
    }

    [Fact]
    public void JsonSerializationGivesTheProfileBack()
    {
        AssertChanged(MultiplayerSerialization.Deserialize<UserProfiles>(MultiplayerSerialization.Serialize(ChangedProfile())));
    }

    [Fact]
    public void BinarySerializationGivesTheProfileBack()
    {
        AssertChanged(MultiplayerSerialization.DeserializeBinary<UserProfiles>(MultiplayerSerialization.SerializeBinary(ChangedProfile())));
    }

    [Fact]
    public void LoginCallsBackWithTheServiceAnswer()
    {
        TempLoginScript login = new GameObject("Login").AddComponent<TempLoginScript>();
        bool? answer = null;
        login.Login(success => answer = success);
        // The answer is checked straight after Login, so the callback must run before Login
        // returns.
        Assert.Equal(false, answer);
    }
}
