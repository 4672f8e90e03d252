/*
 * Covers the profile chooser and the profile files. Start writes a profile.json for each given
 * name, runs a start after the first run and returns the screen. The tests then drive the name
 * dialog, the list, deletion and the main menu, checking the profile folders and last_user.txt in
 * the data folder. A last_user.txt naming an existing profile makes the start enter that profile
 * directly, which several tests use to reach the main menu.
 */
using System;
using System.IO;
using Xunit;

public class ProfileTests : GameTest
{
	// These profiles, then a start after the first run.
	private string Start(params string[] users)
	{
		foreach (string user in users)
		{
			Write("Users/" + user + "/profile.json", "{\"Name\": \"" + user + "\", \"Language\": \"English\", \"SongLevelProgress\": 1}");
		}
		StartAfterFirstRun();
		return Host.Screen();
	}

	[Fact]
	public void TheDialogOpensByItselfAndCreatesTheFirstProfileFromTheSystemName()
	{
		// With no profile on disk the name dialog opens by itself, filled with the system user
		// name; OK makes that profile, in English, the last user.
		string screen = Start();
		Assert.Contains("dialogs: Username Input Dialog", screen);
		Assert.Contains("/Name  \"" + Environment.UserName + "\"", screen);
		Do("click OK", "wait 3");
		Assert.Contains("scene: MainMenu", Host.Screen());
		Assert.Equal(Environment.UserName, DataFile("Internal/last_user.txt"));
		Assert.Contains("\"Language\": \"English\"", DataFile("Users/" + Environment.UserName + "/profile.json"));
	}

	[Fact]
	public void TheSystemNameIsNotOfferedWhenAProfileHasItAlready()
	{
		Start(Environment.UserName);
		Do("click New Profile", "wait 1");
		Assert.Contains("Username Input Dialog(Clone)/Panel/Name  \"\" (focused)", Host.Screen());
	}

	[Fact]
	public void EmptyAndTakenNamesAreIgnoredAndBadCharactersReplaced()
	{
		Start("Ana");
		// An empty name and the taken name Ana each leave the chooser showing and create no
		// folder.
		Do("click New Profile", "wait 1", "type", "click OK", "wait 1");
		Do("click New Profile", "wait 1", "type Ana", "click OK", "wait 1");
		Assert.Contains("scene: ProfileChooser", Host.Screen());
		Assert.Single(Directory.GetDirectories(Path.Combine(Data, "Users")));
		// The slash in Bo/b becomes an underscore, so both the folder and the last user are Bo_b.
		Do("click New Profile", "wait 1", "type Bo/b", "click OK", "wait 3");
		Assert.Contains("scene: MainMenu", Host.Screen());
		Assert.Equal("Bo_b", DataFile("Internal/last_user.txt"));
		Assert.NotNull(DataFile("Users/Bo_b/profile.json"));
	}

	[Fact]
	public void ArrowsAndEnterChooseAProfileWithItsLanguageAndTheNextStartEntersIt()
	{
		Write("Users/Bo/profile.json", "{\"Name\": \"Bo\", \"Language\": \"PortuguesePT\"}");
		Start("Ana");
		// With Ana and Bo on disk, two Down presses and Return enter Bo, whose Portuguese shows at
		// once as Jogar; Restart then goes straight to Bo through last_user.txt.
		Do("key DownArrow", "key DownArrow", "key Return", "wait 3");
		Assert.Contains("[Jogar]", Host.Screen());
		Assert.Equal("Bo", DataFile("Internal/last_user.txt"));
		Restart();
		Assert.Contains("scene: MainMenu", Host.Screen());
		Assert.Equal("Bo", UserProfile.Active.Name);
	}

	[Fact]
	public void DeleteAsksFirstAndRemovesTheFolder()
	{
		Start("Ana", "Bo");
		// One Down selects Ana, whom the confirmation names; No keeps her, and a second Delete
		// answered Yes removes her folder and her list entry.
		Do("key DownArrow", "key Delete", "wait 1");
		Assert.Contains("(Ana)", Host.Screen());
		Do("click No", "wait 1", "key Delete", "wait 1", "click Yes", "wait 1");
		Assert.False(Directory.Exists(Path.Combine(Data, "Users/Ana")));
		Assert.DoesNotContain("[Ana]", Host.Screen());
		Assert.Contains("[Bo]", Host.Screen());
	}

