// The scene table: each scene name (the SceneId names that SceneLoader loads, plus the start-up scene and the story) with its root
// GameObjects, written in the layout form of the views (see UnityEngine.StandIn.Views). Types are found by name when the scene loads,
// so a class that is still missing fails only there. Serialized references left unset get blank placeholders (Placeholders.FillScene).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

namespace FluteMaster.Host
{
	/// <summary>
	/// Holds the layout text of every scene and hands each one to the engine as a builder that runs
	/// later. GameHost.Start calls Engine.Reset, then Register, and only then loads
	/// GameHost.StartupScene, so the "Startup" key in Table must keep the same spelling as that
	/// constant for the start-up load to reach this entry. The host's "load SCENE" command passes
	/// its argument straight to SceneManager.LoadScene, so the keys of Table are also the names a
	/// command script can load. Labels written here matter to the host's click by label: it
	/// compares trimmed text case-insensitively and takes the last active match, so with the pause
	/// menu open both "Music List" and "DLC Music List" read "Music list" and the later one, "DLC
	/// Music List", is the one clicked.
	/// </summary>
	public static class Scenes
	{
		/// <summary>
		/// Maps each scene name to its root layouts, one string per root GameObject, in the order
		/// Build creates them; Game_PlaySongScreen, for one, has "Game" and then an inactive "End
		/// Screen". A "ref" spells the child names below the scene root, joined by '/', so in
		/// SongSelect "Main List" (the root's own child) and "Global/Main List" (the button under
		/// Global) stay apart. SongSelect's text is spliced around Gallery.Children at a point
		/// where the children array is still open and the previous entry already ends in a comma,
		/// so that text has to be whole child entries, each followed by a comma, for the layout to
		/// stay well formed.
		/// </summary>
		public static readonly Dictionary<string, string[]> Table = new Dictionary<string, string[]>
		{
			["Startup"] = new[]
			{
				"""{"name": "App Startup", "components": ["AppStartup", "PrivacyPolicyUpdater", "DlcUpdater"]}""",
			},
			["Opening"] = new[]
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
					{"name": "Exit", "components": ["Button"], "children": [{"name": "Text", "components": ["TextMeshProUGUI"]}]},
					{"name": "Trial Banner", "components": ["TrialModeBannerVisibility", "TrialModeBannerButton"],
					 "children": [{"name": "Text", "components": [{"type": "TextMeshProUGUI", "fields": {"text": "Trial version: unlock the full game"}}]}]}]}
				""",
			},
			["SongSelect"] = new[]
			{
				"""
				{"name": "Music Selection", "components": [
					{"type": "MusicSelectionSceneController", "fields": {
						"musicListPrefab": {"res": "Prefabs/Music List"}, "sheetMenuPrefab": {"res": "Prefabs/Music Sheet Menu"},
						"coverFlow": {"ref": "Cover Flow"}, "coverFlowGameObject": {"ref": "Cover Flow"},
						"coverDetails": {"ref": "Cover Details"}, "coverDetailsTransform": {"ref": "Cover Details"},
						"globalObjectsParent": {"ref": "Global"},
						"sceneBackButton": {"ref": "Global/Back"}, "switchToRecorderModeButton": {"ref": "Global/Recorder Mode"},
						"dlcListButton": {"ref": "Global/Bonus Music"}, "mainListButton": {"ref": "Global/Main List"},
						"clearTransactionsButton": {"ref": "Global/Clear Transactions"}, "newPurchaseInformationButton": {"ref": "Global/New Purchase"},
						"purchaseInformationImage": {"ref": "Global/New Purchase"}, "purchaseInformationText": {"ref": "Global/New Purchase/Text"},
						"customListToggle": {"ref": "Global/Custom Songs"}, "autoPlaySlider": {"ref": "Global/Auto Play"},
						"mainListMovableParent": {"ref": "Main List"}, "papyrusTop": {"ref": "Main List/Papyrus Top"},
						"papyrusBottom": {"ref": "Main List/Papyrus Bottom"}, "mask": {"ref": "Main List/Mask"}, "musicListParent": {"ref": "Main List/Mask"}}}],
				 "children": [
					{"name": "Main List", "children": [{"name": "Papyrus Top"}, {"name": "Mask"}, {"name": "Papyrus Bottom"}]},
				""" + Gallery.Children + """
					{"name": "Global", "children": [
						{"name": "Back", "components": ["Image", "Button"], "children": [{"name": "Text", "components": [{"type": "TextMeshProUGUI", "fields": {"text": "Back"}}]}]},
						{"name": "Recorder Mode", "components": ["Image", "Button"], "children": [{"name": "Text", "components": [{"type": "TextMeshProUGUI", "fields": {"text": "Switch to recorder mode"}}]}]},
						{"name": "Bonus Music", "components": ["Image", "Button"], "children": [{"name": "Text", "components": [{"type": "TextMeshProUGUI", "fields": {"text": "Bonus music"}}]}]},
						{"name": "Main List", "components": ["Image", "Button"], "children": [{"name": "Text", "components": [{"type": "TextMeshProUGUI", "fields": {"text": "Main list"}}]}]},
						{"name": "Clear Transactions", "active": false, "components": ["Image", "Button"]},
						{"name": "New Purchase", "components": ["Image", "Button", {"type": "HoverAdditionalListButton", "fields": {"NewPurchaseInformationParent": {"ref": "Global/New Purchase"}}}], "children": [{"name": "Text", "components": ["TextMeshProUGUI"]}]},
						{"name": "Custom Songs", "components": ["Toggle"], "children": [{"name": "Label", "components": [{"type": "TextMeshProUGUI", "fields": {"text": "Custom songs"}}]}]},
						{"name": "Auto Play", "components": ["Slider"]}]}]}
				""",
			},
			["NoteLearningIntro"] = new[]
			{
				"""
				{"name": "Finger Tutorial", "components": [{"type": "FingerTutorialSceneController", "fields": {
					"FingerTutorialPrefab": {"res": "Prefabs/Finger Tutorial"}, "HintsController": {"ref": "Hints"}, "TutorialPlayer": {"ref": "Tutorial Player"},
					"menuRightUIParent": {"ref": "Right Menu UI"}, "menuRightGameParent": {"ref": "Right Menu Game"},
					"menuRightBackgroundImage": {"ref": "Right Menu Background"}, "hintsParent": {"ref": "Hints"},
					"toTutorialButton": {"ref": "To Tutorial"}, "toBoardButton": {"ref": "To Board"}, "skipButton": {"ref": "Skip"}}}],
				 "children": [
					{"name": "Right Menu Background", "components": ["SpriteRenderer"]},
					{"name": "Right Menu Game", "active": false, "children": [
						{"name": "Positions", "components": [{"type": "GamePositions", "fields": {
							"FrontPlayingSpots": [{"ref": "Right Menu Game/Positions/Spot 0"}, {"ref": "Right Menu Game/Positions/Spot 1"}, {"ref": "Right Menu Game/Positions/Spot 2"},
								{"ref": "Right Menu Game/Positions/Spot 3"}, {"ref": "Right Menu Game/Positions/Spot 4"}, {"ref": "Right Menu Game/Positions/Spot 5"},
								{"ref": "Right Menu Game/Positions/Spot 6"}],
							"BackPlayingSpot": {"ref": "Right Menu Game/Positions/Back Spot"}, "NoteStartSpot": {"ref": "Right Menu Game/Positions/Note Start"},
							"OffScreenSpot": {"ref": "Right Menu Game/Positions/Off Screen"}}}],
						 "children": [
							{"name": "Spot 0", "components": [{"type": "RectTransform", "fields": {"localPosition": {"x": 10, "y": 3}}}]},
							{"name": "Spot 1", "components": [{"type": "RectTransform", "fields": {"localPosition": {"x": 10, "y": 2}}}]},
							{"name": "Spot 2", "components": [{"type": "RectTransform", "fields": {"localPosition": {"x": 10, "y": 1}}}]},
							{"name": "Spot 3", "components": [{"type": "RectTransform", "fields": {"localPosition": {"x": 10, "y": 0}}}]},
							{"name": "Spot 4", "components": [{"type": "RectTransform", "fields": {"localPosition": {"x": 10, "y": -1}}}]},
							{"name": "Spot 5", "components": [{"type": "RectTransform", "fields": {"localPosition": {"x": 10, "y": -2}}}]},
							{"name": "Spot 6", "components": [{"type": "RectTransform", "fields": {"localPosition": {"x": 10, "y": -3}}}]},
							{"name": "Back Spot", "components": [{"type": "RectTransform", "fields": {"localPosition": {"x": 10, "y": -4}}}]},
							{"name": "Note Start", "components": [{"type": "RectTransform", "fields": {"localPosition": {"x": -20, "y": 0}}}]},
							{"name": "Off Screen"}]},
						{"name": "Graphics"},
						{"name": "Flames", "components": [{"type": "TowerFlames", "fields": {"PlayingPositionsContainer": {"ref": "Right Menu Game/Flames"}, "gamePositions": {"ref": "Right Menu Game/Positions"}}}]},
						{"name": "Tail Particles", "components": [{"type": "TailParticleSystemController", "fields": {
							"NotePlayer": {"ref": "Tutorial Player"}, "TailParticleSystemsParent": {"ref": "Right Menu Game/Tail Particles"}, "gamePositions": {"ref": "Right Menu Game/Positions"}}}]}]},
					{"name": "Right Menu UI", "active": false, "components": [{"type": "CanvasGroup", "fields": {"alpha": 0}}], "children": [
						{"name": "Play Helper", "components": ["TextMeshProUGUI"]},
						{"name": "Meter", "components": [{"type": "CanvasGroup", "fields": {"alpha": 0}}, {"type": "PlayingIndicatorFiller", "fields": {"filler": {"ref": "Right Menu UI/Meter/Fill"}, "glow": {"ref": "Right Menu UI/Meter/Glow"}}}],
						 "children": [{"name": "Fill", "components": [{"type": "Image", "fields": {"type": "Filled"}}]}, {"name": "Glow", "components": ["Image"]}]},
						{"name": "Buttons Meter", "components": [{"type": "CanvasGroup", "fields": {"alpha": 0}}, {"type": "PlayingIndicatorFiller", "fields": {"filler": {"ref": "Right Menu UI/Buttons Meter/Fill"}, "glow": {"ref": "Right Menu UI/Buttons Meter/Glow"}}}],
						 "children": [{"name": "Fill", "components": [{"type": "Image", "fields": {"type": "Filled"}}]}, {"name": "Glow", "components": ["Image"]}]},
						{"name": "Buttons", "components": [{"type": "PlaySongWithButtonsMode", "fields": {"noRecorderModeButtonsParent": {"ref": "Right Menu UI/Buttons/Notes"}}}], "children": [
							{"name": "Notes", "active": false, "children": [{"name": "B", "components": ["Image"]}, {"name": "A", "components": ["Image"]}, {"name": "G", "components": ["Image"]},
								{"name": "F", "components": ["Image"]}, {"name": "E", "components": ["Image"]}, {"name": "D", "components": ["Image"]}, {"name": "C", "components": ["Image"]}]}]}]},
					{"name": "Tutorial Player", "components": [{"type": "FingerTutorialPlaySong", "fields": {
						"NotePlayPrefab": {"res": "Prefabs/Finger Tutorial/Note Play"}, "NoteTailPrefab": {"res": "Prefabs/Finger Tutorial/Note Tail"},
						"microphone": {"ref": "Tutorial Player/Microphone"}, "GraphicsContainer": {"ref": "Right Menu Game/Graphics"}, "PlayingPositions": {"ref": "Right Menu Game/Flames"},
						"TailParticleSystemController": {"ref": "Right Menu Game/Tail Particles"}, "buttonsMode": {"ref": "Right Menu UI/Buttons"},
						"fillerForRecorder": {"ref": "Right Menu UI/Meter"}, "fillerForButtons": {"ref": "Right Menu UI/Buttons Meter"}, "notePlayer": {"ref": "Tutorial Player"},
						"gamePositions": {"ref": "Right Menu Game/Positions"}, "playHelperText": {"ref": "Right Menu UI/Play Helper"}, "InputContext": {"ref": "Tutorial Player"}}},
						{"type": "VampyNotePlayer", "fields": {"gamePositions": {"ref": "Right Menu Game/Positions"}}}, {"type": "InputContextComponent", "fields": {"enableOnStart": false}}],
					 "children": [{"name": "Microphone", "components": ["AudioSource", "MicrophoneManager"]}]},
					{"name": "Hints", "components": [{"type": "CanvasGroup", "fields": {"alpha": 0}}, {"type": "HintsController", "fields": {"hintsParent": {"ref": "Hints"}, "hintsText": {"ref": "Hints/Text"}}}],
					 "children": [{"name": "Text", "components": ["TextMeshProUGUI", "Button"]}]},
					{"name": "To Tutorial", "components": ["Image", {"type": "Button", "fields": {"onClick": [{"call": ":FingerTutorialSceneController.OnToTutorialButtonClick"}]}}],
					 "children": [{"name": "Text", "components": [{"type": "TextMeshProUGUI", "fields": {"text": "Play this note"}}]}]},
					{"name": "To Board", "active": false, "components": ["Image", {"type": "Button", "fields": {"onClick": [{"call": ":FingerTutorialSceneController.OnToBoardButtonClick"}]}}],
					 "children": [{"name": "Text", "components": [{"type": "TextMeshProUGUI", "fields": {"text": "Back to the board"}}]}]},
					{"name": "Skip", "active": false, "components": ["Image", {"type": "Button", "fields": {"onClick": [{"call": ":FingerTutorialSceneController.OnSkipNoteTutorialButtonClip"}]}}],
					 "children": [{"name": "Text", "components": [{"type": "TextMeshProUGUI", "fields": {"text": "Skip"}}]}]}]}
				""",
			},
			["SongDisplay"] = new[]
			{
				"""
				{"name": "Tower Intro", "components": [{"type": "GameTowerAnimationSceneController", "fields": {
					"corneliusAnimator": {"ref": "Cornelius"}, "towerAnimationEvents": {"ref": "Tower"}, "camerasParent": {"ref": "Cameras"},
					"flamesParent": {"ref": "Flames"}, "cameraPositionIncrement": {"x": 0, "y": -1, "z": 0}, "cameraOrtographicSize": 6, "referenceOrtographicSize": 5}}],
				 "children": [
					{"name": "Cameras", "children": [{"name": "Main Camera", "components": [{"type": "Camera", "fields": {"orthographicSize": 5}}]}]},
					{"name": "Cornelius", "components": ["SpriteRenderer", "Animator"]},
					{"name": "Tower", "components": ["TowerAnimationEvents", {"type": "Animator", "fields": {"events": [
						{"time": 0.2, "functionName": "PlaySound", "intParameter": 0}, {"time": 0.8, "functionName": "PlaySound", "intParameter": 3},
						{"time": 1.2, "functionName": "InitiateTowerApproach"}, {"time": 1.6, "functionName": "PlaySound", "intParameter": 4},
						{"time": 2.0, "functionName": "PlaySound", "intParameter": 5}, {"time": 2.6, "functionName": "PlaySound", "intParameter": 6},
						{"time": 3.0, "functionName": "InitiateCameraMovement"}]}}]},
					{"name": "Flames", "children": [{"name": "Flame 1", "components": ["ParticleSystem"]}, {"name": "Flame 2", "components": ["ParticleSystem"]},
						{"name": "Flame 3", "components": ["ParticleSystem"]}, {"name": "Flame 4", "components": ["ParticleSystem"]}]}]}
				""",
			},
			["Game_PlaySongScreen"] = new[]
			{
				"""
				{"name": "Game", "components": ["InputContextComponent"],
				 "children": [
					{"name": "Microphone", "components": ["AudioSource", "MicrophoneManager"]},
					{"name": "Melody", "components": ["AudioSource", "MelodyAudioInstance"]},
					{"name": "Backing", "components": ["AudioSource", "BackingAudioInstance"]},
					{"name": "Cameras", "children": [{"name": "Main Camera", "components": [{"type": "Camera", "fields": {"orthographicSize": 5}}]}]},
					{"name": "Cornelius", "components": ["Animator", "SpriteRenderer"]},
					{"name": "Auto Player", "components": ["GameAutoPlayer"]},
					{"name": "Positions", "components": [{"type": "GamePositions", "fields": {
						"FrontPlayingSpots": [{"ref": "Positions/Lane 0"}, {"ref": "Positions/Lane 1"}, {"ref": "Positions/Lane 2"}, {"ref": "Positions/Lane 3"},
							{"ref": "Positions/Lane 4"}, {"ref": "Positions/Lane 5"}, {"ref": "Positions/Lane 6"}],
						"BackPlayingSpot": {"ref": "Positions/Back"}, "NoteStartSpot": {"ref": "Positions/Note Start"}, "OffScreenSpot": {"ref": "Positions/Off Screen"}}}],
					 "children": [
						{"name": "Lane 0", "components": [{"type": "RectTransform", "fields": {"localPosition": {"x": 4, "y": 3}}}]},
						{"name": "Lane 1", "components": [{"type": "RectTransform", "fields": {"localPosition": {"x": 4, "y": 2}}}]},
						{"name": "Lane 2", "components": [{"type": "RectTransform", "fields": {"localPosition": {"x": 4, "y": 1}}}]},
						{"name": "Lane 3", "components": [{"type": "RectTransform", "fields": {"localPosition": {"x": 4, "y": 0}}}]},
						{"name": "Lane 4", "components": [{"type": "RectTransform", "fields": {"localPosition": {"x": 4, "y": -1}}}]},
						{"name": "Lane 5", "components": [{"type": "RectTransform", "fields": {"localPosition": {"x": 4, "y": -2}}}]},
						{"name": "Lane 6", "components": [{"type": "RectTransform", "fields": {"localPosition": {"x": 4, "y": -3}}}]},
						{"name": "Back", "components": [{"type": "RectTransform", "fields": {"localPosition": {"x": 6, "y": 3.5}}}]},
						{"name": "Note Start", "components": [{"type": "RectTransform", "fields": {"localPosition": {"x": -16, "y": 0}}}]},
						{"name": "Off Screen", "components": [{"type": "RectTransform", "fields": {"localPosition": {"x": 12, "y": 0}}}]}]},
					{"name": "Graphics"},
					{"name": "Note Player", "components": [{"type": "VampyNotePlayer", "fields": {"gamePositions": {"ref": "Positions"}}}]},
					{"name": "Score Manager", "components": [{"type": "ScoreManager", "fields": {"Indicator": {"ref": "HUD/Health"}, "NotePlayer": {"ref": "Note Player"}}}]},
					{"name": "Flames", "components": [{"type": "TowerFlames", "fields": {
						"PlayingObjectPrefab": {"res": "Prefabs/Game/Flame"}, "PlayingObjectReplicaPrefab": {"res": "Prefabs/Game/Flame"},
						"PlayingPositionsContainer": {"ref": "Flames"}, "gamePositions": {"ref": "Positions"}, "dragonBreathFlame": {"ref": "Dragon Breath"}}}]},
					{"name": "Dragon Breath", "active": false, "components": ["ParticleSystem"]},
					{"name": "Tail Particles", "components": [{"type": "TailParticleSystemController", "fields": {
						"TailParticleSystemPrefab": {"res": "Prefabs/Game/Tail Particles"}, "NotePlayer": {"ref": "Note Player"},
						"TailParticleSystemsParent": {"ref": "Tail Particles"}, "gamePositions": {"ref": "Positions"}}}]},
					{"name": "Guiding Lines", "components": [{"type": "GameGuidingLines", "fields": {
						"GuidingLinePrefab": {"res": "Prefabs/Game/Guiding Line"}, "Parent": {"ref": "Guiding Lines"}, "gamePositions": {"ref": "Positions"}}}]},
					{"name": "Finger Highlights", "components": [{"type": "GameFingerHighlighter", "fields": {"GamePlayer": {"ref": "Controller"}, "HighlightsParent": {"ref": "Finger Highlights"}}}],
					 "children": [{"name": "R4"}, {"name": "R3"}, {"name": "R2"}, {"name": "R1"}, {"name": "L3"}, {"name": "L2"}, {"name": "L1"}, {"name": "L5"}]},
					{"name": "Time Of Day", "components": [{"type": "GameTimeOfDay", "fields": {
						"gamePlayer": {"ref": "Controller"}, "slidingTransform": {"ref": "Time Of Day/Background"}, "timeOfDayObjectsParent": {"ref": "Time Of Day"}, "finalSlidingBackgroundY": -10}}],
					 "children": [{"name": "Background", "components": ["SpriteRenderer", {"type": "GameTimeOfDayColors", "fields": {
						"startColor": {"r": 1, "g": 1, "b": 1, "a": 1}, "endColor": {"r": 0.3, "g": 0.3, "b": 0.5, "a": 1}, "lerpRatio": 1}}]}]},
					{"name": "Buttons Mode", "components": [{"type": "PlaySongWithButtonsMode", "fields": {
						"noRecorderModeButtonsParent": {"ref": "Note Buttons"}, "cameras": [{"ref": "Cameras/Main Camera"}],
						"cameraPositionIncrement": {"x": 0, "y": -1, "z": 0}, "cameraOrthographicSize": 6, "referenceOrthographicSize": 5}}]},
					{"name": "Note Buttons", "active": false, "children": [
						{"name": "B", "components": ["Image"], "children": [{"name": "Text", "components": [{"type": "TextMeshProUGUI", "fields": {"text": "B"}}]}]},
						{"name": "A", "components": ["Image"], "children": [{"name": "Text", "components": [{"type": "TextMeshProUGUI", "fields": {"text": "A"}}]}]},
						{"name": "G", "components": ["Image"], "children": [{"name": "Text", "components": [{"type": "TextMeshProUGUI", "fields": {"text": "G"}}]}]},
						{"name": "F", "components": ["Image"], "children": [{"name": "Text", "components": [{"type": "TextMeshProUGUI", "fields": {"text": "F"}}]}]},
						{"name": "E", "components": ["Image"], "children": [{"name": "Text", "components": [{"type": "TextMeshProUGUI", "fields": {"text": "E"}}]}]},
						{"name": "D", "components": ["Image"], "children": [{"name": "Text", "components": [{"type": "TextMeshProUGUI", "fields": {"text": "D"}}]}]},
						{"name": "C", "components": ["Image"], "children": [{"name": "Text", "components": [{"type": "TextMeshProUGUI", "fields": {"text": "C"}}]}]}]},
					{"name": "HUD", "children": [
						{"name": "Score", "components": [{"type": "ScoreLabelUpdater", "fields": {
							"Label": {"ref": "HUD/Score/Value"}, "StaticLabel": {"ref": "HUD/Score/Label"}, "GamePlayer": {"ref": "Controller"}, "scoreManager": {"ref": "Score Manager"}}}],
						 "children": [
							{"name": "Label", "components": [{"type": "TextMeshProUGUI", "fields": {"text": "Score"}}]},
							{"name": "Value", "components": ["TextMeshProUGUI"]}]},
						{"name": "Health", "components": [{"type": "GameFailureIndicator", "fields": {
							"StateTextures": [{"name": "Health 4"}, {"name": "Health 3"}, {"name": "Health 2"}, {"name": "Health 1"}, {"name": "Health 0"}],
							"IndicatorTexture": {"ref": "HUD/Health/Indicator"}, "TrainingIndicator": {"ref": "HUD/Health/Training"}}}],
						 "children": [
							{"name": "Indicator", "components": ["Image"]},
							{"name": "Training", "active": false, "children": [{"name": "Text", "components": [{"type": "TextMeshProUGUI", "fields": {"text": "Training"}}]}]}]},
						{"name": "Progress Bar", "components": [{"type": "GameProgressBar", "fields": {
							"GamePlayer": {"ref": "Controller"}, "timeLeftText": {"ref": "HUD/Progress Bar/Time Left"}, "ProgressBar": {"ref": "HUD/Progress Bar/Limits/Head"},
							"ProgressBarFill": {"ref": "HUD/Progress Bar/Limits/Fill"}, "Limits": {"ref": "HUD/Progress Bar/Limits"}, "Camera": {"ref": "Cameras/Main Camera"},
							"Frame": {"ref": "HUD/Progress Bar/Frame"}, "Backward": {"ref": "HUD/Progress Bar/Backward"}, "Forward": {"ref": "HUD/Progress Bar/Forward"}}}],
						 "children": [
							{"name": "Limits", "components": [{"type": "RectTransform", "fields": {"sizeDelta": {"x": 10, "y": 0.5}}}],
							 "children": [{"name": "Fill", "components": ["Image"]}, {"name": "Head", "components": ["Image"]}]},
							{"name": "Time Left", "components": ["TextMeshProUGUI"]},
							{"name": "Frame", "components": ["Image", {"type": "Button", "fields": {"onClick": [{"call": "HUD/Progress Bar:GameProgressBar.OnProgressBarPress"}]}}]},
							{"name": "Backward", "components": ["Image", {"type": "Button", "fields": {"onClick": [{"call": "HUD/Progress Bar:GameProgressBar.OnBackwardButtonClick"}]}}],
							 "children": [{"name": "Text", "components": [{"type": "TextMeshProUGUI", "fields": {"text": "-5s"}}]}]},
							{"name": "Forward", "components": ["Image", {"type": "Button", "fields": {"onClick": [{"call": "HUD/Progress Bar:GameProgressBar.OnForwardButtonClick"}]}}],
							 "children": [{"name": "Text", "components": [{"type": "TextMeshProUGUI", "fields": {"text": "+5s"}}]}]}]},
						{"name": "Skip To End", "active": false, "components": ["Image", {"type": "Button", "fields": {"onClick": [{"call": "HUD/Progress Bar:GameProgressBar.OnFinishSongButtonClick"}]}}],
						 "children": [{"name": "Text", "components": [{"type": "TextMeshProUGUI", "fields": {"text": "Finish song"}}]}]},
						{"name": "Training Popup", "active": false, "children": [{"name": "Text", "components": [{"type": "TextMeshProUGUI", "fields": {"text": "Training mode"}}]}]},
						{"name": "Song Title Popup", "active": false, "children": [{"name": "Image", "components": ["RawImage"]}, {"name": "Text", "components": ["TextMeshProUGUI"]}]}]},
					{"name": "Pause", "components": [{"type": "PauseMenuController", "fields": {
						"PauseButtonParent": {"ref": "Pause/Pause Button Parent"}, "PauseMenu": {"ref": "Pause/Pause Menu"}, "TweensParent": {"ref": "Pause/Pause Menu/Buttons"},
						"clickBlocker": {"ref": "Pause/Click Blocker"}, "songTitleText": {"ref": "Pause/Pause Menu/Song Title"},
						"musicListButton": {"ref": "Pause/Pause Menu/Buttons/Music List"}, "musicListDLCButton": {"ref": "Pause/Pause Menu/Buttons/DLC Music List"},
						"countdownText": {"ref": "Pause/Countdown"}, "snowEffect": {"ref": "Pause/Snow"}, "inputContext": {"ref": "Pause"}}},
						{"type": "InputContextComponent", "fields": {"enableOnStart": false}}],
					 "children": [
						{"name": "Click Blocker", "active": false, "components": ["Image"]},
						{"name": "Pause Button Parent", "children": [{"name": "Pause", "components": ["Image", {"type": "Button", "fields": {"onClick": [{"call": "Pause:PauseMenuController.OnPauseButtonClick"}]}}],
							"children": [{"name": "Text", "components": [{"type": "TextMeshProUGUI", "fields": {"text": "Pause"}}]}]}]},
						{"name": "Pause Menu", "active": false, "children": [
							{"name": "Song Title", "components": ["TextMeshProUGUI"]},
							{"name": "Buttons", "children": [
								{"name": "Play", "components": ["Image", {"type": "Button", "fields": {"onClick": [{"call": "Pause:PauseMenuController.OnPlayButtonClick"}]}}],
								 "children": [{"name": "Text", "components": [{"type": "TextMeshProUGUI", "fields": {"text": "Resume"}}]}]},
								{"name": "Retry", "components": ["Image", {"type": "Button", "fields": {"onClick": [{"call": "Pause:PauseMenuController.OnRetryButtonClick"}]}}],
								 "children": [{"name": "Text", "components": [{"type": "TextMeshProUGUI", "fields": {"text": "Retry"}}]}]},
								{"name": "Fingering Chart", "components": ["Image", {"type": "Button", "fields": {"onClick": [{"call": "Pause:PauseMenuController.OnAlbertButtonClick"}]}}],
								 "children": [{"name": "Text", "components": [{"type": "TextMeshProUGUI", "fields": {"text": "Fingering chart"}}]}]},
								{"name": "Sheet", "components": ["Image", {"type": "Button", "fields": {"onClick": [{"call": "Pause:PauseMenuController.OnSheetButtonClick"}]}}],
								 "children": [{"name": "Text", "components": [{"type": "TextMeshProUGUI", "fields": {"text": "Sheet music"}}]}]},
								{"name": "Options", "components": ["Image", {"type": "Button", "fields": {"onClick": [{"call": "Pause:PauseMenuController.OnOptionsButtonClick"}]}}],
								 "children": [{"name": "Text", "components": [{"type": "TextMeshProUGUI", "fields": {"text": "Options"}}]}]},
								{"name": "Music List", "components": ["Image", {"type": "Button", "fields": {"onClick": [{"call": "Pause:PauseMenuController.OnPlaylistButtonClick"}]}}],
								 "children": [{"name": "Text", "components": [{"type": "TextMeshProUGUI", "fields": {"text": "Music list"}}]}]},
								{"name": "DLC Music List", "components": ["Image", {"type": "Button", "fields": {"onClick": [{"call": "Pause:PauseMenuController.OnPlaylistButtonClick"}]}}],
								 "children": [{"name": "Text", "components": [{"type": "TextMeshProUGUI", "fields": {"text": "Music list"}}]}]}]}]},
						{"name": "Countdown", "active": false, "components": ["TextMeshProUGUI", "Animation"]},
						{"name": "Snow", "active": false}]},
					{"name": "Controller", "components": [{"type": "GameController", "fields": {
						"VampyNotePrefab": {"res": "Prefabs/Game/Vampy Note"}, "NoteTailPrefab": {"res": "Prefabs/Game/Note Tail"},
						"NoteHitPrefab": {"res": "Prefabs/Game/Note Hit"}, "FlameBurstPrefab": {"res": "Prefabs/Game/Flame Burst"},
						"NoteNamePrefab": {"res": "Prefabs/Game/Note Name"},
						"microphone": {"ref": "Microphone"}, "gameAutoPlayer": {"ref": "Auto Player"}, "corneliusAnimator": {"ref": "Cornelius"},
						"MelodyAudioSource": {"ref": "Melody"}, "BackingAudioSource": {"ref": "Backing"},
						"PlayingPositions": {"ref": "Flames"}, "GraphicsContainer": {"ref": "Graphics"},
						"TailParticleSystemController": {"ref": "Tail Particles"}, "notePlayer": {"ref": "Note Player"},
						"scoreManager": {"ref": "Score Manager"}, "gamePositions": {"ref": "Positions"}, "buttonsMode": {"ref": "Buttons Mode"},
						"ScoreAnimation": {"ref": "HUD/Score"}, "SkipToEndButton": {"ref": "HUD/Skip To End"},
						"trainingModePopUp": {"ref": "HUD/Training Popup"}, "songTitlePopUp": {"ref": "HUD/Song Title Popup"},
						"songTitlePopupImage": {"ref": "HUD/Song Title Popup/Image"}, "songTitlePopupText": {"ref": "HUD/Song Title Popup/Text"},
						"ObjectsToDisable": [{"ref": "HUD/Score"}, {"ref": "HUD/Health"}, {"ref": "HUD/Progress Bar"}, {"ref": "Pause/Pause Button Parent"}],
						"ObjectsToDisableInButtonsMode": [{"ref": "Note Buttons"}]}}]}]}
				""",
				"""
				{"name": "End Screen", "active": false, "components": [
					{"type": "SongEndScreenController", "fields": {
						"BackgroundTexture": {"ref": "Background"}, "SoundSource": {"ref": "Sound"}, "LoopedSoundSource": {"ref": "Looped Sound"},
						"SongTitleLabel": {"ref": "Song Title"}, "TextLabel": {"ref": "Text"}, "ScoreLabel": {"ref": "Score"}, "PercentageLabel": {"ref": "Percentage"},
						"HitCountLabel": {"ref": "Hit Count"}, "MedalTexture": {"ref": "Medal"}, "HitCountTexture": {"ref": "Hit Count Icon"},
						"TipsParent": {"ref": "Tips"}, "TipsLabel": {"ref": "Tips/Text"}, "RetryButton": {"ref": "Retry"},
						"nextButtonNormal": {"ref": "Next"}, "nextButtonMain": {"ref": "Music List"}, "nextButtonDLC": {"ref": "DLC Music List"},
						"TimePer1000Points": 4, "ScoreAnimationCurve": {"keys": [{"time": 0, "value": 0, "outTangent": 1}, {"time": 1, "value": 1, "inTangent": 1}]},
						"inputContext": {"ref": ""}}},
					{"type": "InputContextComponent", "fields": {"enableOnStart": false}}],
				 "children": [
					{"name": "Background", "components": ["Image"]},
					{"name": "Sound", "components": ["AudioSource", "SfxAudioInstance"]},
					{"name": "Looped Sound", "components": [{"type": "AudioSource", "fields": {"loop": true}}, "SfxAudioInstance"]},
					{"name": "Song Title", "components": ["TextMeshProUGUI"]},
					{"name": "Text", "components": ["TextMeshProUGUI"]},
					{"name": "Score", "components": ["TextMeshProUGUI"]},
					{"name": "Percentage", "components": ["TextMeshProUGUI"]},
					{"name": "Medal", "components": ["Image"]},
					{"name": "Hit Count Icon", "components": ["Image"]},
					{"name": "Hit Count", "components": ["TextMeshProUGUI"]},
					{"name": "Tips", "components": [{"type": "Button", "fields": {"onClick": [{"call": ":SongEndScreenController.OnTipClick"}]}}],
					 "children": [{"name": "Text", "components": ["TextMeshProUGUI", "TextColorChangeOnInteract"]}]},
					{"name": "Retry", "components": ["Image", {"type": "Button", "fields": {"onClick": [{"call": ":SongEndScreenController.OnRetryButtonClick"}]}}],
					 "children": [{"name": "Text", "components": [{"type": "TextMeshProUGUI", "fields": {"text": "Retry"}}]}]},
					{"name": "Next", "components": ["Image", {"type": "Button", "fields": {"onClick": [{"call": ":SongEndScreenController.OnNextButtonClick"}]}}],
					 "children": [{"name": "Text", "components": [{"type": "TextMeshProUGUI", "fields": {"text": "Next"}}]}]},
					{"name": "Music List", "components": ["Image", {"type": "Button", "fields": {"onClick": [{"call": ":SongEndScreenController.OnNextButtonClick"}]}}],
					 "children": [{"name": "Text", "components": [{"type": "TextMeshProUGUI", "fields": {"text": "Music list"}}]}]},
					{"name": "DLC Music List", "components": ["Image", {"type": "Button", "fields": {"onClick": [{"call": ":SongEndScreenController.OnNextButtonClick"}]}}],
					 "children": [{"name": "Text", "components": [{"type": "TextMeshProUGUI", "fields": {"text": "Music list"}}]}]}]}
				""",
			},
			["FluteGameCompleted"] = new[]
			{
				"""
				{"name": "Game Completed", "components": ["AudioSource", "Animator", {"type": "GameCompletedSceneController", "fields": {
					"SceneAnimator": {"ref": ""}, "FaderImage": {"ref": "Fader"}, "bookText": {"ref": "Book/Text"},
					"certificateCongratulationsText": {"ref": "Certificate/Congratulations"}, "certificateGameFinishedText": {"ref": "Certificate/Game Finished"}}}],
				 "children": [
					{"name": "Book", "children": [{"name": "Text", "components": ["TextMeshPro"]}]},
					{"name": "Certificate", "children": [{"name": "Congratulations", "components": ["TextMeshProUGUI"]}, {"name": "Game Finished", "components": ["TextMeshProUGUI"]}]},
					{"name": "Fader", "components": ["Image"]}]}
				""",
			},
			["Credits"] = new[]
			{
				"""
				{"name": "Credits", "components": [{"type": "CreditsSceneController", "fields": {
					"FaderImage": {"ref": "Fader"}, "VampySwarmTransform": {"ref": "Vampy Swarm"}, "BalloonVampyParentTransform": {"ref": "Balloon"},
					"BalloonVampyAnimator": {"ref": "Balloon/Balloon Vampy"}, "TowerTransform": {"ref": "Tower"}, "LeftCloudTransform": {"ref": "Left Cloud"},
					"RightCloudTransform": {"ref": "Right Cloud"}, "SkyTransform": {"ref": "Sky"}, "musicAudioSource": {"ref": "Music"},
					"CreditsGenerator": {"ref": "Credits Area"}}}],
				 "children": [
					{"name": "Sky"}, {"name": "Left Cloud"}, {"name": "Right Cloud"}, {"name": "Tower"},
					{"name": "Vampy Swarm", "components": [{"type": "VampySwarm", "fields": {"VampyPrefab": {"res": "Prefabs/Credits Vampy"},
						"Radius": 120, "RandomSeed": 7, "SwarmSize": 12, "Bellies": [{"res": "Textures/Credits/Belly 1"}, {"res": "Textures/Credits/Belly 2"}]}}]},
					{"name": "Balloon", "children": [{"name": "Balloon Vampy", "components": [{"type": "Animator", "fields": {"enabled": false}}]}]},
					{"name": "Credits Area", "components": [{"type": "CreditsGenerator", "fields": {"textAreaTransform": {"ref": "Credits Area"}, "textContent": {"ref": "Credits Area/Credits"}}}],
					 "children": [{"name": "Credits", "components": ["TextMeshProUGUI"]}]},
					{"name": "Music", "components": [{"type": "AudioSource", "fields": {"clip": {"res": "Music/Credits"}}}]},
					{"name": "Fader", "components": ["Image"]}]}
				""",
			},
			["Story"] = new[]
			{
				"""
				{"name": "Story", "components": [{"type": "StorySceneController", "fields": {
					"sectionsParent": {"ref": "Slides"}, "uiParent": {"ref": "Choice"}, "uiCanvasGroup": {"ref": "Choice"},
					"recorderChoiceButton": {"ref": "Choice/Recorder"}, "noRecorderChoiceButton": {"ref": "Choice/No Recorder"}, "transitionType": "SwapFade"}}],
				 "children": [
					{"name": "Slides", "children": [
						{"name": "Slide 1", "components": ["CanvasGroup"], "children": [{"name": "Text", "components": [{"type": "TextMeshProUGUI", "fields": {"text": "Once upon a time, the vampies sang in the tower."}}]}]},
						{"name": "Slide 2", "components": ["CanvasGroup"], "children": [{"name": "Text", "components": [{"type": "TextMeshProUGUI", "fields": {"text": "One day the music stopped, and the vampies forgot their notes."}}]}]},
						{"name": "Slide 3", "components": ["CanvasGroup"], "children": [{"name": "Text", "components": [{"type": "TextMeshProUGUI", "fields": {"text": "Only a recorder can bring the music back."}}]}]}]},
					{"name": "Choice", "active": false, "components": ["CanvasGroup"], "children": [
						{"name": "Recorder", "components": ["Button"], "children": [{"name": "Text", "components": [{"type": "TextMeshProUGUI", "fields": {"text": "Play with my recorder"}}]}]},
						{"name": "No Recorder", "components": ["Button"], "children": [{"name": "Text", "components": [{"type": "TextMeshProUGUI", "fields": {"text": "Play without a recorder"}}]}]}]}]}
				""",
			},
		};

		/// <summary>
		/// Puts one builder per Table entry into Engine.Scenes under the entry's name. Nothing is
		/// built here: the layouts reach Views.Build only when the engine calls the builder.
		/// Because GameHost.Start runs this right after Engine.Reset on every start, each fresh
		/// start gets the full set of builders again from the same Table. A scene added to Table is
		/// picked up by this same loop with no further code in this class.
		/// </summary>
		public static void Register()
		{
			// The enumeration order of a Dictionary does not matter here, since every entry is
			// stored under its own key and nothing is built while the loop runs.
			foreach (KeyValuePair<string, string[]> scene in Table)
			{
				// The array and the name are copied into locals declared inside the loop body, so
				// each pass has its own pair and the lambda below keeps them; the builder stored
				// for "Credits" builds the Credits roots even though it runs long after the loop
				// has moved on.
				string[] roots = scene.Value;
				// The key serves twice: it is the name the builder is stored under, and inside
				// Build it becomes the text "scene " + name handed to Views.Build, for example
				// "scene Credits".
				string name = scene.Key;
				// Each call of the lambda runs Build from the start with the same layout strings,
				// so a scene that is loaded a second time goes through Views.Build again for every
				// one of its roots.
				Engine.Scenes[name] = () => Build(name, roots);
			}
		}

		// Builds the roots live in the scene being loaded (the engine holds Awake back until the scene is whole), then fills the gaps.
		private static void Build(string name, string[] roots)
		{
			// Collects the roots that actually came back, so Placeholders.FillScene receives the
			// scene's roots together in one list rather than one root at a time.
			List<GameObject> built = new List<GameObject>();
			// One Views.Build call per layout string, in array order; a scene whose array were
			// empty would leave this loop with an empty list and hand that to FillScene.
			foreach (string layout in roots)
			{
				// The second argument is "scene " plus the scene's name, for instance "scene
				// SongDisplay" for the tower intro; the third is true for every root of every
				// scene.
				GameObject root = Views.Build(layout, "scene " + name, true);
				// A null result is left out of the list and the loop goes on with the next layout,
				// so a root that comes back null leaves the other roots of the same scene to be
				// built and FillScene is never handed a null entry.
				if (root != null)
				{
					// The list order follows the layout order among the roots that were built: for
					// Game_PlaySongScreen, "Game" sits at index 0 and "End Screen" at index 1 when
					// both come back.
					built.Add(root);
				}
			}
			// Runs only after every layout of the scene has gone through Views.Build, so the gap
			// filling sees the finished set of roots; calling it inside the loop would hand it a
			// scene with roots still to come.
			Placeholders.FillScene(built);
		}
	}
}
