using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's compact combo element in the combo list (BattleManager.pComboListEleV10). Setting
/// Combo shows its name and hits; checkBG is shown while the queued moves hold the combo.
/// </summary>
public class ComboMiniInfoBtn : MonoBehaviour
{
    private Combos combo;
    // view: the Text that shows the combo's name and hits
    public Text comboText;
    // view: the highlight Image shown while the queued moves hold the combo (KeepPlayerComboDetect)
    public Image checkBG;

    public Combos Combo
    {
        get { return combo; }
        set
        {
            combo = value;
            comboText.text = "<b>" + combo.comboName + "</b>\n" + combo.comboHits;
        }
    }
}
