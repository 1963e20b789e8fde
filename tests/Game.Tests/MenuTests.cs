/*
 * Checks how the in-race menu and camera buttons behave once the player has launched. Menu freezes
 * time, the engine loop and the car's distance until the HUD's Show trigger resumes play, and
 * while the game is paused further Back presses open no extra menu popup. The camera button swaps
 * interior and exterior views until the car is within 19 units of the finish, where both it and
 * Menu are ignored.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
    static bool EngineSoundPlays(RacePlayer race)
    {
        AudioClip loop = race.Car.GetComponent<CarSettings>().carProperties.carSounds.loopEngineHigh;
        return GameManager.Instance.GetComponents<AudioSource>().Any(source => source.clip == loop && source.isPlaying);
    }

    static int MenuPopups()
    {
        Transform canvas = GameObject.Find("InterfaceCanvas").transform;
        // Counts menu popups by name among the canvas children, so a second open popup shows up as
        // 2.
        return Enumerable.Range(0, canvas.childCount).Count(i => canvas.GetChild(i).name == "InGameMenuPopup");
    }

    [Fact]
    public void MenuAndBackPauseOnceUntilTheHudShowsAgain()
    {
        RacePlayer race = new RacePlayer(new RaceOptions());
        race.Launch(0.69f);
        race.Do("wait 1", "down Menu", "up Menu");
        float distance = race.Car.Distance;
        Assert.Equal(0, Time.timeScale);
        Assert.False(EngineSoundPlays(race));
        Assert.Equal("Hide", race.Hud.GetComponent<Animator>().lastTrigger);
        Assert.Equal(1, MenuPopups());
        race.Do("wait 1");
        Assert.Equal(distance, race.Car.Distance);

        // 0.6 s outlasts the Animator's default stateLength of 0.5 s, so the Show state has
        // finished before the checks.
        race.Do("send InGameInterface SetTrigger Show", "wait 0.6");
        Assert.Equal(1, Time.timeScale);
        Assert.True(EngineSoundPlays(race));
        Assert.True(race.Car.Distance > distance);

        // The first Back pauses and adds one popup; the second, arriving while paused, adds none,
        // giving 2.
        race.Do("back", "back");
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(2, MenuPopups());
        race.Do("send InGameInterface SetTrigger Show", "send InGameInterface EnableButtons", "wait 0.6", "back");
        Assert.Equal(3, MenuPopups());
    }

    [Fact]
    public void CameraSwitchesViewsUntilTheFinishCutscene()
    {
        RacePlayer race = new RacePlayer(new RaceOptions());
        race.Launch(0.69f);
        CarSettings car = race.Car.GetComponent<CarSettings>();
        Assert.True(car.interior.activeSelf && !car.exterior.activeSelf);

        race.Do("down Camera", "up Camera");
        Assert.True(car.exterior.activeSelf && car.exteriorDriver.activeSelf && !car.interior.activeSelf);
        Assert.NotNull(GameObject.Find("ExteriorCamera"));
        race.Do("down Camera", "up Camera");
        Assert.True(car.interior.activeSelf && !car.exterior.activeSelf);
        Assert.Null(GameObject.Find("ExteriorCamera"));

        race.WaitUntil(() => race.Car.Distance > race.Level.GetRaceDistance() - 19);
        bool interior = car.interior.activeSelf;
        race.Do("down Camera", "up Camera", "down Menu", "up Menu");
        Assert.Equal(interior, car.interior.activeSelf);
        Assert.Equal(1, Time.timeScale);
    }
}
