/*
 * Dialog created from its resource path that shows caller-supplied text and passes onConfirm to
 * the base dialog.
 */
using System;
using TMPro;
using UnityEngine;

public class WelcomeCoverFlowDialog : Dialog
{
	public TextMeshProUGUI Text;

	public static WelcomeCoverFlowDialog Create(string text, Action onConfirm = null)
	{
		var dialog = Create<WelcomeCoverFlowDialog>("Dialogs/Welcome CoverFlow Dialog", onConfirm);
		dialog.Text.text = text; 

		return dialog;
	}
}
