/*
 * Fills one score panel with a song's score, percentage, note-hit count and medal sprite. A null
 * score or a zero maximum leaves everything at 0 and shows the default medal.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ScoreMedalObject : MonoBehaviour
{
	[SerializeField] private TextMeshProUGUI scoreText;
	[SerializeField] private TextMeshProUGUI scorePercentageText;
	[SerializeField] private TextMeshProUGUI hitCountText;
	[SerializeField] private Image medalImage;
	[HideInInspector] public RectTransform Transform;

	private void Awake()
	{
		// Caches the cast RectTransform once, so callers can use Transform without casting.
		Transform = (RectTransform)transform;
	}

	public void SetMedal(SongScore songScore)
	{
		float scoreValue = 0;
		float maxScoreValue = 0;

		float scorePercentage = 0;

		if (songScore != null)
		{
			scoreValue = songScore.Score;
			maxScoreValue = songScore.MaxScore;
		}

		if (maxScoreValue > 0)
			scorePercentage = (float)Math.Round(scoreValue / maxScoreValue, 3);

		if (maxScoreValue > 0)
			scoreText.text = string.Format("{0:0}", Math.Round(scoreValue, 0));
		else
			scoreText.text = string.Format("{0:0}", Math.Round(scoreValue, 0));

		scorePercentageText.text = string.Format("{0:0.#}%", 100 * scorePercentage);

		float hitCount = 0;
		float maxHitCount = 0;

		if (songScore != null)
		{
			hitCount = songScore.NotesHit;
			maxHitCount = songScore.MaxNotesHit;
		}

		hitCountText.text = hitCount + " / " + maxHitCount;

		// The sprite uses the same thresholds as ScoreMedal and is loaded from Resources by file
		// name.
		medalImage.sprite = GetMedalForPercentage(scorePercentage);
	}

	public static Sprite GetMedalForPercentage(float scorePercentage)
	{
		string medalText;

		if (scorePercentage < ScoreMedal.MinForBronze)
			medalText = "MedalDefault";
		else if (scorePercentage < ScoreMedal.MinForSilver)
			medalText = "MedalBronze";
		else if (scorePercentage < ScoreMedal.MinForGold)
			medalText = "MedalSilver";
		else // >= 90%
			medalText = "MedalGold";

		return Resources.Load<Sprite>("Textures/Score Medals/" + medalText);
	}
}
