/*
 * Profile chooser scene: lists each saved profile as a UsernameObject row and lets the user pick,
 * create or delete one by mouse or keyboard. Rows raise events that this controller handles, and
 * keyboard keys are mapped to the same row buttons through a KeyboardItemListSelector. Picking a
 * profile records its name in Internal/last_user.txt, loads it with its scores and language, and
 * opens the main menu. Deleting removes the profile's Users folder and rebuilds the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ProfileChooserSceneController : MonoBehaviour, IInputMapper
{
	[SerializeField] private TextMeshProUGUI profileLabel = default;

	public UsernameObject UsernamePrefab;
	public GameObject BlurredBackground;
	public Transform UsernamesParent;
	public ScrollRect ScrollRectArea;
	public GameObject ScrollBarHandle;
	public Slider ScrollBar;
	public Image FaderImage;

	public RectTransform PapyrusLeftTransform;
	public RectTransform PapyrusRightTransform;
	public RectTransform MaskTransform;

	private KeyboardItemListSelector keyboardSelector;

	private void Awake()
	{
		// Rows raise these events on click; the listeners are removed in OnDestroy so a destroyed
		// scene no longer handles them.
		Events.AddListener<UserDeleteButtonClickEvent>(onDeleteButtonClicked);
		Events.AddListener<UserButtonClickEvent>(onUserButtonClicked);
	}

	private void OnDestroy()
	{
		Events.RemoveListener<UserDeleteButtonClickEvent>(onDeleteButtonClicked);
		Events.RemoveListener<UserButtonClickEvent>(onUserButtonClicked);
	}

	void Start()
	{
		// Coming back from the main menu keeps the blurred background and skips the fade-in;
		// otherwise the background is hidden and the fader fades out over one second.
		if (Overlord.CameFromMainMenu)
			FaderImage.gameObject.SetActive(false);
		else
		{
			BlurredBackground.SetActive(false);
			FaderImage.DOFade(0f, 1f);
		}

		// From() makes the tweens start at these offsets and move to the current layout, so the
		// papyrus halves slide in and the mask opens from zero width.
		PapyrusLeftTransform.DOLocalMoveX(-5f, 1f).From().SetEase(Ease.OutBounce);
		PapyrusRightTransform.DOLocalMoveX(5f, 1f).From().SetEase(Ease.OutBounce);
		MaskTransform.DOSizeDelta(new Vector2(0f, MaskTransform.sizeDelta.y), 1f).From();

		// The selector must exist before populateUsernames, which sets its item count.
		keyboardSelector = new KeyboardItemListSelector(true);
		populateUsernames();
		// With no profiles at all, the create-profile dialog opens straight away.
		if(UsernamesParent.childCount == 0)
		{
			UsernameInputDialog.Create(createUser, null);
		}

		profileLabel.text = Language.Get("flute-master/opening/profiles");
	}

	public void Register(IInputContext context)
	{
		context.AddKeyListener(KeyCode.DownArrow, KeyState.PressedThisFrame, HandleArrows);
		context.AddKeyListener(KeyCode.UpArrow, KeyState.PressedThisFrame, HandleArrows);
		context.AddKeyListener(KeyCode.KeypadEnter, KeyState.PressedThisFrame, HandleEnterAndDelete);
		context.AddKeyListener(KeyCode.Return, KeyState.PressedThisFrame, HandleEnterAndDelete);
		context.AddKeyListener(KeyCode.Delete, KeyState.PressedThisFrame, HandleEnterAndDelete);
		context.AddKeyListener(KeyCode.Escape, KeyState.PressedThisFrame, HandleEsc);
	}

	private bool HandleArrows(KeyCode key, KeyState state)
	{

		if (key == KeyCode.DownArrow)
		{
			keyboardSelector.Next();
		}
		else
		{
			keyboardSelector.Previous();
		}

		int newIndex = keyboardSelector.SelectedIndex;
		// The selector's index is used as the child index under UsernamesParent, so the row order
		// must match the selector's items.
		UsernameObject newSelectedUsername = UsernamesParent.GetChild(newIndex).GetComponent<UsernameObject>();
		EventSystem.current.SetSelectedGameObject(newSelectedUsername.UsernameButton);
		Events.Raise(new KeyboardItemSelectionEvent { Object = newSelectedUsername.UsernameButton });

		return true;
	}

	private bool HandleEnterAndDelete(KeyCode key, KeyState state)
	{
		int selectedIndex = keyboardSelector.SelectedIndex;

		if (selectedIndex >= 0 && selectedIndex < UsernamesParent.childCount)
		{
			UsernameObject selectedUsername = UsernamesParent.GetChild(selectedIndex).GetComponent<UsernameObject>();
			if (selectedUsername != null)
			{
				GameObject buttonObject;
				// Delete targets the row's delete button; Enter and Return target the row's
				// username button.
				if (key == KeyCode.Delete)
				{
					buttonObject = selectedUsername.DeleteButton;
				}
				else
				{
					buttonObject = selectedUsername.UsernameButton;
				}

				PointerEventData pe = new PointerEventData(EventSystem.current);
				// Sends a submit event to the chosen button, the same path a UI submit uses, so
				// its click handler and the events raised from it run.
				ExecuteEvents.Execute(buttonObject, pe, ExecuteEvents.submitHandler);
				return true;
			}
		}

		// Returns false when the selected index is outside the rows or the row has no
		// UsernameObject.
		return false;
	}

	private bool HandleEsc(KeyCode key, KeyState state)
	{
		// Escape returns to the main menu only when a profile is active and the scene was opened
		// from the main menu; the flag is cleared on the way out.
		if (UserProfile.Active != null && Overlord.CameFromMainMenu)
		{
			Overlord.CameFromMainMenu = false;
			SceneLoader.LoadScene(SceneId.MainMenu, false, 0.15f, 0.4f);
			return true;
		}

		return false;
	}

	private void populateUsernames()
	{
		foreach (Transform child in UsernamesParent)
		{
			// Destroy takes effect at the end of the frame, so old rows are also deactivated to
			// disappear at once.
			child.gameObject.SetActive(false);
			Destroy(child.gameObject);
		}

		var users = UserProfile.ListUsers();

		foreach (var username in users)
		{
			UsernameObject usernameObject = Instantiate(UsernamePrefab);
			usernameObject.transform.SetParent(UsernamesParent, false);
			usernameObject.SetName(username);
		}

		keyboardSelector.SetItemCount(users.Length);
		// The scrollbar handle is shown only for more than four profiles.
		ScrollBarHandle.SetActive(users.Length > 4);
		StartCoroutine(delayedScrollBarToTop());
	}

	IEnumerator delayedScrollBarToTop()
	{
		// Waits until the end of the frame so the new rows are laid out before the list is
		// scrolled to the top (1 is the top).
		yield return new WaitForEndOfFrame();

		ScrollRectArea.verticalNormalizedPosition = 1;
		ScrollBar.value = 1;
	}

	private void onUserButtonClicked(UserButtonClickEvent ev)
	{
		enterWithUser(ev.User.Name);
	}

	private void enterWithUser(string name)
	{
		// The name is written before loading, so it is recorded even if the load leaves no active
		// profile, in which case the scene stays open.
		UnifiedIO.Directory.Create ("Internal");
		UnifiedIO.File.WriteText ("Internal/last_user.txt", name);
		UserProfile.Load(name);

		if (UserProfile.Active == null)
		{
			return;
		}

		UserProfile.Active.LoadScores();
		Language.Load(UserProfile.Active.Language, false);
		Overlord.CameFromOpening = true;
		Overlord.LastMusicListWasDlc = false;

		SceneLoader.LoadScene(SceneId.MainMenu, false, 0.15f, 0.4f);
	}

	private void onDeleteButtonClicked(UserDeleteButtonClickEvent ev)
	{
		onDeleteUser(ev.User.Name);
	}

	private void onDeleteUser(string name)
	{
		ConfirmationDialog.Create(Language.Get("flute-master/opening/delete") + "\n(" + name + ")",
			() =>
			{
				onDeleteDialogOk(name);
			}, null, null, null);
	}

	void onDeleteDialogOk (string username)
	{
		// Deletes the profile's whole Users folder. If it was the active profile, none is active
		// afterwards.
		UnifiedIO.Directory.Delete("Users/" + username);
		if (UserProfile.Active != null && UserProfile.Active.Name == username) {
			UserProfile.Active = null;
		}
		populateUsernames ();
	}

	public void OnCreateProfileButtonClick()
	{
		UsernameInputDialog.Create(createUser, null);
	}

	void createUser (string username)
	{
		// Trimmed names that end up empty are ignored.
		username = username.Trim ();
		if (username.Length == 0) {
			return;
		}

		// The name becomes a folder name under Users, so characters invalid in file names become
		// '_'. Example: "a/b" becomes "a_b", which then collides with an existing "a_b".
		foreach (char invalidChar in getInvalidFileNameChars()) {
			username = username.Replace (invalidChar, '_');
		}
		// An existing folder with the same name makes this return without any message, so
		// duplicates are never created.
		if (UnifiedIO.Directory.Exists ("Users/" + username)) {
			return;
		}
		UserProfile.LoadDefault ();
		UserProfile.Active.Name = username;
		UserProfile.Active.Language = Language.CurrentZone;

		// A profile named UserProfile.HackzUserName starts at song level 10, sublevel 0, with the
		// first-time flags cleared and every note from 0 to Flute.NUniqueNotes - 1 learned.
		if (username == UserProfile.HackzUserName) {

			UserProfile.Active.SongLevelProgress = 10;
			UserProfile.Active.SongSublevelProgress = 0;
			UserProfile.Active.IsFirstTime = false;
			UserProfile.Active.IsFirstTimeBonusMusics = false;
			UserProfile.Active.IsFirstTimeOpenCoverFlow = false;
			for (int i = 0; i < Flute.NUniqueNotes; i++) {
				UserProfile.Active.AddLearnedNote (i);
			}
		}
		// Saved before entering, since enterWithUser reloads the profile by name.
		UserProfile.Save ();
		enterWithUser (username);
	}

	private static char[] getInvalidFileNameChars()
	{
		return System.IO.Path.GetInvalidFileNameChars ();
	}
}

/// <summary>
/// Payload raised by a row's delete button; the controller reads User.Name.
/// </summary>
public class UserDeleteButtonClickEvent
{
	public UsernameObject User;
}

/// <summary>
/// Payload raised by a row's username button; the controller reads User.Name.
/// </summary>
public class UserButtonClickEvent
{
	public UsernameObject User;
}
