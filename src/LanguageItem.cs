/*
 * Shows one language with its native name and a flag sprite loaded by a name built from the zone
 * name, and raises a click event carrying itself for the chooser dialog.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LanguageItem : MonoBehaviour
{
    public Image FlagImage;

    public LanguageZone Zone { get; private set; }

    public void SetLanguage(LanguageZone zone)
    {
        Zone = zone;

        GetComponentInChildren<TextMeshProUGUI>().text = zone.ToNativeName();

		// set flag sprite
		string spriteName = "Language " + zone.ToZoneName() + " Up";
		FlagImage.sprite = Resources.Load<Sprite>("Textures/Flags/" + spriteName);
	}

    public void OnLanguageButtonClick()
    {
        Events.Raise(new LanguageButtonClickEvent() { Language = this });
    }
}
