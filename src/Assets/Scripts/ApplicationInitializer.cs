using System;
using DG.Tweening;
using LegacyUserdataNamespace;
using UnityEngine;
using UnityEngine.Analytics;

/// <summary>
/// Everything that runs before the first scene is loaded at the start of runtime.
///     Only put here code that should apply between scenes aswell.
///
/// Any GameObject created in this script should also have the component
/// DestroyPrevention which prevents the object to be destroyed when another
/// scene is loaded.
/// </summary>
public class ApplicationInitializer
{
    /// <summary>
    /// Runs once per launch before the first scene's objects get Awake, so all hooks and key
    /// delegates below exist before scene code uses them.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    private static void OnBeforeSceneLoadRuntimeMethod()
    {
        // Disable unity analytics (to avoid gdpr complaints and such..)
        Analytics.enabled = false;
        Analytics.deviceStatsEnabled = false;
        Analytics.limitUserTracking = true;
        PerformanceReporting.enabled = false;

        // Init dotween
        DOTween.Init();

        // Clean up all dynamically added input contexts on scene unload
        SceneLoader.OnBeforeSceneUnload += InputContextManager.ClearContexts;

        // Link button add-ons to sfx volume
        ButtonAddonsConfiguration.GetSoundsVolume = () => { return UserProfile.Active.UseSfx ? 1f : 0f; };

        // Init userdata serializer
        Userdata.GetXorKey = ProtectedData.GetUserdataXorKey;

        // Init userdata io
        AESThenHMACUserdataIO.GetCryptKey = ProtectedData.GetCryptKey;
        AESThenHMACUserdataIO.GetAuthKey = ProtectedData.GetAuthKey;

        // Create Event System for the UI
        GameObject eventSystem = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/[Event System]"));
        // Instantiate adds "(Clone)" to the name; resetting it keeps the plain prefab name.
        eventSystem.name = "[Event System]";
        // Keeps this object alive across scene loads.
        UnityEngine.Object.DontDestroyOnLoad(eventSystem);

        // Create Application prefab
        GameObject app = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/[Application]"));
        app.name = "[Application]";
        UnityEngine.Object.DontDestroyOnLoad(app);

        // Create Scene Transitioner
        GameObject sceneTransitioner = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/Scene Transitioner"));
        sceneTransitioner.name = "Scene Transitioner";
        // As a child of the persistent application root it also survives scene loads; false keeps
        // its prefab local transform.
        sceneTransitioner.transform.SetParent(app.transform, false);

        SetupEditorStuff();
    }

    private static void SetupEditorStuff()
    {
    }
}
