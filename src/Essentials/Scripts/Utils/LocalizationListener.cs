/*
 * Base for components that apply their localized texts in Start and again on every language
 * change, and unsubscribe when destroyed.
 */
using UnityEngine;

public abstract class LocalizationListener : MonoBehaviour
{
	protected abstract void SetLanguage();

	private void Start()
	{
		Language.OnLanguageChanged += SetLanguage;
		SetLanguage();
	}

	private void OnDestroy()
	{
		Language.OnLanguageChanged -= SetLanguage;
	}
}
