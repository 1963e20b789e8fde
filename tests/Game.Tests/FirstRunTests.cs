/*
 * Drives a first-time player through the intro. Two demo cars race on their own, then the
 * accelerator tutorial replaces them with a single bot. The player reaches a perfect start and the
 * shift tutorials, and finishing the parking scene loads the garage with the three seen tutorials
 * saved in the order they appeared. Menu and camera presses during the tutorial must neither pause
 * the game nor leave the interior view.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class FirstRunTests
{
    [Fact]
    public void FirstRunShowsDemoCarsAndTutorialsThenSavesThemAndLoadsTheGarage()
    {
        RacePlayer race = new RacePlayer(new RaceOptions() { firstRun = true });
        race.Do("wait 5");
        GenericCar[] demoCars = race.Level.botScript;
        Assert.Equal(2, demoCars.Count(bot => bot.driving && bot.Distance > 20));
        race.WaitUntil(() => race.output.ToString().Contains("popup TutorialAccPedalPopup loaded"), 6);
        // demoCars still holds the old references, so this passes only if each one compares equal
        // to null, as Unity objects do once destroyed.
        Assert.True(demoCars.All(bot => bot == null));
        Assert.Equal("PorschePanamera2017", race.Level.botScript.Single().name);
        race.Do("down Menu", "up Menu", "down Camera", "up Camera");
        Assert.Equal(1, Time.timeScale);
        Assert.True(race.Car.interior.activeSelf);

        // The countdown waits until the needle has been held in the perfect zone for half a second.
        while (LevelManager.timeToStartRace < 0.5f)
        {
            Assert.False(race.Hud.countdown.activeSelf);
            race.Do("down Accelerate", "wait 1.3", "up Accelerate", "wait 2");
        }
        race.Do("down Accelerate", "up Accelerate", "wait 2.1", "down Accelerate");
        race.WaitUntil(() => race.Car.driving, 4);
        Assert.Equal("PERFECT START", race.Hud.startLaunchText.text);

        race.WaitUntil(() => GameObject.Find("TutorialShiftGearPopup") != null, 10);
        race.WaitUntil(() => GameObject.Find("TutorialForceShiftGearPopup") != null, 2);
        race.Do("down ShiftUp", "up ShiftUp");
        race.WaitUntil(() => GameObject.Find("TutorialForceShiftGearPopup") == null && race.Car.GearNumber == 2, 1);

        race.WaitUntil(() => GameObject.Find("FinishParking") != null);
        race.Do("wait 1");
        Assert.Contains(GameManager.Instance.GetComponents<AudioSource>(), source => source.clip == race.Level.loopEngine && source.isPlaying);
        race.Do("send FinishParking IntroTutorialFinish", "wait 1.1");

        Assert.Equal("Garage", SceneManager.GetActiveScene().name);
        Assert.Equal("TopBar", GameManager.Instance.AssetsLoader.currentInterface.name);
        Assert.Null(GameObject.Find("LevelCompletePopup"));
        GameStatusTracker saved = null;
        // saved is read right after Load returns, so this check needs the callback to have run by
        // then; otherwise saved stays null and the next line throws.
        SaveManager.Instance.Load<GameStatusTracker>(GameStatusTracker.SavePath, (data, result, message) => saved = data, true, false);
        Assert.Equal(new[] { TutorialTypes.TutorialAccPedalPopup, TutorialTypes.TutorialShiftGearPopup, TutorialTypes.TutorialForceShiftGearPopup }, saved.tutorialsSeen);
    }
}