	[Fact]
	public void ScoresAreSavedObfuscatedAndReadBackOnTheNextStart()
	{
		Write("Internal/last_user.txt", "Bo");
		Start("Bo");
		SongInfo song = SongInfo.LoadSingleMain("au-clair-de-la-lune");
		// Progress.UpdateWith writes the scores file, whose text lacks the song name until it is
		// XORed with the scores key; after unloading, Restart reads the 80 back.
		Progress.UpdateWith(song, new SongScore { Score = 80, MaxScore = 100, NotesHit = 8, MaxNotesHit = 10 });
		string file = DataFile("Users/Bo/Scores/scores_main");
		Assert.DoesNotContain(song.name, file);
		Assert.Contains(song.name, Obfuscation.Xor(file, ProtectedData.GetScoresXorKey()));
		UserProfile.UnLoad();
		Restart();
		Assert.Equal(80, UserProfile.Active.GetScore(song).Score);
	}

	[Fact]
	public void OldVersionDataIsCopiedAndItsXmlProfileConvertedWithItsRecorderType()
	{
		Write("Brarolor Labs/Flute Master/Internal/last_user.txt", "Olga");
		Write("Brarolor Labs/Flute Master/Users/Olga/profile.xml", "<profile><name>Olga</name><language>pt-pt</language>"
			+ "<isFirstTime>False</isFirstTime><didThisNoteTutorial>False</didThisNoteTutorial><useMelody>True</useMelody>"
			+ "<useBacking>True</useBacking><useAmbient>True</useAmbient><useSfx>True</useSfx>"
			+ "<songLevelProgress>3</songLevelProgress><recorderType>Baroque</recorderType></profile>");
		// The new data folder sits two levels below the old layout's folder; the assertions expect
		// the profile copied in, the XML gone, Baroque stored as RecorderType 1 and learned notes
		// added.
		string data = Path.Combine(Data, "a", "b");
		Environment.SetEnvironmentVariable("FLUTEMASTER_DATA", data);
		Host.Start();
		// The second accept button is clicked by its Portuguese label, and no language chooser
		// follows, since the copied profile brings pt-pt.
		Do("wait 1", "click I accept", "click Aceitar", "wait 2", "click Continue as trial", "wait 8");
		Assert.Contains("[Jogar]", Host.Screen());
		Assert.False(File.Exists(Path.Combine(data, "Users/Olga/profile.xml")));
		string json = File.ReadAllText(Path.Combine(data, "Users/Olga/profile.json"));
		Assert.Contains("\"RecorderType\": 1", json);
		Assert.Contains("\"LearnedNotes\": [\n    11,\n    9\n  ]", json.Replace("\r", ""));
	}

	[Fact]
	public void ACorruptProfileIsNotEnteredAndNothingIsSavedUnderNone()
	{
		Write("Internal/last_user.txt", "Bad");
		// The profile JSON stops in the middle of a field; choosing it leaves the chooser on
		// screen with no active profile and makes no [none] folder.
		Write("Users/Bad/profile.json", "{\"Name\": \"Bad\", \"NoteSpeed\": ");
		Start();
		Do("key DownArrow", "key Return", "wait 3");
		Assert.Contains("scene: ProfileChooser", Host.Screen());
		Assert.Null(UserProfile.Active);
		Assert.False(Directory.Exists(Path.Combine(Data, "Users/[none]")));
	}

	[Fact]
	public void MainMenuLeadsToTheProfilesAndEscapeComesBack()
	{
		Write("Internal/last_user.txt", "Bo");
		Start("Bo");
		Do("click Profiles", "wait 2");
		Assert.Contains("scene: ProfileChooser", Host.Screen());
		Do("key Escape", "wait 2");
		Assert.Contains("scene: MainMenu", Host.Screen());
	}

	[Fact]
	public void MainMenuOpensTheOptionsTheLinksTheSongsAndExits()
	{
		Write("Internal/last_user.txt", "Bo");
		Start("Bo");
		Do("click Options", "wait 1");
		Assert.Contains("Options Menu(Clone)/Back", Host.Screen());
		Do("click Options Menu(Clone)/Back", "wait 1", "click Links", "wait 1");
		Assert.Contains("dialogs: WWW Dialog", Host.Screen());
		Assert.Contains("app-link/facebook", Do("click Facebook"));
		Do("click WWW Dialog(Clone)/Panel/Back", "wait 1", "click Play", "wait 3");
		Assert.Contains("scene: SongSelect", Host.Screen());
		Do("load MainMenu", "wait 1", "click Quit");
		Assert.True(Host.HasQuit);
	}
}
