/*
 * Tests the bonus music gallery against a local pack server. Most tests start the server on the
 * data folder next to the test binaries, walk a new profile into the gallery through OpenGallery,
 * and then check the screen dump and the files the game writes under the data folder. Those files
 * are pack caches, downloaded previews and content, and the visited list. ReopenGallery clears two
 * Overlord statics before a restart, so a second visit with the same profile begins with no pack
 * chosen. Ownership is set with PurchasingModule.TestOnlyMarkProductBought, and files appearing or
 * vanishing under Music/DLC show what was downloaded or deleted.
 */
using System.IO;
using Xunit;

public class DlcTests : GameTest
{
	/// <summary>
	/// The path prefix of the cover objects; each child is named by its index, 0 for the first pack
	/// and 1 for the second.
	/// </summary>
	const string Covers = "Music Selection/Cover Flow/Panel/Covers/";

	static string PackData => Path.Combine(System.AppContext.BaseDirectory, "data");

	// The game's first run to a new profile, then the music selection's bonus music gallery (as in a new process: nothing visited, no pack chosen).
	string OpenGallery()
	{
		// This reaches the gallery by English labels; ReopenGallery uses object paths so it also
		// works after the language changes.
		FirstRun("type Ana", "click OK", "wait 3", "click Play", "wait 5", "click Bonus music", "wait 6");
		return Host.Screen();
	}

	// The game's next run, with the same profile, to the gallery (by paths, which hold in any language).
	void ReopenGallery()
	{
		// These two statics are cleared so the restart does not carry the last chosen pack or a
		// bonus music list flag into the new run.
		Overlord.PackInfo = null;
		Overlord.LastMusicListWasDlc = false;
		Restart("click Main Menu/Play", "wait 5", "click Music Selection/Global/Bonus Music", "wait 6");
	}

	[Fact]
	public void TheGalleryListsThePacksFromTheServerAndCachesTheirStoreBasics()
	{
		StartServer(PackData);
		string screen = OpenGallery();
		// The first visit shows a welcome dialog; the later tests click OK to dismiss it before
		// using the covers.
		Assert.Contains("Welcome CoverFlow Dialog", screen);
		Assert.Contains("\"Nursery Rhymes\"", screen);
		Assert.Contains("\"French Songs\"", screen);
		Assert.Contains(Covers + "0/New Label/Text", screen);
		// Listing caches each pack's base and each song's info, but no song content: the content
		// file stays absent until a download.
		Assert.NotNull(DataFile("Music/DLC/nursery-rhymes/base"));
		Assert.NotNull(DataFile("Music/DLC/french-songs/au-clair-de-la-lune/info"));
		Assert.Null(DataFile("Music/DLC/nursery-rhymes/hot-cross-buns/content"));

		Do("click OK", "wait 1", "click " + Covers + "0/Cover Image", "wait 2");
		screen = Host.Screen();
		Assert.Contains("Music Selection/Cover Details/Name  \"Nursery Rhymes\"", screen);
		Assert.Contains("[Mary Had a Little Lamb]", screen);
		Assert.Contains("[Buy]", screen);
		// Opening a pack's details removes its New label and records the pack in visited_packs.
		Assert.DoesNotContain("0/New Label", screen);
		Assert.Contains("nursery-rhymes", DataFile("Internal/visited_packs"));
	}

	[Fact]
	public void WithoutTheServerTheGallerySaysItIsUpdatingAndThenThatTheConnectionFailed()
	{
		string screen = OpenGallery();
		// With no server started, the gallery reports a failed pack download; Update packs then
		// reports the failed connection within 12 s.
		Assert.Contains(Language.Get("additional-gallery-pack-download-failed"), screen);
		Do("click OK", "click Update packs", "wait 12");
		Assert.Contains(Language.Get("server-connection-failed"), Host.Screen());
	}

	[Fact]
	public void WithNoCoversEnterArrowsAndWheelDoNothing()
	{
		OpenGallery();
		// The text Do returns must not mention an exception for any of these inputs on an empty
		// gallery.
		Assert.DoesNotContain("Exception", Do("click OK", "key Return", "key RightArrow", "scroll 1", "wait 1"));
	}

