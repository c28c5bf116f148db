using System.Linq;
using UnityEngine;
using UnityEngine.UI;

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
        Transform parent;
        if (combo.combos.Last() == (int)BASICSKILLS.DEFENSE)
        {
            parent = transform.GetChild(0);
            icon = (GameObject)Instantiate(comboIconPrefab, parent, false);
            icon.GetComponent<OneComboIcon>().combo = combo;
        }
        else
        {
            parent = transform.GetChild(1);
            icon = (GameObject)Instantiate(effectIconPrefab, parent, false);
            icon.GetComponent<OneEffectIcon>().combo = combo;
        }
        icon.GetComponent<Image>().sprite = BattleManager.Instance.GetEffectIcon(combo.effectType, combo);
        icon.GetComponentInChildren<Text>().text = BattleManager.Instance.GetEffectValueUnderIcon(combo);
        //需要对上的玩家招式
        foreach (var hit in combo.targetHit)
        {
            var target = ((GameObject)Instantiate(targetIconPrefab, parent, false)).GetComponent<OneTargetIcon>();
            target.combo = combo;
            target.GetComponent<Image>().sprite = BattleManager.Instance.GetBasicSkillIcon(hit);
        }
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
