/*
 * A song row that adds a dark image for the preview button.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PreviewableSongObject : SongObject
{
	public Image PreviewButtonDark;
}
