/*
 * Button that, once constructed, opens the full-version unlock dialog on each click.
 */
using UnityEngine;
using UnityEngine.UI;

public class TrialModeBannerButton : Button
{
    private TrialModeBannerButton()
	{
		onClick.AddListener(OnTrialModeBannerClick);
	}

	private void OnTrialModeBannerClick()
	{
		UnlockFullVersionDialogBase.Create(null, null, null, null, true, true, false, true);
	}
}
