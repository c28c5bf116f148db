/*
 * Runs a branching text dialogue whose pages are chatDic strings and whose answers are optionsDic
 * entries for the same key. Brace tokens embedded in that text control what the UI does. SetBtns
 * draws one page: it sets the chat text and rebuilds one button per option. It hands each button
 * to SetBtnToIdx, which strips the tokens from the label and turns them into click listeners.
 * Those listeners can jump to another page, change BattleManager HP or max HP, or close the
 * dialogue. They can also call RandomEvent1, which rolls against rd and either shows page 11 or
 * grants a new combo and shows page 12 or 13.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

public class AdventureForest : SerializedMonoBehaviour
{
    public Text chatBox;
    public Transform BtnPanel;
    public Object btnPrefab;
    public Object redBtnPrefab;
    public PlayerCombosPool playerCombosPool;
    public Combos cb;
    /// <summary>
    /// Page text keyed by page number; SetBtns indexes it directly, so a missing key throws
    /// KeyNotFoundException.
    /// </summary>
    public Dictionary<int, string> chatDic;
    /// <summary>
    /// Option labels per page, using the same keys as chatDic; each string becomes one button, and
    /// its tokens decide what the button does.
    /// </summary>
    public Dictionary<int, List<string>> optionsDic;
    public Image stageImg;
    /// <summary>
    /// Chance out of 100 that RandomEvent1 picks page 11; each {r1} click lowers it by 5 before
    /// rolling.
    /// </summary>
    public float rd = 50;//自定义升阶概率
    public int hpIncrease = 5;//自定义回复HP
    public int hpDecline = 5;//自定义HP消耗
    /// <summary>
    /// Optional sprite per page number, shown in stageImg when a button jumps to that page.
    /// </summary>
    public Dictionary<int, Sprite> imagesDic = new Dictionary<int, Sprite>();
    void Start()
    {
        // Page 0 is drawn before playerCombosPool and stageImg are looked up; this works because
        // nothing reads them until a button is clicked.
        SetBtns(0);
        playerCombosPool = GameObject.Find("InstanceMother").transform.Find("PlayerCombosPool").GetComponent<PlayerCombosPool>();
        stageImg = transform.Find("Image_Calendar").GetComponent<Image>();
    }
    public void SetBtns(int idx)
    {
        // Removes the previous page's buttons so only the new page's options remain.
        foreach (Transform item in BtnPanel)
        {
            Destroy(item.gameObject);
        }
        chatBox.text = chatDic[idx] ?? "";
        // In page text, {hp} and {cb} are only display substitutions; unlike in button labels,
        // they attach no action.
        if (chatBox.text.Contains("{hp}"))
        {
            chatBox.text = chatBox.text.Replace("{hp}", hpIncrease.ToString());
        }
        if (chatBox.text.Contains("{cb}"))
        {
            chatBox.text = chatBox.text.Replace("{cb}", cb.comboName ?? "");
        }
        // Builds one button per option string, in list order.
        for (var i = 0; i < optionsDic[idx].Count; i++)
        {
            if (optionsDic[idx][i].Contains("{r}"))
            {
                // An option containing {r} uses the red prefab, and {r} is then removed from its
                // label.
                var btn = ((GameObject)Instantiate(redBtnPrefab, BtnPanel, false)).GetComponent<Button>();
                btn.GetComponentInChildren<Text>().text = (optionsDic[idx][i] ?? "").Replace("{r}","");
                SetBtnToIdx(btn);
            }
            else
            {
                var btn = ((GameObject)Instantiate(btnPrefab, BtnPanel, false)).GetComponent<Button>();
                btn.GetComponentInChildren<Text>().text = optionsDic[idx][i] ?? "";
                SetBtnToIdx(btn);
            }
        }
    }
    /// <summary>
    /// Parses the button label's tokens, adds one click listener per token, then removes each token
    /// from the label. {n} for any chatDic key n jumps to that page, and {hp} adds hpIncrease to
    /// HP. {-hp} calls HpDecline with hpDecline, {r1} runs the random event, {maxHp+} adds 10 max
    /// HP, and {x} closes the dialogue. {rd} and {cb} only insert text.
    /// </summary>
    public void SetBtnToIdx(Button btn)
    {
        // Clears any earlier listeners so that re-parsing a button cannot stack duplicate actions.
        btn.onClick.RemoveAllListeners();
        // The non-page tokens are tested inside this key loop too, but each one is removed from
        // the label when it is handled, so it fires at most once per button. If chatDic is empty,
        // no token is processed.
        foreach (var chatIdx in chatDic.Keys)
        {
            if (btn.GetComponentInChildren<Text>().text.Contains("{" + chatIdx.ToString() + "}"))
            {
                // The jump redraws the page, which destroys this button, and then swaps the stage
                // image if one is registered for the target page.
                btn.onClick.AddListener(()=> {
                    SetBtns(chatIdx);
                    if (imagesDic.ContainsKey(chatIdx))
                    {
                        stageImg.sprite = imagesDic[chatIdx];
                    }
                });
                btn.GetComponentInChildren<Text>().text = btn.GetComponentInChildren<Text>().text.Replace("{" + chatIdx.ToString() + "}", "");
            }
            if (btn.GetComponentInChildren<Text>().text.Contains("{hp}"))
            {
                btn.onClick.AddListener(() => BattleManager.Instance.Hp += hpIncrease);
                btn.GetComponentInChildren<Text>().text = btn.GetComponentInChildren<Text>().text.Replace("{hp}", hpIncrease.ToString());
            }
            if (btn.GetComponentInChildren<Text>().text.Contains("{-hp}"))
            {
                btn.onClick.AddListener(()=>EffectsAssembly.HpDecline(true, hpDecline, false, false));
                btn.GetComponentInChildren<Text>().text = btn.GetComponentInChildren<Text>().text.Replace("{-hp}", hpDecline.ToString());
                // The HP check runs when the button is built, not when it is clicked. For example,
                // with Hp 5 and hpDecline 5 the label is replaced and the button is disabled.
                if (BattleManager.Instance.Hp <= hpDecline)
                {
                    btn.GetComponentInChildren<Text>().text = $"挖不了，Hp不够了...（当前Hp：<color=#DC143C>{BattleManager.Instance.Hp}</color>）";
                    btn.interactable = false;
                }
            }
            if (btn.GetComponentInChildren<Text>().text.Contains("{r1}"))
            {
                btn.onClick.AddListener(() =>
                {
                    // rd drops before the roll, so with the default 50 the first attempt uses 45.
                    rd -= 5;
                    RandomEvent1();
                });
                btn.GetComponentInChildren<Text>().text = btn.GetComponentInChildren<Text>().text.Replace("{r1}", "");
            }
            if (btn.GetComponentInChildren<Text>().text.Contains("{rd}"))
            {
                // Shows rd as of this build, e.g. "45%"; it is not updated while the page stays
                // up.
                btn.GetComponentInChildren<Text>().text = btn.GetComponentInChildren<Text>().text.Replace("{rd}", rd + "%");
            }
            if (btn.GetComponentInChildren<Text>().text.Contains("{cb}"))
            {
                btn.GetComponentInChildren<Text>().text = btn.GetComponentInChildren<Text>().text.Replace("{cb}", cb.comboName ?? "");
            }
            if (btn.GetComponentInChildren<Text>().text.Contains("{maxHp+}"))
            {
                btn.onClick.AddListener(() =>
                {
                    // Raises the cap by 10 and pushes the new cap to sliders 0 and 2 and to the
                    // "Hp/max" text, so the UI matches the new value.
                    BattleManager.Instance.hpMax += 10;
                    BattleManager.Instance.hpSliders[0].maxValue = BattleManager.Instance.hpMax;
                    BattleManager.Instance.hpSliders[2].maxValue = BattleManager.Instance.hpMax;
                    BattleManager.Instance.playerHpText.text = $"{BattleManager.Instance.Hp}/{BattleManager.Instance.hpMax}";
                });
                btn.GetComponentInChildren<Text>().text = btn.GetComponentInChildren<Text>().text.Replace("{maxHp+}", "");
            }
            if (btn.GetComponentInChildren<Text>().text.Contains("{x}"))//{x}关闭界面
            {
                btn.onClick.AddListener(() => {
                    // Posts RANDOM_EVENT_ON before destroying the whole dialogue object.
                    EventManager.Instance.PostNotification(EVENT_TYPE.RANDOM_EVENT_ON, this, null);
                    Destroy(gameObject);
                });
                btn.GetComponentInChildren<Text>().text = btn.GetComponentInChildren<Text>().text.Replace("{x}", "");
                
            }
        }

    }
    /// <summary>
    /// Rolls a float in [0,100); below rd it shows page 11. Otherwise it grants a combo if fewer
    /// than 6 are held and shows page 12, or shows page 13 when 6 are already held.
    /// </summary>
    public void RandomEvent1()
    {
        if (Random.Range(0f, 100f) < rd)
        {
            SetBtns(11);
        }
        else
        {
            if (BattleManager.Instance.currentCombos.Count < 6)
            {
                do
                {//随机一个不同的cb
                    // Draws again until it gets a combo not already in currentCombos.
                    cb = playerCombosPool.AdventureRandomCombo();
                }
                while (BattleManager.Instance.currentCombos.Contains(cb));
                // Registers the combo in the battle's list, the player's list and the level table
                // at level 0. cb is assigned before SetBtns(12), so {cb} on that page shows the
                // new combo's name.
                BattleManager.Instance.currentCombos.Add(cb);
                BattleManager.Instance.currentPlayer.combos.Add(cb);
                BattleManager.Instance.pCombosLvl.Add(cb, 0);
                BattleManager.Instance.SetComboInList(true, cb);
                SetBtns(12);
            }
            else
            {
                SetBtns(13);
            }
        }
    }
}
