// The scene table: each scene name (the SceneId names that SceneLoader loads, plus the start-up scene and the story) with its root
// GameObjects, written in the layout form of the views (see UnityEngine.StandIn.Views). Types are found by name when the scene loads,
// so a class that is still missing fails only there. Serialized references left unset get blank placeholders (Placeholders.FillScene).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

namespace FluteMaster.Host
{
	public static class Scenes
	{
		public static readonly Dictionary<string, string[]> Table = new Dictionary<string, string[]>
		{
			["Startup"] = new[]
			{
				"""{"name": "App Startup", "components": ["AppStartup", "PrivacyPolicyUpdater", "DlcUpdater"]}""",
			},
			["Opening_LAB_TODO_RENAME"] = new[]
			{
				"""
				{"name": "Logos", "components": [{"type": "LogosSceneController", "fields": {"sections": [
					{"Section": {"ref": "Studio Logo"}, "Duration": 1.5},
					{"Section": {"ref": "Game Logo"}, "Duration": 1.5}]}}],
				 "children": [
					{"name": "Studio Logo", "active": false, "components": ["CanvasGroup"],
					 "children": [{"name": "Text", "components": [{"type": "TextMeshProUGUI", "fields": {"text": "Brarolor Labs"}}]}]},
					{"name": "Game Logo", "active": false, "components": ["CanvasGroup"],
					 "children": [{"name": "Text", "components": [{"type": "TextMeshProUGUI", "fields": {"text": "Flute Master"}}]}]}]}
				""",
			},
			["ProfileChooser"] = new[]
			{
				"""
				{"name": "Profile Chooser", "components": [
					{"type": "ProfileChooserSceneController", "fields": {
						"profileLabel": {"ref": "Title"},
						"UsernamePrefab": {"res": "Prefabs/Username Object"},
						"UsernamesParent": {"ref": "Scroll Area/Usernames"},
						"ScrollRectArea": {"ref": "Scroll Area"}}},
					"InputContextComponent"],
				 "children": [
					{"name": "Title", "components": ["TextMeshProUGUI"]},
					{"name": "Scroll Area", "components": ["ScrollRect"], "children": [{"name": "Usernames"}]},
					{"name": "New Profile", "components": [{"type": "Button", "fields": {"onClick": [{"call": ":ProfileChooserSceneController.OnCreateProfileButtonClick"}]}}],
					 "children": [{"name": "Text", "components": [{"type": "TextMeshProUGUI", "fields": {"text": "+"}}]}]}]}
				""",
			},
			["MainMenu"] = new[]
			{
				"""
				{"name": "Main Menu", "components": [{"type": "MainMenuSceneController", "fields": {
					"playButton": {"ref": "Play"}, "profilesButton": {"ref": "Profiles"}, "optionsButton": {"ref": "Options"},
					"linksButton": {"ref": "Links"}, "exitButton": {"ref": "Exit"}}}],
				 "children": [
					{"name": "Play", "components": ["Button"], "children": [{"name": "Text", "components": ["TextMeshProUGUI"]}]},
					{"name": "Profiles", "components": ["Button"], "children": [{"name": "Text", "components": ["TextMeshProUGUI"]}]},
					{"name": "Options", "components": ["Button"], "children": [{"name": "Text", "components": ["TextMeshProUGUI"]}]},
					{"name": "Links", "components": ["Button"], "children": [{"name": "Text", "components": ["TextMeshProUGUI"]}]},
					{"name": "Exit", "components": ["Button"], "children": [{"name": "Text", "components": ["TextMeshProUGUI"]}]}]}
				""",
			},
			["SongSelect"] = new[] { """{"name": "Music Selection", "components": ["MusicSelectionSceneController", "InputContextComponent"]}""" },
			["NoteLearningIntro"] = new[] { """{"name": "Finger Tutorial", "components": ["FingerTutorialSceneController", "InputContextComponent"]}""" },
			["SongDisplay"] = new[] { """{"name": "Tower Intro", "components": ["GameTowerAnimationSceneController"]}""" },
			["Game_PlaySongScreen"] = new[] { """{"name": "Game", "components": ["GameController", "InputContextComponent"]}""" },
			["FluteGameCompleted"] = new[] { """{"name": "Game Completed", "components": ["GameCompletedSceneController"]}""" },
			["Credits"] = new[] { """{"name": "Credits", "components": ["CreditsSceneController"]}""" },
			["Story"] = new[] { """{"name": "Story", "components": ["StorySceneController"]}""" },
		};

		public static void Register()
		{
			foreach (KeyValuePair<string, string[]> scene in Table)
			{
				string[] roots = scene.Value;
				string name = scene.Key;
				Engine.Scenes[name] = () => Build(name, roots);
			}
		}

		// Builds the roots live in the scene being loaded (the engine holds Awake back until the scene is whole), then fills the gaps.
		private static void Build(string name, string[] roots)
		{
			List<GameObject> built = new List<GameObject>();
			foreach (string layout in roots)
			{
				GameObject root = Views.Build(layout, "scene " + name, true);
				if (root != null)
				{
					built.Add(root);
				}
			}
			Placeholders.FillScene(built);
		}
	}
}
