/*
 * Shows song progress as a moving marker, a fill bar and a minutes:seconds countdown, all updated
 * from the GameController's time event. Pressing the bar seeks to the pressed fraction of its
 * width. The frame and skip buttons are made non-interactable between a pause and an unpause
 * event. Listeners are added in Awake and removed in OnDestroy.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameProgressBar : MonoBehaviour
{
    [SerializeField]
    private GameController GamePlayer;
    [SerializeField]
    private TextMeshProUGUI timeLeftText;
    [SerializeField]
    private RectTransform ProgressBar;
    [SerializeField]
    private Image ProgressBarFill;
    [SerializeField]
    private RectTransform Limits;
    [SerializeField]
    private Camera Camera;

    [SerializeField] private Button Frame;
    [SerializeField] private Button Backward;
    [SerializeField] private Button Forward;

    private float progressBarEndX;

    private void Awake()
    {
        GamePlayer.OnTimeUpdate += updateProgress;
        Events.AddListener<GamePauseEvent>(onPause);
        Events.AddListener<GameUnPauseEvent>(onUnPause);
    }

    private void OnDestroy()
    {
        GamePlayer.OnTimeUpdate -= updateProgress;
        Events.RemoveListener<GamePauseEvent>(onPause);
        Events.RemoveListener<GameUnPauseEvent>(onUnPause);
    }

    private void Start()
    {
        // Bar width in local units; both the marker x and press positions are measured against it.
        progressBarEndX = Limits.rect.width;
    }

    private void onPause(GamePauseEvent ev)
    {
        Frame.interactable = false;
        Backward.interactable = false;
        Forward.interactable = false;
    }

    private void onUnPause(GameUnPauseEvent ev)
    {
        Frame.interactable = true;
        Backward.interactable = true;
        Forward.interactable = true;
    }

    private void updateProgress(float time, float totalTime)
    {
        // Clamps time into 0..totalTime so the marker and countdown stay within the bar.
        if (time < 0)
        {
            time = 0;
        }
        if (time > totalTime)
        {
            time = totalTime;
        }
        // Fraction played, from 0 to 1 after clamping.
        var progress = time / totalTime;

        // update progress bar
        var anchoredPos = ProgressBar.anchoredPosition;
        anchoredPos.x = progress * progressBarEndX;
        ProgressBar.anchoredPosition = anchoredPos;
        // The fill runs 0.07 ahead of progress, so halfway gives 0.57.
        ProgressBarFill.fillAmount = 0.07f + progress;

        // update time left
        var secondsLeft = Mathf.Ceil(totalTime - time);
        // Remaining time is rounded up first; 125.3 s total with 10 s played leaves 115.3, shown
        // as 01:56.
        var minutes = (int)(secondsLeft / 60);
        var seconds = (int)(secondsLeft - minutes * 60);
        timeLeftText.text = $"{minutes:00}:{seconds:00}";
    }

    /// <summary>
    /// Converts the pointer to world space, then into Limits' local space; its x divided by the bar
    /// width is the fraction to restart at.
    /// </summary>
    public void OnProgressBarPress()
    {
        // get touch position
        var localTouchPosition = Camera.ScreenToWorldPoint(Input.mousePosition);

        // get percentage
        GameController.RestartSongAtNormalizedTime(Limits.InverseTransformPoint(localTouchPosition).x / progressBarEndX);
    }

    public void OnForwardButtonClick()
    {
        GameController.GoForwardInSong();
    }

    public void OnBackwardButtonClick()
    {
        GameController.GoBackwardInSong();
    }

    public void OnFinishSongButtonClick()
    {
        GameController.FinishSong();
    }
}
