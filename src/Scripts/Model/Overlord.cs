/*
 * The static properties keep their values across scene loads. GetOrLoadScore parses the score of
 * the current SongInfo once and reuses it until SongInfo changes.
 */
using System.Collections.Generic;
using MusicXml.Domain;

// What one scene hands on to the next.
public static class Overlord
{
	public static bool CameFromOpening { get; set; }
	public static bool CameFromMainMenu { get; set; }
	public static bool LastMusicListWasDlc { get; set; }
	public static bool CompletedGame { get; set; }
	public static bool NewLevelUnlocked { get; set; }
	public static AutoPlayType AutoPlayType { get; set; }

	public static SongInfo SongInfo { get; set; }
	public static PackInfo PackInfo { get; set; }
	public static List<SongInfo> SongInfos { get; set; }
	public static List<int> NotesToLearn { get; set; }

	private static SongInfo scoreSongInfo;
	private static ScorePartWise score;

	public static ScorePartWise GetOrLoadScore()
	{
		if (SongInfo == null)
		{
			return null;
		}

		// A reference comparison, so a different but equal SongInfo object still reloads. A null
		// SongInfo returns null but keeps the cache.
		if (!ReferenceEquals(scoreSongInfo, SongInfo))
		{
			score = SongFilesReader.LoadScore(SongInfo);
			scoreSongInfo = SongInfo;
		}
		return score;
	}
}
