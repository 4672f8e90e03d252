/*
 * Shows the fixed confirmation prefab with a message and passes both callbacks to the base Create.
 * The button labels change only when non-null text is given; otherwise the prefab's labels stay.
 */
using System;
using TMPro;
using UnityEngine;

public class ConfirmationDialog : Dialog
{
	[Header("Confirmation Dialog")]
	public TextMeshProUGUI Text;
	public TextMeshProUGUI ConfirmText;
	public TextMeshProUGUI CancelText;

	public static ConfirmationDialog Create(string text, Action onConfirm = null, Action onCancel = null, string confirmText = null, string cancelText = null)
	{
		var dialog = Create<ConfirmationDialog>("Dialogs/Confirmation Dialog", onConfirm, onCancel);
		dialog.Text.text = text;

		if (confirmText != null)
		{
			dialog.ConfirmText.text = confirmText;
		}
		if (cancelText != null)
		{
			dialog.CancelText.text = cancelText;
		}

		return dialog;
	}
}
