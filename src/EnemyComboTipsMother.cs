using System.Linq;
using UnityEngine;

/// <summary>
/// One of the six enemy combo tip slots (pnl_eComboTips1..6). Its two child panels hold the icons:
/// child 0 the combos that end on the enemy's defence (effect as OneComboIcon), child 1 the direct
/// ones (effect as OneEffectIcon), each followed by one OneTargetIcon per move of the player that
/// the combo must meet. KeepPlayerComboDetect shows only those that the player's move there meets.
/// </summary>
public class EnemyComboTipsMother : MonoBehaviour
{
    // view: icon prefab with OneComboIcon and an Image on its root and a Text child (the value)
    public Object comboIconPrefab;
    // view: icon prefab with OneEffectIcon and an Image on its root and a Text child (the value)
    public Object effectIconPrefab;
    // view: icon prefab with OneTargetIcon and an Image on its root
    public Object targetIconPrefab;

    public void AddOneComboIcons(Combos combo)
    {
        GameObject icon;
        if (combo.combos.Last() == (int)BASICSKILLS.DEFENSE)
        {
            icon = (GameObject)Instantiate(comboIconPrefab, transform.GetChild(0), false);
            icon.GetComponent<OneComboIcon>().combo = combo;
        }
        else
        {
            icon = (GameObject)Instantiate(effectIconPrefab, transform.GetChild(1), false);
            icon.GetComponent<OneEffectIcon>().combo = combo;
        }
        PlayerComboTipsMother.ShowComboIcons(icon, targetIconPrefab, combo);
    }

    public void ResetAllComboIcons()
    {
        foreach (Transform panel in transform)
        {
            foreach (Transform item in panel)
            {
                Destroy(item.gameObject);
            }
        }
    }
}
