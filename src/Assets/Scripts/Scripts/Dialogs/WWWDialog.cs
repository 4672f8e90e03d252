/*
 * Links dialog that wires each assigned button to open a fixed web address. Create passes onExit
 * as both base Create callbacks, then calls setup. Buttons left unassigned in the inspector are
 * skipped rather than failing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class WWWDialog : Dialog
{
	[Header("WWW Dialog")]
	[SerializeField]
	Button app1Button;
	[SerializeField]
	Button app2Button;
	[SerializeField]
	Button partner1Button;
	[SerializeField]
	Button partner2Button;
	[SerializeField]
	Button extraButton;
    [SerializeField]
    Button social1Button;
    [SerializeField]
    Button social2Button;

	const string website = "https://www.musicapps.example";

	public static WWWDialog Create(Action onExit = null)
	{
		var dialog = Create<WWWDialog>("Dialogs/WWW Dialog", onExit, onExit);

		dialog.setup();

		return dialog;
	}

	void setup()
	{
		setButtonListenerToURL(app1Button, "https://www.musicapps.example/redirect/app-link/cornelius-composer");
		setButtonListenerToURL(app2Button, "https://www.musicapps.example/redirect/app-link/rhythmic-village");
        // If the active profile's language is German, the German partner link is used; every other
        // language gets the English one.
        if (UserProfile.Active.Language == LanguageZone.DeDe) { // context: language=German => show partner app for German users
            setButtonListenerToURL(partner1Button, "https://www.musicapps.example/redirect/app-link/partner-publisher-de");
        } else {
            setButtonListenerToURL(partner1Button, "https://www.musicapps.example/redirect/app-link/partner-publisher-en");
        }
		// if more languages are available add additional partner apps here
		setButtonListenerToURL(partner2Button, "https://www.musicapps.example/redirect/app-link/partner");

		setButtonListenerToURL(extraButton, "https://www.musicapps.example/redirect/app-link/world-of-music-youtube");
        setButtonListenerToURL(social1Button, "https://www.musicapps.example/redirect/app-link/facebook");
        // The second social button opens the site root held in the website constant.
        setButtonListenerToURL(social2Button, website);
	}

	void setButtonListenerToURL(Button button, string url)
	{
		if (button == null)
		{
			return;
		}

		// The url parameter is captured per call, so each button keeps its own address.
		button.onClick.AddListener(() => Application.OpenURL(url));
	}
}
