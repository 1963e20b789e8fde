/*
 * Runs the race end screen. Awake hides the canvas. FinishReached then shows it, writes WIN or
 * LOST, and tints every flag under the left and right holders with the win or lose color.
 */
using UnityEngine;
using UnityEngine.UI;

public class FinishProperties : MonoBehaviour {

    [SerializeField] public GameObject finishCanvas;
    [SerializeField] public GameObject finishCamera;
    [SerializeField] public TextMesh winLostText;
    [SerializeField] public Transform leftFlagHolder;
    [SerializeField] public Transform rightFlagHolder;
    [SerializeField] public Color winColor;
    [SerializeField] public Color lostColor;

    void Awake()
    {
        // Hidden from the start, so the screen only appears once FinishReached runs.
        finishCanvas.SetActive(false);
    }

    public void FinishReached(bool win)
    {
        finishCanvas.SetActive(true);
        ChangeFlagColors(win);

        if (win)
        {
            winLostText.text = "WIN";
        }
        else
        {
            winLostText.text = "LOST";
        }
    }

    private void ChangeFlagColors(bool win)
    {
        // Each child of a flag holder must carry an Image. A child without one makes the color
        // assignment throw, so the remaining flags are not tinted.
        for(int i = 0; i < leftFlagHolder.childCount; i++)
        {
            Image flag = leftFlagHolder.GetChild(i).GetComponent<Image>();
            if (win)
            {
                flag.color = winColor;
            }
            else
            {
                flag.color = lostColor;
            }
        }

        for (int i = 0; i < rightFlagHolder.childCount; i++)
        {
            Image flag = rightFlagHolder.GetChild(i).GetComponent<Image>();
            if (win)
            {
                flag.color = winColor;
            }
            else
            {
                flag.color = lostColor;
            }
                
        }
    }
}
