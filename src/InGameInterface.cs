/*
 * Runs the in-race HUD. Start hides the shift controls, countdown and ESP marker, shows one
 * opponent bar per bot, picks either elapsed-time or time-trial target display, and locks menu and
 * camera until the accelerator tutorial is seen. Clicks pass through PerformClickActions to
 * LevelManager for pause, camera, gear, nitro and manual-shift actions, and button releases arrive
 * through UserInputManager.onButtonUp. StartRace sets raceStart, which gates shift feedback and
 * nitro, and reveals either the manual gearbox or the shift buttons. The static onChangePadelColor
 * event lets the speedometer recolor the shift-up button.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;

public class InGameInterface : GenericInterfaceController
{

	public GameObject countdown;
	public GameObject accelerateButton;
	public GameObject shiftButton;
	public GameObject shiftDownButton;
	public GameObject speedometer;
	public Text shiftText;
	public Color32 earlyColor;
	public Color32 goodColor;
	public Color32 perfectColor;
	public Color32 lateColor;
	public Animator proximitySensor;
	public GameObject espSensor;
	public Slider playerProgressBar;
	public Slider[] opponentProgressBar;
	public Text playerTime;
	public GameObject targetTimeObj;
	public Text targetTimeText;
	public Image nitroImageFill;
	public Animator nitroAnimator;
	public GameObject nitroButton;
	/// <summary>
	/// Set in Start from the number of bot names; opponent bars at or above this index are hidden.
	/// </summary>
	int botNr;

	public GameObject manualShiftGearbox;
	public Text startLaunchText;

	[SerializeField] private Button menuButton;
	[SerializeField] private Button cameraButton;

	private Image shiftUpImage;

	[SerializeField] private PadelColor[] padelColor;

	public Text tapToStartText;

	public GameObject nitroInteriorEffect;

	/// <summary>
	/// Static so a raiser such as the speedometer needs no reference to this instance; this
	/// instance subscribes in Start and unsubscribes in OnDestroy.
	/// </summary>
	public static event ChangePadelColor onChangePadelColor;
	public static void TriggerChangePadelColorEvent(ShiftPerformance _type)
	{
		// Without subscribers the event is null, so raising it unchecked would throw.
		if (onChangePadelColor != null)
		{
			onChangePadelColor(_type);
		}
	}

	[System.Serializable]
	public struct PadelColor
	{
		public ShiftPerformance type;
		public Color32 color;
	}

	public override void Start()
	{
		base.Start();
		// Cached here because the color handler subscribed on the next line writes to this image.
		shiftUpImage = shiftButton.GetComponent<Image>();

		onChangePadelColor += InGameInterface_onChangePadelColor;

        // Removed inside the handler once the interface show animation finishes; the pause paths
        // subscribe it again.
        AnimatorManager.onDoneAnimation += AnimatorManager_onDoneAnimation;
		botNr = GameStatus.botName.Count;

		countdown.SetActive(false);
		shiftText.text = string.Empty;
		shiftButton.SetActive(false);
		shiftDownButton.SetActive(false);
		manualShiftGearbox.SetActive(false);
		SetESPSensor(false);

		UserInputManager.onButtonUp += PerformButtonUpActions;

		UpdatePlayerProgressBar(0);
		// Bars beyond the bot count are hidden, and the rest start at zero.
		for (int i = 0; i < opponentProgressBar.Length; i++)
		{
			if (i >= botNr)
			{
				opponentProgressBar[i].gameObject.SetActive(false);
			}
			else
			{
				UpdateOpponentProgressBar(0, i);
			}
		}

		FillNitroImage(1);

		// In a time trial the target countdown replaces elapsed time, and UpdatePlayerTime(0)
		// fills it with the full target.
		if (GameStatus.lastRaceType != RaceTypes.TimeTrial)
		{
			targetTimeObj.SetActive(false);
		}
		else
		{
			targetTimeObj.SetActive(true);
			playerTime.gameObject.SetActive(false);
			UpdatePlayerTime(0);
		}

		// Menu and camera stay locked until the accelerator tutorial has been seen.
		if (GameStatus.TutorialWasSeen(TutorialTypes.TutorialAccPedalPopup))
		{
			menuButton.interactable = true;
			cameraButton.interactable = true;
		}
		else
		{
			menuButton.interactable = false;
			cameraButton.interactable = false;
		}

		tapToStartText.gameObject.SetActive(false);
        // The hint is scheduled only when the accelerator tutorial is seen and the second nitro
        // upgrade tutorial is not. Invoke finds the method by its string name, so renaming
        // ShowTapToStartText would stop the call without a compile error.
        if (GameStatus.TutorialWasSeen(TutorialTypes.TutorialAccPedalPopup) && !GameStatus.TutorialWasSeen(TutorialTypes.TutorialBuyNitroSecondUpgradePopup))
			Invoke("ShowTapToStartText", 3f);
		else tapToStartText.gameObject.SetActive(false);
	}

	void ShowTapToStartText()
	{
		// If the start animation was skipped during the 3 second delay, the hint stays hidden.
		if (!startAnimWawSkipped)
		{
			tapToStartText.text = TextLoaderManager.GetText(TextIds.TapToStartRace.ToString());
			tapToStartText.gameObject.SetActive(true);
		}
	}

	void InGameInterface_onChangePadelColor(ShiftPerformance _type)
	{
		// First throws when padelColor has no entry for the type, so every ShiftPerformance value
		// that is raised needs an entry.
		shiftUpImage.color = padelColor.First(cond => cond.type == _type).color;
	}

	public void DisableNitroButton()
	{
		nitroButton.SetActive(false);
	}

	public override void EnableButtons()
	{
		base.EnableButtons();
		// Clears the inherited back-press flag each time the buttons are re-enabled.
		backButtonPressed = false;
	}

	private void AnimatorManager_onDoneAnimation(AnimatorStateInfo stateinfo)
	{
        // Other animations are ignored and leave the handler subscribed.
        if (stateinfo.IsName("ShowInterfaceAnimation"))
        {
            // On the first run the accelerator tutorial is shown. Otherwise, if the nitro button
            // is visible and its tutorial is unseen, time is frozen with timeScale 0 while that
            // popup loads.
            if (!GameStatus.TutorialWasSeen(TutorialTypes.TutorialAccPedalPopup))
                Singleton<GameManager>.Instance.TutorialManager.ShowInterfaceTutorial(TutorialTypes.TutorialAccPedalPopup);
            else if (nitroButton.activeInHierarchy && !GameStatus.TutorialWasSeen(TutorialTypes.TutorialNitroInGamePopup))
            {
                Time.timeScale = 0;
                AssetsLoader.Load(PopupNames.TutorialNitroInGamePopup.ToString(), this);
            }

            // When the HUD reappears after a pause, the game resumes here and the flag is cleared.
            if (pauseWasPressed)
            {
                pauseWasPressed = false;
                Singleton<LevelManager>.Instance.GameResume();
            }

            // Unsubscribes so later show animations do not replay tutorials; a later pause
            // subscribes it again.
            AnimatorManager.onDoneAnimation -= AnimatorManager_onDoneAnimation;
        }
	}

	//------------------------------------Nitro image--------------------------------------
	public void FillNitroImage(float val)
	{
		nitroImageFill.fillAmount = val;
	}

	void SetNitroAnimator()
	{
		nitroAnimator.SetTrigger("Active");
	}

	//--------------------------------Speedometer--------------------------------------

	public Speedometer GetSpeedometer()
	{
		return speedometer.GetComponent<Speedometer>();
	}

	//-------------------------------SHIFT---------------------------------------
	public void SetShiftText(ShiftPerformance result)
	{
		// Shift feedback is suppressed until StartRace.
		if (!raceStart)
		{
			return;
		}
		switch (result)
		{
			case ShiftPerformance.Early:
				shiftText.color = earlyColor;
				shiftText.text = TextLoaderManager.GetText(TextIds.EarlyShift.ToString());
				break;
			case ShiftPerformance.Good:
				shiftText.color = goodColor;
				shiftText.text = TextLoaderManager.GetText(TextIds.GoodShift.ToString());
				break;
			case ShiftPerformance.Perfect:
				shiftText.color = perfectColor;
				shiftText.text = TextLoaderManager.GetText(TextIds.PerfectShift.ToString());
				// Perfect shifts add to an achievement counter; the default branch covers Late and
				// any other value.
				GameStatus.IncreaseAchievementProperty(PropetyToCount.PerfectShifts);
				break;
			default:
				shiftText.color = lateColor;
				shiftText.text = TextLoaderManager.GetText(TextIds.LateShift.ToString());
				break;
		}

		shiftText.GetComponent<Animator>().SetTrigger("showText");
	}

	//------------------------------START----------------------------------
	public void SetStartLaunchText(ShiftPerformance result)
	{
		// The launch label is the rating word plus the localized "Start" word. Perfect also counts
		// toward perfect starts, and any other rating reads as wheelspin.
		switch (result)
		{
			case ShiftPerformance.Early:
				startLaunchText.color = earlyColor;
				startLaunchText.text = TextLoaderManager.GetText(TextIds.Slow.ToString()) + " " + TextLoaderManager.GetText(TextIds.Start.ToString());
				break;
			case ShiftPerformance.Good:
				startLaunchText.color = goodColor;
				startLaunchText.text = TextLoaderManager.GetText(TextIds.Good.ToString()) + " " + TextLoaderManager.GetText(TextIds.Start.ToString());
				break;
			case ShiftPerformance.Perfect:
				startLaunchText.color = perfectColor;
				startLaunchText.text = TextLoaderManager.GetText(TextIds.Perfect.ToString()) + " " + TextLoaderManager.GetText(TextIds.Start.ToString());
				GameStatus.IncreaseAchievementProperty(PropetyToCount.PerfectStarts);
				break;
			default:
				startLaunchText.color = lateColor;
				startLaunchText.text = TextLoaderManager.GetText(TextIds.Wheelspin.ToString()) + " " + TextLoaderManager.GetText(TextIds.Start.ToString());
				break;
		}

		startLaunchText.GetComponent<Animator>().SetTrigger("showText");
	}
	//--------------------------GENERAL INTERFACE-------------------------------

	void PerformButtonUpActions(GameObject button)
	{
		// Releasing accelerate clears the flag read by IsAccelerating. StartRace unsubscribes this
		// handler, so releases are tracked only before the race starts.
		if (button.name == "Accelerate")
		{
			accelerating = false;
			accelerateButton.transform.localScale = Vector3.one;
		}
	}

    bool pauseWasPressed;
	/// <summary>
	/// Does the same as the Menu click: pause, set the flag, resubscribe so the game resumes when
	/// the show animation ends, hide the HUD, and load the menu popup.
	/// </summary>
	public override void BackButtonPresssed()
	{
		base.BackButtonPresssed();
        SoundLoader.AddFxSound(SoundNames.ButtonGenericTap);
        Singleton<LevelManager>.Instance.GamePause();
        pauseWasPressed = true;
        AnimatorManager.onDoneAnimation += AnimatorManager_onDoneAnimation;
        GetComponent<Animator>().SetTrigger("Hide");
        AssetsLoader.Load("InGameMenuPopup", this);
	}

	/// <summary>
	/// Each name is tested separately. The Accelerate branch is the only place accelerating becomes
	/// true.
	/// </summary>
	public override void PerformClickActions(GameObject button)
	{
		base.PerformClickActions(button);

		if (button.name == "Menu")
		{
			SoundLoader.AddFxSound(SoundNames.ButtonGenericTap);
			Singleton<LevelManager>.Instance.GamePause();
            pauseWasPressed = true;
            AnimatorManager.onDoneAnimation += AnimatorManager_onDoneAnimation;
            GetComponent<Animator>().SetTrigger("Hide");
            AssetsLoader.Load("InGameMenuPopup", this);
		}

		if (button.name == "Camera")
		{
			SoundLoader.AddFxSound(SoundNames.ButtonGenericTap);
            Singleton<LevelManager>.Instance.SwitchCamera();
		}

		if (button.name == "ShiftUp")
		{
			TutorialManager.TriggerInterfaceTutorialDone();
			Singleton<LevelManager>.Instance.ShiftGear(1);
		}

		if (button.name == "ShiftDown")
		{
			Singleton<LevelManager>.Instance.ShiftGear(-1);
		}

		if (button.name == "Accelerate")
		{
			accelerating = true;
			TutorialManager.TriggerInterfaceTutorialDone();
		}

		if (button.name == "Nitro")
		{

			// Nitro is ignored before the race starts; the return also ends the method here.
			if (!raceStart)
			{
				return;
			}
			SetNitroAnimator();
			Singleton<LevelManager>.Instance.UseNitro();
		}

		// The pilot challenge's gearbox: pressing it takes the car out of gear, releasing it puts the
		// next gear in.
		if (button == manualShiftGearbox)
		{
			Singleton<LevelManager>.Instance.StartManualShiftGear();
			// Registers a release handler that removes itself when it runs, so each press brings
			// one release action.
			UserInputManager.onButtonUp += ManualShiftGearboxReleased;
		}
	}

	void ManualShiftGearboxReleased(GameObject button)
	{
		UserInputManager.onButtonUp -= ManualShiftGearboxReleased;
		Singleton<LevelManager>.Instance.ManualShiftGear(true);
	}

	bool raceStart;
	internal bool startAnimWawSkipped;
	internal void StartRace()
	{
		// After the start, accelerate releases no longer clear the accelerating flag.
		UserInputManager.onButtonUp -= PerformButtonUpActions;
		raceStart = true;
		speedometer.GetComponent<Speedometer>().RaceStart();

		// A pilot challenge shows the manual gearbox and may freeze time for its tutorial. Other
		// race types show the shift buttons only once the shift tutorial has been seen.
		if (GameStatus.lastRaceType == RaceTypes.PilotChallenge)
		{
			manualShiftGearbox.SetActive(true);
			if (!GameStatus.TutorialWasSeen(TutorialTypes.TutorialManualShiftInGamePopup))
			{
				Time.timeScale = 0;
				AssetsLoader.Load(PopupNames.TutorialManualShiftInGamePopup.ToString(), this);
			}
		}
		else
		{
			if (GameStatus.TutorialWasSeen(TutorialTypes.TutorialShiftGearPopup))
			{
				shiftButton.SetActive(true);
				shiftDownButton.SetActive(true);
			}
		}

		accelerateButton.SetActive(false);
	}

	internal void StartCOunting(bool state)
	{
		countdown.SetActive(state);
	}

	bool accelerating;
	internal bool IsAccelerating()
	{
		return accelerating;
	}
	internal void LevelComplete()
	{
		AssetsLoader.Load(PopupNames.LevelCompletePopup.ToString(), this);
	}

	public void SetProximitySensor(float val)
	{
		// A value of 0 hides the sensor. Any other value shows it, drives the animator, and tints
		// the children from green to red. For example, 0.25 gives (0.25, 0.75, 0); the tint
		// assumes a value between 0 and 1.
		if (val == 0)
		{
			if (proximitySensor.gameObject.activeSelf)
			{
				proximitySensor.gameObject.SetActive(false);
			}
			return;
		}
		else
		{
			if (!proximitySensor.gameObject.activeSelf)
			{
				proximitySensor.gameObject.SetActive(true);
			}
		}

		proximitySensor.SetFloat("value", val);

		for (int i = 0; i < proximitySensor.transform.childCount; i++)
		{
			proximitySensor.transform.GetChild(i).GetComponent<Image>().color = new Color(val, (1 - val), 0, 1);
		}
	}

	public void SetESPSensor(bool value)
	{
		// Toggles only when the state actually changes.
		if (espSensor.activeSelf != value)
		{
			espSensor.SetActive(value);
		}
	}

	public void UpdatePlayerProgressBar(float val)
	{
		playerProgressBar.value = val;
	}

	public void UpdateOpponentProgressBar(float val, int nr)
	{
		// nr must be below opponentProgressBar.Length.
		opponentProgressBar[nr].value = val;
	}

	public void UpdatePlayerTime(float time)
	{
		// Only seconds and milliseconds are formatted, so whole minutes are dropped: 65.5 s shows
		// "05:500".
		if (GameStatus.lastRaceType != RaceTypes.TimeTrial)
		{
			TimeSpan span = TimeSpan.FromSeconds(time);
			string formatedTime = string.Format("{0:D2}:{1:D3}", span.Seconds, span.Milliseconds);
			playerTime.text = formatedTime;
		}
		else
		{
			// The display shows the time left before the target. Past the target it shows the
			// overshoot in red with a "+": a target of 30 and time 31.25 give "+01:250".
			float targetT = GameStatus.timeTrialTargetTime - time;

			if (targetT >= 0)
			{
				TimeSpan span = TimeSpan.FromSeconds(targetT);
				string formatedTime = string.Format("{0:D2}:{1:D3}", span.Seconds, span.Milliseconds);
				targetTimeText.text = formatedTime;
			}
			else
			{
				targetT = Mathf.Abs(targetT);
				TimeSpan span = TimeSpan.FromSeconds(targetT);
				string formatedTime = string.Format("{0:D2}:{1:D3}", span.Seconds, span.Milliseconds);

				targetTimeText.text = GeneralFunctions.ColoredText("+" + formatedTime, new Color(1, 0, 0.1843137f));
			}
		}
	}

	public void DisableMenuButtons()
	{
		menuButton.interactable = false;
		cameraButton.interactable = false;
	}

	public override void OnDestroy()
	{
		// Removing a handler that was never added is harmless, so every subscription is cleared
		// here whatever path was taken.
		base.OnDestroy();
		UserInputManager.onButtonUp -= PerformButtonUpActions;
		UserInputManager.onButtonUp -= ManualShiftGearboxReleased;
        AnimatorManager.onDoneAnimation -= AnimatorManager_onDoneAnimation;
		onChangePadelColor -= InGameInterface_onChangePadelColor;
	}
}
