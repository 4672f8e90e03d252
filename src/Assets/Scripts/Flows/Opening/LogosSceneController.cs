/*
 * Plays the opening logo screens as a sequence of CanvasGroup sections, each faded in, held for
 * its own duration and faded out. The scene's component builds a VisualSequenceManager around a
 * LogosVisualSequence in Start and drives it from Update every frame. When the sequence ends it
 * loads the main menu if a profile is active, otherwise the profile chooser.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class LogosSceneController : MonoBehaviour
{
	[SerializeField] private float sectionEnterDuration = 0.5f;
	[SerializeField] private float sectionExitDuration = 0.5f;
	[SerializeField] private List<SectionAndDuration> sections = default;

	private VisualSequenceManager sequenceManager;

	void Start()
	{
		// The enter and exit durations are passed as lambdas, so they are read from the serialized
		// fields each time they are asked for, not copied once.
		sequenceManager = new VisualSequenceManager(new LogosVisualSequence(sections, () => sectionEnterDuration, () => sectionExitDuration));
	}

	private void Update()
	{
		sequenceManager.Update(true);
	}

	/// <summary>
	/// A serializable pair so sections and their hold times can be listed in the Inspector.
	/// Duration is the value GetSectionDuration returns.
	/// </summary>
	[System.Serializable]
	public class SectionAndDuration
	{
		public CanvasGroup Section;
		public float Duration;
	}

	public class LogosVisualSequence : VisualSequenceManager.VisualSequence
	{
		private List <LogosSceneController.SectionAndDuration> sections;
		private Func<float> getSectionEnterDuration;
		private Func<float> getSectionExitDuration;

		public LogosVisualSequence(List<LogosSceneController.SectionAndDuration> sections, Func<float> getSectionEnterDuration, Func<float> getSectionExitDuration)
		{
			AutoStart = true;
			SkipSectionEntranceOnSkipForward = true;
			CanGoBackward = true;
			CanForcefullyEnd = true;

			this.sections = sections;
			this.getSectionEnterDuration = getSectionEnterDuration;
			this.getSectionExitDuration = getSectionExitDuration;
		}

		public override void End(bool wasForced)
		{
			if (UserProfile.Active != null)
			{
				// Flags the main menu that it was entered from the opening, the same flag the
				// profile chooser sets when entering with a user.
				Overlord.CameFromOpening = true;
				SceneLoader.LoadScene(SceneId.MainMenu, false, 0.15f, 0.4f);
			}
			else
				SceneLoader.LoadScene(SceneId.ProfileChooser, false, 0.15f, 0.4f);
		}

		public override int GetSectionCount()
		{
			return sections.Count;
		}

		public override float GetSectionDuration(int sectionIndex)
		{
			return sections[sectionIndex].Duration;
		}

		/// <summary>
		/// Every section uses the same enter duration; the index is ignored. The exit duration
		/// works the same way.
		/// </summary>
		public override float GetSectionEnterDuration(int sectionIndex)
		{
			return getSectionEnterDuration();
		}

		public override float GetSectionExitDuration(int sectionIndex)
		{
			return getSectionExitDuration();
		}

		public override void SetEnabledSection(int sectionIndex, bool enable)
		{
			sections[sectionIndex].Section.gameObject.SetActive(enable);
		}

		public override void EnterSection(int sectionIndex, float duration, bool isForward, bool doSkip)
		{
			SectionAndDuration sectionAndDuration = sections[sectionIndex];
			// Alpha is reset to 0 before the fade so that re-entering a section, such as when
			// going backward, always fades in from fully transparent.
			sectionAndDuration.Section.alpha = 0f;
			Tween tween = sectionAndDuration.Section.DOFade(1f, duration);

			// Completing the tween jumps straight to its end value, so a skip shows the section at
			// full opacity at once.
			if (doSkip)
				tween.Complete();
		}

		public override void ExitSection(int sectionIndex, float duration, bool isForward, bool doSkip)
		{
			Tween tween = sections[sectionIndex].Section.DOFade(0f, duration);
			if (doSkip)
				tween.Complete();
		}

		public override void ResetAnimatingSection(int sectionIndex)
		{
			// Finishes any tweens still running on the section's CanvasGroup, leaving them at
			// their end values.
			sections[sectionIndex].Section.DOComplete();
		}

	}
}
