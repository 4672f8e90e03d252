/*
 * Shows a rating prompt in up to two steps. It slides in with a character, asks whether the user
 * likes the app, then asks about the store on yes or about contact on no. The three public click
 * handlers forward to actions that each setup method replaces, so the same buttons mean different
 * things at each step. The menu destroys itself after sliding out, and also whenever it is
 * disabled.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RateMenu : MonoBehaviour
{
    public TextMeshProUGUI Text = null;
    public Button ButtonYes = null;
    public Button ButtonNo = null;
    public Button ButtonAskLater = null;
    public Image Albert = null;

    /// <summary>
    /// Each setup method reassigns these. They stay null until Start has run setupLikeQuestion.
    /// </summary>
    private System.Action onYesClick = null;
    private System.Action onNoClick = null;
    private System.Action onAskLaterClick = null;

    private TextMeshProUGUI textButtonRate = null;
    private TextMeshProUGUI textButtonCancel = null;
    private TextMeshProUGUI textButtonAskLater = null;

    private void Start()
    {
        textButtonRate = ButtonYes.GetComponentInChildren<TextMeshProUGUI>();
        textButtonCancel = ButtonNo.GetComponentInChildren<TextMeshProUGUI>();
        textButtonAskLater = ButtonAskLater.GetComponentInChildren<TextMeshProUGUI>();
        Albert.enabled = false;

        // From() animates from the given value to the current one. The panel slides in from local
        // x = 0. After that the character is shown and, joined to the callback, slides in from x =
        // -341 and rotates from zero to its set values.
        DOTween.Sequence()
               .Append(transform.DOLocalMoveX(0, duration: 0.75f).From())
               .AppendCallback(() => Albert.enabled = true)
               .Join(Albert.transform.DOLocalMoveX(-341, duration: 0.75f).From())
               .Join(Albert.transform.DORotate(new Vector3(0, 0, 0), duration: 0.75f).From());

        setupLikeQuestion();
    }

    private void OnDisable()
    {
        // Disabling the menu destroys it, so the prompt never outlives being hidden.
        Destroy(gameObject);
    }

    private void setupLikeQuestion()
    {
        // The translated app name fills the placeholder in the translated question.
        Text.text = string.Format(Language.Get("rate-question-like"), Language.Get("app-name"));
        textButtonRate.text = Language.Get("rate-question-like-answer-yes");
        textButtonCancel.text = Language.Get("rate-question-like-answer-no");
        textButtonAskLater.text = Language.Get("rate-question-store-answer-ask-later");

        Albert.sprite = Resources.Load<Sprite>("Textures/Expressions/Albert/Albert Expression Wink");

        ButtonAskLater.gameObject.SetActive(true);

        animateTextPop();

        // On the first step, yes resets the counter and moves to the store question. No records
        // "false" and moves to the contact question. Ask later resets the counter and closes the
        // menu.
        onYesClick = () =>
        {
            Rating.ResetRateCounter();
            setupStoreQuestion();
        };
        onNoClick = () =>
        {
            Rating.WriteToGlobalRateFile("false");
            setupContactQuestion();
        };
        onAskLaterClick = () =>
        {
            Rating.ResetRateCounter();

            hideMenu();
        };
    }

    private void setupStoreQuestion()
    {
        Text.text = Language.Get("rate-question-store");
        textButtonRate.text = Language.Get("rate-question-store-answer-yes");
        textButtonCancel.text = Language.Get("rate-question-store-answer-no");
        textButtonAskLater.text = Language.Get("rate-question-store-answer-ask-later");

        Albert.sprite = Resources.Load<Sprite>("Textures/Expressions/Albert/Albert Expression Happy");

        ButtonAskLater.gameObject.SetActive(true);

        animateTextPop();

        // On the store step, yes and no both record the answer before closing, and only yes opens
        // the store page.
        onYesClick = () =>
        {
            Rating.WriteToGlobalRateFile("true");
            Rating.OpenStorePageToRate();
            hideMenu();
        };
        onNoClick = () =>
        {
            Rating.WriteToGlobalRateFile("false");
            hideMenu();
        };
        onAskLaterClick = () =>
        {
            Rating.ResetRateCounter();

            hideMenu();
        };
    }

    private void setupContactQuestion()
    {
        Text.text = Language.Get("rate-question-contact");
        textButtonRate.text = Language.Get("rate-question-contact-answer-yes");
        textButtonCancel.text = Language.Get("rate-question-contact-answer-no");

        Albert.sprite = Resources.Load<Sprite>("Textures/Expressions/Albert/Albert Expression Surprised");

        // The contact step has no ask-later button, and its action below is empty.
        ButtonAskLater.gameObject.SetActive(false);

        animateTextPop();

        onYesClick = () =>
        {
            Rating.OpenEmailForFeedback();
            hideMenu();
        };
        onNoClick = () =>
        {
            hideMenu();
        };
        onAskLaterClick = () =>
        {
        };
    }

    private void animateTextPop()
    {
        // DOComplete finishes any pop still running, so a quick second answer restarts from full
        // scale before From grows the text from zero.
        Text.transform.DOComplete();
        Text.transform.DOScale(Vector3.zero, duration: 0.2f).From();
    }

    private void hideMenu()
    {
        // Slides the menu back to x = 0 and then destroys it. Unity's null check skips the Destroy
        // when the object is already gone, for example after OnDisable.
        gameObject.transform.DOLocalMoveX(0, duration: 0.75f).OnComplete(() =>
        {
            if (gameObject != null)
            {
                Destroy(gameObject);
            }
        });
    }

    public void OnYesClick()
    {
        onYesClick();
    }

    public void OnNoClick()
    {
        onNoClick();
    }

    public void OnAskMeLaterClick()
    {
        onAskLaterClick();
    }
}
