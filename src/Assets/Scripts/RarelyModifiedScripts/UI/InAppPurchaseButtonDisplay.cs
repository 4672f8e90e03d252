/*
 * Holds inspector-assigned references to a purchase button and its title and description texts.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InAppPurchaseButtonDisplay : MonoBehaviour
{
	[SerializeField]
	Button button;
    [SerializeField]
    TextMeshProUGUI titleText;
    [SerializeField]
    TextMeshProUGUI descriptionText;
}
