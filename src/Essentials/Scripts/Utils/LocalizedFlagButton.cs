/*
 * Shows the current language's flag on the attached Button. When SetLanguage runs, it loads "Up"
 * and "Down" sprites from Resources using the current zone name and uses them as the normal and
 * pressed images.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class LocalizedFlagButton : LocalizationListener
{
	protected override void SetLanguage ()
	{
		string zoneName = Language.CurrentZone.ToZoneName ();
		// Example: a zone name Z gives the paths "Textures/Flags/Language Z Up" and
		// "Textures/Flags/Language Z Down".
		string texturePathFormat = "Textures/Flags/Language {0} {1}";
		Sprite upSprite = Resources.Load<Sprite>(String.Format(texturePathFormat, zoneName, "Up"));
		Sprite downSprite = Resources.Load<Sprite>(String.Format(texturePathFormat, zoneName, "Down"));
		// RequireComponent guarantees this Button exists on the same object.
		Button button = GetComponent<Button>();

		button.image.sprite = upSprite;

		// SpriteState is a struct returned by value, so it is copied, changed and assigned back;
		// changing pressedSprite on the returned copy alone would not affect the button.
		SpriteState spriteState = button.spriteState;
		spriteState.pressedSprite = downSprite;
		button.spriteState = spriteState;
	}
}
