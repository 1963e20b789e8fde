/*
 * Draws the rev gauge. InitializeSpeedometer builds the tick marks and stores the shift-window
 * widths for each tier and gear. SetNeedle eases the needle and the follow fill toward the engine
 * RPM, and stores that RPM. SetOptimumRPM compares the stored RPM with a target shift RPM to set
 * the blue, green and red bands, the background sprite and the speed-text color, and raises
 * InGameInterface's paddle color event. StopRunning freezes all three update methods, and
 * RaceStart enables sprite swaps and sets the units label.
 */
using UnityEngine;
using UnityEngine.UI;

public class Speedometer : MonoBehaviour
{
    private GameStatusTracker gameStatus;
    public GameObject line;
    public GameObject smallLine;
    public Transform needle;
    public Text speedText;
    public Text speedMetricText;
    public Image black;
    public Image blue;
    public Image green;
    public Image red;
    public Image follow;
    public Sprite blackBg;
    public Sprite greenBg;
    public Sprite blueBg;
    public Text gearNumberText;
    float angleValue;
    float fillValue;
    int maxRPM;
    bool change;
    /// <summary>
    /// Indexed [tier, gear]: the width of the shift window below the target RPM. Its lower half is
    /// rated good and its upper half perfect.
    /// </summary>
    int[,] space;
    public Color32 earlyColor;
    public Color32 goodColor;
    public Color32 perfectColor;
    public Color32 lateColor;
    bool finishWasReached;

    bool raceStart;

    float oldAngle;

    int nrOfSmallLines = 4;
    /// <summary>
    /// The dial sweeps 180 degrees clockwise, from -90 to -270.
    /// </summary>
    float minRotation = -90f;
    float maxRotation = -270f;
    float maxFillAmount = 1f;
    float engineRPM;
    bool good;

    /// <summary>
    /// Indexed by gear number: index 0 has no suffix, and gears above 10 fall outside the array.
    /// </summary>
    string[] gearSufix = new string[] { string.Empty, "st", "nd", "rd", "th", "th", "th", "th", "th", "th", "th" };

    public GameStatusTracker GameStatus
    {
        get
        {
            // Fetched lazily on first use from the GameManager singleton.
            if (gameStatus == null)
            {
                gameStatus = Singleton<GameManager>.Instance.GameStatus;
            }
            return gameStatus;
        }
    }

    public void InitializeSpeedometer(int nrOfLines, int maxRPM, int[,] space)
    {
        this.space = space;
        // nrOfLines counts thousands of RPM. With 8 lines, each RPM is -180/8000 = -0.0225 degrees
        // and 1/8000 of the fill.
        angleValue = (maxRotation - minRotation) / (nrOfLines * 1000);
        fillValue = maxFillAmount / (nrOfLines * 1000);
        float angle = (maxRotation - minRotation) / (nrOfLines);
        this.maxRPM = maxRPM;
        // Draws nrOfLines+1 major ticks labeled 0 to nrOfLines. Each label is counter-rotated so
        // it stays upright.
        for (int i = 0; i <= nrOfLines; i++)
        {
            GameObject l = Instantiate(line);
            l.transform.SetParent(line.transform.parent, false);
            l.SetActive(true);
            Text numberText = l.transform.GetChild(0).GetChild(0).GetComponent<Text>();
            numberText.text = i.ToString();
            float anglePos = minRotation + i * angle;
            l.transform.localEulerAngles = new Vector3(0, 0, anglePos);
            numberText.transform.localEulerAngles = new Vector3(0, 0, -anglePos);

            if (i < nrOfLines)
            {
                // Splits each segment into nrOfSmallLines+1 steps, but j runs 0 to 4. With 8
                // lines, a step is -4.5 degrees and the fifth mark lands on the next major tick.
                float xSmallAngle = ((minRotation + (i + 1) * angle) - (anglePos)) / (nrOfSmallLines + 1);
                for (int j = 0; j < 5; j++)
                {
                    GameObject sl = Instantiate(smallLine);
                    sl.transform.SetParent(smallLine.transform.parent, false);
                    sl.SetActive(true);
                    sl.transform.localEulerAngles = new Vector3(0, 0, (anglePos) + (j + 1) * xSmallAngle);
                }
            }
        }

        speedMetricText.text = string.Empty;
    }

