/*
 * Shows a dialog with three localized full-game features; its callback opens the unlock dialog in
 * from-demo mode.
 */
using TMPro;
using UnityEngine;

public class FullGameFeaturesDialog : Dialog
{
	[SerializeField] private TextMeshProUGUI feature1Text;
	[SerializeField] private TextMeshProUGUI feature2Text;
	[SerializeField] private TextMeshProUGUI feature3Text;
	
	public static FullGameFeaturesDialog Create()
	{
		var dialog = Create("Dialogs/Full Game Features Dialog", () =>
		{
			UnlockFullVersionDialogBase.Create(playFromDemo: true);
		}) as FullGameFeaturesDialog;

		// Texts are set right after creation, so the three serialized fields must be assigned on
		// the prefab.
		dialog.feature1Text.text = Language.Get("features-dialog-feature-1");
		dialog.feature2Text.text = Language.Get("features-dialog-feature-2");
		dialog.feature3Text.text = Language.Get("features-dialog-feature-3");

		return dialog;
	}
}
