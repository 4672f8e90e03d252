/*
 * Exercises the options menu opened from the main menu or from a song's pause menu. Controls are
 * driven with click and type commands on paths under the Options prefix. Results are read from the
 * screen, from AudioOverlord's static flags and from Bo's profile.json, which the tests read after
 * Back closes the menu. OpenFromMainMenu makes Bo through the name dialog of a start after the
 * first run. PlayFirstSong instead writes Bo as a returning player and enters the first song, so
 * the in-song tests begin inside Game_PlaySongScreen.
 */
using System.IO;
using Xunit;

public class OptionsTests : GameTest
{
	private const string Options = "Options Menu(Clone)/Papyrus/Mask/Content/";

	private string Profile()
	{
		return DataFile("Users/Bo/profile.json");
	}

	// A start after the first run (no privacy policy), as a new profile "Bo" made in the dialog, then the options from the main menu.
	private void OpenFromMainMenu()
	{
		// No profile exists yet, so the name dialog is open and the typed name creates Bo.
		StartAfterFirstRun("type Bo", "click OK", "wait 3", "click Options", "wait 1");
	}

	[Fact]
	public void SettingsAreSavedOnBackAndShownAgainAfterARestart()
	{
		OpenFromMainMenu();
		// One click on each sound toggle leaves ambient and effects muted and the melody on, which
		// the profile later holds as UseMelody true and UseAmbient and UseSfx false.
		Do("click Melody", "click Ambient", "click Sound effects");
		Assert.True(AudioOverlord.MuteAmbient && AudioOverlord.MuteSfx && !AudioOverlord.MuteMelody);
		// The typed values are not kept as typed: -103, 142 and 77 are saved as -100, 140 and 75.
		Do("click " + Options + "Note Delay/Slider", "type -103", "click " + Options + "Note Speed/Slider", "type 142", "click " + Options + "Music Speed/Slider", "type 77",
			"click " + Options + "Note Names/Dropdown", "type Note names (Do Re Mi Fa Sol La Si)", "click " + Options + "Microphone/Dropdown", "type Stand-in Microphone");
		Assert.Contains("Version  \"3.55.1\"", Host.Screen());
		Do("click Options Menu(Clone)/Back", "wait 1");
		Assert.DoesNotContain("Options Menu(Clone)", Host.Screen());
		string profile = Profile();
		foreach (string field in new[] { "\"UseMelody\": true", "\"UseAmbient\": false", "\"UseSfx\": false", "\"NoteDelay\": -100", "\"NoteSpeed\": 140",
			"\"MusicSpeed\": 75", "\"VampyNameDisplay\": 3", "\"SelectedMicrophone\": \"Stand-in Microphone\"" })
		{
			Assert.Contains(field, profile);
		}
		// Unloading the active profile makes the values shown after Restart come from the saved
		// file rather than from memory.
		UserProfile.UnLoad();
		Restart("click Options", "wait 1");
		string screen = Host.Screen();
		Assert.Contains("Note Speed/Value  \"140%\"", screen);
		Assert.Contains("Music Speed/Value  \"75%\"", screen);
		Assert.Contains("Dropdown  \"Note names (Do Re Mi Fa Sol La Si)\"", screen);
		Assert.Contains("Dropdown  \"Stand-in Microphone\"", screen);
	}

	[Fact]
	public void ResetAsksFirstAndPutsBackTheDefaultsOnScreenAndInTheProfile()
	{
		OpenFromMainMenu();
		Do("click " + Options + "Note Speed/Slider", "type 200", "click " + Options + "Note Names/Dropdown", "type Note names (C D E F G A H)");
		// Reset waits for its confirmation: No keeps 200%, while Yes puts back 100% and no note
		// names, which Back then saves as NoteSpeed 100 and VampyNameDisplay 0.
		Do("click " + Options + "Reset", "wait 1");
		Assert.Contains("Reset all options to their defaults?", Host.Screen());
		Do("click No", "wait 1");
		Assert.Contains("Note Speed/Value  \"200%\"", Host.Screen());
		Do("click " + Options + "Reset", "wait 1", "click Yes", "wait 1");
		string screen = Host.Screen();
		Assert.Contains("Note Speed/Value  \"100%\"", screen);
		Assert.Contains("Dropdown  \"No note names\"", screen);
		Do("click Options Menu(Clone)/Back", "wait 1");
		Assert.Contains("\"NoteSpeed\": 100", Profile());
		Assert.Contains("\"VampyNameDisplay\": 0", Profile());
	}

	[Fact]
	public void TheLanguageChosenInTheOptionsRenamesTheTextsAndIsSaved()
	{
		OpenFromMainMenu();
		// The language applies at once: the option texts and the main menu's Play label change
		// before Back saves PortuguesePT.
		Do("click " + Options + "Language", "wait 1", "click Português", "wait 2");
		string screen = Host.Screen();
		Assert.Contains("Language  [Português]", screen);
		Assert.Contains("Dropdown  \"Sem nomes das notas\"", screen);
		Assert.Contains("[Jogar]", screen);
		Do("click Options Menu(Clone)/Back", "wait 1");
		Assert.Contains("\"Language\": \"PortuguesePT\"", Profile());
	}

