/*
 * Drives the look of one pack cover: title and state text, a vertically filled cover image with a
 * hidden dark copy, a disk shown for Available packs, and price and new labels. SetupCover must
 * run first, since most methods read PackInfo. ShowCoverInformation marks the cover selectable and
 * HideInfoAndDisk clears that. The flag decides whether clearing download progress also slides the
 * disk out again. Download updates reveal the dark copy and move a progress label along the fill.
 */
using System;
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CoverObject : MonoBehaviour
{
	[Header("Public")]
	[SerializeField]
	public Image CoverImage;

	[SerializeField]
	public TextMeshProUGUI CoverNameText;

	[SerializeField]
	public TextMeshProUGUI InformationText;

	//Serialized Private

	[Header("Private Serialized")]
	[SerializeField]
	private Image DiskImage = null;

	[SerializeField]
	private Image CoverImageDark = null;

	[SerializeField]
	private GameObject NewLabel = null;

	[SerializeField]
	private GameObject PriceLabel = null;

	[SerializeField]
	private TextMeshProUGUI downloadProgress = null;

	[SerializeField]
	private TextMeshProUGUI priceLabelText = null;

	[HideInInspector]
	public int Index;

	[HideInInspector]
	public PackInfo PackInfo = null;

	/// <summary>
	/// Awake caches base.transform here. This field hides the inherited property, and the animation
	/// classes read it through co.transform.
	/// </summary>
	[NonSerialized]
	public new Transform transform;

	private bool canSelectCover = false;
	private bool previousStateWasFailed;

	private const float outDiskAnimationDuration = 0.5f;
	private const float inDiskAnimationDuration = 0.2f;

	private Tween outDiskTween;
	private Tween inDiskTween;

	public void Awake()
	{
		transform = base.transform;
		Language.OnLanguageChanged += OnLanguageChanged;
	}

	public void OnDestroy()
	{
		Language.OnLanguageChanged -= OnLanguageChanged;
	}

	public void SetupCover(int i, PackInfo packInfo) {
		// Only the first cover gets fully opaque texts here; the others keep their prefab colors
		// until an animation fades them.
		if (i == 0) {
			var visible = new Color(1f, 1f, 1f, 1f);
			CoverNameText.color = visible;
			InformationText.color = visible;
		}
		Index = i;
		PackInfo = packInfo;

		CoverNameText.text = packInfo.GetTranslatedName();
		Sprite front = MusicDlcManager.GetCoverFront(this.PackInfo.Id);
		CoverImage.sprite = front;
		// A vertical Filled image at amount 1 lets SetDownloadProgress show progress as the filled
		// fraction.
		CoverImage.type = Image.Type.Filled;
		CoverImage.fillMethod = Image.FillMethod.Vertical;
		CoverImage.fillAmount = 1;
		CoverImageDark.sprite = front;
		CoverImageDark.gameObject.SetActive(false);
		priceLabelText.text = packInfo.Price;
		SetLabelsState();

		UpdateInfoText();
	}

	public void ShowCoverInformation() {
		UpdateDisk();
		UpdateInfoText();
		canSelectCover = true;
	}

	private void UpdateInfoText()
	{
		InformationText.text = GetInformationText(PackInfo.GetPackState());
	}

	private static string GetInformationText(PackState state) {
		switch (state) {
		case PackState.Downloading:
			return Language.Get("additional-gallery-pack-state-downloading");
		default:
			return "";
		}
	}

	private void UpdateDisk()
	{
		if (PackInfo.GetPackState() == PackState.Available)
		{
			DiskImage.gameObject.SetActive(true);
			AnimateOutDisk();
		}
		else
		{
			DiskImage.gameObject.SetActive(false);
		}
	}

	public void SetLabelsState()
	{
		// The price label shows only for Available packs with a non-empty price. The new label
		// shows until the pack id is recorded as visited.
		PriceLabel.SetActive(PackInfo.GetPackState() == PackState.Available && !string.IsNullOrEmpty(PackInfo.Price));
		NewLabel.SetActive(!VisitedPacksData.HasVisitedPack(PackInfo.Id));
	}

	public void HideInformationLabels()
	{
		canSelectCover = false;
	}

	public Tween AnimateOutDisk()
	{
		outDiskTween = DiskImage.transform.DOLocalMoveX(120,outDiskAnimationDuration).OnKill(()=> { outDiskTween = null;});
		return outDiskTween;
	}

	public Tween AnimateInDisk()
	{
		inDiskTween = DiskImage.transform.DOLocalMoveX(0, inDiskAnimationDuration).OnKill(()=> { inDiskTween = null;});
		return inDiskTween;
	}

	public void SetDownloadProgress(DownloadProgress packProgress) {
		// After a failure every update is ignored. Only DownloadVisualUpdateFix, through
		// removeDownloadProgress, clears this flag.
		if (previousStateWasFailed) {
			return;
		}
		if (packProgress.State == DownloadState.NotDownloading || packProgress.State == DownloadState.Completed) {
			removeDownloadProgress();
			return;
		}

		float progressPercent = packProgress.Progress;

		if (packProgress.State == DownloadState.Failed)
		{
			downloadProgress.text = Language.Get("additional-gallery-pack-download-failed");
			downloadProgress.color = Color.red;
			previousStateWasFailed = true;
		}
		else if (packProgress.State == DownloadState.Downloading)
		{
			// E.g. 0.456 becomes 46, shown as (46%), then 0.46 for the fill. A failed state keeps
			// the raw value.
			progressPercent = Mathf.Round(progressPercent * 100);
			downloadProgress.text = $"{Language.Get("downloading")} ({progressPercent}%)";
			downloadProgress.color = Color.white;
			progressPercent /= 100;
		}

		// update fill amount
		CoverImage.fillAmount = progressPercent;

		// update download progress position Y
		var progressTransform = downloadProgress.rectTransform;
		float fullHeight = CoverImage.rectTransform.rect.height;
		Vector2 progressPosition = progressTransform.anchoredPosition;
		// The label sits 50 units above the fill edge, but its center stays at least half its
		// height below the top. With height 400 and a 40 label, progress 0.5 gives 250 and 0.9 is
		// capped at 380.
		progressPosition.y = Mathf.Min(fullHeight * progressPercent + 50, fullHeight - progressTransform.rect.height/2);
		progressTransform.anchoredPosition = progressPosition;

		// show dark layer and download progress bar
		if (!CoverImageDark.gameObject.activeSelf)
		{
			CoverImageDark.gameObject.SetActive(true);
		}
		if (!downloadProgress.gameObject.activeSelf)
		{
			downloadProgress.gameObject.SetActive(true);
		}
	}

	public void DownloadVisualUpdateFix() {
		removeDownloadProgress();
	}

	public void HideInfoAndDisk()
	{
		if (canSelectCover)
		{
			if (outDiskTween != null)
			{
				// Killing the slide-out first keeps two tweens from driving X at once; OnKill then
				// nulls the field.
				outDiskTween.Kill();
			}
			AnimateInDisk();
			HideInformationLabels();
		}
	}

	/// <summary>
	/// This coroutine ends once the cover has moved to local x -300 over 3 seconds.
	/// </summary>
	private IEnumerator animateCoverMoveLeft()
	{
		yield return transform.DOLocalMoveX(-300,3).WaitForCompletion();
	}

	private void removeDownloadProgress() {
		if (CoverImageDark.gameObject.activeSelf)
		{
			CoverImageDark.gameObject.SetActive(false);
		}

		if (downloadProgress.gameObject.activeSelf)
		{
			downloadProgress.gameObject.SetActive(false);
		}

		if (CoverImage.fillAmount < 1) {
			CoverImage.fillAmount = 1;
		}

		// A selectable cover re-runs ShowCoverInformation, which also refreshes the disk;
		// otherwise only the text is refreshed.
		if (canSelectCover) {
			ShowCoverInformation();
		} else {
			UpdateInfoText();
		}
		previousStateWasFailed = false;
	}

	private void OnLanguageChanged()
	{
		CoverNameText.text = PackInfo.GetTranslatedName();
	}
}
