/*
 * Drives the end-of-song results panel for three outcomes: winner, loser and training.
 * SetScreenType is the entry point. It stores the outcome, song and score, sets the background and
 * sound, starts the score count-up coroutine, loads the hints and heading, applies per-outcome
 * colors and buttons, enables input and raises a pause event. Hints rotate through setTipText and
 * a timed coroutine that calls it again, and both share hints, tipIndex and tipScaleTween. The
 * retry and next handlers leave the screen by restarting the song or by loading credits or song
 * select, sometimes after a skip-level confirmation dialog.
 */
using System.Collections;
using System.Collections.Generic;

using DG.Tweening;

using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SongEndScreenController : MonoBehaviour {

    [SerializeField] Image BackgroundTexture;

    [SerializeField] AudioSource SoundSource;
    [SerializeField] AudioSource LoopedSoundSource;

    [SerializeField] TextMeshProUGUI SongTitleLabel;
    [SerializeField] TextMeshProUGUI TextLabel;
    [SerializeField] TextMeshProUGUI ScoreLabel;
    [SerializeField] TextMeshProUGUI PercentageLabel;
    [SerializeField] TextMeshProUGUI HitCountLabel;
    [SerializeField] Image MedalTexture;
    [SerializeField] Image HitCountTexture;
    [SerializeField] Sprite DefaultMedalTexture;

    [SerializeField] Canvas canvas;

    [SerializeField] GameObject TipsParent;
    [SerializeField] TextMeshProUGUI TipsLabel;

    [SerializeField] Button RetryButton;

    [SerializeField] Button nextButtonNormal;
    [SerializeField] Button nextButtonMain;
    [SerializeField] Button nextButtonDLC;

    /// <summary>
    /// Seconds of count-up animation per 1000 points of the final score, so higher scores count up
    /// for longer.
    /// </summary>
    [SerializeField] float TimePer1000Points;

    /// <summary>
    /// Maps normalized animation time (0 to 1) to the fraction of the final score shown at that
    /// moment.
    /// </summary>
    [SerializeField] AnimationCurve ScoreAnimationCurve;

    [SerializeField] InputContextComponent inputContext;

    /// <summary>
    /// Seconds each rotating hint stays visible before timedSetNextTip shows the next one.
    /// </summary>
    private const float nextTipDelta = 10f;

    /// <summary>
    /// Hint texts for the current screen; in winner and loser mode setTipText cycles through them
    /// by tipIndex.
    /// </summary>
    private List<string> hints;
    private int tipIndex;

    private EndgameScreenType type;
    private SongInfo songInfo;
    private SongScore score;

    private Tweener tipScaleTween;

    /// <summary>
    /// Fields are stored first because applyLanguage, the type-specific methods and the button
    /// handlers all read type, songInfo and score. The time argument is not used here.
    /// </summary>
    public void SetScreenType(EndgameScreenType type, SongInfo songInfo, SongScore score, float time) {
        gameObject.SetActive(true);
        this.type = type;
        this.songInfo = songInfo;
        this.score = score;

        // applyScoreValues runs before applyLanguage. The count-up coroutine runs synchronously up
        // to its first yield, so its StopCoroutine call happens before applyLanguage starts the
        // hint timer.
        applyTextureAndSound(type);
        applyScoreValues();
        applyLanguage(type);

        if(type == EndgameScreenType.Training) {
            applyTrainingSpecifics();
        } else if(type == EndgameScreenType.Winner) {
            applyWinnerSpecifics();
        } else if(type == EndgameScreenType.Loser) {
            applyLoserSpecifics();
        }

        inputContext.Enable();

        SongTitleLabel.text = songInfo.GetTranslatedName();

        // After the whole game is finished, retrying is hidden, and gotoNextScene leads to the
        // credits.
        if(Overlord.CompletedGame) {
            RetryButton.gameObject.SetActive(false);
        }

        Events.Raise(new GamePauseEvent());
    }

    #region Texture and sound

    private void applyTextureAndSound(EndgameScreenType type) {
        string textureName, soundName;

        if(type == EndgameScreenType.Winner) {
            textureName = "Winner";
            soundName = "FX Victory";
        } else if(type == EndgameScreenType.Loser) {
            textureName = "Loser";
            soundName = "FX Game Over";
        } else {
            textureName = "Training";
            soundName = "FX Training Mode";
        }

        BackgroundTexture.sprite = Resources.Load<Sprite>("Textures/" + "Song End Screen" + '/' + textureName);
        SoundSource.clip = (AudioClip)Resources.Load("Sounds/" + "Song End Screen" + '/' + soundName);

        SoundSource.Play();
    }

    #endregion

    #region Score / Animation

    private void applyScoreValues() {
        // Started by name so the coroutine is addressed by its string name, like the name-based
        // StopCoroutine calls elsewhere in this class.
        StartCoroutine("scoreIncreaseAnimation");
        HitCountLabel.text = string.Format("{0} / {1}", score.NotesHit, score.MaxNotesHit);
    }

    private IEnumerator scoreIncreaseAnimation() {
        // Stops any hint timer that is running at this point. The timer applyLanguage starts
        // afterwards is not affected.
        StopCoroutine("timedSetNextTip");

        float score = this.score.Score;
        float maxScore = this.score.MaxScore;
        float time = 0;

        // Medal thresholds as score fractions, checked in ascending order and removed once
        // reached, so each medal triggers only once.
        Queue<float> limits = new Queue<float>();
        limits.Enqueue(0.7f);
        limits.Enqueue(0.8f);
        limits.Enqueue(0.9f);

        // Label colors paired one-to-one with the thresholds above; both queues are dequeued
        // together.
        Queue<Color32> colors = new Queue<Color32>();
        colors.Enqueue(new Color32(186, 112, 93, 255));
        colors.Enqueue(new Color32(131, 131, 131, 255));
        colors.Enqueue(new Color32(208, 128, 28, 255));

        MedalTexture.sprite = DefaultMedalTexture;

        // For example, TimePer1000Points 0.5 and a score of 6000 give a 3 second count-up.
        float duration = TimePer1000Points * score / 1000;

        // The looping counting sound only plays when there is something to count.
        if(score > 0) {
            LoopedSoundSource.Play();
        }

        while(true) {
            // Score Label
            var scorePoints = ScoreAnimationCurve.Evaluate(time) * score;
            // With a curve value of 0.5 and a final score of 6000, the label shows 3000.
            ScoreLabel.text = System.String.Format("{0:0}", System.Math.Round(scorePoints, 0));

            // Percentage Label
            var scorePercentage = (float)(System.Math.Round(scorePoints / maxScore, 3));
            // The fraction is rounded to three decimals before scaling. For example, 8534 of 10000
            // gives 0.853, which displays as 85.3%.
            PercentageLabel.text = System.String.Format("{0:0.#}%", 100 * scorePercentage);

            // Medal sprite
            if(limits.Count > 0 && scorePercentage >= limits.Peek()) {
                // At most one threshold is consumed per loop pass, because only the head of the
                // queue is checked.
                MedalTexture.sprite = ScoreMedalObject.GetMedalForPercentage(scorePercentage);

                // The threshold value (0.7, 0.8 or 0.9) is passed, not the live percentage, so it
                // picks Medal 1, 2 or 3 respectively.
                playMedalSound(limits.Peek());

                PercentageLabel.color = colors.Peek();

                scaleTransform(MedalTexture.transform, Vector3.zero, Vector3.one, 0.3f, Ease.Linear);
                scaleTransform(PercentageLabel.transform, Vector3.zero, Vector3.one, 0.3f, Ease.Linear);

                limits.Dequeue();
                colors.Dequeue();
            }

            if(time >= 1) {
                break;
            }

            yield return null;

            // Time advances as the fraction of duration elapsed this frame and is clamped so the
            // final pass evaluates the curve at exactly 1.
            time += Time.deltaTime / duration;
            time = Mathf.Min(time, 1); // Make sure it doesn't go over 1
        }

        // The end sound and the stop match the start condition above, so they only run if the loop
        // sound was started.
        if(score > 0) {
            AudioSource.PlayClipAtPoint(Resources.Load<AudioClip>("Sounds/Song End Screen/Counting FX END"), Vector3.zero, 0.2f);
            LoopedSoundSource.Stop();
        }
    }


    /// <summary>
    /// Below 0.7 no sound is played; 0.7 up to 0.8 picks Medal 1, 0.8 up to 0.9 picks Medal 2, and
    /// 0.9 or more picks Medal 3.
    /// </summary>
    private void playMedalSound(float scorePercentage) {
        if(scorePercentage < 0.7f) {
            return;
        }

        string soundName;

        if(scorePercentage < 0.8f) {
            soundName = "Medal 1 FX";
        } else if(scorePercentage < 0.9f) {
            soundName = "Medal 2 FX";
        } else {
            soundName = "Medal 3 FX";
        }

        AudioSource.PlayClipAtPoint(Resources.Load<AudioClip>("Sounds/Song End Screen/" + soundName), Vector3.zero);
    }

    #endregion

    #region Type specific

    private void applyTrainingSpecifics() {
        // In training the tip area is not clickable, and OnTipClick also ignores training, so the
        // single hint stays fixed.
        TipsParent.GetComponent<Button>().interactable = false;
        TipsParent.GetComponentInChildren<TextColorChangeOnInteract>().enabled = false;

        applyColor(new Color32(30, 30, 30, 255));

        nextButtonNormal.gameObject.SetActive(false);
        // Exactly one of the two next buttons is shown, chosen by whether Overlord.PackInfo is
        // set.
        nextButtonDLC.gameObject.SetActive(Overlord.PackInfo != null);
        nextButtonMain.gameObject.SetActive(Overlord.PackInfo == null);
    }

    private void applyWinnerSpecifics() {
        TipsParent.GetComponent<Button>().interactable = true;
        TipsParent.GetComponentInChildren<TextColorChangeOnInteract>().enabled = true;

        applyColor(new Color32(30, 30, 30, 255));

        nextButtonNormal.gameObject.SetActive(true);
        nextButtonDLC.gameObject.SetActive(false);
        nextButtonMain.gameObject.SetActive(false);

        // Only wins count toward the rating prompt; the rate menu is created as a child of this
        // screen.
        Rating.IncrementRateCounter();
        if(Rating.IsTimeForRating()) {
            Instantiate(Resources.Load<RateMenu>("Prefabs/Rate Menu"), transform, false);
        }
    }

    private void applyLoserSpecifics() {
        TipsParent.GetComponent<Button>().interactable = true;
        TipsParent.GetComponentInChildren<TextColorChangeOnInteract>().enabled = true;

        applyColor(new Color32(30, 30, 30, 255));

        nextButtonNormal.gameObject.SetActive(false);
        nextButtonDLC.gameObject.SetActive(Overlord.PackInfo != null);
        nextButtonMain.gameObject.SetActive(Overlord.PackInfo == null);
    }

    private void applyColor(Color32 color) {
        TextLabel.color = color;
        ScoreLabel.color = color;
        PercentageLabel.color = color;
        HitCountLabel.color = color;
        HitCountTexture.color = color;
    }

    #endregion

    #region Language 

    private void applyLanguage(EndgameScreenType type) {
        if(type == EndgameScreenType.Training) {
            // Mobile devices and button input get the mobile variant of the training hints.
            if(Application.isMobilePlatform || UserProfile.Active.GameInputType == GameInputType.Buttons) {
                hints = Language.GetList("endgame-screen/training-hints/hint-mobile");
            } else {
                hints = Language.GetList("endgame-screen/training-hints/hint");
            }

            // Training shows only the first hint and starts no rotation timer.
            TipsLabel.text = hints[0];

        } else if(type == EndgameScreenType.Winner || type == EndgameScreenType.Loser) {
            // Hint order depends on input type: recorder players get recorder hints, then the
            // click hint, then the general game hints. The list is shuffled afterwards, so this
            // order only decides which hints are included.
            hints = new List<string>();

            if(UserProfile.Active.GameInputType == GameInputType.Recorder) {
                hints.AddRange(Language.GetList("flute-master/hints/hint"));
                hints.Add(Language.Get("flute-master/hints/hint-click"));
                hints.AddRange(Language.GetList("endgame-screen/game-hints/hint"));
            } else {
                hints.Add(Language.Get("flute-master/hints/hint-click"));
                hints.AddRange(Language.GetList("endgame-screen/game-hints/hint-no-recorder"));
            }

            hints.Shuffle();

            // Rotation restarts from the first shuffled hint each time the screen is shown.
            tipIndex = 0;
            setTipText();
        }

        if(type == EndgameScreenType.Winner) {
            TextLabel.text = Language.Get("endgame-screen/won");
        } else if(type == EndgameScreenType.Loser) {
            TextLabel.text = Language.Get("endgame-screen/lost");
        } else {
            TextLabel.text = Language.Get("endgame-screen/training");
        }
    }

    #endregion

    #region Input

    public void OnRetryButtonClick() {
        // Input is disabled and the screen hidden before restarting, and the unpause event pairs
        // with the pause raised in SetScreenType.
        inputContext.Disable();

        gameObject.SetActive(false);
        GameController.RestartSong();

        Events.Raise(new GameUnPauseEvent());
    }

    public void OnNextButtonClick() {
        if(type == EndgameScreenType.Winner) {
            // When checkSkipLevel returns true, the dialog's callbacks handle navigation, so
            // gotoNextScene must not also run here.
            if(!checkSkipLevel(songInfo, score)) {
                gotoNextScene();
            }

        } else {
            gotoNextScene();
        }
    }

    /// <summary>
    /// Offers a level skip only for recorder players on level 1 or 2 whose saved progress equals
    /// this song's level and whose score fraction is strictly above 0.9. Any failed check returns
    /// false so the caller navigates immediately.
    /// </summary>
    private bool checkSkipLevel(SongInfo songInfo, SongScore score) {
        if(UserProfile.Active.GameInputType != GameInputType.Recorder) {
            return false;
        }

        if(songInfo.level != 1 && songInfo.level != 2) {
            return false;
        }

        if(UserProfile.Active.SongLevelProgress != songInfo.level) {
            return false;
        }

        if(score.Score / score.MaxScore <= 0.9f) {
            return false;
        }

        // Both choices end in gotoNextScene; only the confirm path calls Progress.SkipLevelAndSave
        // first.
        ConfirmationDialog.Create(
            string.Format(Language.Get("skip-level-question"), songInfo.level, songInfo.level + 1),
            () => {
                Progress.SkipLevelAndSave();
                gotoNextScene();
                 },
            () => {
                gotoNextScene();
            }
        );

        return true;
    }

    private void gotoNextScene() {
        if(Overlord.CompletedGame) {
            SceneLoader.LoadScene(SceneId.Credits);
        } else {
            SceneLoader.LoadScene(SceneId.SongSelect);
        }
    }

    public void OnTipClick() {
        if(type != EndgameScreenType.Training) {
            // Clicking advances immediately, and the pending timer is stopped first so that only
            // one timer stays active after setTipText starts a new one.
            StopCoroutine("timedSetNextTip");
            setTipText();
        }
    }

    /// <summary>
    /// Shows the hint at tipIndex, then advances the index with wrap-around. With three hints it
    /// shows 0, 1, 2, 0 and so on. It also restarts the scale-in tween and the rotation timer.
    /// </summary>
    private void setTipText() {
        TipsLabel.text = hints[tipIndex];

        if(tipScaleTween != null) {
            // Kills the previous scale tween so two tweens do not drive the label scale at once.
            tipScaleTween.Kill();
        }

        tipScaleTween = scaleTransform(TipsLabel.transform, Vector3.zero, Vector3.one, 0.5f, Ease.OutQuad);

        tipIndex = (tipIndex + 1) % hints.Count;
        StartCoroutine("timedSetNextTip");
    }

    /// <summary>
    /// Waits nextTipDelta seconds, then calls setTipText, which starts this coroutine again,
    /// forming the rotation loop.
    /// </summary>
    private IEnumerator timedSetNextTip() {
        yield return new WaitForSeconds(nextTipDelta);
        setTipText();
    }

    #endregion

    /// <summary>
    /// Sets the starting scale immediately so the tween always animates from the given value, not
    /// from the current scale.
    /// </summary>
    private Tweener scaleTransform(Transform t, Vector3 from, Vector3 to, float duration, Ease ease) {
        t.localScale = from;
        return t.DOScale(to, duration).SetEase(ease);
    }
}
