/*
 * Decides when to prompt the active user for a rating. It uses a per-user counter stored as text
 * in Users/<name>/ask_later and a global has_rated file. Once the global file exists, counting and
 * prompting both stop. IsTimeForRating also needs song level progress above 4 and a count of at
 * least MaxRateCounter.
 */
using UnityEngine;
using UnifiedIO;

public static class Rating
{
	public const int MaxRateCounter = 6;
	private const string PATH_FILE_GLOBAL_RATE = "Internal/has_rated";

	private static string GetStorePageURL()
    {
		return null;
    }

	public static bool IsTimeForRating()
	{
		return !File.Exists(PATH_FILE_GLOBAL_RATE) && UserProfile.Active.SongLevelProgress > 4 && getRateCounter() >= MaxRateCounter;
	}

	public static void IncrementRateCounter()
	{
		if (File.Exists(PATH_FILE_GLOBAL_RATE))
		{
			return;
		}

		saveRateCounter(getRateCounter() + 1);
	}

	public static void ResetRateCounter()
	{
		saveRateCounter(0);
	}

	public static void WriteToGlobalRateFile(string text)
	{
		File.WriteText(PATH_FILE_GLOBAL_RATE, text);
	}

	public static void WriteToUserRateFile(string text)
	{
		File.WriteText("Users/" + UserProfile.Active.Name + "/ask_later", text);
	}

	public static void OpenStorePageToRate()
	{
		Application.OpenURL(GetStorePageURL());
	}

	public static void OpenEmailForFeedback()
    {
		Application.OpenURL("mailto:support@recorder-help.example");
    }

	private static int getRateCounter()
	{
		string path = "Users/" + UserProfile.Active.Name + "/ask_later";
		if (File.Exists(path))
		{
			// The file must hold an integer, or int.Parse throws. WriteToUserRateFile writes to
			// this same file.
			return int.Parse(File.ReadText(path));
		}
		return 0;
	}

	private static void saveRateCounter(int counter)
	{
		File.WriteText("Users/" + UserProfile.Active.Name + "/ask_later", counter.ToString());
	}
}
