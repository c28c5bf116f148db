/*
 * Runs a step-by-step tutorial over the battle UI, one guideList entry per step. Next applies the
 * entry at currentStep: it may force the player's sp values and the enemy's planned hits, then
 * places a guide mask over a target UI element and advances currentStep. Steps advance through
 * EventManager events. GUIDE_STEP_DONE moves on unless the step waits for a round end, in which
 * case ROUND_END does. Once the last entry is passed, the manager destroys itself. Its OnDestroy
 * posts GUIDE_OVER, so GuideListener and GuideDestroyer objects remove themselves, and for the
 * main guide it puts battle state back.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuideManager : MonoBehaviour, IListener
{
    /// <summary>
    /// Next reads the entry at currentStep and also writes its parent and forceSkill back at run
    /// time, so those changes stay on the entry.
    /// </summary>
    public List<OneGuideInfo> guideList = new List<OneGuideInfo>();

    public bool isMainGuide;//主线教程

    /// <summary>
    /// Next and GuideListener (which reads it through the sender) both instantiate this as the
    /// highlight over a target element.
    /// </summary>
    public Object guideMaskPrefab;
    /// <summary>
    /// Added under a step's parent only when that parent is the Canvas transform.
    /// </summary>
    public Object blackMask;
    /// <summary>
    /// Index of the next step to show. Next increments it after building the current step, so it
    /// points one past the step on screen.
    /// </summary>
    public int currentStep;
    /// <summary>
    /// Copied from the step just shown. While true, GUIDE_STEP_DONE is ignored and only ROUND_END
    /// moves on.
    /// </summary>
    public bool waitingForRoundEnd;
    // Start is called before the first frame update
    void Start()
    {
        // ROUND_END is needed so that steps marked waitingForRoundEnd can advance when a battle
        // round finishes.
        EventManager.Instance.AddListener(EVENT_TYPE.GUIDE_STEP_DONE, this);
        EventManager.Instance.AddListener(EVENT_TYPE.GUIDE_STEP_NEXT, this);
        EventManager.Instance.AddListener(EVENT_TYPE.GUIDE_OVER, this);
        EventManager.Instance.AddListener(EVENT_TYPE.ROUND_END, this);
        // The manager has already registered, so this post runs Next for step 0; the PassInt
        // tells each GuideListener which step this is.
        EventManager.Instance.PostNotification(EVENT_TYPE.GUIDE_STEP_NEXT, this, new PassInt(currentStep));
    }

    private void OnDestroy()
    {
        // Posting here lets GuideListener and GuideDestroyer objects remove themselves whatever
        // ended the guide, whether the last step or an outside GUIDE_OVER.
        EventManager.Instance.PostNotification(EVENT_TYPE.GUIDE_OVER, this);
        DestroyMainGuide();
    }

    private void OnDisable()  
    {
           
    }
    /// <summary>
    /// Only for the main guide, this undoes what steps forced. It calls ResetAllSpTemp, lifts the
    /// round interrupt, empties both hit orders, reloads the battle and refills Hp to the first
    /// slider's maximum.
    /// </summary>
    public void DestroyMainGuide()
    {
        if (isMainGuide)
        {
            SpManager.Instance.ResetAllSpTemp();
            FightingTimer.Instance.roundInterrupt = false;
            BattleManager.Instance.playerHitsOrder.Clear();
            BattleManager.Instance.enemyHitsOrder.Clear();
            BattleManager.Instance.KeepEnemyComboDetect();
            BattleManager.Instance.LoadBattle(true);
            BattleManager.Instance.Hp = (int)BattleManager.Instance.hpSliders[0].maxValue;
            // Borrows the enemy spine controller's playerSpot when BattleManager has no enemySpot.
            if (BattleManager.Instance.enemySpot == null && FightingTimer.Instance.e_SpineController.playerSpot != null)
            {
                BattleManager.Instance.enemySpot = FightingTimer.Instance.e_SpineController.playerSpot;
            }
        }
        else  
        {

        }
    }
    
    /// <summary>
    /// Callers must keep currentStep below guideList.Count. The GUIDE_STEP_DONE and ROUND_END paths
    /// check it.
    /// </summary>
    public void Next()
    {
        //设置pSp
        if (guideList[currentStep].battleSwitch)
        {
            // Slot 0 sets CurrentSpsA, slot 1 sets CurrentSpsD and slot 2 sets CurrentSpsB. A 0
            // leaves that value untouched, and slots past 2 are ignored by the default case.
            for (int i = 0; i < guideList[currentStep].pSp.Length; i++)
            {
                //如果不是出招位的特殊情况，手动配置
                if (guideList[currentStep].pSp[i] != 0 && guideList[currentStep].pSp[i] != 9)
                {
                    switch (i)
                    {
                        case 0:
                            SpManager.Instance.CurrentSpsA = guideList[currentStep].pSp[i];
                            break;
                        case 1:
                            SpManager.Instance.CurrentSpsD = guideList[currentStep].pSp[i];
                            break;
                        case 2:
                            SpManager.Instance.CurrentSpsB = guideList[currentStep].pSp[i];
                            break;
                        default:

                            break;
                    }
                }
                else if (guideList[currentStep].pSp[i] == 9)
                {
                    //是出招位特殊值
                    switch (PlayerPrefs.GetString("style"))
                    {
                        // A 9 in any slot sets all three sp values from the stored style. It also
                        // sets forceSkill: 1 for WarSaber, LongSaber and Common, 3 for
                        // SingleSaber. Example: SingleSaber gives A=0, D=0, B=6 and forceSkill 3,
                        // so the mask later lands on btn_Break_Spend. An unknown or empty style
                        // changes nothing.
                        case "WarSaber":
                            SpManager.Instance.CurrentSpsA = 6;
                            SpManager.Instance.CurrentSpsD = 0;
                            SpManager.Instance.CurrentSpsB = 0;
                            guideList[currentStep].forceSkill = 1;
                            break;
                        case "LongSaber":
                            SpManager.Instance.CurrentSpsA = 6;
                            SpManager.Instance.CurrentSpsD = 0;
                            SpManager.Instance.CurrentSpsB = 0;
                            guideList[currentStep].forceSkill = 1;
                            break;
                        case "SingleSaber":
                            SpManager.Instance.CurrentSpsA = 0;
                            SpManager.Instance.CurrentSpsD = 0;
                            SpManager.Instance.CurrentSpsB = 6;
                            guideList[currentStep].forceSkill = 3;
                            break;
                        case "Common":
                            SpManager.Instance.CurrentSpsA = 6;
                            SpManager.Instance.CurrentSpsD = 0;
                            SpManager.Instance.CurrentSpsB = 0;
                            guideList[currentStep].forceSkill = 1;
                            break;
                        default:

                            break;
                    }
                }
            }
        }

        //设置敌方hit
        if (guideList[currentStep].battleSwitch)
        {
            // Fills enemyHitInThisRound slot by slot and swaps the matching icon. A 0 keeps that
            // slot's existing hit and icon.
            for (int i = 0; i < guideList[currentStep].eHits.Length; i++)
            {
                //如果不是出招位的特殊情况，手动配置
                if (guideList[currentStep].eHits[i] != 0 && guideList[currentStep].eHits[i] != 9)
                {
                    BattleManager.Instance.enemyHitInThisRound[i] = guideList[currentStep].eHits[i];
                    BattleManager.Instance.eHitsImages[i].sprite = BattleManager.Instance.GetBasicSkillIcon (guideList[currentStep].eHits[i]);
                }
                //是出招位特殊值
                else if (guideList[currentStep].eHits[i] == 9)
                {
                    switch (PlayerPrefs.GetString("style"))
                    {
                        // A 9 picks the enemy hit from the stored style: 1 for WarSaber, 3 for
                        // LongSaber and Common, 2 for SingleSaber.
                        case "WarSaber":
                            BattleManager.Instance.enemyHitInThisRound[i] = 1;
                            BattleManager.Instance.eHitsImages[i].sprite = BattleManager.Instance.GetBasicSkillIcon(1);
                            break;
                        case "LongSaber":
                            BattleManager.Instance.enemyHitInThisRound[i] = 3;
                            BattleManager.Instance.eHitsImages[i].sprite = BattleManager.Instance.GetBasicSkillIcon(3);
                            break;
                        case "SingleSaber":
                            BattleManager.Instance.enemyHitInThisRound[i] = 2;
                            BattleManager.Instance.eHitsImages[i].sprite = BattleManager.Instance.GetBasicSkillIcon(2);
                            break;
                        case "Common":
                            BattleManager.Instance.enemyHitInThisRound[i] = 3;
                            BattleManager.Instance.eHitsImages[i].sprite = BattleManager.Instance.GetBasicSkillIcon(3);
                            break;
                        default:

                            break;
                    }
                }
                // Sits inside the loop, so it runs once per eHits slot, changed or not.
                BattleManager.Instance.KeepEnemyComboDetect();
            }
        }
        //设置mask赋予的object
        if (guideList[currentStep].tempParent && guideList[currentStep].forceSkill == 0)
        {
            // The named object must be active in the scene, since GameObject.Find matches only
            // active objects and a null result fails at .transform.
            guideList[currentStep].parent = GameObject.Find(guideList[currentStep].tempParentName).transform;
        }
        else if (guideList[currentStep].forceSkill == 1 && guideList[currentStep].battleSwitch)
        {
            // Reached for forceSkill 1 in a battle step, as set when pSp holds 9 and the style is
            // WarSaber, LongSaber or Common.
            guideList[currentStep].parent = GameObject.Find("btn_Attack_Spend").transform;
        }
        else if (guideList[currentStep].forceSkill == 2 && guideList[currentStep].battleSwitch)
        {
            guideList[currentStep].parent = GameObject.Find("btn_Defense_Spend").transform;
        }
        // forceSkill 0 keeps a parent set in the inspector; without one the mask goes on 破.
        else if (guideList[currentStep].forceSkill != 0 || guideList[currentStep].parent == null)
        {
            // forceSkill 3, set for SingleSaber, and forceSkill 1 or 2 in a non-battle step also
            // end up here.
            guideList[currentStep].parent = GameObject.Find("btn_Break_Spend").transform;
        }

        // Read before any mask is added, so the mask can copy the target's screen position and
        // size.
        RectTransform rect = guideList[currentStep].parent.GetComponent<RectTransform>();

        //给canvas添加黑色背景
        if (guideList[currentStep].parent == GameObject.Find("Canvas").transform)
        {
            // The backdrop is instantiated before the mask, so the mask becomes the later sibling
            // and draws above it.
            Instantiate(blackMask, guideList[currentStep].parent, false);
        }



        // The mask is created under the target and given the step's info type, position, picture
        // and click mode. Its text first passes through BladeConfigs.RefreshConfigString.
        GameObject mask = Instantiate(guideMaskPrefab, guideList[currentStep].parent, false) as GameObject;
        mask.GetComponent<GuideMask>().infoType = guideList[currentStep].infoType;
        mask.GetComponent<GuideMask>().infoSpot = guideList[currentStep].infoSpot;
        mask.GetComponent<GuideMask>().info = BladeConfigs.RefreshConfigString(guideList[currentStep].info);
        mask.GetComponent<GuideMask>().picture = guideList[currentStep].picture;
        mask.GetComponent<GuideMask>().isClickInside = guideList[currentStep].isClickInside;


        // Z is forced to 0, and width and height are set with the current anchors to match the
        // target's rect.
        mask.GetComponent<RectTransform>().position = new Vector3(rect.position.x, rect.position.y, 0);
        mask.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rect.rect.width);
        mask.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rect.rect.height);


        // Copied before currentStep++ so that the flag belongs to the step just shown.
        waitingForRoundEnd = guideList[currentStep].waitingForRoundEnd;
        currentStep++;
    }

    public void OnEvent(EVENT_TYPE eventType, Component sender, Object param = null)
    {
        switch (eventType)
        {
            // A done signal that arrives while waitingForRoundEnd is set is dropped, not queued.
            case EVENT_TYPE.GUIDE_STEP_DONE:
                if (!waitingForRoundEnd)
                {
                    if (currentStep < guideList.Count)
                    {
                        Next();
                    }
                    else  
                    {
                        // Destroying the manager runs OnDestroy, which posts GUIDE_OVER and calls
                        // DestroyMainGuide.
                        Destroy(gameObject);
                    }
                }
                break;
            case EVENT_TYPE.GUIDE_STEP_NEXT:
                Next();
                break;
            case EVENT_TYPE.GUIDE_OVER:
                // A GUIDE_OVER from any sender ends this guide as well.
                Destroy(gameObject);
                break;
            case EVENT_TYPE.ROUND_END:
                // A round end after the last step ends the guide, as a step-done click does.
                if (waitingForRoundEnd)
                {
                    // Cleared before Next, which sets it again from the new step.
                    waitingForRoundEnd = false;
                    if (currentStep < guideList.Count)
                        Next();
                    else
                        Destroy(gameObject);
                }
                break;
        }
    }
}


/// <summary>
/// Per-step settings edited in the inspector; Next also writes parent and forceSkill into it.
/// </summary>
[System.Serializable]
public class OneGuideInfo
{
    public Transform parent;
    public Sprite picture;
    public GuideInfoType infoType = GuideInfoType.text;
    public GuideInfoSpot infoSpot = GuideInfoSpot.centre;
    public bool isClickInside;
    /// <summary>
    /// Makes the step advance on ROUND_END instead of on GUIDE_STEP_DONE.
    /// </summary>
    public bool waitingForRoundEnd;

    public bool tempParent;
    /// <summary>
    /// Looked up with GameObject.Find only when tempParent is set and forceSkill is 0.
    /// </summary>
    public string tempParentName = "";

    public string info;

    /// <summary>
    /// When false, pSp and eHits are skipped, and forceSkill 1 or 2 no longer selects the attack or
    /// defense button.
    /// </summary>
    public bool battleSwitch;
    /// <summary>
    /// 0 lets tempParent or an inspector parent choose the target. In battle steps, 1 picks the
    /// attack button and 2 the defense button. Any other value picks the break button.
    /// </summary>
    public int forceSkill;
    /// <summary>
    /// Slots 0 to 2 set sp values A, D and B. A 0 leaves a value unchanged and a 9 fills all three
    /// from the stored style.
    /// </summary>
    public int[] pSp = new int[3];
    /// <summary>
    /// Read by index into enemyHitInThisRound and eHitsImages. A 0 keeps a slot and a 9 picks the
    /// hit by style.
    /// </summary>
    public int[] eHits = new int[6];
}
