/*
 * When the toggle turns on, raises an event carrying this object's name; turning off raises
 * nothing.
 */
using UnityEngine;

public class DetectNoteSelected : MonoBehaviour {
	private string noteName;
	
	public void OnValueChange(bool isOn){
		if(!isOn) return;
		noteName = name;
		Events.Raise(new FluteNoteTutorialButtonClickedEvent(){ Name = noteName });
	}
}

class FluteNoteTutorialButtonClickedEvent{ public string Name; }