	[Fact]
	public void WithNoPacksOnTheServerTheGallerySaysComingSoon()
	{
		StartServer(Path.Combine(Data, "no list"));
		Assert.Contains(Language.Get("flute-master/main-menu/coming-soon"), OpenGallery());
	}

	// The cover in front is the last child of the covers' parent.
	string Front()
	{
		string screen = Host.Screen();
		// Compares positions in the screen dump: a later child is listed later. For example, if
		// 0/Name comes after 1/Name, cover 0 is in front. If 0/Name is missing, IndexOf gives -1
		// and the answer is 1.
		return screen.IndexOf(Covers + "0/Name") > screen.IndexOf(Covers + "1/Name") ? "0" : "1";
	}

	[Fact]
	public void TheCoversMoveByKeysDragWheelAndClicks()
	{
		StartServer(PackData);
		OpenGallery();
		Do("click OK", "wait 1");
		Assert.Equal("0", Front());
		Do("key RightArrow", "wait 1");
		Assert.Equal("1", Front());
		Do("key LeftArrow", "wait 1");
		Assert.Equal("0", Front());
		// Dragging cover 0 by -400 brings cover 1 to the front; a wheel step of -1 brings cover 0
		// back.
		Do("drag " + Covers + "0/Cover Image -400", "wait 2");
		Assert.Equal("1", Front());
		Do("scroll -1", "wait 1");
		Assert.Equal("0", Front());
		Do("click " + Covers + "1/Cover Image", "wait 1");
		Assert.Equal("1", Front());
		// Clicking a cover that is not in front only brings it forward; Return then opens the
		// front cover's details.
		Assert.DoesNotContain("Cover Details/Name", Host.Screen());
		Do("key Return", "wait 2");
		Assert.Contains("Cover Details/Name  \"French Songs\"", Host.Screen());
	}

	[Fact]
	public void APreviewOfASongNotOwnedDownloadsAndPlays()
	{
		StartServer(PackData);
		OpenGallery();
		Do("click OK", "wait 1", "click " + Covers + "0/Cover Image", "wait 2", "click Mary Had a Little Lamb", "wait 2");
		Assert.Contains("Melody Player  \"preview\"", Host.Screen());
		// Only the preview file is fetched for a song that is not owned; its content file stays
		// absent.
		Assert.NotNull(DataFile("Music/DLC/nursery-rhymes/mary-had-a-little-lamb/preview"));
		Assert.Null(DataFile("Music/DLC/nursery-rhymes/mary-had-a-little-lamb/content"));
	}

	[Fact]
	public void APackNotOwnedIsNotDownloaded()
	{
		StartServer(PackData);
		OpenGallery();
		// Both download entry points are called directly for a pack that is not owned; after 5 s
		// no content exists and the pack is still NotPurchased.
		MusicDlcManager.DownloadPack("nursery-rhymes");
		MusicDlcManager.DownloadPacks(new System.Collections.Generic.List<string> { "nursery-rhymes" });
		Do("wait 5");
		Assert.Null(DataFile("Music/DLC/nursery-rhymes/hot-cross-buns/content"));
		Assert.Equal(PackState.NotPurchased, PackInfo.LoadSingle("nursery-rhymes").GetPackState());
	}

	[Fact]
	public void OnATrialBuyingAPackOffersTheFullGameFirst()
	{
		StartServer(PackData);
		OpenGallery();
		Do("click OK", "wait 1", "click " + Covers + "0/Cover Image", "wait 2", "click Buy", "wait 1");
		// On a trial, Buy asks to unlock the full game first, and Yes opens the full version
		// dialog.
		Assert.Contains(Language.Get("dlcs-not-available-on-trial"), Host.Screen());
		Do("click Yes", "wait 1");
		Assert.Contains("dialogs: Unlock Full Version Dialog(Clone)", Host.Screen());
	}