    public void SetNeedle(float RPM)
    {
        if (finishWasReached)
        {
            return;
        }
        engineRPM = RPM;
        float value = minRotation + RPM * angleValue;
        // Eases toward the target angle instead of jumping to it; at 60 fps it covers about a
        // sixth of the gap per frame.
        value = Mathf.Lerp(oldAngle, value, 10f * Time.deltaTime);
        // The follow fill is the needle's fraction of the full sweep.
        follow.fillAmount = (value - minRotation) / (maxRotation - minRotation);
        needle.transform.localEulerAngles = new Vector3(0, 0, value);
        oldAngle = value;
    }

    public void SetSpeed(int speed, int gear, int RPM)
    {
        if (finishWasReached)
        {
            return;
        }
        // Only the speed is shown; gear and RPM are not used here.
        speedText.text = speed.ToString();
    }

    void ColorSpeedText(int gear, int RPM)
    {
        int currentTier = 0;

        if (GameStatus.TutorialWasSeen(TutorialTypes.TutorialAccPedalPopup))
        {
            currentTier = GameStatus.CurrentTier;
        }

        // With a target of 6000 and a window of 800: above 6000 is late, below 5200 early, 5200 up
        // to but not including 5600 good, and 5600 to 6000 perfect. Perfect also adds the frame
        // time to LevelManager.timeToStartRace.
        if (engineRPM > RPM)
        {
            speedText.color = lateColor;
            InGameInterface.TriggerChangePadelColorEvent(ShiftPerformance.Late);
        }
        else if (engineRPM < RPM - space[currentTier, gear])
        {
            speedText.color = earlyColor;
            InGameInterface.TriggerChangePadelColorEvent(ShiftPerformance.Early);
        }
        else if (engineRPM >= (RPM - space[currentTier, gear]) && engineRPM < (RPM - space[currentTier, gear] / 2))
        {
            speedText.color = goodColor;
            InGameInterface.TriggerChangePadelColorEvent(ShiftPerformance.Good);
        }
        else
        {
            LevelManager.timeToStartRace += Time.deltaTime;
            speedText.color = perfectColor;
            InGameInterface.TriggerChangePadelColorEvent(ShiftPerformance.Perfect);
        }
    }

    public void SetOptimumRPM(int gear, int RPM)
    {
        int currentTier = 0;

        if (GameStatus.TutorialWasSeen(TutorialTypes.TutorialAccPedalPopup))
        {
            currentTier = GameStatus.CurrentTier;
        }
        if (finishWasReached)
        {
            return;
        }

        // Both bounds are strict. good is true in the lower half of the window, which selects the
        // blue sprite.
        if (engineRPM > RPM - space[currentTier, gear] && engineRPM < RPM)
        {
            change = true;
            if (engineRPM > RPM - space[currentTier, gear] / 2)
            {
                good = false;
            }
            else
            {
                good = true;
            }
        }
        else
        {
            change = false;
        }

        if (RPM != 0)
        {
            // Each band's fill is 1 minus its RPM times fillValue. The three bands start at the
            // window start, the window midpoint and the target.
            blue.fillAmount = 1f - (RPM - space[currentTier, gear]) * fillValue;
            green.fillAmount = 1f - (RPM - space[currentTier, gear] / 2) * fillValue;
            red.fillAmount = 1f - (RPM) * fillValue;
        }
        else
        {
            // A target of 0 puts only the red band at maxRPM, and maxRPM is then also passed on
            // for coloring.
            RPM = maxRPM;
            red.fillAmount = 1f - (RPM) * fillValue;
            green.fillAmount = 0f;
            blue.fillAmount = 0f;
        }

        ChangeTexture();

        ColorSpeedText(gear, RPM);
    }

    void ChangeTexture()
    {
        // Before RaceStart the background sprite is never swapped.
        if (!raceStart)
        {
            return;
        }
        if (change)
        {
            if (good)
            {
                if (black.sprite != blueBg)
                {
                    black.sprite = blueBg;
                }
            }
            else
            {
                if (black.sprite != greenBg)
                {
                    black.sprite = greenBg;
                    if (!Singleton<LevelManager>.Instance.GetDramaticStart())
                    {
                    }
                }
            }
        }
        else
        {
            if (black.sprite != blackBg)
            {
                black.sprite = blackBg;
            }
        }
    }

    public void SetNumberOfGear(int value)
    {
        // A value of 2 shows "2nd".
        gearNumberText.text = value.ToString() + gearSufix[value];
    }

    internal void StopRunning()
    {
        // After this, SetNeedle, SetSpeed and SetOptimumRPM return at once.
        finishWasReached = true;
    }

    public void RaceStart()
    {
        raceStart = true;
        if (GameStatus.Settings.metric == Metrics.Imperial)
        {
            speedMetricText.text = "MPH";
        }
        else
        {
            speedMetricText.text = "KMH";
        }
    }
}
