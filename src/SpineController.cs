/*
 * Drives one fighter's Spine skeleton, player or enemy depending on isPlayer, from global event
 * notifications and from events keyed into the animations' timelines. Start finds the position
 * markers, hooks the Spine state callbacks and subscribes this instance to both sides' event
 * types. OnEvent then switches animations, plays sounds and records in the enemyIs flags what the
 * other side is doing. HandleEvent reacts to timeline events: attack and break marks set the
 * opponent's interrupted flag through FightingTimer and run SingleFight, the charge mark moves the
 * unit forward, and the off mark returns it or requests its next action. HIT_OVER resets the
 * per-exchange flags.
 */
using Spine;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class SpineController : MonoBehaviour, IListener
{
    //调试用
    public UnityEngine.GameObject testText;

    /// <summary>
    /// The same component serves both sides. This flag picks which P_ or E_ events animate this
    /// unit, which markers it uses and which spark anchor it claims.
    /// </summary>
    public bool isPlayer;
    
    public bool isChoosing;

    /// <summary>
    /// Set by CHARGE and cleared by CHARGE_BACK. It gates timeline hits and breaks, the move to the
    /// middle marker, and whether Complete may force pre or idle.
    /// </summary>
    public bool isFighting;

    public SkeletonAnimation skeletonAnimation;

    public bool offDisabled;    

    /// <summary>
    /// These record the opponent's state. Attack and break are set when the other side's attack or
    /// break events reach this instance, and HIT_OVER clears all three.
    /// </summary>
    public bool enemyIsAttacking;
    public bool enemyIsDefending;
    public bool enemyIsBreaking;

    /// <summary>
    /// When true, this unit's attack and break timeline events do nothing. The opponent's
    /// HandleEvent sets it through FightingTimer, and HIT_OVER clears it.
    /// </summary>
    public bool interrupted;
    /// <summary>
    /// While true, attack timeline events are ignored; break events are not affected. Toggled by
    /// SPINE_BYPASS_ON and SPINE_BYPASS_OFF.
    /// </summary>
    public bool bypass;

    public bool isDefending;

    /// <summary>
    /// Markers found by name in SetUnitsPoint. start is the spawn and return point, and middle is
    /// where the charge moves the unit.
    /// </summary>
    public GameObject start;
    public GameObject middle;
    /// <summary>
    /// Names of timeline events; HandleEvent compares each incoming event's name against these four
    /// strings.
    /// </summary>
    [SpineEvent]
    public string attack_on;
    [SpineEvent]
    public string break_on;
    [SpineEvent]
    public string charge_on;
    [SpineEvent]
    public string off;

    public GameObject playerSpot;


    // Start is called before the first frame update
    void Start()
    {
        //击打火花光效应该放在一个初始就存在的位置，但传入预制体之前就得检测敌人有没有生成   
        if (isPlayer)
        {
            // The first child becomes BattleManager's spark anchor only if none is set yet, so the
            // first unit of each side to start claims it. A unit with no children leaves the
            // anchor unset.
            if (BattleManager.Instance.playerSpot == null && transform.childCount != 0)
            {
                BattleManager.Instance.playerSpot = transform.GetChild(0).gameObject;
            }
        }
        else
        {
            if (BattleManager.Instance.enemySpot == null && transform.childCount != 0)
            {
                BattleManager.Instance.enemySpot = transform.GetChild(0).gameObject;
            }
        }

        // Debug label found by name. The player's label parent is hidden, and every later write
        // checks testText for null because the label may not exist.
        testText = GameObject.Find(isPlayer ? "Text_pAnimName" : "Text_eAnimName");
        if (isPlayer && testText != null)
            testText.transform.parent.gameObject.SetActive(false);

        // This must be assigned before the subscriptions below, because they go through
        // skeletonAnimation.state.
        skeletonAnimation = GetComponent<SkeletonAnimation>();
        
        //设置出场位置
        SetUnitsPoint();

        //检测敌方第一击的连段
        if (!isPlayer)
        {
            // Enemy only: after a short delay it asks BattleManager to check the enemy's combo for
            // the first hit.
            StartCoroutine(DetectingEneymyComboInFirstHit());
        }

        #region 状态事件
        //开始动作        
        skeletonAnimation.state.Start += delegate (Spine.TrackEntry obj)
        {
            // Plays the scratch sound whenever a track entry starts while the current animation is
            // break1.
            if (skeletonAnimation.AnimationName == "break1")
                FMOD_Instance.Instance.ScratchFmod(false, 10);
        };
        //结束动作
        skeletonAnimation.state.End += delegate (Spine.TrackEntry obj)
        {
            //#监听是否要直接回防
            if(skeletonAnimation.AnimationName == "pre" && isPlayer && isFighting)
            {
                // When pre ends mid-fight with both sides defending, an exchange is resolved at
                // once through SingleFight instead of waiting for a timeline hit.
                if(enemyIsDefending  && isDefending)
                    StartCoroutine(FightingTimer.Instance.SingleFight());
            }

            // Footstep sound at the end of every animation except pre, idle and dead1.
            if (skeletonAnimation.AnimationName != "pre" && skeletonAnimation.AnimationName != "idle"
                && skeletonAnimation.AnimationName != "dead1")
                FMOD_Instance.Instance.StepFmod(false, 5);

        };
        //循环动作(等于完成一次动画)
        skeletonAnimation.state.Complete += delegate (Spine.TrackEntry obj)
        {
            //#默认待机
            if (skeletonAnimation.AnimationName != "dead1" && skeletonAnimation.AnimationName != "charge1" && !isFighting)
            {
                // Complete fires each time an animation finishes a pass. Outside a fight, and
                // unless the unit is dead or charging, it falls back to looping pre when
                // SpManager's first currentHits entry is nonzero and to idle when it is zero; that
                // array needs at least one entry.
                if (SpManager.Instance.currentHits[0] != 0)
                {
                    skeletonAnimation.loop = true;
                    skeletonAnimation.AnimationName = "pre";
                    if (testText != null)
                        testText.GetComponent<UnityEngine.UI.Text>().text = skeletonAnimation.AnimationName;
                }
                else
                {
                    skeletonAnimation.loop = true;
                    skeletonAnimation.AnimationName = "idle";
                    if (testText != null)
                        testText.GetComponent<UnityEngine.UI.Text>().text = skeletonAnimation.AnimationName;
                }
            }
        };
        //运行动作中，检测到事件（跟随时间轴）的执行的动作
        skeletonAnimation.state.Event += HandleEvent;
        #endregion

        #region 加载动作路径      
        //充能系
        EventManager.Instance.AddListener(EVENT_TYPE.CHARGE, this);
        // CHARGE and CHARGE_BACK are not filtered by side, so both units charge and return
        // together.
        EventManager.Instance.AddListener(EVENT_TYPE.CHARGE_BACK, this);
        //玩家动作加载
        EventManager.Instance.AddListener(EVENT_TYPE.P_ATTACK1, this);
        EventManager.Instance.AddListener(EVENT_TYPE.P_ATTACK2, this);
        EventManager.Instance.AddListener(EVENT_TYPE.P_ATTACK3, this);
        EventManager.Instance.AddListener(EVENT_TYPE.P_DEFENSE, this);
        EventManager.Instance.AddListener(EVENT_TYPE.P_BREAK, this);
        EventManager.Instance.AddListener(EVENT_TYPE.P_BLADE, this);
        EventManager.Instance.AddListener(EVENT_TYPE.P_HIT, this);
        EventManager.Instance.AddListener(EVENT_TYPE.P_CHARGE, this);
        EventManager.Instance.AddListener(EVENT_TYPE.P_IDLE, this);
        EventManager.Instance.AddListener(EVENT_TYPE.P_DEAD, this);
        EventManager.Instance.AddListener(EVENT_TYPE.P_READY, this);
        EventManager.Instance.AddListener(EVENT_TYPE.P_PRE, this);
        //敌方动作加载
        EventManager.Instance.AddListener(EVENT_TYPE.E_ATTACK1, this);
        EventManager.Instance.AddListener(EVENT_TYPE.E_ATTACK2, this);
        EventManager.Instance.AddListener(EVENT_TYPE.E_ATTACK3, this);
        EventManager.Instance.AddListener(EVENT_TYPE.E_DEFENSE, this);
        EventManager.Instance.AddListener(EVENT_TYPE.E_BREAK, this);
        EventManager.Instance.AddListener(EVENT_TYPE.E_BLADE, this);
        EventManager.Instance.AddListener(EVENT_TYPE.E_HIT, this);
        EventManager.Instance.AddListener(EVENT_TYPE.E_CHARGE, this);
        EventManager.Instance.AddListener(EVENT_TYPE.E_IDLE, this);
        EventManager.Instance.AddListener(EVENT_TYPE.E_DEAD, this);
        EventManager.Instance.AddListener(EVENT_TYPE.E_READY, this);
        EventManager.Instance.AddListener(EVENT_TYPE.E_PRE, this);
        //两方动作加载
        EventManager.Instance.AddListener(EVENT_TYPE.BLADE, this);
        EventManager.Instance.AddListener(EVENT_TYPE.BLOCK, this);
        EventManager.Instance.AddListener(EVENT_TYPE.BLOCKED, this);
        EventManager.Instance.AddListener(EVENT_TYPE.CRASH, this);
        EventManager.Instance.AddListener(EVENT_TYPE.CRASHED, this);
        EventManager.Instance.AddListener(EVENT_TYPE.DAMAGE, this);
        EventManager.Instance.AddListener(EVENT_TYPE.DAMAGED, this);
        EventManager.Instance.AddListener(EVENT_TYPE.LOCK, this);
        EventManager.Instance.AddListener(EVENT_TYPE.HIT_OVER, this);
        //额外添加
        EventManager.Instance.AddListener(EVENT_TYPE.P_TODEFENSE, this);
        EventManager.Instance.AddListener(EVENT_TYPE.E_TODEFENSE, this);
        EventManager.Instance.AddListener(EVENT_TYPE.SPINE_BYPASS_ON, this);
        EventManager.Instance.AddListener(EVENT_TYPE.SPINE_BYPASS_OFF, this);
        EventManager.Instance.AddListener(EVENT_TYPE.SCENE_LOADED, this);

        // Dodge has a player event only; the enemy never plays dodge1.
        EventManager.Instance.AddListener(EVENT_TYPE.P_DODGE, this);
        #endregion
    }


    void Update()
    {
    }

    //动画序列
    public void OnEvent(EVENT_TYPE eventType, Component sender, UnityEngine.Object param = null)
    {
        // Two switches run in turn. The first updates flags and movement, and the second picks the
        // animation; no event type appears in both.
        switch (eventType)
        {
            case EVENT_TYPE.HIT_OVER:
                enemyIsAttacking = false;
                enemyIsDefending = false;
                enemyIsBreaking = false;
                interrupted = false;
                break;

            case EVENT_TYPE.CHARGE:
                // The guard keeps an already playing charge1 from restarting. Setting isFighting
                // stops the Complete handler from forcing pre or idle during the charge.
                if (skeletonAnimation.AnimationName != "charge1")
                {
                    skeletonAnimation.loop = false;
                    isFighting = true;
                    skeletonAnimation.state.SetAnimation(0, "charge1", false);
                }
                break;
            case EVENT_TYPE.CHARGE_BACK:
                // Queues pre after the current entry instead of cutting it off, and tweens back to
                // the start marker over 0.6 seconds. Clearing isFighting lets Complete resume its
                // idle and pre fallback.
                skeletonAnimation.state.AddAnimation(0, "pre", false, 0.01f);
                transform.DOMove(start.transform.position, 0.6f).SetEase(Ease.OutQuad);
                isFighting = false;
                break;
            case EVENT_TYPE.P_INTERRUPTED:
                if (isPlayer)
                {
                    interrupted = true;
                }
                break;
            case EVENT_TYPE.E_INTERRUPTED:
                if (!isPlayer)
                {
                    interrupted = true;
                }
                break;            
            case EVENT_TYPE.SPINE_BYPASS_ON:
                bypass = true;
                break;            
            case EVENT_TYPE.SPINE_BYPASS_OFF:
                bypass = false;
                break;
            case EVENT_TYPE.SCENE_LOADED:
                // Markers are looked up by name, so a newly loaded scene needs a fresh lookup,
                // which also snaps the unit to its start.
                SetUnitsPoint();
                break;
            case EVENT_TYPE.P_TODEFENSE:
                break;
            case EVENT_TYPE.E_TODEFENSE:
                break;

            case EVENT_TYPE.RANDOM_EVENT_ON:
                break;  
            case EVENT_TYPE.RANDOM_EVENT_OFF:
                break;
        }
        switch (eventType)
        {
            #region 两者动作
            // BLADE plays on both units whatever their side.
            case EVENT_TYPE.BLADE:
                skeletonAnimation.state.SetAnimation(0, "blade1", false);
                break;
            #endregion
            case EVENT_TYPE.P_DODGE:
                if(isPlayer)
                    skeletonAnimation.state.SetAnimation(0, "dodge1", false);
                break;


                #region 玩家动作
            case EVENT_TYPE.P_ATTACK1:
                if (isPlayer)
                {
                    skeletonAnimation.state.SetAnimation(0, "attack1", false);
                    FMOD_Instance.Instance.BladeWaveFmod(false, 10);
                }
                else
                {
                    // On the enemy instance, a player attack only records that its opponent is
                    // attacking. HandleEvent does not read this flag.
                    enemyIsAttacking = true;
                }
                break;
            case EVENT_TYPE.P_ATTACK2:
                if (isPlayer)
                {
                    skeletonAnimation.state.SetAnimation(0, "attack2", false);
                    FMOD_Instance.Instance.BladeWaveFmod(false, 10);
                }
                else
                {
                    enemyIsAttacking = true;
                }
                break;
            case EVENT_TYPE.P_ATTACK3:
                if (isPlayer)
                {
                    skeletonAnimation.state.SetAnimation(0, "attack3", false);
                    FMOD_Instance.Instance.BladeWaveFmod(false, 10);
                }
                else
                {
                    enemyIsAttacking = true;
                }
                break;           
            case EVENT_TYPE.P_DEFENSE:
                if (isPlayer)
                {
                    // Uses the anchor claimed in Start for the player side.
                    BattleManager.Instance.Spark2(BattleManager.Instance.defenseSpark, BattleManager.Instance.playerSpot);
                    skeletonAnimation.state.SetAnimation(0, "defense1", false);                 
                }                
                break;            
            case EVENT_TYPE.P_BREAK:
                if (isPlayer)
                {
                    skeletonAnimation.state.SetAnimation(0, "break1", false);
                    FMOD_Instance.Instance.BladeWaveFmod(false, 10);
                    FMOD_Instance.Instance.ScratchFmod(false, 3);
                }
                else
                {
                    enemyIsBreaking = true;
                }
                break;                
            case EVENT_TYPE.P_BLADE:
                if (isPlayer)
                {
                    //直接播放而已
                    skeletonAnimation.loop = false;
                    // Loop is cleared first so that blade1 set through AnimationName plays once
                    // rather than repeating.
                    skeletonAnimation.AnimationName = "blade1";
                }
                break;            
            case EVENT_TYPE.P_HIT:
                if (isPlayer)
                {
                    skeletonAnimation.state.SetAnimation(0, "hit1", false);
                    FMOD_Instance.Instance.HitFmod(false, 5);
                    FMOD_Instance.Instance.DamFmod(false, 10);
                    // The hit also flashes the skeleton red for 0.1 seconds.
                    StartCoroutine(HitColorChange());
                }
                break;
            case EVENT_TYPE.P_CHARGE:
                if (isPlayer)
                {
                    // Unlike CHARGE, this plays charge1 without setting isFighting, so timeline
                    // hits stay inert and the charge does not move the unit.
                    skeletonAnimation.state.SetAnimation(0, "charge1", false);
                    FMOD_Instance.Instance.ClothFmod(false, 10);
                }
                break;
            case EVENT_TYPE.P_IDLE:
                if (isPlayer)
                {
                    skeletonAnimation.state.SetAnimation(0, "idle", true);
                }
                break;
            case EVENT_TYPE.P_DEAD:
                if (isPlayer)
                {
                    skeletonAnimation.state.SetAnimation(0, "dead1", false);
                    FMOD_Instance.Instance.DeadFmod(false, 7);
                }
                break;
            case EVENT_TYPE.P_READY:
                if (isPlayer)
                {
                    skeletonAnimation.state.SetAnimation(0, "ready", false);
                }
                break;
            case EVENT_TYPE.P_PRE:
                if (isPlayer)
                {
                    // pre is the looping ready stance used between actions.
                    skeletonAnimation.state.SetAnimation(0, "pre", true);
                }
                break;
            #endregion
            #region 敌方动作
            case EVENT_TYPE.E_ATTACK1:
                if (!isPlayer)
                {
                    skeletonAnimation.state.SetAnimation(0, "attack1", false);
                    FMOD_Instance.Instance.BladeWaveFmod(false, 10);
                }
                else
                {
                    enemyIsAttacking = true;
                }
                break;
            case EVENT_TYPE.E_ATTACK2:
                if (!isPlayer)
                {
                    skeletonAnimation.state.SetAnimation(0, "attack2", false);
                    FMOD_Instance.Instance.BladeWaveFmod(false, 10);
                }
                else
                {
                    enemyIsAttacking = true;
                }
                break;
            case EVENT_TYPE.E_ATTACK3:
                if (!isPlayer)
                {
                    skeletonAnimation.state.SetAnimation(0, "attack3", false);
                    FMOD_Instance.Instance.BladeWaveFmod(false, 10);
                }
                else
                {
                    enemyIsAttacking = true;
                }
                break;            
            case EVENT_TYPE.E_DEFENSE:
                if (!isPlayer)
                {
                    // Uses the enemy-side anchor claimed in Start.
                    BattleManager.Instance.Spark2(BattleManager.Instance.defenseSpark, BattleManager.Instance.enemySpot);
                    skeletonAnimation.state.SetAnimation(0, "defense1", false);
                }
                break;            
            case EVENT_TYPE.E_BREAK:
                if (!isPlayer)
                {
                    skeletonAnimation.state.SetAnimation(0, "break1", false);
                    FMOD_Instance.Instance.BladeWaveFmod(false, 10);
                    FMOD_Instance.Instance.ScratchFmod(false, 3);
                }
                else
                {
                    enemyIsBreaking = true;
                }
                break;
            case EVENT_TYPE.E_BLADE:
                if (!isPlayer)
                {
                    skeletonAnimation.loop = false;
                    skeletonAnimation.AnimationName = "blade1";
                }
                break;
            case EVENT_TYPE.E_HIT:
                if (!isPlayer)
                {
                    skeletonAnimation.state.SetAnimation(0, "hit1", false);
                    FMOD_Instance.Instance.HitFmod(false, 5);
                    FMOD_Instance.Instance.DamFmod(false, 10);
                    StartCoroutine(HitColorChange());
                }
                break;
            case EVENT_TYPE.E_CHARGE:
                if (!isPlayer)
                {
                    skeletonAnimation.state.SetAnimation(0, "charge1", false);
                    FMOD_Instance.Instance.ClothFmod(false, 10);
                }
                break;
            case EVENT_TYPE.E_IDLE:
                if (!isPlayer)
                {
                    skeletonAnimation.state.SetAnimation(0, "idle", true);
                }
                break;
            case EVENT_TYPE.E_DEAD:
                if (!isPlayer)
                {
                    skeletonAnimation.state.SetAnimation(0, "dead1", false);
                    FMOD_Instance.Instance.DeadFmod(false, 7);
                }
                break;
            case EVENT_TYPE.E_READY:
                if (!isPlayer)
                {
                    skeletonAnimation.state.SetAnimation(0, "ready", false);
                }
                break;
            case EVENT_TYPE.E_PRE:
                if (!isPlayer)
                {
                    skeletonAnimation.state.SetAnimation(0, "pre", true);
                }
                break;
                #endregion
        }


        // The debug label mirrors the current animation name after every event, including events
        // neither switch handles.
        if (testText != null)
            testText.GetComponent<UnityEngine.UI.Text>().text = skeletonAnimation.AnimationName;


    }

    /// <summary>
    /// Checks the event name against attack, break, charge and off in that order; only the first
    /// match runs.
    /// </summary>
    private void HandleEvent(TrackEntry trackIndex, Spine.Event e)
    {
        //攻击效果[产生攻击伤害事件]
        if (e.Data.Name == attack_on && isFighting && !bypass) // 如果帧event中有spineevent中指定的event则将对应参数赋值
        {
            // A hit resolves only if this unit was not interrupted. It then marks the opponent's
            // controller interrupted before SingleFight, so the opponent's own attack event in the
            // same exchange is ignored. For example, if the player's attack mark fires first, the
            // enemy's later attack mark does nothing until HIT_OVER.
            if (!interrupted)
            {
                if (isPlayer)
                {
                    FightingTimer.Instance.e_SpineController.interrupted = true;
                    StartCoroutine(FightingTimer.Instance.SingleFight());
                }
                else
                {
                    FightingTimer.Instance.p_SpineController.interrupted = true;
                    StartCoroutine(FightingTimer.Instance.SingleFight());
                }
            }
        }
        //拆招效果[产生防御效果事件]
        else if (e.Data.Name == break_on && isFighting)
        {
            // A break counts only if the opponent is defending or breaking, and bypass does not
            // block it.
            if (!interrupted && (enemyIsDefending || enemyIsBreaking))
            {
                if (isPlayer)
                {
                    FightingTimer.Instance.e_SpineController.interrupted = true;
                    StartCoroutine(FightingTimer.Instance.SingleFight());
                }
                else
                {
                    FightingTimer.Instance.p_SpineController.interrupted = true;
                    StartCoroutine(FightingTimer.Instance.SingleFight());
                }
            }
        }
        //移动到敌人效果[产生位移移动到敌人]
        else if (e.Data.Name == charge_on)
        {
            // The cloth sound plays on every charge mark, but the unit only moves forward during a
            // fight, taking 0.5 seconds to reach the middle marker.
            FMOD_Instance.Instance.ClothFmod(false, 10);

            if (isFighting)
                transform.DOMove(middle.transform.position, 0.5f).SetEase(Ease.OutQuart);

        }
        //移动回来效果[产生位移移动回来]
        else if (e.Data.Name == off)
        {
            FMOD_Instance.Instance.StepFmod(false, 10);

            // A dead unit stays in dead1 and ignores the return.
            if (skeletonAnimation.AnimationName != "dead1")
            {
                if (isFighting)
                {
                    if(skeletonAnimation.AnimationName == "charge1")
                    {
                        // When the off mark comes at the end of charge1, FightingTimer is handed
                        // this side's action for currentSpot: SpManager's currentHits for the
                        // player and BattleManager's enemyHitInThisRound for the enemy.
                        // currentSpot must be a valid index into both.
                        FightingTimer.Instance.SetPersonAction(isPlayer, isPlayer ? SpManager.Instance.currentHits[FightingTimer.Instance.currentSpot]
                            : BattleManager.Instance.enemyHitInThisRound[FightingTimer.Instance.currentSpot]);                    
                    }
                    else
                    {
                        // After any other fight animation the unit returns to a looping pre and
                        // waits for the next action.
                        skeletonAnimation.loop = true;
                        skeletonAnimation.state.SetAnimation(0, "pre", true);
                    }
                }
                else
                {
                    // Outside a fight the off mark settles the unit into a looping idle.
                    skeletonAnimation.loop = true;
                    skeletonAnimation.AnimationName = "idle";
                }
            }
        }

        if (testText != null)
            testText.GetComponent<UnityEngine.UI.Text>().text = skeletonAnimation.AnimationName;
    }




    IEnumerator HitColorChange()
    {
        // Red tint for 0.1 seconds of scaled time, then back to white.
        skeletonAnimation.skeleton.SetColor(Color.red);
        yield return new WaitForSeconds(0.1f);
        skeletonAnimation.skeleton.SetColor(Color.white);
        StopCoroutine(HitColorChange());
    }

    IEnumerator DetectingEneymyComboInFirstHit()
    {
        // Waits 0.1 seconds of scaled time before running the enemy combo check.
        yield return new WaitForSeconds(0.1f);
        BattleManager.Instance.KeepEnemyComboDetect();
        StopCoroutine(DetectingEneymyComboInFirstHit());
    }

    //设置人物的初始位置
    public void SetUnitsPoint()
    {
        // Both markers are cleared first so a missing marker ends up null instead of keeping one
        // from a previous scene. Position changes only when a start marker is found.
        start = null;
        middle = null;

        if (isPlayer)
        {
            start = GameObject.Find("P_Start");
            middle = GameObject.Find("P_Middle");
        }            
        else
        {
            start = GameObject.Find("E_Start");
            middle = GameObject.Find("E_Middle");
        }

        if (start != null)
        {
            transform.position = start.transform.position;
        }
    }
    




}
