/*
 * Shows a level badge: a localized level title and a row of note sprites between two wing sprites.
 * Load takes the first level notes from the unlock order, sorts them into the sequence given by
 * the order table, and lays them out. SetLevel sets the number used by the title, which is rebuilt
 * on language change.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MiniLevelVampies : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI text;

	[SerializeField]
	private Material textMaterialWithoutOutline;

	[SerializeField]
	private Transform Parent;

	[SerializeField]
	private GameObject TexturePrototype;

	[SerializeField]
	private float VampyDistance = 30f;

	private static readonly Dictionary<string, int> order = new Dictionary<string, int>
	{
		{"C", 0},
		{"D", 1},
		{"E", 2},
		{"F", 3},
		{"G", 4},
		{"A", 5},
		{"B", 6},
		{"C6", 7},
		{"D6", 8},
	};

	private int level;

	private void Awake() {
		Language.OnLanguageChanged += UpdateText;
	}

	private void OnDestroy() {
		Language.OnLanguageChanged -= UpdateText;
	}

	public void Load(int level, Dictionary<string, Sprite> sprites) {
		var unlockOrder = LearnedNotes.NotesUnlockOrderString;

		if (level > 9) {
			return; // should never happen
		}

		List<string> notes = new List<string>();
		for (int i = 0; i < level; i++) {
			notes.Add(unlockOrder[i]);
		}

		// A note missing from order makes this sort throw KeyNotFoundException.
		notes.Sort((string a, string b) => order[a].CompareTo(order[b]));

		instantiateVampies(notes, sprites);
	}

	public void Disable() {
		text.color = new Color32(92, 50, 10, 255);
		text.fontSharedMaterial = textMaterialWithoutOutline;
	}

	public void SetLevel(int level) {
		this.level = level;
		UpdateText();
	}

	private void UpdateText() {
		// hack for normalizing x character for level 10 (english and unknown geometry characters may conflict)
		string levelNumber = (level == 10 && Language.CurrentZone != LanguageZone.Unknown) ? "X" : level.ToString();
		string levelString = string.Format(Language.Get("level-x"), levelNumber);
		text.text = levelString;
	}

	private void instantiateVampies(List<string> notesUsedInLevel, Dictionary<string, Sprite> sprites) {
		if (notesUsedInLevel == null || notesUsedInLevel.Count == 0) {
			return;
		}
		var count = notesUsedInLevel.Count;
		// Notes sit at (i+1) × VampyDistance, the left wing at -13 and the right wing past the
		// last note. E.g. 3 notes and distance 30 give 30, 60, 90 and a right wing at 126. sprites
		// must hold both wing keys and every note name.
		instantiateVampy(sprites["Wing Left"], -13, 0.55f);
		instantiateVampy(sprites["Wing Right"], (notesUsedInLevel.Count+1)*VampyDistance + 6f, 0.41f);

		for (int i = 0; i < count; i++)
		{
			instantiateVampy(sprites[notesUsedInLevel[i]], (i+1) * VampyDistance);
		}
	}

	private void instantiateVampy(Sprite sprite, float xOffset, float scale = 0.41f)
	{
		var vampy = Instantiate(TexturePrototype);
		vampy.SetActive(true);
		vampy.GetComponent<Image>().sprite = sprite;
		var transform = vampy.transform;
		// Passing worldPositionStays false keeps the clone's local values under Parent; after that
		// only the X scale and X position are changed.
		transform.SetParent(Parent,false);
		transform.SetLocalScaleX(scale);
		transform.SetLocalPositionX(xOffset);
	}
}
