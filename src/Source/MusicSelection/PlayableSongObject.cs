/*
 * A locked song row. Disable sets the base lock flag, then turns off clicks, raycasts, tooltips
 * and animations on both buttons. It shows the Lock icon, hides the extra objects, greys the label
 * and puts the given text in it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayableSongObject : SongObject
{
	public Image Lock;
	public GameObject[] DisabledWhenLocked;

	public override void Disable(string text)
	{
		base.Disable(text);
		MainButton.interactable = false;
		MainButton.targetGraphic.raycastTarget = false;
		MainButton.GetComponent<ButtonAddons>().EnableTooltip = false;
		MainButton.GetComponent<ButtonAddons>().EnableAnimation = false;

		SecondaryButton.interactable = false;
		SecondaryButton.targetGraphic.raycastTarget = false;
		SecondaryButton.GetComponent<ButtonAddons>().EnableTooltip = false;
		SecondaryButton.GetComponent<ButtonAddons>().EnableAnimation = false;

		Lock.gameObject.SetActive(true);

		// An unassigned array can be null, so it is checked before the loop.
		if (DisabledWhenLocked != null)
			foreach (GameObject o in DisabledWhenLocked)
				o.SetActive(false);

		Text.color = new Color32(158, 158, 158, 180);

		Text.text = text;
		RectTransform rect = Text.GetComponent<RectTransform>();
		rect.sizeDelta = new Vector2(410, rect.sizeDelta.y);
	}
}
