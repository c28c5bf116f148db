using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One of the six player combo tip slots (pnl_pComboTips1..6). AddOneComboIcons shows the combo that
/// would land at this slot: its effect icon with the value under it, then one icon per move it must
/// meet (targetHit). ResetAllComboIcons removes them.
/// </summary>
public class PlayerComboTipsMother : MonoBehaviour
{
    // view: icon prefab with OneComboIcon and an Image on its root and a Text child (the value)
    public Object comboIconPrefab;
    // view: icon prefab with OneTargetIcon and an Image on its root
    public Object targetIconPrefab;

    public void AddOneComboIcons(Combos combo)
    {
        var icon = (GameObject)Instantiate(comboIconPrefab, transform, false);
        icon.GetComponent<OneComboIcon>().combo = combo;
        ShowComboIcons(icon, targetIconPrefab, combo);
    }

    /// <summary>
    /// Gives a combo's effect icon its sprite and the value under it, then adds beside it one
    /// OneTargetIcon per move the combo must meet (targetHit). Both tips mothers use it.
    /// </summary>
    public static void ShowComboIcons(GameObject icon, Object targetIconPrefab, Combos combo)
    {
        icon.GetComponent<Image>().sprite = BattleManager.Instance.GetEffectIcon(combo.effectType, combo);
        icon.GetComponentInChildren<Text>().text = BattleManager.Instance.GetEffectValueUnderIcon(combo);
        //需要对上的招式
        foreach (var hit in combo.targetHit)
        {
            var target = ((GameObject)Instantiate(targetIconPrefab, icon.transform.parent, false)).GetComponent<OneTargetIcon>();
            target.combo = combo;
            target.GetComponent<Image>().sprite = BattleManager.Instance.GetBasicSkillIcon(hit);
        }
    }

    public void ResetAllComboIcons()
    {
        foreach (Transform item in transform)
        {
            Destroy(item.gameObject);
        }
    }
}
