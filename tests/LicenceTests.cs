using System;
using System.IO;
using Xunit;

public class LicenceTests : GameTest
{
	/// <summary>
	/// Subclassed so a test can reach HandleErrorResponse: Message fills a response with the
	/// refusal kind, an optional expiry, minimum version and server text, and returns the Message
	/// of the handler's result.
	/// </summary>
	private class DlcChecker : DLCLicenseChecker
	{
		public string Message(LicenseCheckResponseType result, DateTime? expiration = null, int minVersion = 0, string serverMessage = null)
		{
			return HandleErrorResponse(new LicenseCheckResponse { Result = result, ExpirationDate = expiration, MinProductVersion = minVersion, ServerMessage = serverMessage }).Message;
		}
	}

	// A returning player (language and profile chosen) in the main menu, the trial dialog passed.
	private void ToMainMenu(int level = 1)
	{
		Returning("Ana", "\"SongLevelProgress\": " + level);
		Restart();
	}

	private string EnterKeyAtFirstStart()
	{
		ToUnlockDialog();
		// Clicking the key field by its full path makes the next typed text go into it; the two
		// seconds after OK let the check answer before the screen is read.
		Do("click I have a licence key", "wait 1", "type ana@example.com", "click Insert License Dialog(Clone)/Panel/Key", "type ABCD-1234-EFGH", "click OK", "wait 2");
		return Host.Screen();
	}

	[Fact]
	public void TheServerRefusesATypedKeyAndNothingUnlocks()
	{
		StartServer();
		Assert.Contains("Information Dialog(Clone)/Panel/Text  \"This licence key is not valid.\"", EnterKeyAtFirstStart());
		Assert.False(Userdata.HasLicenseData());
		Assert.False(Userdata.HasFeature(AppFeatures.FullVersion));
		Assert.Null(DataFile("Internal/userdata"));
	}

	[Fact]
	public void AReplyThatDoesNotSayItsResultIsNoAnswer()
	{
		using var server = new System.Net.HttpListener();
		server.Prefixes.Add(Environment.GetEnvironmentVariable("FLUTEMASTER_SERVER") + "/");
		server.Start();
		System.Threading.Tasks.Task.Run(async () =>
		{
			while (true)
			{
				var request = await server.GetContextAsync();
				request.Response.OutputStream.Write("{\"Features\": 3}"u8);
				request.Response.Close();
			}
		});
		Assert.Contains("\"The licence could not be checked. Please try again later.\"", EnterKeyAtFirstStart());
		Assert.Null(DataFile("Internal/userdata"));
	}

	[Fact]
	public void PurchaseOpensItsPageAndExitQuitsEachAfterItsConfirmation()
	{
		ToUnlockDialog();
		Assert.DoesNotContain("[OpenURL]", Do("click I want to buy it", "wait 1", "click No", "wait 1"));
		Assert.Contains("iap-purchase/flutemaster", Do("click I want to buy it", "wait 1", "click Yes", "wait 1"));
		Do("click Exit", "wait 1", "click No", "wait 1");
		Assert.False(Host.HasQuit);
		Do("click Exit", "wait 1", "click Yes", "wait 1");
		Assert.True(Host.HasQuit);
	}

	[Fact]
	public void WithTheServerStoppedTheCheckEndsInTheConnectionError()
	{
		// No server is started, so nothing listens on the free port the constructor picked and the
		// connection fails; the checking text must also be gone from the screen.
		Assert.Contains("\"Could not connect to the licence server. Check your internet connection.\"", EnterKeyAtFirstStart());
		Assert.DoesNotContain("Checking your licence", Host.Screen());
	}

	[Fact]
	public void TheDlcCheckerHasAMessageForEveryRefusal()
	{
		Host.Start();
		DlcChecker checker = new DlcChecker();
		Assert.Equal("This song pack licence key is not valid.", checker.Message(LicenseCheckResponseType.InvalidKey));
		Assert.Equal("This licence key has been used on too many devices.", checker.Message(LicenseCheckResponseType.TooManyAttempts));
		Assert.Equal("This licence key has been used on too many devices.", checker.Message(LicenseCheckResponseType.PermanentBlock));
		// The expiry is written year first with slashes: 2 January 2020 gives 2020/01/02.
		Assert.Equal("This song pack licence expired on 2020/01/02.", checker.Message(LicenseCheckResponseType.Expired, new DateTime(2020, 1, 2)));
		// The minimum version is passed as a whole number and printed dotted: 36002 appears as
		// 3.60.2, beside the running 3.55.1.
		Assert.Equal("This licence needs version 3.60.2 or newer. You have version 3.55.1.", checker.Message(LicenseCheckResponseType.OutdatedOperatingSystem, minVersion: 36002));
		Assert.Equal("Message from the server:\nClosed today", checker.Message(LicenseCheckResponseType.ServerMessage, serverMessage: "Closed today"));
		Assert.Equal("This licence key is not valid. If you think this is a mistake, contact support (version 3.55.1).", checker.Message(LicenseCheckResponseType.InvalidFormat));
		Assert.Equal("This licence is not valid on Windows.", checker.Message(LicenseCheckResponseType.Platform));
	}

