using System;
using System.Linq;
using System.Reflection;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class SceneLoader
{
	private const float DefaultFadeOutDuration = 0.15f;
	private const float DefaultFadeInDuration = 0.4f;

	public static event Action OnBeforeSceneUnload;

	/// <summary>
	/// Holds the latest StartLoadSceneAsync. CompleteLoadSceneAsync activates only this one.
	/// </summary>
	private static AsyncOperation asyncLoad;
	private static CanvasGroup transitioner;

	// each load also sets the sound mutes from the active profile (AudioOverlord's Awake runs before any profile is loaded)
	public static void LoadScene(string sceneName)
	{
		OnBeforeSceneUnload?.Invoke();
		AudioOverlord.SetMuteStatesFromProfile();
		SceneManager.LoadScene(sceneName);
	}

	// createsLoadingSession: a loading screen kept up while the scene loads; the stand-in loads a scene within a frame, so there is none to show
	public static void LoadScene(SceneId id, bool createsLoadingSession = true, float fadeOutDuration = DefaultFadeOutDuration, float fadeInDuration = DefaultFadeInDuration, bool useTransitionAnimation = true)
	{
		string sceneName = SceneName(id);
		if (useTransitionAnimation)
		{
			Transition(fadeOutDuration, fadeInDuration, () => LoadScene(sceneName));
		}
		else
		{
			LoadScene(sceneName);
		}
	}

	public static void StartLoadSceneAsync(SceneId id)
	{
		asyncLoad = SceneManager.LoadSceneAsync(SceneName(id));
		// The scene loads but is not shown until CompleteLoadSceneAsync allows activation.
		asyncLoad.allowSceneActivation = false;
	}

	public static void CompleteLoadSceneAsync(bool createsLoadingSession = true, float fadeOutDuration = DefaultFadeOutDuration, float fadeInDuration = DefaultFadeInDuration)
	{
		if (asyncLoad == null)
		{
			return;
		}

		AsyncOperation operation = asyncLoad;
		// Cleared before the fade, so a second call during the transition returns early.
		asyncLoad = null;
		Transition(fadeOutDuration, fadeInDuration, () =>
		{
			OnBeforeSceneUnload?.Invoke();
			AudioOverlord.SetMuteStatesFromProfile();
			operation.allowSceneActivation = true;
		});
	}

	// the scene's name: the first declared name of its value (ToString may give any of a value's names)
	private static string SceneName(SceneId id)
	{
		// Falls back to ToString when no declared field has the value.
		return typeof(SceneId).GetFields(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(field => (SceneId)field.GetValue(null) == id)?.Name ?? id.ToString();
	}

	// fades the "Scene Transitioner" (made by ApplicationInitializer) in, loads, and fades it out again
	private static void Transition(float fadeOutDuration, float fadeInDuration, Action load)
	{
		if (transitioner == null)
		{
			// Looked up by name until found, then cached. GameObject.Find sees only active
			// objects.
			GameObject transitionerObject = GameObject.Find("Scene Transitioner");
			transitioner = transitionerObject != null ? transitionerObject.GetComponent<CanvasGroup>() : null;
		}
		if (transitioner == null)
		{
			// Without a transitioner the scene loads at once, with no fade.
			load();
			return;
		}

		CanvasGroup group = transitioner;
		// Stops any fade left from an earlier transition. Input stays blocked until the new scene
		// has faded back in.
		group.DOKill();
		group.blocksRaycasts = true;
		group.DOFade(1f, fadeOutDuration).OnComplete(() =>
		{
			load();
			group.DOFade(0f, fadeInDuration).OnComplete(() => group.blocksRaycasts = false);
		});
	}
}
