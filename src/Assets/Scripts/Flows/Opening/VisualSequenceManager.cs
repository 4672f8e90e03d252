/*
 * Steps through the sections of a VisualSequence with a small state machine. The constructor hides
 * every section when the sequence manages them, and starts section 0 if AutoStart is set;
 * otherwise nothing plays until the first forward input. Update must be called each frame. It
 * reads input first and advances the timer only on a frame with no handled input. The sequence
 * object does the visuals; this class only decides which section and phase come next.
 */
using System.Collections.Generic;
using UnityEngine;

// Runs a VisualSequence: each section enters, shows for its duration (infinity: until input) and exits, then the next one enters.
// Forward keys (and a left click) skip to the next section, backward keys (and a right click) go back, forced-end keys end it.
public class VisualSequenceManager
{
	public abstract class VisualSequence
	{
		public bool AutoStart { get; protected set; }
		public bool SkipSectionEntranceOnSkipForward { get; protected set; }
		public bool CanGoBackward { get; protected set; }
		public bool CanForcefullyEnd { get; protected set; }
		public bool AutoManageEnabledSections { get; protected set; } = true;

		public static List<KeyCode> GetDefaultForwardKeys()
		{
			return new List<KeyCode> { KeyCode.Space, KeyCode.Return, KeyCode.KeypadEnter, KeyCode.RightArrow };
		}

		public static List<KeyCode> GetDefaultBackwardKeys()
		{
			return new List<KeyCode> { KeyCode.LeftArrow, KeyCode.Backspace };
		}

		public static List<KeyCode> GetDefaultForcedEndKeys()
		{
			return new List<KeyCode> { KeyCode.Escape };
		}

		public abstract void End(bool wasForced);
		public abstract int GetSectionCount();
		public abstract float GetSectionDuration(int sectionIndex);
		public abstract float GetSectionEnterDuration(int sectionIndex);
		public abstract float GetSectionExitDuration(int sectionIndex);
		public abstract void SetEnabledSection(int sectionIndex, bool enable);
		public abstract void EnterSection(int sectionIndex, float duration, bool isForward, bool doSkip);
		public abstract void ExitSection(int sectionIndex, float duration, bool isForward, bool doSkip);
		public abstract void ResetAnimatingSection(int sectionIndex);
	}

	/// <summary>
	/// Waiting is the state before any section has entered. Ended is final, and Update does nothing
	/// once it is reached.
	/// </summary>
	private enum Phase { Waiting, Entering, Showing, Exiting, Ended }

	private readonly VisualSequence sequence;
	private readonly List<KeyCode> forwardKeys = VisualSequence.GetDefaultForwardKeys();
	private readonly List<KeyCode> backwardKeys = VisualSequence.GetDefaultBackwardKeys();
	private readonly List<KeyCode> forcedEndKeys = VisualSequence.GetDefaultForcedEndKeys();

	private Phase phase = Phase.Waiting;
	/// <summary>
	/// This is -1 while Waiting, so the first forward step goes to 0 and GoTo skips exiting a
	/// section.
	/// </summary>
	private int section = -1;
	private float timer;

	public VisualSequenceManager(VisualSequence sequence)
	{
		this.sequence = sequence;

		if (sequence.AutoManageEnabledSections)
		{
			for (int i = 0; i < sequence.GetSectionCount(); i++)
			{
				sequence.SetEnabledSection(i, false);
			}
		}

		if (sequence.AutoStart)
		{
			GoTo(0, true, false);
		}
	}

	// useMouse: clicks go forward (left) and back (right) too
	public void Update(bool useMouse = true)
	{
		if (phase == Phase.Ended)
		{
			return;
		}

		// Checked in this order, so on a frame with both, forced end beats forward and forward
		// beats backward.
		if (sequence.CanForcefullyEnd && AnyKeyDown(forcedEndKeys))
		{
			End(true);
		}
		else if (AnyKeyDown(forwardKeys) || (useMouse && Input.GetMouseButtonDown(0)))
		{
			// Past the last section, Enter ends the sequence instead, so forward on the last
			// section finishes it.
			GoTo(section + 1, true, true);
		}
		else if (sequence.CanGoBackward && section > 0 && (AnyKeyDown(backwardKeys) || (useMouse && Input.GetMouseButtonDown(1))))
		{
			GoTo(section - 1, false, true);
		}
		else if (phase != Phase.Waiting)
		{
			UpdateTimer();
		}
	}

	private void UpdateTimer()
	{
		timer += Time.deltaTime;

		// Example with enter 0.5 s, show 2 s and exit 0.5 s: the timer is reset to 0 at each
		// change, dropping that frame's overshoot, so a section plays about 3 s. A show duration
		// of infinity is never reached, so the section waits for input.
		if (phase == Phase.Entering && timer >= sequence.GetSectionEnterDuration(section))
		{
			phase = Phase.Showing;
			timer = 0f;
		}
		else if (phase == Phase.Showing && timer >= sequence.GetSectionDuration(section))
		{
			sequence.ExitSection(section, sequence.GetSectionExitDuration(section), true, false);
			phase = Phase.Exiting;
			timer = 0f;
		}
		else if (phase == Phase.Exiting && timer >= sequence.GetSectionExitDuration(section))
		{
			if (sequence.AutoManageEnabledSections)
			{
				sequence.SetEnabledSection(section, false);
			}
			Enter(section + 1, true, false);
		}
	}

	// leaves the current section at once and enters another one
	private void GoTo(int nextSection, bool isForward, bool byInput)
	{
		if (section >= 0)
		{
			sequence.ResetAnimatingSection(section);
			// When the exit animation is already running, it is not started again; the section is
			// still reset and disabled.
			if (phase != Phase.Exiting)
			{
				sequence.ExitSection(section, sequence.GetSectionExitDuration(section), isForward, byInput);
			}
			if (sequence.AutoManageEnabledSections)
			{
				sequence.SetEnabledSection(section, false);
			}
		}

		// The entrance is skipped only for a forward step by input when
		// SkipSectionEntranceOnSkipForward is set. Backward steps and timed steps always play it.
		Enter(nextSection, isForward, byInput && isForward && sequence.SkipSectionEntranceOnSkipForward);
	}

	private void Enter(int nextSection, bool isForward, bool doSkip)
	{
		if (nextSection >= sequence.GetSectionCount())
		{
			End(false);
			return;
		}

		section = nextSection;
		if (sequence.AutoManageEnabledSections)
		{
			sequence.SetEnabledSection(section, true);
		}
		sequence.EnterSection(section, sequence.GetSectionEnterDuration(section), isForward, doSkip);
		phase = doSkip ? Phase.Showing : Phase.Entering;
		timer = 0f;
	}

	private void End(bool wasForced)
	{
		// Set before calling the sequence, so Update ignores all input from then on.
		phase = Phase.Ended;
		sequence.End(wasForced);
	}

	private static bool AnyKeyDown(List<KeyCode> keys)
	{
		foreach (KeyCode key in keys)
		{
			if (Input.GetKeyDown(key))
			{
				return true;
			}
		}
		return false;
	}
}
