/*
 * Plays the game-completed scene as two steps on a real-time clock. Forward input after 4 seconds
 * opens the book and plays the certificate sounds. Forward input 2 seconds after that fades the
 * screen and audio and loads the credits. Escape returns to song select unless the game was just
 * completed. Texts are filled in from localized strings when the scene starts.
 */
using Classplash;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameCompletedSceneController : MonoBehaviour
{
    [SerializeField] private Animator SceneAnimator;
    [SerializeField] private Image FaderImage;

    [SerializeField] private AudioClip OpeningBookSound;
    [SerializeField] private AudioClip OpeningBookThemeSound;
    [SerializeField] private AudioClip CertificateSound;
    [SerializeField] private AudioClip CertificateThemeSound;

    [SerializeField] private TextMeshPro bookText = null;
    [SerializeField] private TextMeshProUGUI certificateCongratulationsText = null;
    [SerializeField] private TextMeshProUGUI certificateGameFinishedText = null;

    /// <summary>
    /// Set in Start and reset on each step, so the 4 s and 2 s thresholds are measured from the
    /// last step; unscaled real time is used, so the thresholds do not depend on Time.timeScale.
    /// </summary>
    private float startTime;
    private bool hasPlayedBookAnimation = false;

    void Start()
    {
        startTime = Time.realtimeSinceStartup;
        setLanguage();

        GetComponent<AudioSource>().PlayOneShot(OpeningBookSound);
        GetComponent<AudioSource>().PlayOneShot(OpeningBookThemeSound);
    }

    void Update()
    {
        // After a full game completion Escape does nothing, so the player has to go forward
        // through the credits.
        if (Input.GetKeyDown(KeyCode.Escape) && !Overlord.CompletedGame)
        {
            SceneLoader.LoadScene(SceneId.SongSelect, false, 0.15f, 0.4f);
        }

        if (HasPressedForwardInput())
        {
            // A coroutine starts for every forward press, and skipRoutine decides from the
            // timestamps whether the press does anything.
            this.StartCoroutine(skipRoutine());
        }
    }

    bool HasPressedForwardInput()
    {
        // Any touch that began this frame counts, before the keyboard and mouse checks.
        for (int i = 0; i < Input.touchCount; i++)
        {
            if (Input.GetTouch(i).phase == TouchPhase.Began)
            {
                return true;
            }
        }
        // Returns early when no key or button went down this frame, so the list of specific keys
        // is not checked.
        if (!Input.anyKeyDown)
        {
            return false;
        }
        return (Input.GetKeyDown(KeyCode.Space) ||
                Input.GetKeyDown(KeyCode.Return) ||
                Input.GetKeyDown(KeyCode.KeypadEnter) ||
                Input.GetKeyDown(KeyCode.Mouse0) ||
                Input.GetKeyDown(KeyCode.Mouse1) ||
                Input.GetKeyDown(KeyCode.RightArrow));
    }

    IEnumerator skipRoutine()
    {
        var currentTime = Time.realtimeSinceStartup;

        // For example, a press at 3 s does nothing, a press at 5 s opens the book, and the next
        // press must come after 7 s to leave.
        if (!hasPlayedBookAnimation && currentTime - startTime > 4f)
        {
            //Open
            SceneAnimator.SetTrigger("OnClick");
            // Restarts the clock from the opening, which the 2-second leave check relies on.
            startTime = currentTime;
            hasPlayedBookAnimation = true;

            yield return new WaitForSeconds(0.3f);

            //Play certificate sound
            GetComponent<AudioSource>().PlayOneShot(CertificateSound);

            yield return new WaitForSeconds(0.6f);
            GetComponent<AudioSource>().PlayOneShot(CertificateThemeSound);
        }
        else if (hasPlayedBookAnimation && currentTime - startTime > 2f)
        {
            startTime = float.PositiveInfinity; // leaving: later presses start nothing
            // The fader tween and the volume loop run at the same time.
            FaderImage.DOFade(1f, 0.8f);
            // Lowers the volume by elapsed frame time, about 1 unit per second, so a volume of 1
            // takes roughly one second to fade before the scene changes.
            while (GetComponent<AudioSource>().volume > 0f)
            {
                yield return null;
                GetComponent<AudioSource>().volume -= Time.deltaTime;
            }
            if (Overlord.CompletedGame)
            {
                Overlord.CompletedGame = false;
            }
            SceneLoader.LoadScene(SceneId.Credits, false, 0.15f, 0.4f);
        }
    }


    protected void setLanguage()
    {
        var book = Language.Get("flute-master/game-completed/picture-text");
        var book2 = Language.Get("flute-master/game-completed/picture-text2");
        // Joins the two book paragraphs with a blank line between them.
        this.bookText.text = book + "\n\n" + book2;

        var name = UserProfile.Active.Name;
        if (name == UserProfile.HackzUserName)
        {
            name = "Melodyworks";
        }

        var certificateCongratulations = Language.Get("flute-master/game-completed/congratulations-text");
        // The localized format string receives the player name on a new line, wrapped in a color
        // tag.
        this.certificateCongratulationsText.text = string.Format(certificateCongratulations, "\n<color=#A21F14>" + name + "</color>");

        certificateCongratulations = Language.Get("flute-master/game-completed/certificate-text");
        this.certificateGameFinishedText.text = string.Format(certificateCongratulations, "\n" + Language.Get("app-name"));
    }
}
