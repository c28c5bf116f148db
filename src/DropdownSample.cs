using TMPro;
using UnityEngine;

public class DropdownSample : MonoBehaviour
{
	[SerializeField] private TextMeshProUGUI text;

	[SerializeField] private TMP_Dropdown dropdownWithoutPlaceholder;
	[SerializeField] private TMP_Dropdown dropdownWithPlaceholder;

	public void OnButtonClick()
	{
		// Only the placeholder dropdown's value is checked; when it is -1 the message replaces
		// both readouts.
		text.text = (dropdownWithPlaceholder.value > -1) // -1 means nothing is selected in the dropdown
			// Normal dropdown value returns the value (0, 1, 2..)
			? ("Selected values:\n" + dropdownWithoutPlaceholder.value + " - "
			   + dropdownWithPlaceholder.value)
			: "Error: Please make a selection";
	}
}
