/*
 * One profile row in the chooser list: SetName stores the profile name and shows it on the label,
 * and the two button handlers raise events carrying the row so the scene controller can act on the
 * name.
 */
using TMPro;
using UnityEngine;

public class UsernameObject : MonoBehaviour
{
	public TextMeshProUGUI Label;
	public GameObject UsernameButton;
	public GameObject DeleteButton;
	/// <summary>
	/// Set only through SetName, which keeps it equal to the label text.
	/// </summary>
	public string Name { get; private set; }

	public void SetName(string name)
	{
		Name = name;
		Label.text = name;
	}

	public void OnDeleteButtonClick()
	{
		Events.Raise(new UserDeleteButtonClickEvent { User = this });
	}
	
	public void OnUsernameButtonClick()
	{
		Events.Raise(new UserButtonClickEvent { User = this });
	}
}
