/*
 * Plays a battle round hit by hit and keeps the player and enemy spine controllers in step with
 * it. SingleFight is a coroutine for the hit at currentSpot. It resolves the hit through
 * BattleManager, plays combo effects and advances currentSpot. It then either ends the round,
 * posting ROUND_END and CHARGE_BACK and calling BattleManager.RoundEnd, or waits a jittered
 * interval and sets up both sides' actions for the next spot. SetPersonAction turns an action code
 * into P_ and E_ notifications, and the enemyIsDefending flags tell each controller whether its
 * opponent guards this hit. The object persists across scenes until MAIN_MANU destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FightingTimer : MonoBehaviour, IListener
{
    static FightingTimer instance;
    public static FightingTimer Instance
    {
        get
        {
            return instance;
        }
        set { }
    }
    //0:蓄力    1:攻击   2格挡   3:破击


    public   int maxHitPerRound = 6;
    /// <summary>
    /// Base wait between hits, in seconds. Each hit adds a random offset between -timeRandomBottom
    /// and timeRandomUp.
    /// </summary>
    public float timePerHit = 0.4f;
    /// <summary>
    /// Pause after ROUND_END and the flag reset, before CHARGE_BACK is posted.
    /// </summary>
    public float stopTimeLastHit = 0.1f;
    private float timeTemp;
    public float timeRandomUp;
    public float timeRandomBottom;
    /// <summary>
    /// Extra delay added once to the next wait, then set back to 0 when the hit finishes.
    /// </summary>
    public float timePerHitTemp;
    /// <summary>
    /// Zeroed by Charge. SetPersonAction reads these counts to choose the attack notification.
    /// </summary>
    public int pAtCombo;
    public int eAtCombo;
    public int pBrCombo;
    public int eBrCombo;
    /// <summary>
    /// When true, the round ends after the current hit. DestroyMainGuide in GuideManager sets it
    /// back to false.
    /// </summary>
    public bool roundInterrupt;
    /// <summary>
    /// Index of the hit being played into currentHits and enemyHitInThisRound. SingleFight
    /// increments it after each hit.
    /// </summary>
    public int currentSpot;

    public UnityEngine.UI.Text deltaTimeText;

    public bool playerUpper = true;

    public SpineController p_SpineController;
    public SpineController e_SpineController;

    public bool hitStart;
    public bool hitOver;

    /// <summary>
    /// Set at round end, so the next action 0 skips one pair of charge posts and then clears the
    /// flag.
    /// </summary>
    bool isChargingBack;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            // On a duplicate, this removes only the component and leaves its GameObject in place.
            DestroyImmediate(this);
        }
    }

    public Object pSpineObject;
    public Object preUniqueEffectsPrefab;
    /// <summary>
    /// For the player side, spawns the prefab under the object named SpinePlayer(Clone) and moves
    /// it to that object's position. Passing false does nothing.
    /// </summary>
    public void PreUniqueEffect(bool isToPlayer)
    {
        if (isToPlayer)
        {
            (Instantiate(preUniqueEffectsPrefab, GameObject.Find("SpinePlayer(Clone)").transform, false) as GameObject).transform.position = GameObject.Find("SpinePlayer(Clone)").transform.position;
        }
        else
        {

        }
    }

    void Start()
    {
        // Only the player spine is created here, and a BattleField object must exist in the scene
        // when Start runs.
        GameObject pSCO= GameObject.Instantiate(pSpineObject,GameObject.Find("BattleField").transform,false) as GameObject;
        p_SpineController = pSCO.GetComponent<SpineController>();

    }

    void Update()
    {
       
    }

    /// <summary>
    /// Prepares a round's first hit. It zeroes all combo counters and sets each side's
    /// enemyIsDefending when the opponent's action at currentSpot is 2.
    /// </summary>
    public void Charge()
    {
        pAtCombo = 0;
        eAtCombo = 0;
        pBrCombo = 0;
        eBrCombo = 0;

        if (SpManager.Instance.currentHits[currentSpot] == 2)
        {
            e_SpineController.enemyIsDefending = true;
        }
        else
        {
            e_SpineController.enemyIsDefending = false;
        }
        if (BattleManager.Instance.enemyHitInThisRound[currentSpot] == 2)
        {
            p_SpineController.enemyIsDefending = true;
        }
        else
        {
            p_SpineController.enemyIsDefending = false;
        }
    }
    public IEnumerator SingleFight()
    {
        CoroutineEffectsAssemble.Instance.combo = null;
        p_SpineController.interrupted = false;
        e_SpineController.interrupted = false;
        // FightOn resolves the hit at currentSpot before the combo effect plays on the following
        // frame.
        FightOn();
        yield return null;
        CoroutineEffectsAssemble.Instance.PlayComboAttack();
        yield return null;
        // Equality with HitsPerRound after incrementing means the last hit just played. Example:
        // with 3 hits, spots 0, 1 and 2 play, and the third call ends the round.
        currentSpot++;
        if (currentSpot == SpManager.Instance.HitsPerRound
            || BattleManager.Instance.Hp <= 0
            || BattleManager.Instance.currentEnemy.hp <= 0
            || roundInterrupt
            )
        {
            // Waits only the extra timePerHitTemp. ROUND_END also lets a GuideManager that waits
            // for it move to its next step.
            yield return new WaitForSeconds(timePerHitTemp);
            EventManager.Instance.PostNotification(EVENT_TYPE.ROUND_END, this);
            SpineCtrlADB_Clear();
            yield return new WaitForSeconds(stopTimeLastHit);
            // Set before CHARGE_BACK so that the next action 0 skips its charge posts once.
            isChargingBack = true;
            EventManager.Instance.PostNotification(EVENT_TYPE.CHARGE_BACK, this);
            BattleManager.Instance.HitSpotNow(maxHitPerRound);
            
            yield return null;            
            BattleManager.Instance.RoundEnd();
            EventManager.Instance.PostNotification(EVENT_TYPE.FUCKTIPS, this);
            timePerHitTemp = 0;
        }
        else
        {
            // Example: timePerHit 0.4, timeRandomBottom 0.1 and timeRandomUp 0.2 give a wait
            // between 0.3 and 0.6 seconds, plus any timePerHitTemp.
            timeTemp = timePerHit + UnityEngine.Random.Range(-timeRandomBottom, timeRandomUp);
            yield return new WaitForSeconds(timeTemp + timePerHitTemp);
            // The previous hit's flags are cleared before the next spot's flags are set, so none
            // carry over.
            SpineCtrlADB_Clear();
            yield return null;              
            // currentSpot is below SpManager's HitsPerRound (3 to 6, the length of currentHits)
            // here, and enemyHitInThisRound always holds six entries.
            if (SpManager.Instance.currentHits[currentSpot] == 2)
            {
                e_SpineController.enemyIsDefending = true;
            }
            else
            {
                e_SpineController.enemyIsDefending = false;
            }
            if (BattleManager.Instance.enemyHitInThisRound[currentSpot] == 2)
            {
                p_SpineController.enemyIsDefending = true;
            }
            else
            {
                p_SpineController.enemyIsDefending = false;
            }
            // The player's action is posted first. An enemy code of 4 then counters the player's
            // move at the same spot.
            SetPersonAction(true, SpManager.Instance.currentHits[currentSpot]);
            SetPersonAction(false, BattleManager.Instance.enemyHitInThisRound[currentSpot]);

            timePerHitTemp = 0;
            timeTemp = 0;
        }
        StopCoroutine(SingleFight());
    }

    /// <summary>
    /// Clears both controllers' opponent flags and the player's own isDefending. The enemy
    /// controller's isDefending is left unchanged.
    /// </summary>
    public void SpineCtrlADB_Clear()
    {
        p_SpineController.enemyIsAttacking = false;
        p_SpineController.enemyIsDefending = false;
        p_SpineController.enemyIsBreaking = false;

        e_SpineController.enemyIsAttacking = false;
        e_SpineController.enemyIsDefending = false;
        e_SpineController.enemyIsBreaking = false;

        p_SpineController.isDefending = false;
    }
    /// <summary>
    /// Called by SingleFight while currentSpot still names the hit being played.
    /// </summary>
    public void FightOn()
    {
        BattleManager.Instance.HitSpotNow(currentSpot);
        BattleManager.Instance.FightInHit(currentSpot);
    }

    /// <summary>
    /// Code 0 posts charge, 1 posts an attack chosen by the side's combo count, 2 posts defense and
    /// marks the player as defending, 3 posts break and 4 makes the enemy counter the player. Any
    /// other code does nothing.
    /// </summary>
    public void SetPersonAction(bool isPlayer, int action)
    {

        switch (action)
        {
            case 0:
                if (!isChargingBack)
                {
                    // Both charge notifications post whichever side called, so if both sides
                    // charge on a spot, each is posted twice unless isChargingBack skips the first
                    // pair.
                    EventManager.Instance.PostNotification(EVENT_TYPE.P_CHARGE, this);
                    EventManager.Instance.PostNotification(EVENT_TYPE.E_CHARGE, this);
                }
                else
                {
                    isChargingBack = false;
                }
                break;
            case 1:
                if (isPlayer)
                {
                    // Combo counts 0, 1 and 2 choose the first, second and third attack. Any other
                    // count logs an error and falls back to the first attack.
                    switch (pAtCombo)
                    {
                        case 0:
                            EventManager.Instance.PostNotification(EVENT_TYPE.P_ATTACK1, this);
                            break;
                        case 1:
                            EventManager.Instance.PostNotification(EVENT_TYPE.P_ATTACK2, this);
                            break;
                        case 2:
                            EventManager.Instance.PostNotification(EVENT_TYPE.P_ATTACK3, this);
                            break;
                        default:
                            Debug.LogError("数字溢出！"); EventManager.Instance.PostNotification(EVENT_TYPE.P_ATTACK1, this);
                            break;
                    }
                }
                else
                {
                    switch (eAtCombo)
                    {
                        case 0:
                            EventManager.Instance.PostNotification(EVENT_TYPE.E_ATTACK1, this);
                            break;
                        case 1:
                            EventManager.Instance.PostNotification(EVENT_TYPE.E_ATTACK2, this);
                            break;
                        case 2:
                            EventManager.Instance.PostNotification(EVENT_TYPE.E_ATTACK3, this);
                            break;
                        default:
                            Debug.LogError("数字溢出！"); EventManager.Instance.PostNotification(EVENT_TYPE.E_ATTACK1, this);
                            break;
                    }
                }
                break;
            case 2:
                EventManager.Instance.PostNotification(isPlayer ? EVENT_TYPE.P_DEFENSE : EVENT_TYPE.E_DEFENSE, this);
                if (isPlayer) p_SpineController.isDefending = true;
                break;
            case 3:
                if (isPlayer)
                {
                    // Every combo count posts the same break notification; only counts outside 0
                    // to 2 also log an error.
                    switch (pBrCombo)
                    {
                        case 0:
                            EventManager.Instance.PostNotification(EVENT_TYPE.P_BREAK, this);
                            break;
                        case 1:
                            EventManager.Instance.PostNotification(EVENT_TYPE.P_BREAK, this);
                            break;
                        case 2:
                            EventManager.Instance.PostNotification(EVENT_TYPE.P_BREAK, this);
                            break;
                        default:
                            Debug.LogError("数字溢出！"); EventManager.Instance.PostNotification(EVENT_TYPE.P_BREAK, this);
                            break;
                    }
                }
                else
                {
                    switch (eBrCombo)
                    {
                        case 0:
                            EventManager.Instance.PostNotification(EVENT_TYPE.E_BREAK, this);
                            break;
                        case 1:
                            EventManager.Instance.PostNotification(EVENT_TYPE.E_BREAK, this);
                            break;
                        case 2:
                            EventManager.Instance.PostNotification(EVENT_TYPE.E_BREAK, this);
                            break;
                        default:
                            Debug.LogError("数字溢出！"); EventManager.Instance.PostNotification(EVENT_TYPE.E_BREAK, this);
                            break;
                    }
                }
                break;
            // Maps the player's move to its counter: attack 1 gets defense 2, defense 2 gets break
            // 3, break 3 gets attack 1. Example: the player breaks, so the enemy re-enters with
            // code 1 and posts an attack. Calls with isPlayer true do nothing.
            case 4://压招敌方动作
                if (!isPlayer)
                {
                    switch (SpManager.Instance.currentHits[currentSpot])
                    {
                        case 1:
                            SetPersonAction(false,2);
                            break;
                        case 2:
                            SetPersonAction(false, 3);
                            break;
                        case 3:
                            SetPersonAction(false, 1);
                            break;
                        default:
                            // A player code other than 1 to 3 at this spot logs an error, and the
                            // enemy posts nothing.
                            Debug.LogError("数字溢出！");
                            break;
                    }
                }
                break;

            default:
                break;

        }
    }
    /// <summary>
    /// 设置人物的前后位置
    /// </summary>
    /// <param name="playerUp">true:玩家在前</param>
    public void SetPersonUpper(bool playerUp)
    {
        // sortingOrder 1 draws over 0, but only while both renderers share a sorting layer.
        if (playerUp)
        {
            p_SpineController.transform.GetComponent<MeshRenderer>().sortingOrder = 1;
            e_SpineController.transform.GetComponent<MeshRenderer>().sortingOrder = 0;
        }
        else
        {
            p_SpineController.transform.GetComponent<MeshRenderer>().sortingOrder = 0;
            e_SpineController.transform.GetComponent<MeshRenderer>().sortingOrder = 1;
        }
    }

    public void OnEvent(EVENT_TYPE eventType, Component sender, Object param = null)
    {
        switch (eventType)
        {
            // After this destroys the object, the destroyed instance compares equal to null, so a
            // later FightingTimer's Awake can take the singleton.
            case EVENT_TYPE.MAIN_MANU:
                Destroy(gameObject);
                break;
            default:
                break;
        }
    }
}
