/*
 * Shows one item per enabled language. When an item's click event arrives, it saves the choice to
 * the active profile, loads that language and confirms the dialog. Items are built in Start, and
 * the dialog listens for LanguageButtonClickEvent until it is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class LanguageChooserDialog : Dialog
{
	[Header("Language Menu Controller")]
	[SerializeField] private LanguageItem LanguageItemPrefab;

	[SerializeField] private Transform LanguagesParent;

	public static LanguageChooserDialog Create(System.Action onLanguageChosen = null)
	{
		return Create("Dialogs/Languages Menu Dialog", onLanguageChosen) as LanguageChooserDialog;
	}

	protected override void Start()
    {
        base.Start();

        Events.AddListener<LanguageButtonClickEvent>(OnLanguageButtonClick);
        PopulateLanguagesList();
    }

    protected override void OnDestroy()
    {
        // Removing the listener stops a destroyed dialog from reacting to item clicks.
        Events.RemoveListener<LanguageButtonClickEvent>(OnLanguageButtonClick);
    }

    private void OnLanguageButtonClick(LanguageButtonClickEvent ev)
    {
        // Clicks that arrive while the dialog is not interactive are dropped.
        if (!IsInteractive)
        {
            return;
        }

        // Without an active profile, the language is still loaded but not stored.
        if (UserProfile.Active != null)
        {
            UserProfile.Active.Language = ev.Language.Zone;
        }

        Language.Load(ev.Language.Zone);

        Confirm();
    }

    public void PopulateLanguagesList()
    {
		// remove previously instantiated languages
		foreach(Transform child in LanguagesParent)
        {
			// Clears earlier items so that repeated calls do not duplicate the list.
			Destroy(child.gameObject);
        }

		// instantiate all currently enabled languages
		List<LanguageZone> enabledLanguages = LanguageConfiguration.GetEnabledLanguages();
		foreach (var zone in enabledLanguages)
		{
			var item = Instantiate(LanguageItemPrefab);
			item.transform.SetParent(LanguagesParent, worldPositionStays: false);
			item.transform.localScale = Vector3.one;
			item.SetLanguage(zone);
		}
	}
}
