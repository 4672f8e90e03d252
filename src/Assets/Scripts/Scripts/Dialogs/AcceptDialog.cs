/*
 * Builds a dialog with a terms link and an accept toggle that gates the confirm button. Create
 * fills the labels and wires the listeners. It then forces the toggle off and calls the handler
 * directly, because a Toggle fires onValueChanged only on a change, and the button must start
 * non-interactable.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AcceptDialog : Dialog
{
	[Header("Accept Dialog")]
	public TextMeshProUGUI TitleLabel;
	public TextMeshProUGUI ConfirmLabel;
	public Button LinkButton;
	public Toggle AcceptToggle;
	public Button ConfirmButton;

	private string acceptedTermsUrl;

	public static Dialog Create(string prefabPath, string title, string confirmText, string acceptedTermsUrl, Action onConfirm)
	{
		var dialog = Create<AcceptDialog>(prefabPath, onConfirm);
		dialog.TitleLabel.text = title;
		dialog.ConfirmLabel.text = confirmText;
		dialog.acceptedTermsUrl = acceptedTermsUrl;

		dialog.LinkButton.onClick.AddListener(dialog.OnLinkButtonClick);
		dialog.AcceptToggle.onValueChanged.AddListener(dialog.OnToggleValueChanged);
		dialog.ConfirmButton.onClick.AddListener(dialog.Confirm);
		dialog.AcceptToggle.isOn = false;
		dialog.OnToggleValueChanged(false);
		return dialog;
	}

	private void OnLinkButtonClick()
	{
		Application.OpenURL(acceptedTermsUrl);
	}

	protected virtual void OnToggleValueChanged(bool value)
	{
		ConfirmButton.interactable = value;
	}
}
