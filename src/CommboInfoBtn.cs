/*
 * Shows one combo on a battle button and fills the shared combo info popup when asked. The label
 * is rebuilt every frame from combo; the level comes from BattleManager's pCombosLvl for the
 * player and from the combo itself otherwise. SetInfoPopup copies the combo's info text into
 * ComboInfoUI and fills in its value placeholders.
 */
using UnityEngine;
using UnityEngine.UI;
public class CommboInfoBtn : MonoBehaviour
{
    public Combos combo;
    public int level;
    public bool isPlayer = true;
    string lvlTemp = "";
    GameObject father;
    public GameObject infoPopup;
    // Start is called before the first frame update
    void Start()
    {
        father = GameObject.Find("Panel_Battle");
        // Looks the popup up under Panel_Battle, replacing whatever was set in the inspector.
        infoPopup = father.transform.Find("ComboInfo").gameObject;

    }
    private void Update()
    {
        if(combo!=null)
        {
            // Level 0 shows nothing, and any other level shows one higher in angle brackets, so
            // level 2 gives <3>. For the player the combo must have an entry in pCombosLvl.
            lvlTemp = isPlayer ? BattleManager.Instance.pCombosLvl[combo] == 0 ? "" : $"<{BattleManager.Instance.pCombosLvl[combo] + 1}>" : combo.level == 0 ? "" : $"<{combo.level + 1}>";
            // Bold name and purple level tag, then the combo list for the player or the hit text
            // for anyone else.
            gameObject.GetComponentInChildren<Text>().text = "<b>" + combo.comboName + $"<color=#BA6DEB>" + lvlTemp + "</color></b>\n" + (isPlayer ? combo.GetComboListWhenChoosing() : combo.comboHits);
        }
    }
    public void SetInfoPopup()
    {
        if (combo != null)
        {
            infoPopup.SetActive(true);
            infoPopup.GetComponent<ComboInfoUI>().combo = combo;
            infoPopup.GetComponent<ComboInfoUI>().tempString = combo.info + "\n" + combo.info_tips;
            // Fills {value} and, when the combo has an extra effect, {value2} with
            // GetMixedEffectRatio at the player's level, or at level 0 for a combo not in
            // pCombosLvl.
            if (BattleManager.Instance.pCombosLvl.ContainsKey(combo))
            {
                infoPopup.GetComponent<ComboInfoUI>().tempString = infoPopup.GetComponent<ComboInfoUI>().tempString.Replace("{value}", $"{combo.GetMixedEffectRatio(false, BattleManager.Instance.pCombosLvl[combo], false)}");
                if (combo.hasExtra) infoPopup.GetComponent<ComboInfoUI>().tempString = infoPopup.GetComponent<ComboInfoUI>().tempString.Replace("{value2}", $"{combo.GetMixedEffectRatio(true, BattleManager.Instance.pCombosLvl[combo], false)}");
            }
            else
            {
                infoPopup.GetComponent<ComboInfoUI>().tempString = infoPopup.GetComponent<ComboInfoUI>().tempString.Replace("{value}", $"{combo.GetMixedEffectRatio(false, 0, false)}");
                if (combo.hasExtra) infoPopup.GetComponent<ComboInfoUI>().tempString = infoPopup.GetComponent<ComboInfoUI>().tempString.Replace("{value2}", $"{combo.GetMixedEffectRatio(true, 0, false)}");
            }
        }
    }
}
