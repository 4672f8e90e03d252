// Steam is not rebuilt: the achievements the game reports are kept in memory and logged.
using System.Collections.Generic;
using UnityEngine;

public static class Achievements
{
	public static readonly HashSet<AchievementType> Unlocked = new HashSet<AchievementType>();

	public static void Initialize()
	{
		Debug.Log("Achievements initialized");
	}

	public static void Unlock(AchievementType achievement)
	{
		if (Unlocked.Add(achievement))
		{
			Debug.Log("Achievement unlocked: " + achievement);
		}
	}
}