	[Fact]
	public void TheCoverTitlesAreInTheProfilesLanguage()
	{
		StartServer(PackData);
		OpenGallery();
		// The language is changed and saved in the profile, so the reopened gallery must show the
		// Portuguese pack titles.
		UserProfile.Active.Language = LanguageZone.PortuguesePT;
		UserProfile.Save();
		ReopenGallery();
		string screen = Host.Screen();
		// English is loaded again after the screen is taken, so later Language.Get lookups in the
		// process see English.
		Language.Load(LanguageZone.English);
		Assert.Contains(Covers + "0/Name  \"Canções de Embalar\"", screen);
		Assert.Contains(Covers + "1/Name  \"Canções Francesas\"", screen);
	}

	[Fact]
	public void WithTheFullGameAPackOpensItsPurchasePageAndTheServerRefusesItsKey()
	{
		StartServer(PackData);
		OpenGallery();
		// With the full game owned, Buy opens the pack's own unlock dialog instead of the trial
		// offer.
		PurchasingModule.TestOnlyMarkProductBought("fullmaingame");
		Do("click OK", "wait 1", "click " + Covers + "0/Cover Image", "wait 2", "click Buy", "wait 1");
		Assert.Contains("Unlock DLC Dialog(Clone)/Panel/Title  \"How to unlock Nursery Rhymes\"", Host.Screen());
		string opened = Do("click I want to buy it", "wait 1", "click Yes", "wait 1");
		// The output of the buy steps must name the pack's purchase page.
		Assert.Contains("iap-purchase/nursery-rhymes", opened);
		Do("click I have a licence key", "wait 1", "type ABCD-EFGH-IJKL", "click Insert DLC License Dialog(Clone)/Panel/OK", "wait 3");
		// The server refuses the typed key, so the pack must stay NotPurchased.
		Assert.Contains(Language.Get("key-checker/dlc/invalid"), Host.Screen());
		Assert.Equal(PackState.NotPurchased, PackInfo.LoadSingle("nursery-rhymes").GetPackState());
	}

	[Fact]
	public void APackOwnedDownloadsPlaysAndIsDeleted()
	{
		StartServer(PackData);
		OpenGallery();
		PurchasingModule.TestOnlyMarkProductBought("nursery-rhymes");
		Do("click OK", "wait 1", "click " + Covers + "0/Cover Image", "wait 2", "click Download", "wait 5");
		Assert.NotNull(DataFile("Music/DLC/nursery-rhymes/hot-cross-buns/content"));
		// Content is written only under the pack that was downloaded; the other pack's folder gets
		// none.
		Assert.Null(DataFile("Music/DLC/french-songs/hot-cross-buns/content"));

		Do("click " + Covers + "0/Cover Image", "wait 2");
		Assert.Contains("[Delete]", Host.Screen());
		Do("click Hot Cross Buns", "wait 3");
		Assert.Contains("scene: SongDisplay", Host.Screen());
		// Clicking an owned song opens it for play, with its path given as pack and song folder.
		Assert.Equal("nursery-rhymes/hot-cross-buns", Overlord.SongInfo.path);

		ReopenGallery();
		Do("click " + Covers + "0/Cover Image", "wait 2");
		Do("click Delete", "wait 1", "click Yes", "wait 1");
		// Delete removes the song content but keeps the pack's cached base, so the button changes
		// back to Download.
		Assert.Null(DataFile("Music/DLC/nursery-rhymes/hot-cross-buns/content"));
		Assert.NotNull(DataFile("Music/DLC/nursery-rhymes/base"));
		Assert.Contains("[Download]", Host.Screen());
	}