	[Fact]
	public void TheInputModeChangesOnlyAfterItsConfirmation()
	{
		OpenFromMainMenu();
		// The input mode also waits for its confirmation; once it is on, the microphone row is
		// gone and the profile gets GameInputType 1.
		Do("click Play without a recorder (on-screen buttons)", "wait 1", "click No", "wait 1");
		Assert.Contains("No Recorder Mode  off", Host.Screen());
		Do("click Play without a recorder (on-screen buttons)", "wait 1", "click Yes", "wait 1");
		string screen = Host.Screen();
		Assert.Contains("No Recorder Mode  on", screen);
		Assert.DoesNotContain(Options + "Microphone", screen);
		Do("click Options Menu(Clone)/Back", "wait 1");
		Assert.Contains("\"GameInputType\": 1", Profile());
	}

	[Fact]
	public void DownloadedDlcIsDeletedAfterItsConfirmation()
	{
		string pack = Path.Combine(Data, "Music/DLC/pack");
		Write("Music/DLC/pack/base", "x");
		OpenFromMainMenu();
		Do("click " + Options + "Delete DLC", "wait 1", "click No", "wait 1");
		Assert.True(Directory.Exists(pack));
		Do("click " + Options + "Delete DLC", "wait 1", "click Yes", "wait 1");
		Assert.False(Directory.Exists(pack));
	}

	[Fact]
	public void WithoutALicenceTheBlockOffersTheUnlock()
	{
		OpenFromMainMenu();
		Assert.DoesNotContain("Full Game/License Information", Host.Screen());
		Do("click Unlock the full game", "wait 1");
		Assert.Contains("dialogs: Unlock Full Version Dialog", Host.Screen());
	}

	[Fact]
	public void AnExpiredLicenceShowsItsDatesAndItsRefreshEndsInTheServersRefusal()
	{
		StartServer();
		OpenFromMainMenu();
		Do("click Options Menu(Clone)/Back", "wait 1");
		Userdata.License = new LicenseData("ana@example.com", "ABCD", LicenseFeatures.SheetMusic, new System.DateTime(2020, 1, 2), null);
		Do("click Options", "wait 1");
		Assert.Matches("Full Game/License Information/Text  \"Licence expires on: .*2020-01-02", Host.Screen());
		Do("click " + Options + "Full Game/License Information/Refresh License", "wait 2");
		Assert.Contains("Information Dialog(Clone)/Panel/Text  \"This licence key is not valid.\"", Host.Screen());
	}

	// As "Bo", who has learned the notes of the first song, from a start straight to that song.
	private string PlayFirstSong(string settings)
	{
		// The settings text is spliced into the profile JSON, so it must be comma-separated fields
		// without braces.
		Returning("Bo", "\"SongLevelProgress\": 1, \"LearnedNotes\": [11], \"NoteSpeed\": 100, " + settings);
		Restart("click Play", "wait 3", "click Hello B", "wait 9");
		return Host.Screen();
	}

	[Fact]
	public void TheSavedSoundsAreHeardInTheSong()
	{
		// With UseMelody false the melody source still plays but is muted, while the backing plays
		// unmuted.
		string screen = PlayFirstSong("\"UseMelody\": false, \"UseBacking\": true");
		Assert.Contains("audio  Game/Melody  \"melody\"", screen);
		Assert.Matches("audio  Game/Melody .*\\(muted\\)", screen);
		Assert.DoesNotMatch("audio  Game/Backing .*\\(muted\\)", screen);
	}

	[Fact]
	public void TheMusicSpeedAsksForARestartOfTheSongOnItsOwnAndLeavesTheNoteSpeed()
	{
		PlayFirstSong("\"MusicSpeed\": 100");
		// Moving only the music speed off its saved value and back shows and then clears the
		// warning; once the note speed has also moved, returning the music speed to 100 no longer
		// clears it.
		Do("click Pause", "wait 1", "click Game/Pause/Pause Menu/Buttons/Options", "wait 1", "click " + Options + "Music Speed/Slider", "type 60");
		Assert.Contains("Needs Restart Warning  \"Restart the song to apply these changes\"", Host.Screen());
		Do("type 100");
		Assert.DoesNotContain("Needs Restart Warning", Host.Screen());
		Do("click " + Options + "Note Speed/Slider", "type 150", "click " + Options + "Music Speed/Slider", "type 60", "type 100");
		Assert.Contains("Needs Restart Warning", Host.Screen());
		Do("type 60", "click Options Menu(Clone)/Back", "wait 1");
		Assert.Contains("\"MusicSpeed\": 60", Profile());
		Assert.Contains("\"NoteSpeed\": 150", Profile());
	}

	[Fact]
	public void ChangingTheInputModeDuringASongReloadsItsScene()
	{
		Assert.Contains("scene: Game_PlaySongScreen", PlayFirstSong("\"UseBacking\": true"));
		Do("click Pause", "wait 1", "click Game/Pause/Pause Menu/Buttons/Options", "wait 1");
		Do("click Play without a recorder (on-screen buttons)", "wait 1", "click Yes", "wait 1", "click Options Menu(Clone)/Back", "wait 1");
		// Leaving the options after switching input mode mid-song asks for a confirmation; Yes
		// reloads the same scene with the on-screen B button and with the menu closed.
		Assert.Contains("dialogs: Confirmation Dialog", Host.Screen());
		Do("click Yes", "wait 5");
		string screen = Host.Screen();
		Assert.Contains("scene: Game_PlaySongScreen", screen);
		Assert.Contains("Game/Note Buttons/B", screen);
		Assert.DoesNotContain("Options Menu(Clone)", screen);
		Assert.Contains("\"GameInputType\": 1", Profile());
	}
}
