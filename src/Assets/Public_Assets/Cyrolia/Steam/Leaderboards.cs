// Steam is not rebuilt: the scores the game submits are kept in memory (the best per leaderboard) and logged.
using System.Collections.Generic;
using UnityEngine;

public static class Leaderboards
{
	public static readonly Dictionary<LeaderboardType, float> Scores = new Dictionary<LeaderboardType, float>();

	public static void Initialize()
	{
		Debug.Log("Leaderboards initialized");
	}

	public static void Submit(LeaderboardType leaderboard, float score)
	{
		if (!Scores.TryGetValue(leaderboard, out float best) || score > best)
		{
			Scores[leaderboard] = score;
		}
		Debug.Log("Leaderboard " + leaderboard + " score submitted: " + score);
	}
}
