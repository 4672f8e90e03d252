/*
 * Holds inspector-assigned references for one purchase bundle entry: a button, name, item-name and
 * price columns, a price sum, a price, and a value tag image with text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InAppPurchaseBundleDisplay : MonoBehaviour
{
	[SerializeField]
	Button button;

    [Space]
    [SerializeField]
    TextMeshProUGUI nameText;
    [SerializeField]
    TextMeshProUGUI namesColumnText;
    [SerializeField]
    TextMeshProUGUI pricesColumnText;
    [SerializeField]
    TextMeshProUGUI priceSumText;
    [SerializeField]
    TextMeshProUGUI priceText;

    [Space]
    [SerializeField]
    Image valueTagImage;
    [SerializeField]
    TextMeshProUGUI valueTagText;
}
