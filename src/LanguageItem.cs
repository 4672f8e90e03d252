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
		string name = "Language " + zone.ToZoneName() + " Up";
		Sprite loadedSprite = Resources.Load<Sprite>("Textures/Flags/" + name);
		FlagImage.sprite = loadedSprite;
	}

    public void OnLanguageButtonClick()
    {
        Events.Raise(new LanguageButtonClickEvent() { Language = this });
    }
}