	[Fact]
	public void UserdataIsSavedEncryptedAndReadBackWithItsFeatures()
	{
		Host.Start();
		// The arguments are the ID, the key, the features, the licence expiry and a second date
		// that, as the next test shows, ends DLC access; with null there the added item counts.
		Userdata.License = new LicenseData("ana@example.com", "ABCD", LicenseFeatures.SheetMusic, DateTime.Now.AddDays(30), null);
		Userdata.AddItem("pack-1");
		Assert.True(Userdata.Save());
		Assert.DoesNotContain("pack-1", File.ReadAllText(Path.Combine(Data, "Internal/userdata")));

		string data = Environment.GetEnvironmentVariable("FLUTEMASTER_DATA");
		// With FLUTEMASTER_DATA pointed at an empty folder, HasLicenseData is false, so the check
		// follows the data folder; once the variable is set back, the saved licence, its features
		// and its item are found again.
		Environment.SetEnvironmentVariable("FLUTEMASTER_DATA", Directory.CreateTempSubdirectory("flutemaster-test-").FullName);
		Assert.False(Userdata.HasLicenseData());
		Environment.SetEnvironmentVariable("FLUTEMASTER_DATA", data);
		Assert.Equal("ana@example.com", Userdata.License.ID);
		Assert.True(Userdata.HasFeature(AppFeatures.FullVersion));
		Assert.True(Userdata.HasFeature(AppFeatures.SheetMusic));
		Assert.True(Userdata.HasSpecificDlc("pack-1"));
		Assert.False(Userdata.HasSpecificDlc("pack-2"));
	}

	[Fact]
	public void AnExpiredLicenceUnlocksNothingAndDlcAccessEndsWithItsOwnDate()
	{
		Host.Start();
		// The licence runs 30 more days but its DLC date passed a day ago, so song access remains
		// while sheet music and the pack are refused; once the licence's own expiry has passed,
		// nothing holds.
		Userdata.License = new LicenseData("id", "key", LicenseFeatures.AllDlcAccess, DateTime.Now.AddDays(30), DateTime.Now.AddDays(-1));
		Assert.True(Userdata.HasFeature(AppFeatures.AllSongsPlay));
		Assert.False(Userdata.HasFeature(AppFeatures.SheetMusic));
		Assert.False(Userdata.HasSpecificDlc("pack-1"));
		Userdata.License = new LicenseData("id", "key", LicenseFeatures.SheetMusic | LicenseFeatures.AllDlcAccess, DateTime.Now.AddDays(-1), null);
		Assert.False(Userdata.HasFeature(AppFeatures.FullVersion));
		Assert.False(Userdata.HasFeature(AppFeatures.SheetMusic));
		Assert.False(Userdata.HasSpecificDlc("pack-1"));
	}

	[Fact]
	public void TheTrialBannerOpensTheUnlockDialogAndGoesOnceTheTestBuysTheFullVersion()
	{
		ToMainMenu();
		Do("click Trial version: unlock the full game", "wait 1");
		Assert.Contains("dialogs: Unlock Full Version Dialog(Clone)", Host.Screen());
		Do("click Back", "wait 1");
		// The test hook marks the store product bought; one more second of frames removes the
		// banner and grants Unlocked, and a new start then opens no unlock dialog.
		PurchasingModule.TestOnlyMarkProductBought("com.brarolor.flutemaster.fullmaingame");
		Do("wait 1");
		Assert.DoesNotContain("Trial Banner", Host.Screen());
		Assert.True(Userdata.HasFeature(AppFeatures.Unlocked));
		Host.Start();
		Do("wait 1");
		Assert.DoesNotContain("Unlock Full Version Dialog", Host.Screen());
	}

	[Fact]
	public void ATrialLevelUpPastTheTrialShowsTheThreeFullGameFeaturesThenTheUnlockDialog()
	{
		ToMainMenu(3);
		Overlord.NewLevelUnlocked = true;
		Do("click Play", "wait 3");
		string screen = Host.Screen();
		Assert.Contains("Full Game Features Dialog(Clone)/Panel/Feature 1  \"All the songs of the game\"", screen);
		Assert.Contains("Full Game Features Dialog(Clone)/Panel/Feature 2  \"Sheet music for every song\"", screen);
		Assert.Contains("Full Game Features Dialog(Clone)/Panel/Feature 3  \"Extra song packs to download\"", screen);
		Do("click Unlock", "wait 1");
		Assert.Contains("dialogs: Unlock Full Version Dialog(Clone)", Host.Screen());
	}
}
