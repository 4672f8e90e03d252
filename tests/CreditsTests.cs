/*
 * Drives the game's ending and story scenes through Host and Do, then checks the screen dump, the
 * saved profile.json or live scene objects. Every test starts through Load, so each begins as a
 * returning player whose options carry the given input type. Some tests first change shared static
 * state (UserProfile.Active, Overlord, the engine's scene table or the current culture). The
 * culture test puts its culture back in a finally block so that later tests are unaffected.
 */
using System.Collections.Generic;
using System.Globalization;
using FluteMaster.Host;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class CreditsTests : GameTest
{
	// A returning player (the trial dialog passed) in the main menu, then the scene asked for.
	private string Load(string scene, string name = "Ana", int inputType = 0)
	{
		// The input type is spliced into a JSON fragment; inputType 1 gives "GameInputType": 1,
		// which the story tests later expect to be either kept or overwritten in profile.json.
		Returning(name, "\"GameInputType\": " + inputType);
		Restart("load " + scene, "wait 1");
		return Host.Screen();
	}

	// The last song of level 9, played as PlayTests plays it (with a new profile's options and octave): every note hit, a perfect run from level 7 on.
	[Fact]
	public void WinningTheLastSongOfTheLastLevelLeadsThroughTheCreditsToTheMainMenu()
	{
		Load("MainMenu");
		// Level 9, sublevel 2 makes this the last song of the last level; the win must then save
		// SongLevelProgress 10, and Next must lead to Credits.
		UserProfile.Active.SongLevelProgress = 9;
		UserProfile.Active.SongSublevelProgress = 2;
		UserProfile.Active.SetDefaultOptions();
		UserProfile.Active.PlayingOctave = 5;
		Overlord.SongInfos = SongInfo.LoadMain();
		// List.Find gives the first song whose level is 9, or null if the main list has none.
		Overlord.SongInfo = Overlord.SongInfos.Find(song => song.level == 9);
		// The text Do returns is kept so the achievement line can be looked for after the song.
		string played = Do("mic " + Wav("mary-had-a-little-lamb"), "load Game_PlaySongScreen", "wait 20.5");
		Assert.Contains("End Screen/Text  \"You won!\"", Host.Screen());
		Assert.Contains("Achievement unlocked: PerfectAccuracy", played);
		Assert.Contains("\"SongLevelProgress\": 10", DataFile("Users/Ana/profile.json"));
		Do("click Next", "wait 2");
		Assert.Contains("scene: Credits", Host.Screen());
		// After Next there are 2 s of waiting plus these 42 s before the main menu is required.
		Do("wait 42");
		Assert.Contains("scene: MainMenu", Host.Screen());
	}

	[Fact]
	public void CreditsPlayTheSwarmAndTheScrollingCreditsThenTheMainMenu()
	{
		string screen = Load("Credits");
		// The size 64.799995 is a float written with a decimal point; the culture test below
		// relies on this exact text.
		Assert.Contains("Credits/Credits Area/Credits  \"<color=#1E1E1E><size=64.799995>Flute Master</size></color>", screen);
		Assert.Contains("<size=45>Licences</size></color> | <size=20> | </size><color=#C12C15><size=39.6>CSV Parser (C#)</size>", screen);
		// The swarm is expected to be built with exactly 12 children.
		Assert.Equal(12, GameObject.Find("Vampy Swarm").transform.childCount);
		Transform text = GameObject.Find("Credits Area").transform.Find("Credits");
		// Timing, traced: by 20 s the credits text must have scrolled above y 0; at 40 s the scene
		// is still Credits; by 42 s it must be the main menu.
		Do("wait 20");
		Assert.True(text.localPosition.y > 0f);
		Do("wait 20");
		Assert.Contains("scene: Credits", Host.Screen());
		Do("wait 2");
		Assert.Contains("scene: MainMenu", Host.Screen());
	}

	[Fact]
	public void TheCreditsSizesKeepTheirPointWhereTheLocaleWritesADecimalComma()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		// pt-PT writes 64.799995 as 64,799995, so this catches sizes formatted with the current
		// culture.
		CultureInfo.CurrentCulture = new CultureInfo("pt-PT");
		try
		{
			Assert.Contains("<size=64.799995>Flute Master</size>", Load("Credits"));
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void AnyKeySkipsTheCredits()
	{
		Load("Credits");
		Do("key A", "wait 1");
		Assert.Contains("scene: MainMenu", Host.Screen());
	}

	[Fact]
	public void TheCertificateNamesThePlayerAndTheBookOpensBeforeTheCredits()
	{
		string screen = Load("FluteGameCompleted");
		Assert.Contains("Game Completed/Certificate/Congratulations  \"Congratulations! | <color=#A21F14>Ana</color>\"", screen);
		Assert.Contains("Game Completed/Certificate/Game Finished  \"You have completed | Flute Master\"", screen);
		// Three Space presses with their waits still leave the certificate scene; the fourth press
		// below opens the credits.
		Do("key Space", "wait 4", "key Space", "wait 1", "key Space", "wait 3");
		Assert.Contains("scene: FluteGameCompleted", Host.Screen());
		Do("key Space", "wait 2");
		Assert.Contains("scene: Credits", Host.Screen());
	}

	[Fact]
	public void TheSpecialProfileShowsTheStudioName()
	{
		// With this profile name, the certificate shows the studio's name where the player's name
		// would be.
		Assert.Contains("<color=#A21F14>Melodyworks</color>", Load("FluteGameCompleted", "desbloqueartudo!"));
	}

	[Fact]
	public void EscapeLeavesTheCertificateOnlyWhenTheGameWasNotJustCompleted()
	{
		Load("FluteGameCompleted");
		// While CompletedGame is true, Escape must leave the scene as it is; once it is false, the
		// same key goes to song selection.
		Overlord.CompletedGame = true;
		Do("key Escape", "wait 2");
		Assert.Contains("scene: FluteGameCompleted", Host.Screen());
		Overlord.CompletedGame = false;
		Do("key Escape", "wait 2");
		Assert.Contains("scene: SongSelect", Host.Screen());
	}

	[Fact]
	public void StorySlidesGoByKeyAndClickThenTheRecorderChoiceIsSaved()
	{
		// Input type 1 is set first, so the final check shows that choosing the recorder saved 0
		// rather than leaving the old value.
		Load("Story", inputType: 1);
		Assert.DoesNotContain("Story/Slides", Host.Screen());
		Do("key Space", "wait 1");
		Assert.Contains("Story/Slides/Slide 1/Text", Host.Screen());
		Do("key Mouse0", "wait 1");
		Assert.Contains("Story/Slides/Slide 2/Text", Host.Screen());
		Do("key LeftArrow", "wait 1");
		Assert.Contains("Story/Slides/Slide 1/Text", Host.Screen());
		// Going back must remove Slide 2 from the screen, not just hide it behind Slide 1.
		Assert.DoesNotContain("Slide 2", Host.Screen());
		// Both keys act before the wait: from Slide 1, RightArrow gives Slide 2 and Return gives
		// Slide 3.
		Do("key RightArrow", "key Return", "wait 1");
		Assert.Contains("Story/Slides/Slide 3/Text", Host.Screen());
		Do("key Space", "wait 1");
		Assert.DoesNotContain("Story/Slides", Host.Screen());
		Do("click Play with my recorder", "wait 2");
		Assert.Contains("scene: MainMenu", Host.Screen());
		Assert.Contains("\"GameInputType\": 0", DataFile("Users/Ana/profile.json"));
	}

	[Fact]
	public void TheNoRecorderChoiceIsSavedOnlyOnceConfirmed()
	{
		Load("Story");
		// Four Spaces: Slides 1, 2 and 3, then the end of the slides. Choosing No then keeps the
		// story scene and leaves the input type at Load's default of 0.
		Do("key Space", "key Space", "key Space", "key Space", "wait 1", "click Play without a recorder", "wait 1", "click No", "wait 1");
		Assert.Contains("scene: Story", Host.Screen());
		Assert.Contains("\"GameInputType\": 0", DataFile("Users/Ana/profile.json"));
		Do("click Play without a recorder", "wait 1");
		Assert.Contains("Play without a recorder? You will play the notes with buttons instead.", Host.Screen());
		Do("click Yes", "wait 2");
		Assert.Contains("scene: MainMenu", Host.Screen());
		Assert.Contains("\"GameInputType\": 1", DataFile("Users/Ana/profile.json"));
	}

	[Fact]
	public void TheInstantSequenceShowsOneSlideAtATimeAndEndsInTheChoice()
	{
		Load("MainMenu");
		// The first Story layout is copied with its transition set to Instant and registered as
		// the Story scene, so the next load builds this copy.
		string layout = Scenes.Table["Story"][0].Replace("\"SwapFade\"", "\"Instant\"");
		Engine.Scenes["Story"] = () => Placeholders.FillScene(new List<GameObject> { Views.Build(layout, "instant story", true) });
		// No waits are needed here: two Spaces show Slide 1 and then Slide 2, and Slide 1 must
		// already be gone.
		Do("load Story", "key Space", "key Space");
		string screen = Host.Screen();
		Assert.Contains("Story/Slides/Slide 2/Text", screen);
		Assert.DoesNotContain("Slide 1", screen);
		// Backspace goes back to Slide 1; three Spaces then go to Slides 2 and 3 and past the end,
		// into the choice.
		Do("key Backspace", "key Space", "key Space", "key Space");
		Assert.DoesNotContain("Story/Slides", Host.Screen());
		Assert.Contains("Story/Choice/Recorder", Host.Screen());
	}

	[Fact]
	public void EscapeEndsTheStoryAtOnceWithoutAChoice()
	{
		Load("Story", inputType: 1);
		// Escape during the slides goes straight to the main menu, and the input type of 1 stays
		// saved.
		Do("key Space", "wait 1", "key Escape", "wait 2");
		Assert.Contains("scene: MainMenu", Host.Screen());
		Assert.Contains("\"GameInputType\": 1", DataFile("Users/Ana/profile.json"));
	}
}
