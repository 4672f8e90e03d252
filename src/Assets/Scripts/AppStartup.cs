/*
 * Runs the app's startup steps through overrides of AppStartupBase. The last run's version number
 * is read from Internal/version.txt; version 0 stands for a first run. That number selects which
 * one-off data migrations run before profiles or language files load. The steps also start online
 * services, reload the last used profile from Internal/last_user.txt (which the profile chooser
 * writes), and open the language-choice and unlock dialogs. RunApp then hands control to the
 * Opening scene.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using TMPro;
using System.Linq;
using System.IO;

public class AppStartup : AppStartupBase
{
    protected override void InitializePrioritizedSystems()
	{
    }

	protected override int LoadLastRunAppVersion() {
		// A missing file yields 0, so a fresh install counts as older than every migration
		// threshold and all of them run. Int32.Parse throws if the file holds anything other than
		// an integer.
		if (UnifiedIO.File.Exists ("Internal/version.txt")) {
			return Int32.Parse (UnifiedIO.File.ReadText ("Internal/version.txt"));
		}
		return 0;
	}

	protected override void UpdateLastRunAppVersion() {
		// The folder is created first so WriteText has a directory to write into.
		UnifiedIO.Directory.Create ("Internal");
		UnifiedIO.File.WriteText ("Internal/version.txt", Version.Number.ToString());
	}

	// the goal here is to perform versioning compatibilities (excluding settings or followup updates) that need to complete before the game start processes such as user profile load or language file load
	protected override void RunPrioritizedCompatibilityUpdates(int lastRunVersion)
	{
		// Each check is separate and they are not in version order, so one old install can run
		// several updates. Example: lastRunVersion 34200 skips the first and third and runs
		// MoveToNewPersistentDataPath_NotarizedApps (below 35402) and ConvertProfilesToJson (below
		// 34500).
		if (lastRunVersion < 34100)
			MoveToNewPersistentDataPath ();
		if (lastRunVersion < 35402)
			MoveToNewPersistentDataPath_NotarizedApps ();
		if (lastRunVersion < 30002)
			AddLearnedNotesToProfiles ();
		if (lastRunVersion < 34500)
			ConvertProfilesToJson();
		
	}

	static void MoveToNewPersistentDataPath() {
		// Looks for the old data folder by going two directory levels above the current persistent
		// data path and appending a fixed relative path.
		string oldDataPath = Path.Combine (Path.GetDirectoryName (Path.GetDirectoryName (Application.persistentDataPath)), "Brarolor Labs/Flute Master");
		if (Directory.Exists (oldDataPath)) {
			copyDirectory (oldDataPath, Application.persistentDataPath);
		}
	}

    static void MoveToNewPersistentDataPath_NotarizedApps()
    {
    }

	/// <summary>
	/// Rebuilds each profile's learned-note set from its song level progress, one note per reached
	/// level, in unlock order.
	/// </summary>
	static void AddLearnedNotesToProfiles()
	{
		string[] profileNames = UserProfile.ListUsers();
		int[] notesUnlockOrder = LearnedNotes.NotesUnlockOrderInt;
		foreach (string profileName in profileNames) {
			UserProfile.Load (profileName);
			if (UserProfile.Active == null) {
				Debug.LogError ("User profile null after loading: " + profileName);
				continue;
			}
			int songLevelProgress = UserProfile.Active.SongLevelProgress;
			// Capping at the table length keeps the index in range when progress exceeds the
			// number of unlockable notes.
			int numNotesSummarised = Mathf.Min (notesUnlockOrder.Length, songLevelProgress);
			for (int i = 0; i < numNotesSummarised; i++) {
				// The note for the level currently reached counts only if its tutorial was done.
				// Example: progress 3 with no tutorial adds notes at indices 0 and 1 and leaves
				// index 2 out. When progress is beyond the table, the last index is never progress
				// - 1, so every note is added.
				if (i != songLevelProgress - 1 || UserProfile.Active.DidThisNoteTutorial)
					UserProfile.Active.AddLearnedNote (notesUnlockOrder [i]);
			}
			UserProfile.Save ();
		}
		// Unloading at the end leaves no profile active, so later startup code does its own load.
		UserProfile.UnLoad ();
	}

	/// <summary>
	/// Loads every listed profile once and then unloads, leaving no profile active.
	/// </summary>
	static void ConvertProfilesToJson()
	{
		foreach (string profileName in UserProfile.ListUsers()) {
			UserProfile.Load(profileName);
		}

		UserProfile.UnLoad ();
	}

	/// <summary>
	/// Merges a folder tree into a destination without overwriting. A file is copied only when no
	/// file of that name already exists at the destination.
	/// </summary>
	static void copyDirectory (string sourcePath, string destinationPath)
	{
		string[] files = Directory.GetFiles (sourcePath);
		foreach (string f in files) {
			string fileName = Path.GetFileName (f);
			string destinationFile = Path.Combine (destinationPath, fileName);
			if (!File.Exists (destinationFile)) {
				File.Copy (f, destinationFile);
			}
		}

		string[] directories = Directory.GetDirectories (sourcePath);
		foreach (string d in directories) {
			string directoryName = Path.GetFileName (d);
			string destinationDirectory = Path.Combine (destinationPath, directoryName);
			// A subdirectory that already exists at the destination is skipped whole; its contents
			// are not merged or recursed into.
			if (!Directory.Exists (destinationDirectory)) {
				Directory.CreateDirectory (destinationDirectory);
				copyDirectory (d, destinationDirectory);
			}
		}
	}

	protected override void InitializeOtherSystems()
	{
        if (!Defines.NO_INTERNET_VERSION)
        {
            // Skipped, together with the achievements and leaderboards setup, when
            // Defines.NO_INTERNET_VERSION is set.
            MusicDlcManager.UpdateDlcList(null);
            Achievements.Initialize();
            Leaderboards.Initialize();
        }
    }

	protected override void SetupRuntimeSettings()
	{
		// Keeps the device screen from dimming or sleeping while the app runs.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	/// <summary>
	/// Returns true only when a saved name exists and UserProfile.Load leaves an active profile.
	/// That profile's scores and language are then loaded as well. A missing file or a failed load
	/// returns false.
	/// </summary>
	protected override bool LoadLastUser() {
        string activeProfile = null;
        if (UnifiedIO.File.Exists ("Internal/last_user.txt"))
		{
			activeProfile = UnifiedIO.File.ReadText ("Internal/last_user.txt");  
		}

        if (activeProfile != null)
		{
			UserProfile.Load (activeProfile);
			if (UserProfile.Active != null) {
				UserProfile.Active.LoadScores ();
				Language.Load (UserProfile.Active.Language, false);
                return true;
			}
		} 
        return false;
	}

	protected override void CallLanguageChooser(Action onLanguageChosen)
	{
        LanguageChooserDialog dialog = LanguageChooserDialog.Create (null);
        // The dialog's click blocker is turned off here.
        dialog.ClickBlocker.gameObject.SetActive(false);
        // The callback fires after the confirm animation ends, not when the button is pressed.
        dialog.OnEndAnimationAfterConfirm += onLanguageChosen;
	}

	protected override void DisplayUnlockDialog(System.Action onContinue)
	{
		// The same continuation is passed as both of the first two callbacks, so either of those
		// paths resumes startup.
		UnlockFullVersionDialogBase dialog = UnlockFullVersionDialogBase.Create(onContinue, onContinue, null, null, true, false, true, false);
		dialog.ClickBlocker.gameObject.SetActive(false);
	}

	protected override void RunApp()
	{
		SceneLoader.LoadScene (SceneId.Opening, false, 0.15f, 0.4f);
	}
}
