/*
 * Message panel with an optional title, on the "Dialogs/Information Dialog" prefab; its onConfirm
 * runs after the fade-out that Confirm starts.
 */
using System;
using TMPro;
using UnityEngine;

public class InformationDialog : Dialog
{
	[Header("Information Dialog")]
	public TextMeshProUGUI Title;
	public TextMeshProUGUI Text;

	// blockClicks false leaves what lies behind the dialog clickable
	public static InformationDialog Create(string text, string title = null, Action onConfirm = null, bool blockClicks = true)
	{
		var dialog = Create<InformationDialog>("Dialogs/Information Dialog", onConfirm);
		dialog.Text.text = text;

		// A null title hides the title object, while an empty string still shows it.
		dialog.Title.gameObject.SetActive(title != null);
		if (title != null)
		{
			dialog.Title.text = title;
		}

		dialog.ClickBlocker.gameObject.SetActive(blockClicks);
		return dialog;
	}
}
