/*
 * Binds a slider to the global Overlord.AutoPlayType setting: the slider value is cast to the
 * enum, stored, and shown as the enum name with underscores replaced by spaces.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AutoPlaySlider : MonoBehaviour
{
    [SerializeField] private Slider slider = null;
    [SerializeField] private TextMeshProUGUI valueText = null;

    private void OnValidate()
    {
        if (slider == null) slider = GetComponentInChildren<Slider>();
        if (valueText == null) valueText = GetComponentInChildren<TextMeshProUGUI>();
    }

    private void Awake()
    {
        slider.onValueChanged.AddListener(OnSliderValueChanged);
        // The listener is added first, so assigning the stored value can fire it and fill the
        // label.
        slider.value = (float) Overlord.AutoPlayType;
    }

    private void OnSliderValueChanged(float value)
    {
        AutoPlayType setValue = Overlord.AutoPlayType = (AutoPlayType) value;
        valueText.text = setValue.ToString().Replace("_", " ");
    }
}
