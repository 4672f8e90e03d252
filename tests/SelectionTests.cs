/*
 * Drives the song selection screen end to end through the shared GameTest host. Each test seeds a
 * returning profile's settings, and sometimes a custom song folder or a scores file, then opens
 * the list and checks the rendered screen text, scene objects and saved files. Open and OpenCustom
 * are the two ways in. Every list entry is addressed under the List prefix by "level-sublevel:
 * name" and one of its buttons. Global state such as the language, the full-game purchase and the
 * Overlord flags is set directly, before or during a test.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SelectionTests : GameTest
{
	/// <summary>
	/// Scene path of the scrolling song list; headers and entries hang under it, so asserts append
	/// names such as "1/Text" or "1-1: Hello B/Main Button".
	/// </summary>
	const string List = "Music Selection/Main List/Mask/Music List(Clone)/Scroll View/Viewport/Content/";

	// A start after the first run, into the profile Ana with these settings, through the trial dialog and the main menu's Play.
	string Open(string profile)
	{
		Returning("Ana", profile);
		Restart("click Play", "wait 3");
		return Host.Screen();
	}

	// A song in Music/Custom, shown through the screen's custom songs toggle.
	string OpenCustom(string profile, int level)
	{
		// Level and sublevel decide where the custom song is listed, so OpenCustom(…, 3) shows it
		// as "3-1: Tune" under the Level 3 header. The folder is written before Open so the song
		// is on disk when the screen loads.
		Write("Music/Custom/tune/info.xml", "<song><name>Tune</name><artist>Me</artist><level>" + level + "</level><sublevel>1</sublevel></song>");
		Open(profile);
		// Sets the toggle directly instead of clicking it; the following wait lets the list
		// rebuild with the custom songs.
		GameObject.Find("Music Selection").transform.Find("Global/Custom Songs").GetComponent<Toggle>().isOn = true;
		Do("wait 1");
		return Host.Screen();
	}

	[Fact]
	public void TheListShowsEachLevelWithItsNotesAndLocksWhatIsAboveTheProgressEvenAfterALanguageChange()
	{
		string screen = Open("\"SongLevelProgress\": 1");
		Assert.Contains(List + "1/Text  \"Level 1\"", screen);
		// Stripping carriage returns lets the trailing newline match, which proves nothing such as
		// "(disabled)" follows the label, so the level-1 song is playable.
		Assert.Contains(List + "1-1: Hello B/Main Button  [Hello B]\n", screen.Replace("\r", ""));
		// With progress 1, level 2 shows the progress lock, while level 3 and beyond, here up to
		// 9, show the trial lock instead.
		Assert.Contains(List + "2-1: See-Saw/Main Button  [Complete level 1 to unlock] (disabled)", screen);
		Assert.Contains(List + "3-1: Hot Cross Buns/Main Button  [Unlock the full game to play] (disabled)", screen);
		Assert.Contains(List + "9-1: Mary Had a Little Lamb/Main Button  [Unlock the full game to play] (disabled)", screen);
		Assert.Equal(3, GameObject.Find(List + "1/Vampies").transform.childCount); // the wings and B, the level's one note
		// The locked level 2 gets an empty note-icon container.
		Assert.Equal(0, GameObject.Find(List + "2/Vampies").transform.childCount);

		Language.Load(LanguageZone.PortuguesePT);
		Do("wait 1");
		screen = Host.Screen();
		// English is restored right after the screen is captured and before any assert, so a
		// failing check cannot leave later tests running in Portuguese.
		Language.Load(LanguageZone.English);
		Assert.Contains("[Olá Si]", screen);
		Assert.Contains("2-1: See-Saw/Main Button  [Completa o nível 1 para desbloquear] (disabled)", screen);
	}

	[Fact]
	public void TheTrialLockWinsOverTheProgressLockUntilTheFullGameIsBought()
	{
		// Progress 1 with a level-3 song means both locks apply. Only the trial message shows
		// until the purchase flag is set; after that the progress message names level 2, the level
		// before the song's.
		string screen = OpenCustom("\"SongLevelProgress\": 1", 3);
		Assert.Contains(List + "3/Text  \"Level 3\"", screen);
		Assert.Contains("3-1: Tune/Main Button  [Unlock the full game to play] (disabled)", screen);
		PurchasingModule.TestOnlyMarkProductBought("fullmaingame");
		Do("wait 1");
		Assert.Contains("3-1: Tune/Main Button  [Complete level 2 to unlock] (disabled)", Host.Screen());
	}

	[Fact]
	public void ArrowKeysInAListWithNoPlayableSongKeepItLocked()
	{
		OpenCustom("\"SongLevelProgress\": 1", 3);
		// Moving the selection down and back up must not enable the single, locked entry.
		Do("key DownArrow", "key UpArrow", "wait 1");
		Assert.Contains("3-1: Tune/Main Button  [Unlock the full game to play] (disabled)", Host.Screen());
	}

	[Fact]
	public void ACustomFolderWithoutASongIsSkipped()
	{
		// A folder holding only a readme adds no entry, so Tune stays the single custom song at
		// 1-1.
		Write("Music/Custom/notes/readme.txt", "");
		Assert.Contains("1-1: Tune/Main Button  [Tune]", OpenCustom("\"SongLevelProgress\": 1", 1));
	}

	[Fact]
	public void InButtonsModeSongsPastLevelTwoAskForARecorderAndTheSwitchSavesRecorderMode()
	{
		// Buying first removes the trial lock, so the only lock left on the level-3 song comes
		// from the input mode (GameInputType 1).
		PurchasingModule.TestOnlyMarkProductBought("fullmaingame");
		string screen = OpenCustom("\"SongLevelProgress\": 3, \"GameInputType\": 1", 3);
		Assert.Contains("3-1: Tune/Main Button  [Play with a recorder to unlock] (disabled)", screen);
		Assert.Contains("Order a Recorder", screen);
		// Confirming the switch must write GameInputType 0 to the profile file and remove the
		// switch button from the screen.
		Do("click Switch to recorder mode", "wait 1", "click Yes", "wait 3");
		Assert.Contains("\"GameInputType\": 0", DataFile("Users/Ana/profile.json"));
		Assert.DoesNotContain("Switch to recorder mode", Host.Screen());
	}

	[Fact]
	public void HoveringASongPlaysItsPreviewSliceAndSlidesInItsSavedScore()
	{
		// The scores entry is stored encoded with the key from ProtectedData, in the form the game
		// reads. A score of 850 out of 1000 must show as 85%, and 17 of 20 hits as "17 / 20".
		string scores = "{\"Hello B\": {\"Version\": 35501, \"Score\": 850, \"MaxScore\": 1000, \"NotesHit\": 17, \"MaxNotesHit\": 20}}";
		Write("Users/Ana/Scores/scores_main", Obfuscation.Xor(scores, ProtectedData.GetScoresXorKey()));
		Open("\"SongLevelProgress\": 1");
		Do("hover " + List + "1-1: Hello B/Main Button", "wait 1");
		float first = PreviewTime(Host.Screen());
		Do("wait 1");
		string screen = Host.Screen();
		// One more second of waiting must move the preview on by almost a second, showing that it
		// plays rather than holds.
		Assert.True(PreviewTime(screen) > first + 0.9f);
		Assert.Contains("Score Medal/Score  \"850\"", screen);
		Assert.Contains("Score Medal/Percentage  \"85%\"", screen);
		Assert.Contains("Score Medal/Hits  \"17 / 20\"", screen);
		float last = PreviewTime(screen), now = last; // past its end and the fade-out, the preview starts again
		// Polls every half second, at most 16 times (8 s), until the reported time drops below the
		// previous one, which marks the preview starting over. The restarted position is then
		// expected between 2 and 3 s.
		for (int i = 0; i < 16 && now >= last; i++)
		{
			last = now;
			Do("wait 0.5");
			now = PreviewTime(Host.Screen());
		}
		Assert.InRange(now, 2f, 3f);
	}

	[Fact]
	public void ACustomSongWithoutABackingTrackStillPlaysItsPreview()
	{
		OpenCustom("\"SongLevelProgress\": 1", 1);
		// Only a melody file is copied into the song folder, with no backing track; the hover must
		// still start a Melody Player named after the song.
		System.IO.File.Copy(System.IO.Path.Combine(System.AppContext.BaseDirectory, "Resources", "Music", "Credits.ogg"), System.IO.Path.Combine(Data, "Music", "Custom", "tune", "melody.ogg"));
		Do("hover " + List + "1-1: Tune/Main Button", "wait 2");
		Assert.Contains("Melody Player  \"Tune (Melody)\" at", Host.Screen());
	}

	static float PreviewTime(string screen)
	{
		// Reads the position in seconds that the screen dump prints for the melody player. A
		// failed match reports the whole screen as its message, and the invariant culture keeps
		// the parse of the decimal point independent of the machine's locale.
		Match m = Regex.Match(screen, "Melody Player  \"melody\" at ([0-9.]+) s");
		Assert.True(m.Success, screen);
		return float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
	}

	[Fact]
	public void ChoosingASongWithNotesNotLearnedGoesToTheNoteTutorialForThem()
	{
		// Level 2's See-Saw needs notes 9 and 11. With only 11 learned, the game must route to the
		// tutorial with NotesToLearn holding just 9.
		Open("\"SongLevelProgress\": 2, \"LearnedNotes\": [11]");
		Do("click See-Saw", "wait 1");
		Assert.Contains("scene: NoteLearningIntro", Host.Screen());
		Assert.Equal("See-Saw", Overlord.SongInfo.name);
		Assert.Equal(9, Overlord.SongInfos.Count);
		Assert.Equal(new[] { 9 }, Overlord.NotesToLearn);
	}

	[Fact]
	public void ChoosingASongWhoseNotesAreLearnedGoesToItsIntro()
	{
		Open("\"SongLevelProgress\": 1, \"LearnedNotes\": [11]");
		// Two Down presses from the first entry, then Return, choose the third level-1 song, B
		// March. With its notes learned, the game goes to SongDisplay rather than the tutorial.
		Do("key DownArrow", "key DownArrow", "key Return", "wait 1");
		Assert.Contains("scene: SongDisplay", Host.Screen());
		Assert.Equal("B March", Overlord.SongInfo.name);
	}

	[Fact]
	public void TheSheetButtonAsksForItsLicenceAndBackReturnsToTheMenu()
	{
		Open("\"SongLevelProgress\": 1");
		Do("click " + List + "1-1: Hello B/Sheet Button", "wait 1");
		Assert.Contains("\"Your licence does not include sheet music.\"", Host.Screen());
		Do("click OK", "wait 1", "click Back", "wait 2");
		Assert.Contains("scene: MainMenu", Host.Screen());
	}

	[Fact]
	public void ANewLevelPastTheTrialOffersTheFullGameAndTheBonusNoticeShowsOnce()
	{
		// The flag is set before the screen opens and must be cleared by it, so the dialogs appear
		// for this visit only. Progress 10 lies past the trial levels, so the full-game dialog
		// appears.
		Overlord.NewLevelUnlocked = true;
		string screen = Open("\"SongLevelProgress\": 10, \"IsFirstTimeBonusMusics\": true");
		Assert.Contains("Full Game Features Dialog", screen);
		Assert.Contains("\"New bonus songs are ready for you!\"", screen);
		Assert.False(Overlord.NewLevelUnlocked);
		// The bonus notice clears its profile flag on disk, so it is not shown again.
		Assert.Contains("\"IsFirstTimeBonusMusics\": false", DataFile("Users/Ana/profile.json"));
	}

	[Fact]
	public void ANewLevelWithinTheTrialSaysSongsWereUnlocked()
	{
		Overlord.NewLevelUnlocked = true;
		string screen = Open("\"SongLevelProgress\": 2");
		Assert.Contains("\"New songs unlocked!\"", screen);
		Assert.DoesNotContain("Full Game Features Dialog", screen);
	}

	[Fact]
	public void AnExpiredLicenceAndThenExpiredSongPackAccessAreEachNoticedOnce()
	{
		Returning("Ana", "\"SongLevelProgress\": 1");
		Host.Start();
		// Only SheetMusic is licensed, with an expiry already past and no song pack date. The
		// first visit must show the licence expiry message with its date as year/month/day, and
		// after OK the unlock dialog.
		Userdata.License = new LicenseData("id", "key", LicenseFeatures.SheetMusic, new System.DateTime(2020, 1, 2), null);
		Do("wait 2", "click Continue as trial", "wait 8", "click Play", "wait 3");
		Assert.Contains("\"Your licence expired on 2020/01/02.\"", Host.Screen());
		Do("click OK", "wait 1");
		Assert.Contains("dialogs: Unlock Full Version Dialog(Clone)", Host.Screen());

		// The second licence keeps the past expiry but marks its message as already shown, so the
		// next load reports only the expired song pack access. After OK, a further load shows no
		// expiry message at all.
		Userdata.License = new LicenseData("id", "key", LicenseFeatures.AllDlcAccess, new System.DateTime(2020, 1, 2), new System.DateTime(2020, 3, 4));
		Userdata.LicenseDynamicData.HasShownLicenseExpiredMessage = true;
		Do("load SongSelect", "wait 3");
		Assert.Contains("\"Your song pack access expired on 2020/03/04.\"", Host.Screen());
		Do("click OK", "load SongSelect", "wait 3");
		Assert.DoesNotContain("expired", Host.Screen());
	}
}
