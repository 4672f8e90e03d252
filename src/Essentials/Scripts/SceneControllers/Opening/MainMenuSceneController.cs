/*
 * Drives the main menu. Start hooks each button's click and fills the button labels from the
 * language tables, then refills them whenever the language changes. OnDestroy drops that hook
 * again. Play and profiles switch scenes, options opens a settings prefab on top of the menu,
 * links opens a dialog and exit quits the application.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuSceneController : MonoBehaviour
{
	[SerializeField] private Button playButton = default;
	[SerializeField] private Button profilesButton = default;
	[SerializeField] private Button optionsButton = default;
	[SerializeField] private Button linksButton = default;
	[SerializeField] private Button exitButton = default;

	void Start()
	{
		playButton.onClick.AddListener(OnPlayButtonClick);
		profilesButton.onClick.AddListener(OnProfilesButtonClick);
		optionsButton.onClick.AddListener(OnOptionsButtonClick);
		linksButton.onClick.AddListener(OnLinksButtonClick);
		exitButton.onClick.AddListener(UnityUtils.ExitApplication);

		SetTexts();
		// The event is static, so OnDestroy must remove this handler, or a language change would
		// still call SetTexts on a destroyed menu and its destroyed buttons.
		Language.OnLanguageChanged += SetTexts;
	}

	void OnDestroy()
	{
		Language.OnLanguageChanged -= SetTexts;
	}

	private void SetTexts()
	{
		SetText(playButton, "flute-master/main-menu/play");
		SetText(profilesButton, "flute-master/opening/profiles");
		SetText(optionsButton, "flute-master/main-menu/options");
		SetText(linksButton, "flute-master/main-menu/links");
		SetText(exitButton, "flute-master/main-menu/quit");
	}

	private static void SetText(Button button, string key)
	{
		// Writes into the first TextMeshProUGUI found on the button or its children; a button
		// without one makes this line throw.
		button.GetComponentInChildren<TextMeshProUGUI>().text = Language.Get(key);
	}

	private void OnPlayButtonClick()
	{
		SceneLoader.LoadScene(SceneId.SongSelect, false, 0.15f, 0.4f);
	}

	private void OnProfilesButtonClick()
	{
		Overlord.CameFromMainMenu = true;
		SceneLoader.LoadScene(SceneId.ProfileChooser, false, 0.15f, 0.4f);
	}

	private void OnOptionsButtonClick()
	{
		Instantiate(Resources.Load<GameObject>("Prefabs/Options Menu")).GetComponent<OptionsSceneController>().Setup(false);
	}

	private void OnLinksButtonClick()
	{
		WWWDialog.Create();
	}
}
