/*
 * Runs start-up as one coroutine. The plain hooks run first, in order, then each
 * CompatibilityUpdater in the scene runs to its end, one after another, each given the version
 * read before any change. A language chooser runs when no last user loads, and an unlock dialog
 * runs without the full version. The last-run version is stored only after all of that, just
 * before RunApp.
 */
using System;
using System.Collections;
using UnityEngine;

// The start-up scene: runs the hooks in order, waiting on the updaters and dialogs, then RunApp.
public abstract class AppStartupBase : MonoBehaviour
{
	protected abstract void InitializePrioritizedSystems();
	protected abstract int LoadLastRunAppVersion();
	protected abstract void UpdateLastRunAppVersion();
	protected abstract void RunPrioritizedCompatibilityUpdates(int lastRunVersion);
	protected abstract void InitializeOtherSystems();
	protected abstract void SetupRuntimeSettings();
	protected abstract bool LoadLastUser();
	protected abstract void CallLanguageChooser(Action onLanguageChosen);
	protected abstract void DisplayUnlockDialog(Action onContinue);
	protected abstract void RunApp();

	private IEnumerator Start()
	{
		InitializePrioritizedSystems();
		int lastRunVersion = LoadLastRunAppVersion();
		RunPrioritizedCompatibilityUpdates(lastRunVersion);
		InitializeOtherSystems();
		SetupRuntimeSettings();

		foreach (CompatibilityUpdater updater in FindObjectsOfType<CompatibilityUpdater>())
		{
			yield return StartCoroutine(updater.ExecuteUpdate(lastRunVersion));
		}

		if (!LoadLastUser())
		{
			bool languageChosen = false;
			CallLanguageChooser(() => languageChosen = true);
			// Waits on the callback: if it is never called, start-up stops here and RunApp never
			// runs.
			yield return new WaitUntil(() => languageChosen);
		}

		if (!Userdata.HasFeature(AppFeatures.FullVersion))
		{
			bool canContinue = false;
			DisplayUnlockDialog(() => canContinue = true);
			yield return new WaitUntil(() => canContinue);
		}

		UpdateLastRunAppVersion();
		RunApp();
	}
}