	[Fact]
	public void AnOwnedPacksSongButtonsShowAndAPreviewAfterACutSlicePlaysAtFullVolume()
	{
		StartServer(PackData);
		OpenGallery();
		PurchasingModule.TestOnlyMarkProductBought("nursery-rhymes");
		Do("click OK", "wait 1", "click " + Covers + "0/Cover Image", "wait 2", "click Download", "wait 5", "click " + Covers + "0/Cover Image", "wait 2");
		string song = "Music Selection/Cover Details/Songs/Music List(Clone)/Scroll View/Viewport/Content/0: Hot Cross Buns/Main Button";
		// The owned song's button is expected to be fully opaque in its normal colour.
		Assert.Equal(1f, UnityEngine.GameObject.Find(song).GetComponent<UnityEngine.UI.Button>().colors.normalColor.a);
		// Per the test's name, the 0.9 s hover followed by Close leaves a cut-off preview; the
		// preview of the other pack's song must then play at volume 1.00.
		Do("hover " + song, "wait 0.9", "click Close", "wait 1", "key RightArrow", "wait 1", "key Return", "wait 2", "click Au Clair de la Lune", "wait 2");
		Assert.Matches("\"preview\" at [0-9.]+ s, volume 1.00", Host.Screen());
	}

	[Fact]
	public void AnOwnedPackIsUpdatedWhenTheServerHasNewerBundles()
	{
		// The pack data is copied to a new temporary folder, so the served list can be edited
		// without changing the shared data folder.
		string served = Directory.CreateTempSubdirectory("flutemaster-dlc-").FullName;
		foreach (string file in Directory.GetFiles(PackData, "*", SearchOption.AllDirectories))
		{
			string copy = Path.Combine(served, Path.GetRelativePath(PackData, file));
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			File.Copy(file, copy);
		}
		StartServer(served);
		OpenGallery();
		PurchasingModule.TestOnlyMarkProductBought("nursery-rhymes");
		Do("click OK", "wait 1", "click " + Covers + "0/Cover Image", "wait 2", "click Download", "wait 5");
		string list = Path.Combine(served, "dlclist");
		// The date in the served list is moved to a later one, so the server's bundles look newer
		// than the downloaded ones.
		File.WriteAllText(list, File.ReadAllText(list).Replace("2026-01-01", "2026-02-01"));

		ReopenGallery();
		// The reopened gallery must detect the newer bundles and offer Update packs; after the
		// update, no newer bundles remain.
		Assert.True(MusicDlcManager.HasUpdates());
		Assert.Contains("[Update packs]", Host.Screen());
		Do("click Update packs", "wait 5");
		Assert.False(MusicDlcManager.HasUpdates());
		Assert.NotNull(DataFile("Music/DLC/nursery-rhymes/mary-had-a-little-lamb/content"));
		// The update fetches content only for the owned pack.
		Assert.Null(DataFile("Music/DLC/french-songs/hot-cross-buns/content"));
		Directory.Delete(served, true);
	}

	[Fact]
	public void AnOldVersionsPacksAreDownloadedAgainOnlyWhereOwned()
	{
		StartServer(PackData);
		OpenGallery();
		PurchasingModule.TestOnlyMarkProductBought("nursery-rhymes");
		Do("click OK", "wait 1", "click " + Covers + "0/Cover Image", "wait 2", "click Download", "wait 5");
		// The stored version is replaced before Host.Start, and the start-up is then expected to
		// offer to download the packs again.
		Write("Internal/version.txt", "33000");

		Host.Start();
		Do("wait 1");
		Assert.Contains(string.Format(Language.Get("re-downloading-dlcs"), "Flute Master"), Host.Screen());
		Do("click Yes", "wait 5");
		Assert.NotNull(DataFile("Music/DLC/nursery-rhymes/hot-cross-buns/content"));
		// After the download, the owned pack's content is back, while the pack that is not owned
		// has no cached base.
		Assert.Null(DataFile("Music/DLC/french-songs/base"));
	}

	[Fact]
	public void TheOptionsDeleteAllBonusMusic()
	{
		StartServer(PackData);
		OpenGallery();
		Do("click OK", "wait 1", "click " + Covers + "0/Cover Image", "wait 2");
		Assert.NotNull(DataFile("Internal/visited_packs"));
		Restart("click Options", "wait 3", "click Delete all downloaded bonus music", "wait 1", "click Yes", "wait 1");
		// Deleting all bonus music removes the whole Music/DLC folder and the visited list.
		Assert.False(Directory.Exists(Path.Combine(Data, "Music/DLC")));
		Assert.Null(DataFile("Internal/visited_packs"));
	}
}
