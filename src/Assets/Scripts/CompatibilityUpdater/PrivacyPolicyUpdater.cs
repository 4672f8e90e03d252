/*
 * Compatibility step that shows the privacy policy dialog when the policy changed between the last
 * run version and the current one, and on a first run. The coroutine waits until the dialog's
 * confirm animation has finished.
 */
using UnityEngine;
using System.Collections;

public class PrivacyPolicyUpdater : CompatibilityUpdater
{
	/// <summary>
	/// Version numbers in which the policy changed, set in the Inspector.
	/// </summary>
	[SerializeField] private int[] versionsWithPrivacyPolicyUpdates;

	public override IEnumerator ExecuteUpdate(int lastRunVersion)
    {
		if (HasPrivacyPolicyUpdate(lastRunVersion))
		{
			bool canContinue = false;

			Dialog dialog = PrivacyPolicyDialog.Create(null);
			dialog.ClickBlocker.gameObject.SetActive(false);

			dialog.OnEndAnimationAfterConfirm += () => 
			{
				canContinue = true;
			};

			while (!canContinue)
			{
				yield return null;
			}
        }
	}

	private bool HasPrivacyPolicyUpdate(int lastRunVersion)
	{
		// A last run version of 0 or less means no version was recorded, so the policy is always
		// shown.
		if (lastRunVersion <= 0)
			return true;

		for (int i = 0; i < versionsWithPrivacyPolicyUpdates.Length; i++)
		{
			int privacyPolicyUpdateVersion = versionsWithPrivacyPolicyUpdates[i];

			// True when a listed version falls after the last run and at or before the current
			// build. Example: list {35000}, last run 34800, current 35100 shows the dialog; a last
			// run of 35000 does not.
			if (lastRunVersion < privacyPolicyUpdateVersion && 
				Version.Number >= privacyPolicyUpdateVersion)
			{
				return true;
			}
		}

		return false;
	}
}
