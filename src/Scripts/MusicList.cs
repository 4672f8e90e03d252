/*
 * Builds and drives a scrollable song-selection list: it loads song infos for a song group or a
 * pack, creates one list item per song (plus level headers) and locks items the current profile
 * may not play. Pointer events and arrow, Enter, S and right-arrow keys move one shared selection;
 * a selected song shows its score medal and, after a short delay, loads and loops an audio preview
 * with fades. Clicking a playable song stores it in Overlord and loads the song or note-learning
 * scene, while pack songs that are not available download and play a preview file instead.
 * setMusicList must run before Start, since Start reads songInfos.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DG.Tweening;
using LinqTools;
using MusicXml.Domain;
using UnityEngine;
using Time = UnityEngine.Time;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class MusicList : MonoBehaviour, IInputMapper
{
	[Header("Prefabs")]
	public GameObject PlayableSongPrefab;
	public GameObject PlayableBonusSongPrefab;
	public GameObject PlayableCoverSongPrefab;
	public GameObject PreviewableSongPrefab;
	public GameObject LevelLabelPrefab;
	
	[Header("References")]
	public AudioSource MelodyPlayer;
	public AudioSource BackingPlayer;
	public ScoreMedalObject ScoreMedal;
	public Image Background;
	public VerticalLayoutGroup ListParentLayout;
	public ScrollRect ScrollRect;
	public Slider Slider;
	public InputContextComponent InputContext;
	private readonly List<SongObject> songs = new List<SongObject>();
	
	public SongGroup ActiveSongGroup { get; private set; }
	public PackInfo ActivePack { get; private set; }
	
	private GameObject _currentSelectedObject;
	private KeyboardItemListSelector KeyboardSelector;
	private bool isSongSelected;
	private bool isPackSelected;
	
	private const float RetractScoreMedalDelay = 0.5f;
	private Coroutine delayedSongLoadRoutine;
	private readonly YieldInstruction SongLoadDelayYieldInstruction = new WaitForSeconds(0.4f);
	private Coroutine playSlicePreviewRoutine;
	
	private List<SongInfo> songInfos;
	
	//	KeyboardSelector variables
	private float lastListItemSelectionTime;
	private bool hasJustPressedKey;
	private KeyCode lastListItemSelectionKey;
	
	//	PreviewDownload variables
	private SongObject previewDownloading;
	private IEnumerator checkPreviewDownloadCoroutine;
	
	/// <summary>
	/// Keeps the Unity EventSystem selection in step with the tracked object, even when the value
	/// is unchanged, which RefreshSelectedObject relies on.
	/// </summary>
	private GameObject currentSelectedObject
	{
		get => _currentSelectedObject;
		set {
			if(_currentSelectedObject != value) {
				_currentSelectedObject = value;
			}
			if(EventSystem.current != null && EventSystem.current.currentSelectedGameObject != _currentSelectedObject) {
				EventSystem.current.SetSelectedGameObject(_currentSelectedObject);
			}
		}
	}
	
	//	ScoreMedal variables
	private float shownScoreMedalX;
	
	//	KeyboardSelector constants
	private const float itemSelectionTimeDelayFirst = 0.5f;
	private const float itemSelectionTimeDelayNormal = 0.05f;
	
	//	ScoreMedal constants
	private const float scoreMedalHiddenX = 0f;
	private const float scoreMedalMoveDuration = 0.3f;
	
	//	SongList generation for 1D Touch Mode constants
	//	(temporary measure)
	private const int lastNoRecorderModeSongLevel = 2;
	
	private void Awake()
	{
		Language.OnLanguageChanged += OnLanguageChanged;
		Userdata.OnUserdataSaved += OnUserdataSaved;
		// Wrapping lets the selection go from the last song to the first and back.
		KeyboardSelector = new KeyboardItemListSelector(wrapping: true);
		// Default volumes are captured once here, before any preview fade changes them; every fade
		// and every preview start scales against these values.
		defaultMelodyPlayerVolume = MelodyPlayer.volume;
		defaultBackingPlayerVolume = BackingPlayer.volume;
	}
	
	private void OnDestroy()
	{
		Language.OnLanguageChanged -= OnLanguageChanged;
		Userdata.OnUserdataSaved -= OnUserdataSaved;
	}
	
	private void Start()
	{
		// Moves the medal to the hidden x (0, same as scoreMedalHiddenX) and remembers its
		// authored x as the shown position used by animateShowScoreMedal.
		var pos = ScoreMedal.Transform.anchoredPosition;
		shownScoreMedalX = pos.x;
		pos.x = 0;
		ScoreMedal.Transform.anchoredPosition = pos;
		// Reselects the song last stored in Overlord, so returning to this scene keeps the
		// previous choice.
		if(songInfos.Count > 0) {
			selectSongWithInfo(Overlord.SongInfo);
		}
	}

	private void OnUserdataSaved()
	{
		// upon the initial load, your features are not yet known.
		// (There are 3 tiers available (Free, Premium,Pro) plus
		//  3 platforms, not to mention sales and testers)
		// but because UserProfile makes certain assumptions,
		// the list may already be built.
		if (Userdata.HasFeature(AppFeatures.AllSongsPlay))
		{
			RefreshList();
		}
	}
	
	/// <summary>
	/// Up and down listen for two key states so that holding the key can repeat; shouldActOnKey
	/// decides which frames actually move.
	/// </summary>
	public void Register(IInputContext context) {
		context.AddKeyListener(KeyCode.UpArrow, KeyState.PressedThisFrame, CheckInput);
		context.AddKeyListener(KeyCode.UpArrow, KeyState.UpPressed, CheckInput);
		context.AddKeyListener(KeyCode.DownArrow, KeyState.PressedThisFrame, CheckInput);
		context.AddKeyListener(KeyCode.DownArrow, KeyState.UpPressed, CheckInput);
		context.AddKeyListener(KeyCode.Return, KeyState.PressedThisFrame, CheckInput);
		context.AddKeyListener(KeyCode.KeypadEnter, KeyState.PressedThisFrame, CheckInput);
		context.AddKeyListener(KeyCode.S, KeyState.PressedThisFrame, CheckInput);
		context.AddKeyListener(KeyCode.RightArrow, KeyState.PressedThisFrame, CheckInput);
	}
	
	/// <summary>
	/// Choosing a song group clears any pack, so setMusicList takes the group branch.
	/// </summary>
	public void SetMusicList(SongGroup songGroup)
	{
		ActiveSongGroup = songGroup;
		ActivePack = null;
		setMusicList();
	}
	
	public void SetMusicList(PackInfo pack)
	{
		// Packs are always shown under the Extra group; ActivePack is what setMusicList checks for
		// them.
		ActiveSongGroup = SongGroup.Extra;
		ActivePack = pack;
		setMusicList();
	}
	
	public void RefreshList() {
		if(ActivePack != null) {
			// repopulating the same list causes the scroll-view to behave weird
			//  (it first moves a bit as if it still is at the previous position,
			//    but also cuts off list items. Trial and Error needed.)
			SetMusicList(ActivePack);
		}
		else {
			SetMusicList(ActiveSongGroup);
		}
	}
	
	/// <summary>
	/// Stops audio and any preview download, clears hover state and hides the medal right away
	/// instead of waiting for the delayed hover-out.
	/// </summary>
	public void ExitMusicList()
	{
		stopPlaying();
		cancelPreviewDownload();
		MouseSimulator.SimulatePointerExit(currentSelectedObject);
		animateHideScoreMedal();
		CancelInvoke("delayedHoverOut");
	}
	
	public void RefreshSelectedObject() {
		currentSelectedObject = currentSelectedObject;
	}
	
	/// <summary>
	/// Old items are removed before new infos load; the keyboard selector is then resized to the
	/// song count, which excludes level headers and extra buttons.
	/// </summary>
	private void setMusicList()
	{
		deleteCurrentSongList();
		if(ActiveSongGroup == SongGroup.Main || ActiveSongGroup == SongGroup.Custom) {
			loadSongInfos(ActiveSongGroup);
			populateMainList(songInfos);
		}
		else if(ActivePack != null) {
			loadSongInfosFromPack(ActivePack.Id);
			populateList(songInfos);
		}
		
		// recalculate the selection size
		KeyboardSelector.SetItemCount(songInfos.Count);
		KeyboardSelector.ResetSelected();
		ResetScroll();
	}
	
	public void ResetScroll() {
		if(gameObject.activeInHierarchy) {
			StartCoroutine(sliderAdjustDelayed());
		}
	}
	
	/// <summary>
	/// Setting the slider to 0.5 and then, one frame later, to 1 makes the scroll rect pick up the
	/// new content size before returning to the top.
	/// </summary>
	private IEnumerator sliderAdjustDelayed() {
		
		var scrollRectSlideExtension = ScrollRect.GetComponent<ScrollRectSliderExtension>();
		var verticalSlider = scrollRectSlideExtension.VerticalSlider;
		// workaround to make the scroll-rect work upon list changes
		verticalSlider.value = 0.5f;
		
		yield return null;
				
		verticalSlider.value = 1;
		// With content taller than the viewport the slider is shown and the left padding removed;
		// otherwise the slider is hidden and 38 units of padding take its place.
		if(ScrollRect.content.rect.height > ScrollRect.viewport.rect.height) {
			Slider.gameObject.SetActive(true);
			ListParentLayout.padding.left = 0;
			Slider.value = 1;
		}
		else {
			ListParentLayout.padding.left = 38;
			Slider.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Plays downloaded preview files from the start, after 0.4 s, at the default volume, with no
	/// fading or looping; either clip may be absent.
	/// </summary>
	void onPreviewFileReadyToPlay(AudioClip melody, AudioClip backing, SongInfo songInfo)
	{
		if (melody != null)
		{
			MelodyPlayer.clip = melody;
			MelodyPlayer.time = 0;
			MelodyPlayer.volume = defaultMelodyPlayerVolume;
			MelodyPlayer.PlayDelayed(0.4f);
		}

		if (backing != null)
		{
			BackingPlayer.clip = backing;
			BackingPlayer.time = 0;
			BackingPlayer.volume = defaultBackingPlayerVolume;
			BackingPlayer.PlayDelayed(0.4f);
		}
	}
	
	/// <summary>
	/// Only one preview loop may run; the previous one is stopped before the new clip starts.
	/// </summary>
	void onAudioReadyToPlay(AudioClip melody, AudioClip backing, SongInfo songInfo)
	{
		if(playSlicePreviewRoutine != null) {
			StopCoroutine(playSlicePreviewRoutine);
		}
		playSlicePreviewRoutine = StartCoroutine(PlaySlicePreview(melody, backing, songInfo));
	}

	float defaultMelodyPlayerVolume;
	float defaultBackingPlayerVolume;
	private const float SongPreviewFadeInTime = 1f;
	private const float SongPreviewFadeOutTime = 2f;

	/// <summary>
	/// Loops the preview section of a song: fade in over 1 s from PreviewStartTime, hold until
	/// PreviewEndTime, fade out over 2 s, wait 2 s, then jump back to the start. Progress is read
	/// from MelodyPlayer.time, so the melody clip drives both players.
	/// </summary>
	private IEnumerator PlaySlicePreview(AudioClip melody, AudioClip backing, SongInfo songInfo)
	{
		MelodyPlayer.clip = melody;
		MelodyPlayer.time = songInfo.PreviewStartTime;
		MelodyPlayer.Play();

		if (backing != null)
		{
			BackingPlayer.clip = backing;
			BackingPlayer.time = songInfo.PreviewStartTime;
			BackingPlayer.Play();
		}

		Action<float> setVolume = (ratio) =>
		{
			MelodyPlayer.volume = Mathf.Lerp(0, defaultMelodyPlayerVolume, ratio);
			if (backing != null)
			{
				BackingPlayer.volume = Mathf.Lerp(0, defaultBackingPlayerVolume, ratio);
			}
		};

		// With equal start and end times the clips just play on, with no fade or loop, at whatever
		// volume the players already have.
		if (songInfo.PreviewStartTime == songInfo.PreviewEndTime)
		{
			yield break;
		}
			
		setVolume(0f);
		while (true)
		{
			// fade-in
			while(true)
			{
				// Example: start 30 s, melody at 30.5 s gives ratio 0.5, so both players sit at
				// half their default volume.
				var time = MelodyPlayer.time - songInfo.PreviewStartTime;
				var fadeRatio = time / SongPreviewFadeInTime;
				if(fadeRatio > 1f)
				{
					fadeRatio = 1f;
				}

				setVolume(fadeRatio);

				if (fadeRatio >= 1f)
				{
					break;
				}

				yield return null;
			}
				
			while(MelodyPlayer.time < songInfo.PreviewEndTime)
			{
				yield return null;
			}

			// fade-out
			while (true)
			{
				// Example: end 45 s, melody at 46 s gives ratio 0.5 and volume 1 - 0.5 = half; at
				// 47 s the ratio reaches 1, the volume is 0 and the loop ends.
				var time = MelodyPlayer.time - songInfo.PreviewEndTime;
				var fadeRatio = time / SongPreviewFadeOutTime;
				if (fadeRatio > 1f)
				{
					fadeRatio = 1f;
				}

				setVolume(1 - fadeRatio);

				if(fadeRatio >= 1f)
				{
					break;
				}

				yield return null;
			}

			// repeat
			yield return new WaitForSeconds(SongPreviewFadeOutTime);
			MelodyPlayer.time = songInfo.PreviewStartTime;
			if (backing != null)
			{
				BackingPlayer.time = songInfo.PreviewStartTime;
			}
		}
	}

	/// <summary>
	/// Cancels the fade loop, the pending delayed load and any streaming load before stopping both
	/// players, so no callback can restart audio afterwards.
	/// </summary>
	private void stopPlaying()
	{
		if(playSlicePreviewRoutine != null) {
			StopCoroutine(playSlicePreviewRoutine);
			playSlicePreviewRoutine = null;
		}
		if(delayedSongLoadRoutine != null) {
			StopCoroutine(delayedSongLoadRoutine);
			delayedSongLoadRoutine = null;
		}
		SongAudioReader.CancelLoad();
		
		MelodyPlayer.Stop();
		BackingPlayer.Stop();
	}
	
	/// <summary>
	/// Returns false only when the list has no songs; any other key returns true even if it changed
	/// nothing.
	/// </summary>
	private bool CheckInput(KeyCode key, KeyState state)
	{
		// main portal input only if songs available anyways or quit
		if(songs.Count <= 0) {
			return false;
		}
		
		if(key == KeyCode.DownArrow || key == KeyCode.UpArrow) {
			if(shouldActOnKey(key)) {
				actOnKeyUpOrDown(key);
			}
		}
		else if(key == KeyCode.Return || key == KeyCode.KeypadEnter) {
			mainOrSecondaryAction(mainButtonClicked: true);
		}
		else if(key == KeyCode.RightArrow || key == KeyCode.S) {
			mainOrSecondaryAction(mainButtonClicked: false);
		}
		
		return true;
	}
	
	/// <summary>
	/// Decides whether a held arrow key moves the selection this frame. A fresh press always moves;
	/// switching to the other arrow moves at once; the first repeat waits 0.5 s after the last
	/// move, later repeats 0.05 s. Example: press at t=0 moves, holding moves again after t=0.5,
	/// then about every 0.05 s.
	/// </summary>
	private bool shouldActOnKey(KeyCode key)
	{
		if(Input.GetKeyDown(key)) {
			hasJustPressedKey = true;
			return true;
		}
		else if(Input.GetKey(key)) {
			if(lastListItemSelectionKey != key) {
				return true;
			}
			// no wait-time for multiple consecutive quick presses
			if(hasJustPressedKey && Time.realtimeSinceStartup > lastListItemSelectionTime + itemSelectionTimeDelayFirst) {
				hasJustPressedKey = false;
				return true;
			}
			// wait-time for long holds
			if(!hasJustPressedKey && Time.realtimeSinceStartup > lastListItemSelectionTime + itemSelectionTimeDelayNormal) {
				return true;
			}
		}
		return false;
	}
	
	private void mainOrSecondaryAction(bool mainButtonClicked)
	{
		int index = KeyboardSelector.SelectedIndex;
		// The selected index may be outside the song list, so it is bounds-checked before use.
		if(index >= 0 && index < songs.Count) {
			if(KeyboardSelector.CanInteract()) {
				Button button;
				if(mainButtonClicked) {
					button = songs[index].MainButton;
				}
				else {
					// we acdept that all is handled by onClick actions and not SongSelection
					button = songs[index].SecondaryButton;
				}
				if(button != null) {
					// execute straight away
					// (long delay before might block following keys)
					StartCoroutine(MouseSimulator.SimulateClickBeforeDelay(button.gameObject));
				}
			}
		}
	}
	
	private void actOnKeyUpOrDown(KeyCode key)
	{
		// Key and time are recorded here so shouldActOnKey can time the next repeat.
		lastListItemSelectionKey = key;
		lastListItemSelectionTime = Time.realtimeSinceStartup;
		if(key == KeyCode.DownArrow) {
			KeyboardSelector.Next(current => getNextSongDown(current));
		}
		else {
			KeyboardSelector.Previous(current => getNextSongUp(current));
		}
		
		int i = KeyboardSelector.SelectedIndex;
		GameObject gameObject = songs[i].MainButton.gameObject;
		// Simulated exit and enter run the same hover handlers that real pointer movement runs,
		// then the event reports the new item.
		MouseSimulator.SimulatePointerExit(currentSelectedObject);
		MouseSimulator.SimulatePointerEnter(gameObject);
		currentSelectedObject = gameObject;
		Events.Raise(new KeyboardItemSelectionEvent { Object = gameObject });
	}
	
	private void selectSongWithInfo(SongInfo songInfo) {
		if(songInfo == null) {
			return;
		}
		for(int i = 0; i < songs.Count; i++) {
			SongObject s = songs[i];
			// Matches by path and skips locked songs, so a stored song that is now locked stays
			// unselected.
			if(s.SongInfo.path == songInfo.path && s.MainButton.interactable) {
				StartCoroutine(delayedFollow(i, s.gameObject));
				return;
			}
		}
	}
	
	/// <summary>
	/// Waits one frame before setting the index and scrolling to the item.
	/// </summary>
	private IEnumerator delayedFollow(int index, GameObject objToFollow) {
		yield return null;
		KeyboardSelector.SelectedIndex = index;
		ScrollRect.GetComponent<ScrollRectScrollToElement>().ScrollToElement(objToFollow);
	}
	
	/// <summary>
	/// Returns the next interactable song below current, wrapping past the end. Example: 5 songs,
	/// current 2, only index 0 interactable: indexes 3 and 4 fail, a song exists, so the scan
	/// restarts from -1 and returns 0. With no interactable song the selection stays where it is.
	/// </summary>
	private int getNextSongDown(int current)
	{
		if(current == songs.Count - 1) { // wrap
			current = -1;
		}
		while(++current < songs.Count) {
			if(songs[current].MainButton.interactable) {
				return current;
			}
		}
		return songs.Exists(s => s.MainButton.interactable) ? getNextSongDown(-1) : KeyboardSelector.SelectedIndex;
	}
	
	/// <summary>
	/// Mirror of getNextSongDown going upwards; from index 0 it wraps to the last song.
	/// </summary>
	private int getNextSongUp(int current)
	{
		if(current == 0) { // wrap
			current = songs.Count;
		}
		while(--current >= 0) {
			if(songs[current].MainButton.interactable) {
				return current;
			}
		}
		return songs.Exists(s => s.MainButton.interactable) ? getNextSongUp(songs.Count) : KeyboardSelector.SelectedIndex;
	}

	private void loadSongInfos(SongGroup type)
	{
		// Groups other than Main and Custom give null here.
		songInfos = 
			type == SongGroup.Main ? SongInfo.LoadMain() :
			type == SongGroup.Custom ? SongInfo.LoadCustom() :
			null;
	}
	
	private void loadSongInfosFromPack(string packName)
	{
		songInfos = SongInfo.LoadExtraFromPack(packName);
	}
	
	private void deleteCurrentSongList()
	{
		// Deactivating first removes items from the layout at once, because Destroy only takes
		// effect at the end of the frame.
		foreach(Transform t in ListParentLayout.transform) {
			t.gameObject.SetActive(false);
			Destroy(t.gameObject);
		}
	}
	
	private void populateMainList(List<SongInfo> songInfos)
	{
		// Sorts by level, then sublevel, so each level's header is followed by its songs in order.
		songInfos.Sort((a, b) => {
			int levelCompare = a.level.CompareTo(b.level);
			if (levelCompare != 0)
			{
				return levelCompare;
			}

			return a.sublevel.CompareTo(b.sublevel);
		});
		
		var miniVampySprites = Resources.Load<MiniVampySprites>("Prefabs/Mini Vampy Sprites Cache");
		
		songs.Clear();
		for(int i = 0; i < songInfos.Count; i++)
		{
			SongInfo songInfo = songInfos[i];
			
			// A header is inserted before the first song (sublevel 1) of each level; in Buttons
			// input mode the extra button follows the header of the first level that mode cannot
			// play.
			if(songInfo.sublevel == 1)
			{
				instantiateLevelHeader(miniVampySprites, songInfo.level);
                if (UserProfile.Active.GameInputType == GameInputType.Buttons && songInfo.level == lastNoRecorderModeSongLevel + 1)
                {
					instantiateNoRecorderEndButton();
                }
			}

			string gameObjectName = $"{songInfo.level}-{songInfo.sublevel}: {songInfo.name}";
			// The index passed is the position in songs, not among all list children, so it
			// matches KeyboardSelector indexes.
			SongObject songObject = instantiateSong(songInfo, gameObjectName, i);
			songs.Add(songObject);

			disableIfLocked(songInfo, songObject);
		}
	}

	/// <summary>
	/// Checks run in order and each later match overrides an earlier one, so the free-version
	/// reason wins over the touch-mode reason, which wins over not-yet-unlocked. Example: a level-4
	/// song with progress 3 shows the unlock text formatted with 3.
	/// </summary>
	private static void disableIfLocked(SongInfo songInfo, SongObject songObj)
	{
		SongObjectDisableReason disableReason = SongObjectDisableReason.None;
		if (UserProfile.Active.SongLevelProgress < songInfo.level)
		{
			disableReason = SongObjectDisableReason.NotUnlockedYet;
		}

		if (UserProfile.Active.GameInputType == GameInputType.Buttons &&
		    songInfo.level > lastNoRecorderModeSongLevel)
		{
			disableReason = SongObjectDisableReason.NotInTouchMode;
		}

		if (!Userdata.HasFeature(AppFeatures.AllSongsPlay) &&
		    songInfo.level > ProtectedData.GetLastTrialSongLevel())
		{
			disableReason = SongObjectDisableReason.NotInFreeVersion;
		}

		switch (disableReason)
		{
			case SongObjectDisableReason.None:
				break;
			case SongObjectDisableReason.NotInTouchMode:
				songObj.Disable(Language.Get("no-recorder-mode-locked-songs"));
				break;
			case SongObjectDisableReason.NotInFreeVersion:
				songObj.Disable(Language.Get("trial-locked-songs"));
				break;
			case SongObjectDisableReason.NotUnlockedYet:
				songObj.Disable(string.Format(Language.Get("flute-master/music-selection/complete-to-unlock"), songInfo.level - 1));
				break;
			default:
				throw new Exception($"Unknown {disableReason.GetType()} {disableReason}");
		}
	}

	private enum SongObjectDisableReason
	{
		None,
		NotInTouchMode,
		NotInFreeVersion,
		NotUnlockedYet,
	}

	/// <summary>
	/// Levels above the profile's progress get a disabled header instead of loaded sprites.
	/// </summary>
	private void instantiateLevelHeader(MiniVampySprites miniVampySprites, int level) {
		var levelImage = instantiatePrototypeInList(level.ToString(), LevelLabelPrefab, ListParentLayout.transform);
		var levelObject = levelImage.GetComponent<MiniLevelVampies>();
		levelObject.SetLevel(level);
		
		if (UserProfile.Active.SongLevelProgress < level)
		{
			levelObject.Disable();
		}
		else
		{
			levelObject.Load(level, miniVampySprites.SpritesMap);
		}
	}

	/// <summary>
	/// Pack lists keep file order, have no headers, and all items share one pack state read once
	/// before the loop.
	/// </summary>
	private void populateList(List<SongInfo> songInfos)
	{
		songs.Clear();
		PackState? packState = null;
		if(ActivePack != null) {
			packState = ActivePack.GetPackState();
		}
		for(int i = 0; i < songInfos.Count; i++)
		{
			SongInfo songInfo = songInfos[i];
			string gameObjectName = string.Format("{0}: {1}", i, songInfo.name, songInfo.artist);
			SongObject songObject = instantiateSong(songInfo, gameObjectName, i, packState);
			songs.Add(songObject);
		}
	}
	
	private SongObject instantiateSong(SongInfo songInfo, string gameObjectName, int index, PackState? packState = null)
	{
        GameObject songGameObject = InstantiateSongObjectPrefab(songInfo, gameObjectName, packState);
		SongObject songObj = songGameObject.GetComponent<SongObject>();
		SetupSongObjectData(songObj, songInfo, index);
		SetupSongObjectVisuals(songObj);
		return songObj;
	}

	/// <summary>
	/// Builds a tab-separated row: one column per entry of NotesUnlockOrderInt, showing the note
	/// name when it is in notes or "--" otherwise, followed by names of notes outside that order.
	/// </summary>
	private string GetNoteNames(List<int> notes)
	{
		var sb = new StringBuilder();

		foreach (int unlockIndex in LearnedNotes.NotesUnlockOrderInt)
		{
			if (notes.Contains(unlockIndex))
			{
				sb.Append(Notes.IndexToName(unlockIndex + 72));
			}
			else
			{
				sb.Append("--");
			}

			sb.Append("\t");
		}

		foreach (int unlockIndex in notes)
		{
			if (Array.IndexOf(LearnedNotes.NotesUnlockOrderInt, unlockIndex) == -1)
			{
				sb.Append((Notes.IndexToName(unlockIndex + 72)) + "\t");
			}
		}
		return sb.ToString();
	}
	
	/// <summary>
	/// Main songs above level 9 use the bonus prefab; pack songs use the cover prefab only when the
	/// pack is Available and the previewable one otherwise; Custom songs use the plain prefab.
	/// Anything else logs an error and returns null.
	/// </summary>
	private GameObject InstantiateSongObjectPrefab(SongInfo songInfo, string gameObjectName, PackState? packState)
	{
		if(ActiveSongGroup == SongGroup.Main) {
			// add bonus songs to end of list
			if(songInfo.level <= 9) {
				return instantiatePrototypeInList(gameObjectName, PlayableSongPrefab, ListParentLayout.transform);
			}
			return instantiatePrototypeInList(gameObjectName, PlayableBonusSongPrefab, ListParentLayout.transform);
		}
		
		if(ActivePack != null) {
			if(packState != null && packState == PackState.Available) {
				return instantiatePrototypeInList(gameObjectName, PlayableCoverSongPrefab, ListParentLayout.transform);
			}
			return instantiatePrototypeInList(gameObjectName, PreviewableSongPrefab, ListParentLayout.transform);
		}
		
		if(ActiveSongGroup == SongGroup.Custom) {
			return instantiatePrototypeInList(gameObjectName, PlayableSongPrefab, ListParentLayout.transform);
		}
		
		Debug.LogError("Tried to instantiate SongObject with unknown conditions");
		return null;
	}
	
	private void instantiateNoRecorderEndButton()
	{
		var endButton = Instantiate(Resources.Load<GameObject>("Prefabs/Order a Recorder Large Button"));
		endButton.transform.SetParent(ListParentLayout.transform, false);
		// The button opens an external page in the browser.
		endButton.GetComponentInChildren<Button>().onClick.AddListener(() =>
		{
			Application.OpenURL("https://www.vendor.example/redirect/app-link/order-recorder");
		});
	}
	
	/// <summary>
	/// Locked songs re-run disableIfLocked so their lock message is redone in the new language;
	/// others just refresh their title.
	/// </summary>
	private void OnLanguageChanged() {
		foreach(var song in songs) {
			if(song.IsLocked) disableIfLocked(song.SongInfo, song);
			else song.Text.text = song.SongInfo.GetTranslatedName();
		}
	}
	
	private static void SetupSongObjectData(SongObject songObj, SongInfo songInfo, int index) {
		songObj.SongInfo = songInfo;
		songObj.Text.text = songInfo.GetTranslatedName();
		songObj.Index = index;
	}
	
	/// <summary>
	/// Playable items get pointer handlers for hover, press, click and long press plus the sheet
	/// button; previewable items only get a click that plays or downloads the preview.
	/// </summary>
	private void SetupSongObjectVisuals(SongObject songObj)
	{
		if(songObj is PlayableSongObject) {
			var buttonEvents = songObj.MainButton.gameObject.AddComponent<ButtonEventActions>();
			buttonEvents.OnEnter += (eventData) => OnSongButtonHover(songObj);
			buttonEvents.OnExit += (eventData) => OnSongButtonHoverOut(songObj);
			buttonEvents.OnDown += (eventData) => OnSongButtonDown(songObj);
			buttonEvents.OnUp += (eventData) => OnSongButtonRelease(songObj);
			buttonEvents.OnClick += (eventData) => OnSongButtonClick(songObj);
			buttonEvents.OnLongPress += (eventData) => OnSongButtonLongPress(songObj);
			songObj.SecondaryButton.onClick.AddListener(() => OnSheetButtonClick(songObj));

			if(ActivePack != null) {
				changePlayableSongButtonColor((PlayableSongObject) songObj);
				changePlayableSongTextColor((PlayableSongObject) songObj);
				// Set from each playable item, so it ends up reflecting whether the list belongs
				// to a pack; the border rotation handlers read it.
				isPackSelected = true;
			}
			else {
				isPackSelected = false;
			}
		}
		else if(songObj is PreviewableSongObject) {
			songObj.MainButton.onClick.AddListener(() => OnPreviewButtonClick(songObj));
			changePreviewableSongTextColor((PreviewableSongObject) songObj);
		}
		else {
			Debug.LogError("Tried to setup SongObject of unknown type");
		}
	}
	
	private void changePlayableSongButtonColor(PlayableSongObject playPackSong)
	{
		// Any pack color that does not parse keeps the prefab's color for that state.
		var mainButtonColors = playPackSong.MainButton.colors;
		if(ColorUtility.TryParseHtmlString(ActivePack.MusicButtonNormalColor, out Color parsedHtmlColor)) {
			mainButtonColors.normalColor = parsedHtmlColor;
		}
		if(ColorUtility.TryParseHtmlString(ActivePack.MusicButtonDownColor, out parsedHtmlColor)) {
			mainButtonColors.pressedColor = parsedHtmlColor;
		}
		if(ColorUtility.TryParseHtmlString(ActivePack.MusicButtonHoverColor, out parsedHtmlColor)) {
			mainButtonColors.highlightedColor = parsedHtmlColor;
		}
		mainButtonColors.colorMultiplier = 1.0f;
		playPackSong.MainButton.colors = mainButtonColors;
	}
	
	private void changePlayableSongTextColor(PlayableSongObject song)
	{
		if(ActivePack.MusicTextColor != null) {
			if(ColorUtility.TryParseHtmlString(ActivePack.MusicTextColor, out Color parsedHtmlColor)) {
				song.Text.color = parsedHtmlColor;
			}
		}
	}
	
	private void changePreviewableSongTextColor(PreviewableSongObject song)
	{
		if(ActivePack.MusicTextNotAvailableColor != null) {
			if(ColorUtility.TryParseHtmlString(ActivePack.MusicTextNotAvailableColor, out Color parsedHtmlColor)) {
				song.Text.color = parsedHtmlColor;
			}
		}
	}
	
	private GameObject instantiatePrototypeInList(string name, GameObject prototype, Transform parent)
	{
		GameObject instance = Instantiate(prototype);
		instance.SetActive(true);
		instance.name = name;
		instance.transform.SetParent(parent, false);
		return instance;
	}
	
	private void OnSongButtonHover(SongObject song)
	{
		// Hover selection is mouse-only; touch input selects with a long press instead.
		if(PointerInput.InputMode == InputMode.Mouse) { // mouse can 'hover', touch cannot
			SelectSongObject(song);
		}
	}
	
	private void OnSongButtonHoverOut(SongObject song)
	{
		if(isPackSelected && song.OverlayedBorder != null) {
			song.OverlayedBorder.rotation = Quaternion.Euler(Vector3.zero);	
		}
		// Ignores hover-outs from items that are not the current selection, so moving quickly
		// between items does not clear the new one.
		if(currentSelectedObject != song.MainButton.gameObject) {
			return;
		}
		currentSelectedObject = null;
		isSongSelected = false;
		stopPlaying();
		CancelInvoke("delayedHoverOut");
		// The medal hides 0.5 s later only if no other song got selected meanwhile, which avoids a
		// hide-and-show flicker between neighbouring items.
		Invoke("delayedHoverOut", RetractScoreMedalDelay);
	}
	
	private void OnSongButtonDown(SongObject song)
	{
		if(isPackSelected && song.OverlayedBorder != null) {
			song.OverlayedBorder.rotation = Quaternion.Euler(new Vector3(0, 0, 180));
		}
	}
	
	private void OnSongButtonRelease(SongObject song)
	{
		if(isPackSelected && song.OverlayedBorder != null) {
			song.OverlayedBorder.rotation = Quaternion.Euler(Vector3.zero);
		}
	}
	
	private void OnSongButtonClick(SongObject songObj)
	{
		// Buttons input mode refuses songs above level 2 and asset-bundle songs with a dialog;
		// trial-locked songs are ignored silently.
		if (UserProfile.Active.GameInputType == GameInputType.Buttons 
		    && (songObj.SongInfo.level > lastNoRecorderModeSongLevel || songObj.SongInfo.Origin == SongOrigin.AssetBundle))
		{
			InformationDialog.Create(Language.Get("cant-play-song-in-no-recorder-mode"));
			return;
		}
		if (!Userdata.HasFeature(AppFeatures.AllSongsPlay)
		    && songObj.SongInfo.level > ProtectedData.GetLastTrialSongLevel())
		{
			return;
		}
		
		// Stores the choice for the next scene; on a score load failure SongInfo is cleared again
		// so no stale song remains selected.
		Overlord.SongInfo = songObj.SongInfo;
		Overlord.PackInfo = ActivePack;
		Overlord.SongInfos = songInfos;
		
		ScorePartWise songScore = Overlord.GetOrLoadScore();
		if(songScore == null) {
			Overlord.SongInfo = null;
			Debug.LogError("Failed to load score of song "+songObj.SongInfo.name);
			return;
		}
		
		SceneId sceneId = SceneId.SongDisplay;
        Song song = SongReader.LoadSong(songScore);
	    bool isMainSong = songObj.SongInfo.Group == SongGroup.Main;
	    var notesToLearn = LearnedNotes.GetNotYetLearnedNotesFromSong(song, !isMainSong);
        // Songs with notes the player has not learned open the note-learning intro first instead
        // of the song display.
        if (notesToLearn.Count > 0)
        {
            Overlord.NotesToLearn = notesToLearn;
            sceneId = SceneId.NoteLearningIntro;
        }
		SceneLoader.LoadScene(sceneId, useTransitionAnimation: false);
	}
	
	private void OnSongButtonLongPress(SongObject songObj) {
		SelectSongObject(songObj);
	}
	
	/// <summary>
	/// Selecting sets the keyboard index too, so mouse and keyboard share one selection.
	/// </summary>
	private void SelectSongObject(SongObject song) {
        CancelInvoke("delayedHoverOut");
		
		if(currentSelectedObject != song.MainButton.gameObject) {
			MouseSimulator.SimulatePointerExit(currentSelectedObject);
			currentSelectedObject = song.MainButton.gameObject;
		}
		KeyboardSelector.SelectedIndex = song.Index;
		
		SongScore songScore = UserProfile.Active.GetScore(song.SongInfo);
		// Songs without a score hide the medal; a scored song shows it only when arriving from no
		// selection, so moving between scored songs does not replay the animation.
		if(songScore == null || songScore.MaxScore == 0) {
			animateHideScoreMedal();
		}
		else if(!isSongSelected) {
			ScoreMedal.SetMedal(songScore);
			animateShowScoreMedal();
		}
		
		// Each new selection restarts the 0.4 s delay, so fast scrolling loads audio only for the
		// song the user stops on.
		if(delayedSongLoadRoutine != null) {
			StopCoroutine(delayedSongLoadRoutine);
		}
		delayedSongLoadRoutine = StartCoroutine(DelayedSongLoad(song.SongInfo));
		isSongSelected = true;
	}

	private IEnumerator DelayedSongLoad(SongInfo songInfo)
	{
		yield return SongLoadDelayYieldInstruction;
        SongAudioReader.LoadWithStreaming(songInfo, this, onAudioReadyToPlay);
	}

	public void OnSheetButtonClick(SongObject songObj)
	{
		stopPlaying();
        // Audio stops first; the sheet opens only through the callback FeatureAccessChecks
        // invokes.
        FeatureAccessChecks.TryOpenSheet(songObj.SongInfo, OpenSheet);
	}

	private static void OpenSheet(SongInfo songInfo)
	{
		Events.Raise(new SheetButtonClickEvent
		{
			songInfo = songInfo
		});
	}
	
	private void delayedHoverOut()
	{
	    if (!isSongSelected)
	    {
            animateHideScoreMedal();
        }
	}
	
	private void animateHideScoreMedal()
	{
		// DOKill stops a running show or hide tween so the two never fight over the position.
		ScoreMedal.Transform.DOKill();
		ScoreMedal.Transform.DOLocalMoveX(scoreMedalHiddenX, scoreMedalMoveDuration)
			.OnComplete(() => ScoreMedal.gameObject.SetActive(false));
	}
	
	private void animateShowScoreMedal()
	{
		ScoreMedal.Transform.DOKill();
		ScoreMedal.gameObject.SetActive(true);
		ScoreMedal.Transform.DOAnchorPosX(shownScoreMedalX, scoreMedalMoveDuration);
	}
	
	/// <summary>
	/// Any running preview download is cancelled first, so only one download is tracked at a time.
	/// </summary>
	private void OnPreviewButtonClick(SongObject song) {
		cancelPreviewDownload();
		if(MusicDlcManager.HasPreviewFile(song.SongInfo.path)) {
			playPreview(song.SongInfo);
		}
		else {
			previewDownloading = song;
			// The button stays disabled until the download finishes or is cancelled.
			previewDownloading.MainButton.interactable = false;
			MusicDlcManager.DownloadPreviewFile(previewDownloading.SongInfo.path);
			checkPreviewDownloadCoroutine = checkPreviewDownload(song, playPreview);
			StartCoroutine(checkPreviewDownloadCoroutine);
		}
	}

	private void playPreview(SongInfo songInfo)
	{
		stopPlaying();
		SongAudioReader.LoadPreview(songInfo, this, onPreviewFileReadyToPlay);
	}

	/// <summary>
	/// Polls progress every 0.25 s, showing the dark overlay and using the fill amount as a
	/// progress bar while downloading. On success it waits one frame and then calls back to play;
	/// on failure it shows a dialog and plays nothing.
	/// </summary>
	private IEnumerator checkPreviewDownload(SongObject songObject, Action<SongInfo> callback) {
		yield return new WaitForSeconds(0.25f);
		DownloadProgress downloadProgress;
		PreviewableSongObject previewSong = songObject as PreviewableSongObject; // used for dark overlay
		while(true) {
			downloadProgress = MusicDlcManager.PreviewDownloadProgress(songObject.SongInfo.path);
			if(downloadProgress.State == DownloadState.Downloading) {
				if(!previewSong.PreviewButtonDark.gameObject.activeSelf) {
					previewSong.PreviewButtonDark.gameObject.SetActive(true);
				}
				songObject.MainButton.image.fillAmount = downloadProgress.Progress;
			}
			else {
				// Download has failed or was completed, check final state after this iteration
				if(downloadProgress.State == DownloadState.Failed) {
					InformationDialog.Create(Language.Get("additional-gallery-pack-download-failed"));
				}
				songObject.MainButton.image.fillAmount = 1f;
				previewSong.PreviewButtonDark.gameObject.SetActive(false);
				break;
			}
			yield return new WaitForSeconds(0.25f);
		}
	
		// Only restores the button if this download is still the tracked one;
		// cancelPreviewDownload may already have reset it.
		if(previewDownloading == songObject) {
			previewDownloading.MainButton.interactable = true;
			previewDownloading = null;
		}
		
		if(downloadProgress.State == DownloadState.Completed) {
			// wait another frame for MusicPreviewFiles to update their state
			yield return null;
			callback.Invoke(songObject.SongInfo);
		}
	}
	
	/// <summary>
	/// Resets the tracked button's fill, interactivity and overlay, then stops the polling
	/// coroutine so it cannot call back later.
	/// </summary>
	private void cancelPreviewDownload() {
		if(previewDownloading != null) {
			MusicDlcManager.CancelPreviewDownload(previewDownloading.SongInfo.path);
			previewDownloading.MainButton.image.fillAmount = 1f;
			previewDownloading.MainButton.interactable = true;
			((PreviewableSongObject) previewDownloading).PreviewButtonDark.gameObject.SetActive(false);
			previewDownloading = null;
		}
		if(checkPreviewDownloadCoroutine != null) {
			StopCoroutine(checkPreviewDownloadCoroutine);
			checkPreviewDownloadCoroutine = null;
		}
	}
}
