/*
 * Event payload holding the song info of a clicked sheet button.
 */
using UnityEngine;

public class SheetButtonClickEvent {
	public SongInfo songInfo;
}
