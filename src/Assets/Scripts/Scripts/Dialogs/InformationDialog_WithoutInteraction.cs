/*
 * Text-only panel with no confirm or cancel callback, so it stays open until code calls Close, as
 * the licence dialog does with its wait message.
 */
using TMPro;
using UnityEngine;

public class InformationDialog_WithoutInteraction : Dialog
{
	[Header("Information Dialog Without Interaction")]
	public TextMeshProUGUI Text;

	public static InformationDialog_WithoutInteraction Create(string text)
	{
		var dialog = Create<InformationDialog_WithoutInteraction>("Dialogs/Information Dialog Without Interaction");
		dialog.Text.text = text;
		return dialog;
	}
}
