/*
 * Each frame, shows the assigned combo's name and tempString in the two popup texts; nothing
 * updates while combo is null.
 */
using UnityEngine;
using UnityEngine.UI;

public class ComboInfoUI : MonoBehaviour
{
	public Combos combo;

	public Text infoPopupTitle, infoPopupDetail;

	public string tempString = "";

	private void Update()
	{
		if(combo != null)
		{
			infoPopupTitle.text = combo.comboName;
			infoPopupDetail.text = tempString;
		}
	}
}
