using UnityEngine;

/// <summary>
/// Both logo objects are assigned in the Inspector.
/// </summary>
public class WorldOfMusicOpeningLogo : MonoBehaviour {

	[SerializeField] private GameObject normalLogo;
	[SerializeField] private GameObject chineseLogo;

}
