/*
 * Links dialog variant with four buttons and no language branching: two app links, the site root
 * and an extra link. It is created from its own resource path, with onExit passed as both base
 * callbacks. Unassigned buttons are skipped.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class WWWDialog_Chinese : Dialog
{
    [Header("WWW Dialog")]
    [SerializeField]
    Button app1Button;
    [SerializeField]
    Button app2Button;
    [SerializeField]
    Button cyroliaButton;
    [SerializeField]
    Button extraButton;

    const string website = "https://www.musicapps.example";

    public static WWWDialog_Chinese Create(Action onExit = null)
    {
        var dialog = Create<WWWDialog_Chinese>("Dialogs/WWW Dialog (Chinese)", onExit, onExit);

        dialog.setup();

        return dialog;
    }

    void setup()
    {
        setButtonListenerToURL(app1Button, "https://www.musicapps.example/redirect/app-link/cornelius-composer");
        setButtonListenerToURL(app2Button, "https://www.musicapps.example/redirect/app-link/rhythmic-village");
        setButtonListenerToURL(cyroliaButton, website);
        setButtonListenerToURL(extraButton, "https://www.musicapps.example/redirect/app-link/world-of-music-china");
    }

    void setButtonListenerToURL(Button button, string url)
    {
        if (button == null)
        {
            return;
        }

        // Each lambda captures its own url argument.
        button.onClick.AddListener(() => Application.OpenURL(url));
    }
}
