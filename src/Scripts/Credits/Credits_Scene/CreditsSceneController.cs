/*
 * Plays the credits intro as one timed tween sequence and then returns to the main menu. It starts
 * opaque, fades in while the scenery slides into place, drifts and shrinks the swarm, starts the
 * balloon, scrolls the credits up to the music clip's length, then fades out and loads the menu;
 * any key skips there at once.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CreditsSceneController : MonoBehaviour {
	[SerializeField] private Image FaderImage = null;
	[SerializeField] private Transform VampySwarmTransform = null;
	[SerializeField] private Transform BalloonVampyParentTransform = null;
	[SerializeField] private Animator BalloonVampyAnimator = null;
	[SerializeField] private Transform TowerTransform = null;
	[SerializeField] private Transform LeftCloudTransform = null;
	[SerializeField] private Transform RightCloudTransform = null;
	[SerializeField] private Transform SkyTransform = null;
	[SerializeField] private AudioSource musicAudioSource = null;
	
	[SerializeField] private CreditsGenerator CreditsGenerator = null;

	private System.Collections.IEnumerator Start(){
		
		CreditsGenerator.Setup();
		FaderImage.SetAlpha(1f);
		// After one frame, Update(0f) evaluates the balloon animator at time zero so it shows its
		// first pose before it is enabled at 4.5 s.
		yield return null;
		BalloonVampyAnimator.Update(0f);
		DOTween.Sequence()
		.Join(FaderImage.DOFade(0f, 1f))
		.Join(LeftCloudTransform.DOLocalMoveY(100f, 3f).From().SetEase(Ease.OutQuad))
		.Join(RightCloudTransform.DOLocalMoveY(180f, 3f).From().SetEase(Ease.OutQuad))
		.Join(SkyTransform.DOLocalMoveY(50f, 3f).From().SetEase(Ease.OutQuad))
		.Join(TowerTransform.DOLocalMoveY(-600f, 3f).From().SetEase(Ease.OutQuad))
		.Insert(1f, VampySwarmTransform.DOLocalMove(new Vector3(60f, 14f, 0f), 7.5f).SetRelative().SetEase(Ease.Linear))
		.Insert(1f, VampySwarmTransform.DOScale(new Vector3(0.5f, 0.5f, 1f), 7.5f).SetEase(Ease.Linear))
		.InsertCallback(4.5f, () => BalloonVampyAnimator.enabled = true)
		.Insert(10f, CreditsGenerator.MoveText(musicAudioSource.clip.length - 10f))
		.Append(FaderImage.DOFade(1f, 1f))
		.AppendCallback(() => LoadNextScene());
	}

	private void Update(){
		if(Input.anyKeyDown){
			LoadNextScene();
		}
	}
	
	public void LoadNextScene() => SceneLoader.LoadScene(SceneId.MainMenu, fadeOutDuration: 0.15f, fadeInDuration: 0.4f);
}
