/*
 * Keeps the player's three skill-point pools (A, D and B) for the battle scene, the queue of moves
 * chosen for the current round, and the UI that shows them. Start rolls six dice into the pools
 * when the battle scene is active. Each spend takes one point and writes a skill id into
 * currentHits at hitSpot, and SkBack undoes the last one. Once every slot is filled, BladeGo posts
 * the round events, locks the canvas and starts the timer's charge. The ROUND_END event then
 * refills the pools. Every property setter writes straight into an assigned Text, so the UI arrays
 * must be set before any value is assigned, and Update re-applies button states and hand layout
 * every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using MoreMountains.NiceVibrations;
using System;


/// <summary>
/// A single instance is kept across scene loads and receives ROUND_END, VICTORY and DEFEAT through
/// OnEvent.
/// </summary>
public class SpManager : MonoBehaviour, IListener
{

    private static SpManager instance;
    /// <summary>
    /// Assigning to Instance has no effect; only Awake sets the backing field.
    /// </summary>
    public static SpManager Instance { get => instance; set { } }
    /// <summary>
    /// The first instance becomes the singleton and survives scene loads; any later one removes
    /// this component immediately with DestroyImmediate(this), which leaves its GameObject in
    /// place.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            DestroyImmediate(this);
        }
    }

    //随场景载入刷新
    //1、Sp数组
    //2、hitsPerRound
    public int hitsPerRoundMaxLimit = 6;
    /// <summary>
    /// These two limits only decide whether the two hits-per-round buttons are interactable in
    /// Update; HitsPerRoundChange bounds the value with its own literals 3 and 6.
    /// </summary>
    public int hitsPerRoundMinLimit = 3;
    /// <summary>
    /// Start assigns this default back through HitsPerRound so that currentHits is built with
    /// matching length.
    /// </summary>
    private int hitsPerRound = 6;
    /// <summary>
    /// Each pool cap starts at 6; SpIncrease will not raise a pool past its cap, and SpLimitMinus
    /// will not lower a cap below 3.
    /// </summary>
    private int spLimitsA = 6;
    private int spLimitsD = 6;
    private int spLimitsB = 6;
    /// <summary>
    /// The setter undoes every queued move, returning its point, then rebuilds currentHits as a
    /// list of zeros of the new length; values outside 3 to 6 keep the old list.
    /// </summary>
    public int HitsPerRound
    {
        get => hitsPerRound;
        set
        {
            // Undoing comes first because SkBack refunds points by reading the slots of the list
            // that is about to be replaced.
            while (hitSpot > 0)
            {
                SkBack();
            }
            hitsPerRound = value;
            hitsPerRoundText.text = String.Format("每回合{0}招", hitsPerRound);
            switch (hitsPerRound)
            {
                case 3:
                    currentHits = new List<int> { 0, 0, 0 };
                    break;
                case 4:
                    currentHits = new List<int> { 0, 0, 0, 0 };
                    break;
                case 5:
                    currentHits = new List<int> { 0, 0, 0, 0, 0 };
                    break;
                case 6:
                    currentHits = new List<int> { 0, 0, 0, 0, 0, 0 };
                    break;
                default:
                    break;
            }
        }
    }
    /// <summary>
    /// The limit, recover and current Text arrays are all indexed 0 for A, 1 for D and 2 for B.
    /// </summary>
    public int SpLimitsA
    {
        get => spLimitsA;
        set
        {
            spLimitsA = value;
            spLimitsTexts[0].text = String.Format("Sp上限：{0}", spLimitsA);
        }
    }
    public int SpLimitsD
    {
        get => spLimitsD;
        set
        {
            spLimitsD = value;
            spLimitsTexts[1].text = String.Format("Sp上限：{0}", spLimitsD);
        }
    }
    public int SpLimitsB
    {
        get => spLimitsB;
        set
        {
            spLimitsB = value;
            spLimitsTexts[2].text = String.Format("Sp上限：{0}", spLimitsB);
        }
    }

    /// <summary>
    /// SpRecoverMinus keeps each of these at 0 or above; SpRecoverPlus has no upper bound.
    /// </summary>
    private int spRecoversA = 0;
    private int spRecoversD = 0;
    private int spRecoversB = 0;
    public int SpRecoversA
    {
        get => spRecoversA;
        set
        {
            spRecoversA = value;
            spRecoversTexts[0].text = String.Format("Sp恢复：{0}", spRecoversA);
        }
    }
    public int SpRecoversD
    {
        get => spRecoversD;
        set
        {
            spRecoversD = value;
            spRecoversTexts[1].text = String.Format("Sp恢复：{0}", spRecoversD);
        }
    }
    public int SpRecoversB
    {
        get => spRecoversB;
        set
        {
            spRecoversB = value;
            spRecoversTexts[2].text = String.Format("Sp恢复：{0}", spRecoversB);
        }
    }

    /// <summary>
    /// SpSpend lowers these without checking for zero; Update disables each spend button while its
    /// pool is 0.
    /// </summary>
    private int currentSpsA = 0;
    private int currentSpsD = 0;
    private int currentSpsB = 0;
    public int CurrentSpsA
    {
        get => currentSpsA;
        set
        {
            currentSpsA = value;
            currentSpsTexts[0].text = String.Format("{0}", currentSpsA);
        }
    }
    public int CurrentSpsD
    {
        get => currentSpsD;
        set
        {
            currentSpsD = value;
            currentSpsTexts[1].text = String.Format("{0}", currentSpsD);
        }
    }
    public int CurrentSpsB
    {
        get => currentSpsB;
        set
        {
            currentSpsB = value;
            currentSpsTexts[2].text = String.Format("{0}", currentSpsB);
        }
    }
    public Text[] spLimitsTexts;
    public Text[] spRecoversTexts;
    public Text[] currentSpsTexts;
    public Button[] spSpendBtns;
    public Button GoBtn;
    /// <summary>
    /// Index 0 raises the hits per round and index 1 lowers it, as their interactable rules in
    /// Update show.
    /// </summary>
    public Button[] hitsPerRoundBtns;
    public Button backBtn;

    //招式选择
    public int hitSpot = 0;
    /// <summary>
    /// Holds one skill id per slot, with 0 meaning an empty slot.
    /// </summary>
    public List<int> currentHits = new List<int>();
    //手数
    public Text hits;
    public Text hitsPerRoundText;
    //临时值
    public List<Text> spTempsText = new List<Text>();
    public Text extraRandomText;
    /// <summary>
    /// These pending modifiers are added to the pools at the next refill (ROUND_END or RefreshBtn)
    /// and then cleared.
    /// </summary>
    private int spTempA = 0;
    private int spTempD = 0;
    private int spTempB = 0;
    /// <summary>
    /// Extra dice rolled into the pools at the next refill, after which the count is cleared.
    /// </summary>
    private int randomTemp = 0;
    /// <summary>
    /// With 0, the next ROUND_END rolls dice. With 1, 2 or 3 it sets A, D or B to 6 instead and
    /// leaves the other two at 0 before extra dice and modifiers; the value is then reset to 0.
    /// </summary>
    public int spForce = 0;
    /// <summary>
    /// The label reads "+2" for positive values and "-1" for negative ones, and it is hidden while
    /// the value is 0.
    /// </summary>
    public int SpTempA { get => spTempA; set { spTempA = value;
            spTempsText[0].text = String.Format("{0}{1}", spTempA > 0 ? "+" : "",spTempA);
            spTempsText[0].gameObject.SetActive(spTempA == 0 ? false : true); } }
    public int SpTempD { get => spTempD; set { spTempD = value; 
            spTempsText[1].text = String.Format("{0}{1}", spTempD > 0 ? "+" : "", spTempD);
            spTempsText[1].gameObject.SetActive(spTempD == 0 ? false : true); } }
    
    public int SpTempB { get => spTempB; set
        {
            spTempB = value;
            spTempsText[2].text = String.Format("{0}{1}", spTempB > 0 ? "+" : "", spTempB);
            spTempsText[2].gameObject.SetActive(spTempB == 0 ? false : true);
        }
    }
    public int RandomTemp { get => randomTemp; set
        {
            randomTemp = value;
            extraRandomText.text = "额外骰子\n" + (randomTemp > 0 ? string.Format("+{0}", randomTemp) : string.Format("{0}", randomTemp));
            extraRandomText.gameObject.SetActive(randomTemp == 0 ? false : true);
        } }

    /// <summary>
    /// Each value is reset through its setter so that all four labels are hidden as well.
    /// </summary>
    public void ResetAllSpTemp()
    {
        SpTempA = 0;
        SpTempD = 0;
        SpTempB = 0;
        RandomTemp = 0;
    }
    //左右手模式
    private bool leftMode = true;
    /// <summary>
    /// The choice is saved under "LR_HAND" as 1 for left and 2 for right. Start reads any other
    /// stored value, including the 0 that GetInt returns for a missing key, as left.
    /// </summary>
    public bool LeftMode { 
        get => leftMode; 
        set {
            leftMode = value;
            PlayerPrefs.SetInt("LR_HAND", leftMode ? 1 : 2);
        }
    }
    public Sprite[] LR_HandSprite;
    /// <summary>
    /// The element is pinned to the top-left or top-right corner with a matching pivot x, and its
    /// horizontal offset is mirrored. For example, an offset of -40 in right mode becomes 40 in
    /// left mode, and the reverse. The element must exist and be active for GameObject.Find to
    /// return it.
    /// </summary>
    public void SetOneUIHandMode(GameObject gameObject, bool left = true)
    {
        RectTransform rt_tem = gameObject.GetComponent<RectTransform>();
        //左手模式
        if (left)
        {
            rt_tem.anchorMin = new Vector2(0, 1);
            rt_tem.anchorMax = new Vector2(0, 1);
            rt_tem.pivot = new Vector2(0, rt_tem.pivot.y);
            rt_tem.anchoredPosition = new Vector2(Mathf.Abs(rt_tem.anchoredPosition.x), rt_tem.anchoredPosition.y);
        }
        else
        {
            rt_tem.anchorMin = new Vector2(1, 1);
            rt_tem.anchorMax = new Vector2(1, 1);
            rt_tem.pivot = new Vector2(1, rt_tem.pivot.y);
            rt_tem.anchoredPosition = new Vector2(Mathf.Abs(rt_tem.anchoredPosition.x) * (-1), rt_tem.anchoredPosition.y);
        }
    }
    /// <summary>
    /// This runs from Update every frame. The combos info panel is always sent to the side opposite
    /// the controls.
    /// </summary>
    public void SetUIHandMode(bool left = true)
    {
        SetOneUIHandMode(GameObject.Find("BasicSkills_Panel"), left);
        SetOneUIHandMode(GameObject.Find("Attack_Clickable"), left);
        SetOneUIHandMode(GameObject.Find("Defense_Clickable"), left);
        SetOneUIHandMode(GameObject.Find("Break_Clickable"), left);
        SetOneUIHandMode(GameObject.Find("Break_Clickable"), left);
        SetOneUIHandMode(GameObject.Find("ButtonGo"), left);
        SetOneUIHandMode(GameObject.Find("Button_Backspace"), left);
        //反向模式
        SetOneUIHandMode(GameObject.Find("Panel_pCombosInfo"), !left);
    }

    public GameObject canvasBattle;
    private int testModeTemp = 0;
    public GameObject testOnBtn;
    public GameObject settingsBtn;
    /// <summary>
    /// Start counts clicks on the settings button for Update and restores the saved hand mode and
    /// its button sprite. In the battle scene it also rebuilds the slots and rolls the opening
    /// pools.
    /// </summary>
    private void Start()
    {
        testModeTemp = 0;
        settingsBtn.GetComponent<Button>().onClick.AddListener(()=> { testModeTemp++; });
        LeftMode = PlayerPrefs.GetInt("LR_HAND") == 2 ? false : true;
        Button lrBtn = GameObject.Find("Button_LRHand").GetComponent<Button>();
        lrBtn.GetComponent<Image>().sprite = LeftMode ? LR_HandSprite[0] : LR_HandSprite[1];
        lrBtn.onClick.AddListener(() => 
        {
            LeftMode = LeftMode ? false : true;
            lrBtn.GetComponent<Image>().sprite = LeftMode ? LR_HandSprite[0] : LR_HandSprite[1];
            });
        if (SceneManager.GetActiveScene().buildIndex == (int)SceneList.Battle_0)
        {
            canvasBattle = GameObject.Find("Canvas");
            //刷新“手数”
            HitsPerRound = hitsPerRound;
            //刷新“Sp数组”
            CurrentSpsA = 0;
            CurrentSpsD = 0;
            CurrentSpsB = 0;
            ResetAllSpTemp();
            spForce = 0;
            // Six dice each add one point to a random pool. For example, rolls A, A, A, A, D, D
            // give A4 D2 B0, and the floor check below lifts B to 1 for a total of 7.
            for (int i = 0; i < 6; i++)
            {
                switch (UnityEngine.Random.Range(0, 3))
                {
                    case 0:
                        CurrentSpsA += 1;
                        break;
                    case 1:
                        CurrentSpsD += 1;
                        break;
                    case 2:
                        CurrentSpsB += 1;
                        break;
                    default:
                        break;
                }
            }
            if (CurrentSpsA == 0) { CurrentSpsA += 1; }
            if (CurrentSpsD == 0) { CurrentSpsD += 1; }
            if (CurrentSpsB == 0) { CurrentSpsB += 1; }
        }
        // These subscriptions route round results into OnEvent.
        EventManager.Instance.AddListener(EVENT_TYPE.ROUND_END, this);
        EventManager.Instance.AddListener(EVENT_TYPE.VICTORY, this);
        EventManager.Instance.AddListener(EVENT_TYPE.DEFEAT, this);
    }
    private void Update()
    {
        // Twelve settings clicks switch testOnBtn on once. Resetting the counter to -99 means 111
        // further clicks would be needed to trigger it again.
        if (testModeTemp >= 12) 
        {
            testModeTemp = -99;
            if(testOnBtn != null) 
            {
                testOnBtn.GetComponent<ButtonSwitcher>().TestOn();
                }
        }

        // Outside the battle scene the persistent object destroys itself, so it only lives while
        // Battle_0 is active.
        if (SceneManager.GetActiveScene().buildIndex != (int)SceneList.Battle_0)
        {
            Destroy(gameObject);
            return;
        }
        SetUIHandMode(LeftMode);


        //刷新UI
        for (int i = 0; i < BattleManager.Instance.pHitsImages.Length; i++)
        {
            // HitsPerRound sets currentHits to 3 to 6 entries; images past them show the empty
            // slot (0).
            BattleManager.Instance.pHitsImages[i].sprite = BattleManager.Instance.GetBasicSkillIcon(i < currentHits.Count ? currentHits[i] : 0);
        }
        // Slots fill from index 0, so a non-empty first slot means at least one move can be
        // undone.
        backBtn.interactable = currentHits[0] == 0 ? false : true;

        spSpendBtns[0].interactable = CurrentSpsA > 0 ? true : false;
        spSpendBtns[1].interactable = CurrentSpsD > 0 ? true : false;
        spSpendBtns[2].interactable = CurrentSpsB > 0 ? true : false;

        hitsPerRoundBtns[0].interactable = HitsPerRound < hitsPerRoundMaxLimit ? true : false;
        hitsPerRoundBtns[1].interactable = HitsPerRound > hitsPerRoundMinLimit ? true : false;

        // Go becomes available once hitSpot reaches HitsPerRound; with 4 per round, hitSpot 4
        // passes because 4 > 3.
        GoBtn.interactable = hitSpot > HitsPerRound - 1 ? true : false;

        //PC端测试用按钮
        if (SceneManager.GetActiveScene().buildIndex == (int)SceneList.Battle_0)
        {
            // Keys 1 to 3 call SpSpend directly, so they do not go through the zero-pool check
            // that disables the buttons.
            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                SpSpend(1);
            }
            if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                SpSpend(2);
            }
            if (Input.GetKeyDown(KeyCode.Alpha3))
            {
                SpSpend(3);
            }
            if (Input.GetKeyDown(KeyCode.R))
            {
                SkBack();
            }
            if (Input.GetKeyDown(KeyCode.Space))
            {
                // Space starts the round only when every slot is filled or the current enemy's hp
                // is 0.
                if (hitSpot == HitsPerRound || BattleManager.Instance.currentEnemy.hp == 0)
                {
                    BladeGo();
                }
            }
            if (Input.GetKeyDown(KeyCode.T))
            {
                // T sets the enemy's hp to 0 and G sets the player's hp to 0; each then starts the
                // round at once and writes 1 into the first slot.
                BattleManager.Instance.currentEnemy.hp = 0;
                BladeGo();
                currentHits[0] = 1;
            }
            if (Input.GetKeyDown(KeyCode.G))
            {
                BattleManager.Instance.Hp = 0;
                BladeGo();
                currentHits[0] = 1;
            }
        }
    }


    /// <summary>
    /// Turns a skill id into a coloured rich-text glyph for display. An empty slot (0) shows a
    /// question mark, and any id not listed shows "XX".
    /// </summary>
    public string HitTransform(int hit)
    {
        switch (hit)
        {
            case 0:
                return "？";
            case (int)BASICSKILLS.ATTACK:
                return "<color=#FF4851>攻</color>";
            case (int)BASICSKILLS.DEFENSE:
                return "<color=#41C0FF>守</color>";
            case (int)BASICSKILLS.BREAK:
                return "<color=#FFD700>破</color>";
            case (int)BASICSKILLS.GUARD:
                return "<color=#ffffff>定</color>";
            case (int)BASICSKILLS.GHOST:
                return "<color=#DC143C>囧</color>";
            default:
                return "XX";
        }
    }

    /// <summary>
    /// whichSk here is a 0 to 2 index into A, D and B, not a BASICSKILLS id; caps have no upper
    /// bound.
    /// </summary>
    public void SpLimitPlus(int whichSk)
    {
        switch (whichSk)
        {
            case 0:
                SpLimitsA += 1;
                break;
            case 1:
                SpLimitsD += 1;
                break;
            case 2:
                SpLimitsB += 1;
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// A cap is never lowered below 3; a request that would go lower is ignored.
    /// </summary>
    public void SpLimitMinus(int whichSk)
    {
        switch (whichSk)
        {
            case 0:
                if (SpLimitsA > 3)
                {
                    SpLimitsA -= 1;
                }
                break;
            case 1:
                if (SpLimitsD > 3)
                {
                    SpLimitsD -= 1;
                }
                break;
            case 2:
                if (SpLimitsB > 3)
                {
                    SpLimitsB -= 1;
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Uses the same 0 to 2 index as SpLimitPlus; there is no upper bound.
    /// </summary>
    public void SpRecoverPlus(int whichSk)
    {
        switch (whichSk)
        {
            case 0:
                SpRecoversA += 1;
                break;
            case 1:
                SpRecoversD += 1;
                break;
            case 2:
                SpRecoversB += 1;
                break;
            default:
                break;
        }
    }
    public void SpRecoverMinus(int whichSk)
    {
        switch (whichSk)
        {
            case 0:
                if (SpRecoversA > 0)
                {
                    SpRecoversA -= 1;
                }
                break;
            case 1:
                if (SpRecoversD > 0)
                {
                    SpRecoversD -= 1;
                }
                break;
            case 2:
                if (SpRecoversB > 0)
                {
                    SpRecoversB -= 1;
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// The value stays between 3 and 6, and each change goes through the setter, which refunds all
    /// queued moves. For example, at 5 with two moves queued, plus returns both points, sets
    /// hitSpot to 0 and leaves six empty slots.
    /// </summary>
    public void HitsPerRoundChange(bool plus)
    {
        if (plus && HitsPerRound < 6)
        {
            HitsPerRound += 1;
        }
        else if (!plus && HitsPerRound > 3)
        {
            HitsPerRound -= 1;
        }
    }

    //核心-----
    //按钮点击后产生：
    public void SpSpend(int whichSk)
    {
        // P_PRE is posted each time a spend starts from an empty queue.
        if (hitSpot == 0)
        {
            EventManager.Instance.PostNotification(EVENT_TYPE.P_PRE,this);
        }
        

        
        
        if (hitSpot >= 0 && hitSpot <= HitsPerRound - 1)
        {
            currentHits[hitSpot] = whichSk;
            // Combo detection runs after the slot is written but before hitSpot advances.
            BattleManager.Instance.KeepPlayerComboDetect();
            switch (whichSk)
            {
                case (int)BASICSKILLS.ATTACK:
                    CurrentSpsA -= 1;
                    break;

                case (int)BASICSKILLS.DEFENSE:
                    CurrentSpsD -= 1;
                    break;

                case (int)BASICSKILLS.BREAK:
                    CurrentSpsB -= 1;
                    break;

                default:
                    break;
            }
            hitSpot += 1;//先选，再移动点位
        }
    }

    //3、增加Sp
    public void SpIncrease(int whichSk)
    {
        switch (whichSk)
        {
            case (int)BASICSKILLS.ATTACK:
                if (SpLimitsA > CurrentSpsA)
                {
                    CurrentSpsA += 1;
                }
                break;

            case (int)BASICSKILLS.DEFENSE:
                if (SpLimitsD > CurrentSpsD)
                {
                    CurrentSpsD += 1;
                }
                break;

            case (int)BASICSKILLS.BREAK:
                if (SpLimitsB > CurrentSpsB)
                {
                    CurrentSpsB += 1;
                }
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Adds the whole value and then clamps to the cap. For example, A at 5 with a cap of 6 plus 3
    /// gives 8, which is clamped to 6. A negative value is not floored here.
    /// </summary>
    public void SpIncrease(int whichSk, int value)
    {
        switch (whichSk)
        {
            case (int)BASICSKILLS.ATTACK:
                CurrentSpsA += value;
                if (CurrentSpsA > SpLimitsA) { CurrentSpsA = SpLimitsA; }
                break;

            case (int)BASICSKILLS.DEFENSE:
                CurrentSpsD += value;
                if (CurrentSpsD > SpLimitsD) { CurrentSpsD = SpLimitsD; }

                break;

            case (int)BASICSKILLS.BREAK:
                CurrentSpsB += value;
                if (CurrentSpsB > SpLimitsB) { CurrentSpsB = SpLimitsB; }
                break;
            default:
                break;
        }
    }
    //4、减少Sp
    public void SpDecline(int whichSk)
    {
        switch (whichSk)
        {
            case (int)BASICSKILLS.ATTACK:
                if (CurrentSpsA > 0)
                {
                    CurrentSpsA -= 1;
                }
                break;

            case (int)BASICSKILLS.DEFENSE:
                if (CurrentSpsD > 0)
                {
                    CurrentSpsD -= 1;
                }
                break;

            case (int)BASICSKILLS.BREAK:
                if (CurrentSpsB > 0)
                {
                    CurrentSpsB -= 1;
                }
                break;
            default:
                break;
        }
    }

    //1、退键
    public void SkBack() 
    {
        if (hitSpot > 0) 
        {
            hitSpot -= 1;//先移动点位，再撤回

            int temp = currentHits[hitSpot];
            switch (temp)
            {
                case (int)BASICSKILLS.ATTACK:
                    CurrentSpsA += 1;
                    break;

                case (int)BASICSKILLS.DEFENSE:
                    CurrentSpsD += 1;
                    break;

                case (int)BASICSKILLS.BREAK:
                    CurrentSpsB += 1;
                    break;

                default:
                    break;
            }

            currentHits[hitSpot] = 0;


            //撤回同时，清空提示
            foreach (GameObject obj in BattleManager.Instance.enemyComboTipsParents[hitSpot].GetComponent<OneTipsParent>().tips)
            {
                if (obj != null)
                {
                    obj.SetActive(true);
                }
            }

            BattleManager.Instance.KeepPlayerComboDetect();
        }
        // P_IDLE is posted whenever hitSpot ends at 0, including calls made with nothing queued
        // and each call the HitsPerRound setter makes.
        if (hitSpot == 0)
        {
            EventManager.Instance.PostNotification(EVENT_TYPE.P_IDLE, this);
        }
    }
    //2、刷新键
    public void RefreshBtn()
    {
        for (int i = 0; i < currentHits.Count; i++)
        {
            currentHits[i] = 0;
        }
        //补充Sp
        CurrentSpsA = 0;
        CurrentSpsD = 0;
        CurrentSpsB = 0;
        // With RandomTemp at 2, eight dice are rolled; the value is only cleared after the loop.
        for (int i = 0; i < 6 + RandomTemp; i++)
        {
            switch (UnityEngine.Random.Range(0, 3))
            {
                case 0:
                    CurrentSpsA += 1;
                    break;
                case 1:
                    CurrentSpsD += 1;
                    break;
                case 2:
                    CurrentSpsB += 1;
                    break;
                default:
                    break;
            }
        }
        RandomTemp = 0;
        CurrentSpsA += SpTempA;
        CurrentSpsD += SpTempD;
        CurrentSpsB += SpTempB;
        //清空临时修正
        SpTempA = 0;
        SpTempD = 0;
        SpTempB = 0;

        // Here the floor check tests for exactly 0, while ROUND_END lifts any pool at or below 0.
        if (CurrentSpsA == 0) { CurrentSpsA += 1; }
        if (CurrentSpsD == 0) { CurrentSpsD += 1; }
        if (CurrentSpsB == 0) { CurrentSpsB += 1; }

        hitSpot = 0;//点位归零
    }


    /// <summary>
    /// Asks BattleManager to locate the enemy, posts ROUND_START and then CHARGE, and locks the
    /// battle canvas. After 0.08 seconds it calls FightingTimer.Charge. The ROUND_END handler
    /// unlocks the canvas again.
    /// </summary>
    public void BladeGo()
    {
        BattleManager.Instance.FindEnemySpot();
        EventManager.Instance.PostNotification(EVENT_TYPE.ROUND_START,this);
        EventManager.Instance.PostNotification(EVENT_TYPE.CHARGE,this);

        // The canvas is locked only when exactly one scene is loaded.
        if (SceneManager.sceneCount == 1)
        {
            canvasBattle.GetComponent<CanvasGroup>().interactable = false;
        }

        StartCoroutine(ChargeLater());
    }

    /// <summary>
    /// Plays a short continuous haptic pulse through NiceVibrations.
    /// </summary>
    public void BtnsVibration()
    {
        MMVibrationManager.ContinuousHaptic(0.5f, 0.7f, 0.01f, HapticTypes.None);
    }

    //-------------事件处理-------------
    public List<Combos> updateEffectsPool = new List<Combos>();
    /// <summary>
    /// ROUND_END clears the used slots and refills the pools. VICTORY and DEFEAT unlock the canvas
    /// and reroll through RefreshBtn.
    /// </summary>
    public void OnEvent(EVENT_TYPE eventType, Component sender, UnityEngine.Object param = null)
    {
        switch (eventType)
        {
            case EVENT_TYPE.ROUND_END:
                // The moves have been played, so the slots are cleared with no refund.
                for (int i = 0; i < currentHits.Count; i++)
                {
                    currentHits[i] = 0;
                }

                //补充Sp
                CurrentSpsA = 0;
                CurrentSpsD = 0;
                CurrentSpsB = 0;

                if (spForce == 0)
                {
                    for (int i = 0; i < 6; i++)
                    {
                        int boom = UnityEngine.Random.Range(0, 3);
                        switch (boom)
                        {
                            case 0:
                                CurrentSpsA += 1;
                                break;
                            case 1:
                                CurrentSpsD += 1;
                                break;
                            case 2:
                                CurrentSpsB += 1;
                                break;
                            default:
                                break;
                        }
                    }
                }
                else
                {
                    // For example, with spForce 2 the pools become A0 D6 B0. One extra die may
                    // then add a point, and the floor check lifts any pool still at 0, giving at
                    // least A1 D6 B1.
                    switch (spForce)
                    {
                        case 1:
                            CurrentSpsA = 6;
                            break;
                        case 2:
                            CurrentSpsD = 6;
                            break;
                        case 3:
                            CurrentSpsB = 6;
                            break;
                        // For any value outside 1 to 3, an error is logged and all three pools
                        // stay at 0 until the floor check below.
                        default:
                            Debug.LogError("操你妈数值溢出了！");
                            break;
                    }
                }
                // The guard reads the field and the loop reads the property; both hold the same
                // value.
                if (randomTemp > 0)
                {
                    for (int i = 0; i < RandomTemp; i++)
                    {
                        switch (UnityEngine.Random.Range(0, 3))
                        {
                            case 0:
                                CurrentSpsA += 1;
                                break;
                            case 1:
                                CurrentSpsD += 1;
                                break;
                            case 2:
                                CurrentSpsB += 1;
                                break;
                            default:
                                break;
                        }
                    }
                }

                // Temporary modifiers are added after all dice and before the floor check, so a
                // negative modifier that empties a pool, or takes it below zero, is lifted back to
                // 1 below.
                CurrentSpsA += SpTempA;
                CurrentSpsD += SpTempD;
                CurrentSpsB += SpTempB;
                ResetAllSpTemp();
                spForce = 0;

                if (CurrentSpsA <= 0) { CurrentSpsA = 1; }
                if (CurrentSpsD <= 0) { CurrentSpsD = 1; }
                if (CurrentSpsB <= 0) { CurrentSpsB = 1; }
                // hitSpot is reset directly rather than through SkBack, so no points are refunded
                // and P_IDLE is not posted.
                hitSpot = 0;//点位归零

                // This unlocks the canvas that BladeGo locked.
                canvasBattle.GetComponent<CanvasGroup>().interactable = true;
                break;

            case EVENT_TYPE.VICTORY:
                canvasBattle.GetComponent<CanvasGroup>().interactable = true;
                RefreshBtn();
                break;

            case EVENT_TYPE.DEFEAT:
                canvasBattle.GetComponent<CanvasGroup>().interactable = true;
                RefreshBtn();
                break;
            default:
                break;
        }
    }


    /// <summary>
    /// The short delay separates the ROUND_START and CHARGE notifications from the timer's Charge
    /// call.
    /// </summary>
    IEnumerator ChargeLater()
    {
        yield return new WaitForSeconds(0.08f);
        FightingTimer.Instance.Charge();
        StopCoroutine(ChargeLater());
    }

    /// <summary>
    /// Sets all three pools to 6 directly, without comparing them to their caps.
    /// </summary>
    public void Button_forceUp()
    {
        CurrentSpsA = 6;
        CurrentSpsD = 6;
        CurrentSpsB = 6;
    }
}
