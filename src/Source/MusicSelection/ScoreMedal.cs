/*
 * Maps a score fraction to a medal tier by lower bounds. For example, 0.85 is at least 0.8 but
 * below 0.9, so it gives Silver; anything below 0.7 gives Default.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class ScoreMedal
{
	public const float MinForBronze = 0.7f;
	public const float MinForSilver = 0.8f;
	public const float MinForGold = 0.9f;

	public static ScoreMedalType GetMedalTypeForPercentage(float scorePercentage)
	{
		if (scorePercentage < MinForBronze)
			return ScoreMedalType.Default;
		else if (scorePercentage < MinForSilver)
			return ScoreMedalType.Bronze;
		else if (scorePercentage < MinForGold)
			return ScoreMedalType.Silver;
		else // >= 90%
			return ScoreMedalType.Gold;
	}
}
