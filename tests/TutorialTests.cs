/*
 * Tests the note learning tutorial and its finger chart. PickFirstSong reaches the tutorial by
 * choosing See-Saw with one of its notes unlearned. OpenBoard loads the scene with NotesToLearn
 * cleared, so notes can be chosen freely by key and click. Tone writes a WAV file that the host's
 * "mic" step feeds in as microphone input, and PlayAlong times tone spans against the play-along.
 * Saved reads the profile file back to check what was stored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TutorialTests : GameTest
{
	private const string Vampies = "Finger Tutorial(Clone)/Board/Scroll/Content/Vampies/";

	// The first run, up to the main menu of a new profile, "root".
	private void ToMainMenu()
	{
		FirstRun("click OK", "wait 3");
	}

	// A new profile at level 2 that has learned these notes picks the level's first song (B, A) and lands in the tutorial of the others.
	private void PickFirstSong(params int[] learned)
	{
		ToMainMenu();
		UserProfile.Active.SongLevelProgress = 2;
		UserProfile.Active.LearnedNotes.UnionWith(learned);
		Do("click Play", "wait 3", "click See-Saw", "wait 3");
		Assert.Contains("scene: NoteLearningIntro", Host.Screen());
	}

	private void OpenBoard()
	{
		ToMainMenu();
		// NotesToLearn is cleared before the scene loads, so the chart opens without a song's
		// notes to learn.
		Overlord.NotesToLearn = null;
		Do("load NoteLearningIntro", "wait 2");
	}

	// A microphone file at 48 kHz: silence and tone spans in turn, in seconds.
	private string Tone(double hz, params double[] spans)
	{
		// Even-indexed spans are silence and odd ones a sine of amplitude 12000, each spans[s] ×
		// 48000 samples long; for example, 3.15 s gives 151200 samples.
		List<short> samples = new List<short>();
		for (int s = 0; s < spans.Length; s++)
		{
			for (int i = 0; i < (int)(spans[s] * 48000); i++)
			{
				samples.Add(s % 2 == 1 ? (short)(12000 * Math.Sin(2 * Math.PI * hz * i / 48000)) : (short)0);
			}
		}
		string path = Path.Combine(Data, hz + ".wav");
		using (BinaryWriter w = new BinaryWriter(File.Create(path)))
		{
			// Standard PCM WAV header: a RIFF size of 36 plus the data bytes, a 16-byte fmt chunk,
			// format 1, one channel, 48000 Hz, 96000 bytes a second, 2-byte blocks of 16 bits,
			// then the data chunk with its byte count.
			w.Write("RIFF"u8); w.Write(36 + samples.Count * 2); w.Write("WAVEfmt "u8); w.Write(16); w.Write((short)1); w.Write((short)1);
			w.Write(48000); w.Write(96000); w.Write((short)2); w.Write((short)16); w.Write("data"u8); w.Write(samples.Count * 2);
			samples.ForEach(w.Write);
		}
		return path;
	}

	// Two notes come in the first 12 s of the play-along; these spans start each one as it reaches the spot and hold it.
	private void PlayAlong(double hz)
	{
		// The spans are 3.15 s of silence, 3.15 s of tone, 1.85 s of silence and 3.15 s of tone,
		// 11.3 s in all, inside the 12 s wait.
		Do("click Play this note", "wait 1.5", "click OK", "mic " + Tone(hz, 3.15, 3.15, 1.85, 3.15), "wait 12");
	}

	private JObject Saved()
	{
		return JObject.Parse(DataFile("Users/root/profile.json"));
	}

	private static string Sprite(string path)
	{
		return GameObject.Find(path).GetComponent<Image>().sprite.name;
	}

	private static string Hint()
	{
		return GameObject.Find("Finger Tutorial/Hints/Text").GetComponent<TMPro.TextMeshProUGUI>().text;
	}

	[Fact]
	public void HoldingTheNoteLearnsItSavesItAndThenPlaysTheSong()
	{
		PickFirstSong(9);
		// 987.77 Hz is the standard pitch of B5, the note left to learn (index 11) once A (9) is
		// known.
		PlayAlong(987.77);
		Assert.Contains("You have learned a new note", Host.Screen());
		Assert.Contains(11, Saved()["LearnedNotes"].ToObject<int[]>());
		Do("click OK", "wait 2");
		Assert.Contains("scene: Game_PlaySongScreen", Host.Screen());
	}

	[Fact]
	public void AnotherNoteDoesNotFillTheMeter()
	{
		PickFirstSong(9);
		// 523.25 Hz is C5, not the target B, so the meter must stay empty.
		PlayAlong(523.25);
		Assert.Equal(0f, GameObject.Find("Finger Tutorial/Right Menu UI/Meter/Fill").GetComponent<Image>().fillAmount);
		Assert.DoesNotContain("learned", Host.Screen());
	}

	[Fact]
	public void WithoutAMicrophoneThePlayAlongShowsTheErrorDialog()
	{
		PickFirstSong(9);
		// "mic none" removes the microphone before the play-along starts.
		Do("mic none", "click Play this note", "wait 1.5", "click OK", "wait 3");
		Assert.Contains("Error Dialog(Clone)/Panel/Text  \"No microphone was found", Host.Screen());
	}

	[Fact]
	public void SkippingAConfirmedNoteMarksItLearned()
	{
		// With B known, A (9) is the note left. Skipping it after confirming marks it learned and
		// moves on to FluteGameCompleted.
		PickFirstSong(11);
		Do("click Play this note", "wait 1.5", "click OK", "wait 1", "click Skip", "wait 1", "click Yes", "wait 2");
		Assert.Contains(9, Saved()["LearnedNotes"].ToObject<int[]>());
		Assert.Contains("scene: FluteGameCompleted", Host.Screen());
	}

	[Fact]
	public void KeysChooseAnEnabledNoteAndShowItsFingeringNameAndSound()
	{
		OpenBoard();
		Do("key B");
		string screen = Host.Screen();
		Assert.Contains("Vampies/B  on", screen);
		Assert.Contains("B <size=60>(Si)</size>", screen);
		Assert.Contains("audio  Finger Tutorial(Clone)/Audio  \"B\"", screen);
		Assert.Equal("L1 Closed", Sprite("Finger Tutorial(Clone)/Albert/Albert With Recorder/Fingers/L1"));
		Assert.Equal("L2 Open", Sprite("Finger Tutorial(Clone)/Albert/Albert With Recorder/Fingers/L2"));
		Assert.Equal("Hole Closed", Sprite("Finger Tutorial(Clone)/Board/Hole States Recorder/Hole States/Holes/Thumb"));
		// Before "Show all notes", A cannot be selected by key or by click, so B stays on.
		Do("key A", "click " + Vampies + "A");
		Assert.Contains("Vampies/B  on", Host.Screen());
		// Holding Up raises the key's note to its sharp, and holding Left Control turns D into D6.
		Do("click Show all notes", "hold UpArrow", "key C", "release UpArrow");
		Assert.Contains("Vampies/C#  on", Host.Screen());
		Do("hold LeftControl", "key D", "release LeftControl");
		Assert.Contains("Vampies/D6  on", Host.Screen());
	}

	[Fact]
	public void TheRecorderSwitchChangesTheFingeringAndIsSaved()
	{
		OpenBoard();
		Do("click Show all notes", "key F");
		Assert.Equal("R3 Open", Sprite("Finger Tutorial(Clone)/Albert/Albert With Recorder/Fingers/R3"));
		// Switching the recorder closes R3 for F, and leaving the tutorial stores Baroque in the
		// profile.
		Do("click Finger Tutorial(Clone)/Recorder Type Change/Button", "wait 1");
		Assert.Equal("R3 Closed", Sprite("Finger Tutorial(Clone)/Albert/Albert With Recorder/Fingers/R3"));
		Assert.Contains("Baroque recorder", Host.Screen());
		Do("click Back", "wait 2");
		Assert.Contains("scene: SongSelect", Host.Screen());
		Assert.Equal((int)RecorderType.Baroque, (int)Saved()["RecorderType"]);
	}

	[Fact]
	public void AClickOrAKeyWithDownChoosesTheNoteOrItsFlat()
	{
		OpenBoard();
		Do("click Show all notes", "click " + Vampies + "G");
		Assert.Contains("Vampies/G  on", Host.Screen());
		Assert.Contains("audio  Finger Tutorial(Clone)/Audio  \"G\"", Host.Screen());
		// Holding Down gives the flat, so E becomes Eb.
		Do("hold DownArrow", "key E", "release DownArrow");
		Assert.Contains("Vampies/Eb  on", Host.Screen());
	}

	[Fact]
	public void TheHintsChangeByClickAndEveryTwelveSeconds()
	{
		PickFirstSong(9);
		Do("click Play this note", "wait 1.5", "click OK", "wait 1");
		string first = Hint();
		Do("click Finger Tutorial/Hints/Text");
		string second = Hint();
		Assert.NotEqual(first, second);
		// 12.1 s is just past the twelve-second rotation.
		Do("wait 12.1");
		Assert.NotEqual(second, Hint());
	}

	[Fact]
	public void BackFromTheNoteToLearnGoesToTheSong()
	{
		PickFirstSong(9);
		// Back from the tutorial skips learning and starts the chosen song.
		Do("click Back", "wait 2");
		Assert.Contains("scene: Game_PlaySongScreen", Host.Screen());
	}
}
