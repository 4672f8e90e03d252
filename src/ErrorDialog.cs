/*
 * Creates the error dialog from its resource path and shows the given message in its text field.
 */
using TMPro;
using UnityEngine;

public class ErrorDialog : Dialog
{
	[Header("Error Dialog")]
	public TextMeshProUGUI Text;

	public static ErrorDialog Create(string text, System.Action onConfirm = null)
	{
		ErrorDialog dialog = Dialog.Create("Dialogs/Error Dialog", onConfirm) as ErrorDialog;
		dialog.Text.text = text;
		return dialog;
	}
}
