/*
 * Covers the game's first and second launches. The first must pass the privacy policy, a language
 * choice and the trial choice before reaching the profile chooser, and must write the version and
 * language files. A later launch must skip the policy.
 */
using Xunit;

public class StartupTests : GameTest
{
	[Fact]
	public void FirstRunGoesThroughPrivacyLanguageAndTrialToTheProfileChooser()
	{
		Host.Start();
		Assert.Contains("Privacy Policy Dialog", Host.Screen());
		Do("wait 1", "click I accept", "click Accept", "wait 2", "click English", "wait 2", "click Continue as trial", "wait 12");
		Assert.Contains("scene: ProfileChooser", Host.Screen());
		// The first run must leave the build number in Internal/version.txt.
		Assert.Equal("35501", DataFile("Internal/version.txt").Trim());
	}

	[Fact]
	public void TheLanguageChosenAtTheFirstRunNamesTheScreensAndIsKept()
	{
		Host.Start();
		Do("wait 1", "click I accept", "click Accept", "wait 2", "click Português", "wait 2", "click Continue as trial", "wait 12");
		Assert.Contains("Profile Chooser/Title  \"Perfis\"", Host.Screen());
		// The Portuguese choice is stored as pt-PT and already names the profile chooser's title.
		Assert.Equal("pt-PT", DataFile("Internal/language.txt").Trim());
	}

	[Fact]
	public void SecondRunSkipsThePrivacyPolicy()
	{
		// FirstRun accepts the policy once, so the next Host.Start must go past it.
		FirstRun();
		Host.Start();
		Do("wait 1");
		Assert.DoesNotContain("Privacy Policy Dialog", Host.Screen());
	}
}
