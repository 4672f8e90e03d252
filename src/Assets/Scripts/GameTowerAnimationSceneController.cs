using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameTowerAnimationSceneController : MonoBehaviour
{
    [Header("General")]
    [SerializeField]
    private Animator corneliusAnimator = null;
    [SerializeField]
    private TowerAnimationEvents towerAnimationEvents = null;
    [SerializeField]
    private Transform camerasParent = null;
    [SerializeField]
    private Transform flamesParent = null;
    [Header("Buttons mode camera zoom")]
    [SerializeField]
    private Vector3 cameraPositionIncrement = Vector3.zero;
    [SerializeField]
    private float cameraOrtographicSize = 0f;
    [SerializeField]
    private float referenceOrtographicSize = 0;
    private ParticleSystem[] flames;
    private List<KeyCode> skipKeys;

    IEnumerator Start()
    {
        // Starts loading the play screen in the background; LoadNextScene completes it.
        SceneLoader.StartLoadSceneAsync(SceneId.Game_PlaySongScreen);
        skipKeys = VisualSequenceManager.VisualSequence.GetDefaultForwardKeys();
        skipKeys.AddRange(VisualSequenceManager.VisualSequence.GetDefaultForcedEndKeys());
        // Evaluates the first animation frame and then holds that pose for five frames. No
        // animation events fire before the handlers below are attached.
        corneliusAnimator.Update(0f);
        corneliusAnimator.enabled = false;
        for (int i = 0; i < 5; ++i)
        {
            yield return null;
        }
        corneliusAnimator.enabled = true;
        flames = flamesParent.GetComponentsInChildren<ParticleSystem>();

        towerAnimationEvents.OnInitiateTowerApproach += OnInitiateTowerApproach;
        towerAnimationEvents.OnStartedBreathingFire += OnStartedBreathingFire;
        towerAnimationEvents.OnInitiateCameraMovement += OnInitiateCameraMovement;
    }
    void Update()
    {
        for (int i = 0; i < skipKeys.Count; ++i)
        {
            if (Input.GetKeyDown(skipKeys[i]))
            {
                LoadNextScene();
            }
        }
    }

    void OnInitiateTowerApproach()
    {
        // Draws Cornelius in front of sprites with a lower order in the same sorting layer.
        corneliusAnimator.GetComponent<SpriteRenderer>().sortingOrder = 15;
    }
    void OnStartedBreathingFire()
    {
        StartCoroutine(PlayFireAnimation(2f));
    }
    void OnInitiateCameraMovement()
    {
        StartCoroutine(RunAnimationEvents());
    }

    /// <summary>
    /// The camera move lasts 3 s and fire stops at 2 s. Without buttons input the scene loads at
    /// 4.25 s. In buttons mode the 2 s zoom starts at 3 s and ends at 5 s, and the scene loads at
    /// 5.25 s.
    /// </summary>
    private IEnumerator RunAnimationEvents()
    {
        camerasParent.DOLocalMoveY(0f, 3f, false).SetEase(Ease.InOutQuad);
        yield return new WaitForSeconds(2f);
        corneliusAnimator.Play("Stop Fire");
        StartCoroutine(StopFireAnimation(2f));
        yield return new WaitForSeconds(1f);
        if (UserProfile.Active.GameInputType == GameInputType.Buttons)
        {
            PlayCameraZoomAnimation(2f);
            yield return new WaitForSeconds(1f);
        }
        yield return new WaitForSeconds(1f);
        yield return new WaitForSeconds(0.25f);
        LoadNextScene();
    }
    private IEnumerator PlayFireAnimation(float duration)
    {
        // Staggers the starts across the total duration, for example 2 s over 4 flames gives 0.5 s
        // apart. With no flames the loop does not run.
        float durationForEach = duration / flames.Length;
        for (int i = 0; i < flames.Length; ++i)
        {
            flames[i].Play();
            yield return new WaitForSeconds(durationForEach);
        }
    }
    private IEnumerator StopFireAnimation(float duration)
    {
        float durationForEach = duration / flames.Length;
        for (int i = 0; i < flames.Length; ++i)
        {
            flames[i].SetEmissionState(false);
            yield return new WaitForSeconds(durationForEach);
        }
    }
    private void PlayCameraZoomAnimation(float duration)
    {
        Camera[] cameras = camerasParent.GetComponentsInChildren<Camera>();
        foreach (Camera cam in cameras)
        {
            cam.transform.DOMove(cameraPositionIncrement, duration).SetRelative().SetEase(Ease.InOutQuad);
            // Scales each camera's size proportionally. For example, current 10, reference 5 and
            // target 4 give 8.
            cam.DOOrthoSize(cam.orthographicSize / referenceOrtographicSize * cameraOrtographicSize, duration).SetEase(Ease.InOutQuad);
        }
    }
    private void LoadNextScene()
    {
        SceneLoader.CompleteLoadSceneAsync(true, 0.15f, 0.4f);
    }
}
