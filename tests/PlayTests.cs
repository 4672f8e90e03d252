/*
 * Plays songs in Game_PlaySongScreen and SongDisplay through the host and checks hits, score,
 * health, pause, seeking and what a win saves. Play makes a profile on the first run and sets its
 * input mode and level. It hands a song from SongInfo.LoadMain to Overlord, and only then gives
 * the microphone and loads the scene, so the scene starts with these statics in place. Until steps
 * frames until the GameController's song time reaches a value, which lets inputs land at set song
 * times. Find fetches scene objects such as ScoreManager for direct assertions.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests : GameTest
{
	private const string End = "End Screen/";

	// A profile made on the first run, then a song of the list (the first unless asked) handed on as the music list hands it on, and its scene with the microphone given.
	private void Play(string mic, GameInputType input = GameInputType.Recorder, int levelProgress = 1, SongScore best = null, string scene = "Game_PlaySongScreen", int song = 0)
	{
		FirstRun("click OK", "wait 3");
		UserProfile.Active.GameInputType = input;
		UserProfile.Active.SongLevelProgress = levelProgress;
		Overlord.SongInfos = SongInfo.LoadMain();
		Overlord.SongInfo = Overlord.SongInfos[song];
		if (best != null)
		{
			// The previous best is stored before the scene loads, so the song starts with it.
			UserProfile.Active.SetScore(Overlord.SongInfo, best);
		}
		// The tests pass a WAV path to hear a recording, an empty string for silence, or none for
		// no microphone.
		Do("mic " + mic, "load " + scene);
	}

	private string Profile()
	{
		return DataFile("Users/" + UserProfile.Active.Name + "/profile.json");
	}

	/// <summary>
	/// Object here is UnityEngine.Object; the result is null when no object of the type exists.
	/// </summary>
	private static T Find<T>() where T : Object
	{
		return Object.FindObjectsOfType<T>().FirstOrDefault();
	}

	private void Until(float songTime)
	{
		// Single frames are stepped so the loop stops at the first frame past songTime; 1200
		// frames bound the wait, and a GameController must be in the scene.
		for (int frame = 0; frame < 1200 && Find<GameController>().SongTime < songTime; frame++)
		{
			Host.Frames(1);
		}
	}

	[Fact]
	public void TheTowerIntroPlaysItsAnimationIntoTheSongOrIsSkipped()
	{
		Play("", scene: "SongDisplay");
		Do("wait 6");
		Assert.Contains("scene: SongDisplay", Host.Screen());
		Do("wait 2");
		Assert.Contains("scene: Game_PlaySongScreen", Host.Screen());
		Do("load SongDisplay", "wait 1", "key Escape", "wait 0.5");
		Assert.Contains("scene: Game_PlaySongScreen", Host.Screen());
	}

	[Fact]
	public void TheSongsNotesPlayedIntoTheMicrophoneHitShowTheFingeringAndWin()
	{
		Play(Wav());
		Do("wait 3.4");
		Assert.Equal(2, Find<TowerFlames>().transform.Cast<Transform>().Count(f => f.gameObject.activeSelf));
		Do("wait 11");
		string screen = Host.Screen();
		Assert.Contains(End + "Text  \"You won!\"", screen);
		Assert.Contains(End + "Hit Count  \"13 / 13\"", screen);
		SongScore best = UserProfile.Active.GetScore(Overlord.SongInfo);
		Assert.Equal((13, 13), (best.NotesHit, best.MaxNotesHit));
		// The win needs more than 90% of the maximum score, and the end screen shows that score
		// rounded.
		Assert.True(best.Score / best.MaxScore > 0.9f);
		Assert.Contains(End + "Score  \"" + System.Math.Round(best.Score) + "\"", screen);
	}

	[Fact]
	public void SilenceMissesEveryNoteTheHealthFallsAndTheSongIsLost()
	{
		Play("");
		Until(4.5f);
		Assert.Contains("Game/HUD/Health/Indicator  \"Health 3\"", Host.Screen());
		Do("wait 4.5");
		string screen = Host.Screen();
		Assert.Contains(End + "Text  \"Try again!\"", screen);
		Assert.Contains(End + "Hit Count  \"0 / 13\"", screen);
		Assert.Null(UserProfile.Active.GetScore(Overlord.SongInfo));
		Assert.Contains("\"SongSublevelProgress\": 0", Profile());
	}

	[Fact]
	public void AHitScoresTenAndAHeldTailItsLengthWhileAReleasedTailStopsScoring()
	{
		Play("");
		Until(2.6f);
		Do("hold 7");
		Until(2.95f);
		Do("release 7");
		Until(3.15f);
		Do("hold 7", "release 7");
		Until(3.6f);
		ScoreManager score = Find<ScoreManager>();
		Assert.Equal(2u, score.notesHit);
		Assert.Equal(1u, score.tailsCompleted);
		Assert.Equal(1u, score.tailsDropped);
		// The range runs from 23.125 (two hits at 10 plus 0.3125 of a tail worth 10) to 27.1875,
		// which adds half of 10 × 0.8125.
		Assert.InRange(score.GetScore(), 20f + 10f * 0.3125f, 20f + 10f * 0.3125f + 10f * 0.8125f / 2f);
		Assert.True(score.IsTrainingModeEnabled);
	}

	[Fact]
	public void AWinCountsOnceTowardsTheLevelAndAGreatOneOffersToSkipIt()
	{
		Play(Wav());
		Do("wait 14.5");
		Assert.Contains("\"SongSublevelProgress\": 1", Profile());
		// The recording is handed again before the retry, and the second win leaves
		// SongSublevelProgress at 1.
		Do("click Retry", "mic " + Wav(), "wait 14.5");
		Assert.Contains(End + "Text  \"You won!\"", Host.Screen());
		Assert.Contains("\"SongSublevelProgress\": 1", Profile());
		Do("click Next", "wait 1");
		// After the repeat win, Next offers to skip to level 2; Yes saves SongLevelProgress 2 and
		// opens the song list.
		Assert.Contains("Great playing! Skip level 1 and go to level 2?", Host.Screen());
		Do("click Yes", "wait 3");
		Assert.Contains("scene: SongSelect", Host.Screen());
		Assert.Contains("\"SongLevelProgress\": 2", Profile());
	}

	[Fact]
	public void WithoutAMicrophoneTheErrorShowsAndTheSongStartsWithoutIt()
	{
		Play("none");
		Do("wait 1");
		Assert.Contains("No microphone was found.", Host.Screen());
		Assert.DoesNotContain("audio  Game/Backing", Host.Screen());
		Do("click OK", "wait 1");
		Assert.Contains("audio  Game/Backing  \"backing\"", Host.Screen());
	}

	[Fact]
	public void OnScreenButtonsPlayTheRecorderAndHitNotes()
	{
		Play("", GameInputType.Buttons);
		Until(2.1f);
		Do("hold Game/Note Buttons/B", "wait 0.1");
		// Holding the on-screen B plays its recorder note and hits the note due at about 2.1 s;
		// level 1 shows no A button.
		Assert.Contains("audio  Game/Buttons Mode/Recorder Note 11  \"B\"", Host.Screen());
		Do("release Game/Note Buttons/B");
		Assert.Equal(1u, Find<ScoreManager>().notesHit);
		Assert.DoesNotContain("Game/Note Buttons/A", Host.Screen());
	}

	[Fact]
	public void AtLevelTwoTheFirstSongIsWonWithTheBAndAButtons()
	{
		Play("", GameInputType.Buttons, levelProgress: 2, song: 3);
		Assert.Equal("See-Saw", Overlord.SongInfo.name);
		float time = 2f; // B and A in turn, quarters but for the fifth, sixth and last notes
		for (int i = 0; i < 13; i++)
		{
			string button = "Game/Note Buttons/" + (i % 2 == 0 ? "B" : "A");
			// Note 0 is held from 2.1 to 2.4 s; note 4 starts at 4.0 s and is held from 4.1 to 4.9
			// s, so each hold begins 0.1 s late and ends 0.1 s early.
			float length = i == 4 || i == 5 || i == 12 ? 1f : 0.5f;
			Until(time + 0.1f);
			Do("hold " + button);
			Until(time + length - 0.1f);
			Do("release " + button);
			time += length;
		}
		Do("wait 2");
		Assert.Contains(End + "Hit Count  \"13 / 13\"", Host.Screen());
	}

	[Fact]
	public void PauseFreezesTheSongAndResumeCountsDownTheBeats()
	{
		Play("");
		Do("wait 1", "click Pause", "wait 1");
		float paused = Find<GameController>().SongTime;
		Do("click Resume", "wait 0.6");
		Assert.Contains("Game/Pause/Countdown  \"3\"", Host.Screen());
		// The song time stays at its paused value while the countdown shows 3, and moves on once
		// the countdown ends.
		Assert.Equal(paused, Find<GameController>().SongTime);
		Do("wait 2");
		Assert.True(Find<GameController>().SongTime > paused + 0.5f);
		Assert.DoesNotContain("Game/HUD/Health/Training", Host.Screen());
	}

	[Fact]
	public void SeekingFromTheProgressBarTurnsTrainingOnAndFinishEndsInTraining()
	{
		// A stored best score is given; the +5s seek from about 1 s lands between 6 and 7 s and
		// turns training on, and Finish song appears only later in the song.
		Play("", best: new SongScore { Score = 10, MaxScore = 200, NotesHit = 1, MaxNotesHit = 17 });
		Do("wait 1", "click +5s", "wait 0.5");
		Assert.InRange(Find<GameController>().SongTime, 6f, 7f);
		Assert.Contains("Game/HUD/Training Popup/Text  \"Training mode\"", Host.Screen());
		Do("click -5s", "wait 0.5");
		Assert.InRange(Find<GameController>().SongTime, 1.5f, 2.5f);
		Assert.DoesNotContain("Finish song", Host.Screen());
		Do("wait 9", "click Finish song", "wait 1");
		Assert.Contains(End + "Text  \"Training finished\"", Host.Screen());
	}

	[Fact]
	public void AWinAtLevelFiveAfterSixWinsAsksForARating()
	{
		Play(Wav(), levelProgress: 5);
		// The ask_later file is written before the win, and rating now writes has_rated as true.
		Write("Users/" + UserProfile.Active.Name + "/ask_later", "5");
		Do("wait 14.5", "click Yes!", "wait 1", "click Rate now", "wait 1");
		Assert.Equal("true", DataFile("Internal/has_rated"));
	}

	[Fact]
	public void AWinSubmitsItsScoreToTheLeaderboard()
	{
		Play(Wav());
		string played = Do("wait 14.5");
		Assert.Contains("Achievement unlocked: WinSong", played);
		Assert.DoesNotContain("CompleteGame", played); // the level-9 song is not played yet
		// The host output carries the achievement and leaderboard lines, and the submitted value
		// is the saved best score.
		Assert.Contains("Leaderboard MainGame score submitted: " + UserProfile.Active.GetScore(Overlord.SongInfo).Score, played);
	}

	[Fact]
	public void ThePauseMenuOpensTheFingeringChartAndTheOptionsRetriesAndLeavesForTheMusicList()
	{
		Play("");
		Do("wait 3", "click Pause", "wait 1", "click Fingering chart", "wait 1", "key B");
		Assert.Contains("Finger Tutorial(Clone)/Albert/Note Name  \"<color=#D63D99>B <size=60>(Si)</size></color>\"", Host.Screen());
		Do("click Back", "wait 1", "click Options", "wait 1");
		Assert.Contains("Options Menu(Clone)/Papyrus/Mask/Content/Note Speed/Slider", Host.Screen());
		Do("click Options Menu(Clone)/Back", "wait 1", "click Retry", "wait 1");
		Assert.InRange(Find<GameController>().SongTime, 0f, 1.5f);
		Do("click Pause", "wait 1", "click Music list", "wait 2");
		Assert.Contains("scene: SongSelect", Host.Screen());
	}
}
