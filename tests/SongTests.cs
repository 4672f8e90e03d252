/*
 * Checks the sheet music viewer and the song loading pipeline. Screen tests start from
 * ToSongSelection, buy sheet music where needed, open a song's sheet and inspect the objects laid
 * out under its Elements transform. Loader tests build MusicXML from Score, FirstAttributes and
 * Note. They write it into a custom song folder or parse it directly, then compare the note times,
 * lengths and indices that SongReader.LoadSong produces. A few tests call the measure and beat
 * length types directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class SongTests : GameTest
{
	private const string List = "Music Selection/Main List/Mask/Music List(Clone)/Scroll View/Viewport/Content/";
	private const string Sheet = "Music Sheet Menu(Clone)/Panel/";

	// A new profile moved to level 3, with the full game bought by the test, so that the level-3 songs open.
	private void ToSongSelection()
	{
		FirstRun("click OK", "wait 3");
		// Progress is set on the active profile after the first run and before Play, so the list
		// opens with levels 1 to 3 unlocked and the full game bought.
		UserProfile.Active.SongLevelProgress = 3;
		PurchasingModule.TestOnlyMarkProductBought("fullmaingame");
		Do("click Play", "wait 5");
	}

	private Transform OpenSheet(string song)
	{
		Do("click " + List + song + "/Sheet Button", "wait 2");
		// Returns the container of the laid-out sheet objects, which the tests search by component
		// type or by child name.
		return GameObject.Find("Music Sheet Menu(Clone)").transform.Find("Panel/Mask/Scroll View/Sheet Area/Elements");
	}

	private static List<T> Laid<T>(Transform elements) where T : Component
	{
		// GetComponentsInChildren walks the hierarchy depth-first, and the tests treat that order
		// as the sheet's reading order.
		return elements.GetComponentsInChildren<T>().ToList();
	}

	[Fact]
	public void SheetOpensOnlyWithSheetMusicAndLaysOutNotesRepeatsEndingsBeamsAndTies()
	{
		ToSongSelection();
		// Without the sheetmusic purchase, the button only shows the licence message and the sheet
		// panel never appears.
		Do("click " + List + "3-2: Au Clair de la Lune/Sheet Button", "wait 1");
		Assert.Contains("Your licence does not include sheet music.", Host.Screen());
		Assert.DoesNotContain(Sheet, Host.Screen());

		Do("click OK");
		PurchasingModule.TestOnlyMarkProductBought("sheetmusic");
		Transform elements = OpenSheet("3-2: Au Clair de la Lune");
		string screen = Host.Screen();
		Assert.Contains(Sheet + "Title  \"Au Clair de la Lune\"", screen);
		Assert.Equal(new[] { "1", "120bpm", "4", "4", "2", "3", "4", "5", "1", "6", "2" }, Laid<TMPro.TextMeshProUGUI>(elements).Select(t => t.text));
		// Each note sprite name loses its first four characters, leaving names such as G or BLong,
		// twelve in all.
		Assert.Equal("G G G A BLong ALong G B A A GLong GLong", string.Join(" ", Laid<NoteEventObject>(elements).Select(n => n.BodyTransform.GetComponent<SpriteRenderer>().sprite.name.Substring(4))));
		Assert.Equal(new[] { "RestWhole", "RestQuarter" }, Laid<RestEventObject>(elements).Select(r => r.BodyTransform.GetComponent<SpriteRenderer>().sprite.name));
		// Four repeat dots and two ending brackets, with 3 and 2 children, are expected for this
		// song.
		Assert.Equal(4, elements.Cast<Transform>().Count(t => t.name == "Repeat Dot Prefab(Clone)"));
		Assert.Equal(new[] { 3, 2 }, elements.Cast<Transform>().Where(t => t.name == "Bracket").Select(b => b.childCount));

		Do("click " + Sheet + "Colours");
		// After Colours, the first note's sprite must switch to a BodyBase variant.
		Assert.StartsWith("BodyBase", Laid<NoteEventObject>(elements)[0].BodyTransform.GetComponent<SpriteRenderer>().sprite.name);
		Do("click " + Sheet + "Back", "wait 2");
		Assert.DoesNotContain(Sheet, Host.Screen());
		elements = OpenSheet("3-1: Hot Cross Buns");
		Assert.Contains(Sheet + "Title  \"Hot Cross Buns\"", Host.Screen());
		// Hot Cross Buns instead brings two beams and exactly one tie.
		Assert.Equal(2, Laid<BeamObject>(elements).Count);
		Assert.Single(elements.Cast<Transform>(), t => t.name == "Tie(Clone)");
	}

	[Fact]
	public void SheetPlaysThroughTheRepeatAndEndingsWithTheStickAndPauses()
	{
		ToSongSelection();
		PurchasingModule.TestOnlyMarkProductBought("sheetmusic");
		Transform elements = OpenSheet("3-2: Au Clair de la Lune");
		// Records the x of every laid lasting event, notes and rests, in layout order, as the
		// reference path for the stick.
		List<float> laid = Laid<LastingEventObject>(elements).Select(o => o.transform.localPosition.x).ToList();
		Do("click " + Sheet + "Play");
		Transform stick = elements.Find("Playing Stick Prefab(Clone)");
		List<float> visited = new List<float>();
		// Steps one frame at a time for at most 60 × 20 frames, and stops early once the stick is
		// hidden at the song's end.
		for (int frame = 0; frame < 60 * 20 && stick.gameObject.activeSelf; frame++)
		{
			// At frame 180 the test pauses, checks that a second passes with the stick still and
			// no melody player on screen, then resumes.
			if (frame == 60 * 3)
			{
				Do("click " + Sheet + "Pause");
				float x = stick.localPosition.x;
				Do("wait 1");
				Assert.Equal(x, stick.localPosition.x);
				Assert.DoesNotContain("Melody Player", Host.Screen());
				Do("click " + Sheet + "Play");
			}
			// Adds an x only when it differs from the last one, so each stop appears once per
			// pass.
			if (visited.Count == 0 || visited[^1] != stick.localPosition.x)
			{
				visited.Add(stick.localPosition.x);
			}
			Host.Frames(1);
		}
		Assert.False(stick.gameObject.activeSelf);
		// The expected path is objects 0 to 11, then back to 1 through 10 for the repeat, skipping
		// 11, then 12 onward.
		Assert.Equal(laid.Take(12).Concat(laid.Skip(1).Take(10)).Concat(laid.Skip(12)), visited);
		Do("wait 1");
		Assert.Contains("button  " + Sheet + "Play", Host.Screen());
	}

	[Fact]
	public void SheetScrollsWithTheArrowKeysAndRestartsFromTheStart()
	{
		ToSongSelection();
		PurchasingModule.TestOnlyMarkProductBought("sheetmusic");
		Transform elements = OpenSheet("3-2: Au Clair de la Lune");
		UnityEngine.UI.Slider bar = GameObject.Find("Music Sheet Menu(Clone)").transform.Find("Panel/Scroll Bar").GetComponent<UnityEngine.UI.Slider>();
		Do("hold DownArrow", "wait 0.5", "release DownArrow", "wait 1");
		float down = bar.value;
		// Half a second of Down moves the slider below 0.9; 0.3 s of Up must then move it back up,
		// though not necessarily all the way.
		Assert.True(down < 0.9f, down.ToString());
		Do("hold UpArrow", "wait 0.3", "release UpArrow", "wait 1");
		Assert.True(bar.value > down);

		Do("click " + Sheet + "Play", "wait 3");
		Transform stick = elements.Find("Playing Stick Prefab(Clone)");
		float played = stick.localPosition.x;
		// Restart must bring the stick back and keep playing: after 0.5 s the melody is at 0.5 s
		// and the button shows Pause, and 19 s later play has ended and Play is back.
		Do("click " + Sheet + "Restart", "wait 0.5");
		Assert.True(stick.localPosition.x < played);
		Assert.Contains("audio  Music Sheet Menu(Clone)/Melody Player  \"melody\" at 0.5", Host.Screen());
		Assert.Contains("button  " + Sheet + "Pause", Host.Screen());
		Do("wait 19");
		Assert.Contains("button  " + Sheet + "Play", Host.Screen());
		Assert.DoesNotContain("button  " + Sheet + "Pause", Host.Screen());
	}

	[Fact]
	public void SheetPlayedAlongItsAudioKeepsToTheSongsTempo()
	{
		ToSongSelection();
		PurchasingModule.TestOnlyMarkProductBought("sheetmusic");
		Transform elements = OpenSheet("1-1: Hello B");
		SheetInstantiator sheet = GameObject.Find("Music Sheet Menu(Clone)").GetComponentInChildren<SheetInstantiator>();
		// Local helper that reads private instance fields of SheetInstantiator by reflection, here
		// the laid objects per measure and the parsed score.
		object Field(string name) => typeof(SheetInstantiator).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sheet);
		var objs = (List<List<LastingEventObject>>)Field("sheetObjs");
		AudioSource melody = GameObject.Find("Music Sheet Menu(Clone)/Melody Player").GetComponent<AudioSource>();
		melody.Play();
		// Starts the sheet player by hand with the same score, objects and layout settings the
		// sheet uses, plus the melody source that was just started.
		sheet.SheetPlayer.Play((MusicXml.Domain.ScorePartWise)Field("score"), objs, sheet.SheetElementsParent, sheet.GeneralConfig, Vector2.one,
			sheet.SheetConfig.NOfMeasuresInLine, sheet.SheetConfig.StaffHeight, sheet.SheetConfig.StaffSpacingY, melody);
		Do("wait 2.25"); // at 120 quarters a minute, past the first measure's whole rest into the first B
		// objs is indexed by measure and then by object, so [1][0] is the first object of the
		// second measure.
		Assert.Equal(objs[1][0].transform.localPosition.x, elements.Find("Playing Stick Prefab(Clone)").localPosition.x);
	}

	[Fact]
	public void SheetOfASongWithoutAMetronomeMarkPlaysAtADefaultTempo()
	{
		// Cuts FirstAttributes before its direction, dropping the 60 bpm metronome mark while
		// keeping divisions, time and clef.
		string attributes = FirstAttributes.Substring(0, FirstAttributes.IndexOf("<direction>"));
		Write("Music/Custom/tune/info.xml", "<song><name>Tune</name><artist>Me</artist><level>1</level><sublevel>1</sublevel></song>");
		// Four B5 quarters, each of duration 6 at 6 divisions, fill one 4/4 measure.
		Write("Music/Custom/tune/score.xml", Score("<measure number=\"1\">" + attributes + string.Concat(Enumerable.Repeat(Note("B", 5, 6, "quarter"), 4)) + "</measure>"));
		// The same audio file serves as both melody and backing, so the custom song has both
		// tracks.
		foreach (string track in new[] { "melody", "backing" })
		{
			File.Copy(Path.Combine(AppContext.BaseDirectory, "Resources", "Music", "Credits.ogg"), Path.Combine(Data, "Music", "Custom", "tune", track + ".ogg"));
		}
		ToSongSelection();
		PurchasingModule.TestOnlyMarkProductBought("sheetmusic");
		GameObject.Find("Music Selection").transform.Find("Global/Custom Songs").GetComponent<UnityEngine.UI.Toggle>().isOn = true;
		Do("wait 1");
		Transform elements = OpenSheet("1-1: Tune");
		Do("click " + Sheet + "Play", "wait 1.25");
		// The expected times of 0, 0.5, 1 and 1.5 s mean a default of 120 quarters a minute. At
		// 1.25 s the stick has passed the note at 1 s, the third object, and has not yet reached
		// the one at 1.5 s.
		Assert.Equal(Laid<LastingEventObject>(elements)[2].transform.localPosition.x, elements.Find("Playing Stick Prefab(Clone)").localPosition.x);
		Assert.Equal(new[] { 0f, 0.5f, 1f, 1.5f }, SongReader.LoadSong(SongFilesReader.LoadScore(SongInfo.LoadCustom().Single())).notes.Select(n => n.time));
	}

	[Fact]
	public async Task ANoteEndingJustShortOfTheBarStillEndsItsMeasure()
	{
		// A length of 4 − 1/32 beats stops 1/32 of a beat short of the 4/4 bar's end.
		var note = new NoteEvent(0, new BeatLength(4 - 1 / 32f), 11, 5);
		// Runs on a pool thread and races a 5 s delay, so a generation that never returns fails
		// the test instead of hanging it. The single measure must then hold just this note.
		Task<List<Measure>> measures = Task.Run(() => Measure.GenerateMeasuresFrom(new List<LastingEvent> { note },
			new List<TimeSignatureEvent> { new TimeSignatureEvent(0, 4, 4) }, new List<TempoEvent>()));
		Assert.Same(measures, await Task.WhenAny(measures, Task.Delay(5000)));
		Assert.Same(note, (await measures).Single().LastingEvents.Single());
	}

	[Fact]
	public void ADottedLengthIsHalfAgainItsType()
	{
		// A dotted quarter is 1 × 1.5 = 1.5 beats.
		Assert.Equal(1.5f, new BeatLength(BeatLengthType.Quarter, true).Value);
		Assert.Equal(0f, BeatLength.CreateFromPowerOfTwo(8, true).DiffToValueOfType());
	}

	private static string Score(string measures)
	{
		return "<score-partwise version=\"3.1\"><part-list><score-part id=\"P1\"/></part-list><part id=\"P1\">" + measures + "</part></score-partwise>";
	}

	/// <summary>
	/// Six divisions per quarter, so durations of 6, 3, 9, 24 and 2 are a quarter, an eighth, a
	/// dotted quarter, a whole and a triplet eighth. The metronome gives 60 quarters a minute, one
	/// beat per second.
	/// </summary>
	private const string FirstAttributes = "<attributes><divisions>6</divisions><time><beats>4</beats><beat-type>4</beat-type></time>"
		+ "<clef><sign>G</sign><line>2</line><clef-octave-change>1</clef-octave-change></clef></attributes>"
		+ "<direction><direction-type><metronome><beat-unit>quarter</beat-unit><per-minute>60</per-minute></metronome></direction-type></direction>";

	private static string Note(string step, int octave, int duration, string type, string extra = "")
	{
		return $"<note><pitch><step>{step}</step><octave>{octave}</octave></pitch><duration>{duration}</duration><type>{type}</type>{extra}</note>";
	}

	[Fact]
	public void CustomSongIsListedAndConvertsWithRepeatEndingsTieDotAndTuplet()
	{
		string triplet = "<time-modification><actual-notes>3</actual-notes><normal-notes>2</normal-notes></time-modification>";
		string score = Score(
			"<measure number=\"1\">" + FirstAttributes + "<barline location=\"left\"><repeat direction=\"forward\"/></barline>"
			+ Note("C", 5, 6, "quarter") + Note("D", 5, 9, "quarter", "<dot/>") + Note("E", 5, 3, "eighth") + Note("F", 5, 6, "quarter", "<tie type=\"start\"/>") + "</measure>"
			+ "<measure number=\"2\">" + Note("F", 5, 6, "quarter", "<tie type=\"stop\"/>") + Note("G", 5, 2, "eighth", triplet + "<notations><tuplet type=\"start\"/></notations>")
			+ Note("A", 5, 2, "eighth", triplet) + Note("B", 5, 2, "eighth", triplet) + "<note><rest/><duration>12</duration><type>half</type></note></measure>"
			+ "<measure number=\"3\"><barline location=\"left\"><ending number=\"1\" type=\"start\"/></barline>" + Note("C", 6, 24, "whole")
			+ "<barline location=\"right\"><ending number=\"1\" type=\"stop\"/><repeat direction=\"backward\"/></barline></measure>"
			+ "<measure number=\"4\"><barline location=\"left\"><ending number=\"2\" type=\"start\"/></barline>" + Note("D", 6, 24, "whole") + "</measure>");
		Write("Music/Custom/tune/info.xml", "<song><name>Tune</name><artist>Me</artist><PreviewStartTime>1.5</PreviewStartTime></song>");
		Write("Music/Custom/tune/score.xml", score);
		Host.Start();

		SongInfo info = SongInfo.LoadCustom().Single();
		// No level is given, and the preview end comes out 10 s after the 1.5 s start.
		Assert.Equal(("Tune", SongGroup.Custom, 1.5f, 11.5f), (info.name, info.Group, info.PreviewStartTime, info.PreviewEndTime));
		Song song = SongReader.LoadSong(SongFilesReader.LoadScore(info));

		Assert.Equal(60f, song.bpm);
		// Builds one pass of measures 1 and 2 starting at beat "at". Each tuple is an onset, the
		// expected length and an index; indices step by semitones from C5 = 0 (D 2, E 4, F 5, G 7,
		// A 9, B 11). The tied F pair becomes one note at 3 spanning 2 beats, and the triplet
		// eighths start a third of a beat apart.
		string Pass(float at, string ending) => string.Join(" ", new[] { (0f, 0.625f, 0), (1f, 1.125f, 2), (2.5f, 0.125f, 4), (3f, 1.625f, 5),
			(5f, 1 / 6f, 7), (5 + 1 / 3f, 1 / 6f, 9), (5 + 2 / 3f, 1 / 6f, 11) }.Select(n => FormattableString.Invariant($"{at + n.Item1:0.###}:{n.Item2:0.###}:{n.Item3}"))) + " " + ending;
		// Measure 3 (C6, index 12) follows only the first pass, at 8. The repeat restarts at 12,
		// and on that pass the second ending, D6 at 20 with index 14, takes its place. Each length
		// falls short of the written value: a 1-beat note expects 0.625, a 4-beat one 3.625.
		Assert.Equal(Pass(0, "8:3.625:12") + " " + Pass(12, "20:3.625:14"),
			string.Join(" ", song.notes.Select(n => FormattableString.Invariant($"{n.time:0.###}:{n.length:0.###}:{n.fluteIndex}"))));
	}

	[Fact]
	public void ParserLeavesWhatIsAbsentNullButAlwaysGivesAWork()
	{
		// An extra words-only direction is placed before the metronome one, and the measure's
		// single Direction must still expose the 60 bpm metronome.
		MusicXml.Domain.ScorePartWise score = SongFilesReader.ParseScoreXML(Score(
			"<measure number=\"1\">" + FirstAttributes.Replace("<direction>", "<direction><direction-type><words>Gently</words></direction-type></direction><direction>")
			+ "<note><rest/><duration>24</duration><type>whole</type></note></measure>"
			+ "<measure number=\"2\">" + Note("C", 5, 24, "whole") + "<barline><ending number=\"1, 2\" type=\"start\"/></barline></measure>"));
		Assert.NotNull(score.Work);
		Assert.Null(score.Work.WorkTitle);
		var first = score.Parts[0].Measures[0];
		var rest = (MusicXml.Domain.Note)first.MeasureElements.Single();
		Assert.True(rest.IsRest);
		// A rest has no pitch, ties, beams, notations or time modification, and each absent part
		// stays null rather than becoming an empty object.
		Assert.Equal(new object[] { null, null, null, null, null }, new object[] { rest.Pitch, rest.Ties, rest.Beams, rest.Notations, rest.TimeModification });
		Assert.Equal(60, first.Direction.DirectionType.Metronome.PerMinute);
		Assert.Null(first.Barlines);
		Assert.Null(first.Attributes.Style);
		var second = score.Parts[0].Measures[1];
		Assert.Equal(new object[] { null, null }, new object[] { second.Attributes, second.Direction });
		// An ending numbered "1, 2" must read as number 1.
		Assert.Equal(1, second.Barlines.Single().Ending.Number);
	}

	[Fact]
	public void ThreeEqualRestMeasuresCollapseIntoAMultiRestThatKeepsTheSongTimes()
	{
		string rest = "<note><rest/><duration>24</duration><type>whole</type></note>";
		// Layout: a C whole note, three whole-rest measures (2 to 4), a D whole note, two
		// whole-rest measures (6 and 7), then an E whole note.
		string score = Score("<measure number=\"1\">" + FirstAttributes + Note("C", 5, 24, "whole") + "</measure>"
			+ string.Concat(Enumerable.Range(2, 3).Select(i => $"<measure number=\"{i}\">{rest}</measure>"))
			+ "<measure number=\"5\">" + Note("D", 5, 24, "whole") + "</measure>"
			+ string.Concat(Enumerable.Range(6, 2).Select(i => $"<measure number=\"{i}\">{rest}</measure>"))
			+ "<measure number=\"8\">" + Note("E", 5, 24, "whole") + "</measure>");
		MusicXml.Domain.ScorePartWise parsed = SongFilesReader.ParseScoreXML(score);
		var measures = parsed.Parts[0].Measures;
		SheetInstantiatorMeasureCollapseChecker.CollapseEmptyMeasures(measures);

		// Only the run of three collapses. Measure 2 gets MultipleRest 3 and measures 2 to 4 lose
		// their rest elements, while the two-measure run keeps its rests and gets no style.
		Assert.Equal(3, measures[1].Attributes.Style.MultipleRest);
		Assert.Equal(new[] { 1, 0, 0, 0, 1, 1, 1, 1 }, measures.Select(m => m.MeasureElements.Count));
		Assert.Null(measures[5].Attributes?.Style);
		// The collapse must not move notes: 4 + 12 beats put D at 16, and 4 + 8 more put E at 28.
		// Reparsing without the collapse must give the same times.
		Assert.Equal(new[] { 0f, 16f, 28f }, SongReader.LoadSong(parsed).notes.Select(n => n.time));
		Assert.Equal(new[] { 0f, 16f, 28f }, SongReader.LoadSong(SongFilesReader.ParseScoreXML(score)).notes.Select(n => n.time));
	}
}
