/*
 * Username prompt dialog that passes the field's text to onConfirm when confirmed, and offers the
 * OS account name as a default.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class UsernameInputDialog : Dialog
{
	[Header("Username Input Dialog")]
	public TMP_InputField InputField;

	public static UsernameInputDialog Create(Action<string> onConfirm, Action onCancel = null)
	{
		var dialog = Create<UsernameInputDialog>("Dialogs/Username Input Dialog", onCancel: onCancel);

		// add confirmation
		dialog.OnConfirm += () => onConfirm(dialog.InputField.text);

		// try to set the account's username as input field default value
		var defaultValue = System.Environment.UserName;
		// The account name is used only when it is not null, is not one of three generic names
		// (compared ignoring case), and is not already a profile name. Otherwise the field is
		// focused and left empty.
		if (defaultValue != null 
		    && !string.Equals(defaultValue, "somebody", StringComparison.OrdinalIgnoreCase)
            && !string.Equals(defaultValue, "mobile", StringComparison.OrdinalIgnoreCase) // android
            && !string.Equals(defaultValue, "unknown", StringComparison.OrdinalIgnoreCase) // android
            && !Contains(UserProfile.ListUsers(), defaultValue))
		{
			dialog.InputField.text = defaultValue;
		}
		else
		{
			dialog.InputField.ActivateInputField();
		}

		return dialog;
	}

	/// <summary>
	/// Linear search that compares each item with its Equals.
	/// </summary>
	static bool Contains<T>(IList<T> list, T value)
	{
		foreach (var item in list)
		{
			if (item.Equals(value))
			{
				return true;
			}
		}

		return false;
	}
}
