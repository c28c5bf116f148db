/*
 * Shows one buff, debuff or passive icon for a fighter and applies its effects each round and on
 * damage, using EventManager events. Start picks the icon from BattleManager's texture
 * dictionaries and subscribes to the events. On each ROUND_END it applies damage over time,
 * re-adds its temporary combo, and counts LastRounds down until the object destroys itself. Dodge
 * buffs and passives instead copy shared counters from BattleManager every frame. A destroyed
 * dodge buff subtracts its layers from pDodgeLayer.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Debuffer : MonoBehaviour,IListener
{
    public string debufferName;
    public DebuffType debuffType = DebuffType.NONE;
    public BuffType buffType = BuffType.TEMP_COMBO;
    public PassiveType passiveType = PassiveType.Damage_Decline;
    public bool isToPlayer;
    public bool isBuff;
    public bool isPassive;
    public bool onEveryRound;
    public bool isRealAttack;

    public int dbf_extraDamage;
    public int dbf_Damage;
    public int dbf_SpForceWhichHit;
    public int dbf_FullHitNumber;

    public Combos tempCombo;

    public Image buffIcon;
    public Text layerText;
    public Text roundText;

    public bool isConstance;

    private int layer;
    /// <summary>
    /// Setting Layer also rewrites layerText, so layerText must be assigned before the first set.
    /// </summary>
    public int Layer
    {
        get { return layer; }
        set
        {   
            layer = value;
            layerText.text = $"{layer}";
        }

    }
    private int lastRounds;
    /// <summary>
    /// For constant effects, roundText shows ∞ regardless of the stored count.
    /// </summary>
    public int LastRounds
    {
        get { return lastRounds; }
        set
        {
            lastRounds = value;
            if (isConstance)
            {
                roundText.text = "∞";
            }
            else
            {
                roundText.text = $"{lastRounds}";
            }
        }

    }


    // Start is called before the first frame update
    void Start()
    {
        if(isPassive){
            // Passives hide the parent object of the round counter.
            roundText.transform.parent.gameObject.SetActive(false);
            // Icon dictionaries are keyed by the enum value itself, so every type shown needs its
            // own entry.
            buffIcon.sprite = BattleManager.Instance.textureConfigure.passiveConfigure[passiveType];
        }else if(isBuff){
            buffIcon.sprite = BattleManager.Instance.textureConfigure.buffTypeConfigure[buffType];
        }else{
            buffIcon.sprite = BattleManager.Instance.textureConfigure.debuffTypeConfigure[debuffType];
        }
        EventManager.Instance.AddListener(EVENT_TYPE.ROUND_END, this);
        EventManager.Instance.AddListener(EVENT_TYPE.PLAYER_DAMAGED, this);
        EventManager.Instance.AddListener(EVENT_TYPE.ENEMY_DAMAGED, this);

        EventManager.Instance.AddListener(EVENT_TYPE.P_DODGE, this);
    }

    /// <summary>
    /// Subtracts this dodge buff's layers from the shared count. It then sums Layer over the dodge
    /// buffs under playerBuffersMother and sets pDodgeLayer to 0 if that sum is zero or less.
    /// </summary>
    void OnDestroy() {
        if(isBuff && buffType == BuffType.DODGE) {
            BattleManager.Instance.pDodgeLayer -= this.Layer;
        }

        int isHaveBuff = 0;
        foreach (Transform item in BattleManager.Instance.playerBuffersMother.transform)
        {
            if(item.GetComponent<Debuffer>() && item.GetComponent<Debuffer>().isBuff && item.GetComponent<Debuffer>().buffType == BuffType.DODGE)
            {
                isHaveBuff += item.GetComponent<Debuffer>().Layer;
            }
        }

        if(isHaveBuff <= 0){
            BattleManager.Instance.pDodgeLayer = 0;
        } 
    }

    // Update is called once per frame
    void Update()
    {
        // Passives and dodge buffs take their layer from BattleManager every frame instead of
        // keeping their own. A dodge buff whose shared count reaches 0 destroys itself.
        if(isPassive){
            this.Layer = BattleManager.Instance.pPassiveValueDic[this.passiveType];
        }
        else if(isBuff && buffType == BuffType.DODGE){
            this.Layer = BattleManager.Instance.pDodgeLayer;
            if(this.Layer == 0){
                Destroy(gameObject);
            }
        }
    }

    public void OnEvent(EVENT_TYPE eventType, Component sender, Object param = null)
    {
        switch (eventType)
        {
            case EVENT_TYPE.ROUND_END:
                // The temporary combo is added back to currentCombos at every round end for as
                // long as this effect exists.
                if (tempCombo != null)
                {
                    BattleManager.Instance.currentCombos.Add(tempCombo);
                }

                // Player-side damage over time ticks only while the current enemy still has hp.
                // With onEveryRound it ticks at every round end; otherwise it ticks once, when
                // LastRounds is 0.
                if (debuffType == DebuffType.DAMAGE && isToPlayer && BattleManager.Instance.currentEnemy.hp > 0)
                {
                    if (onEveryRound)
                    {
                        transform.DOShakeScale(.4f, .7f, 16, 90f, true);
                        EffectsAssembly.HpDecline(isToPlayer, dbf_Damage, isRealAttack, false);
 
                    }
                    else
                    {
                        if (LastRounds == 0)
                        {
                            transform.DOShakeScale(.4f, .7f, 16, 90f, true);
                            EffectsAssembly.HpDecline(isToPlayer, dbf_Damage, isRealAttack, false);
                        }
                    }
                }
                if (debuffType == DebuffType.DAMAGE && !isToPlayer)
                {
                    if (onEveryRound)
                    {
                        transform.DOShakeScale(.4f, .7f, 16, 90f, true);
                        EffectsAssembly.HpDecline(isToPlayer, dbf_Damage, false, false);
                    }
                    else
                    {
                        if (LastRounds == 0)
                        {
                            transform.DOShakeScale(.4f, .7f, 16, 90f, true);
                            EffectsAssembly.HpDecline(isToPlayer, dbf_Damage, false, false);
                        }
                    }
                }

                //20200326 常驻buff不-1
                if(isConstance)
                    break;

                // Countdown trace: LastRounds 2 drops to 1, then 0. On the third round end, an
                // effect without onEveryRound ticks at 0, drops to -1 and is destroyed.
                LastRounds--;
                if (LastRounds < 0)
                {
                    Destroy(gameObject);
                }

                break;
            case EVENT_TYPE.PLAYER_DAMAGED:
                // Extra damage reacts to each damage event on its own side. Unlike the round
                // ticks, it passes true as the last HpDecline argument.
                if (debuffType == DebuffType.EXTRA_DAMAGE_WHEN_DAMAGED && isToPlayer)
                {
                    transform.DOShakeScale(.4f, .7f, 16, 90f, true);
                    EffectsAssembly.HpDecline(isToPlayer, dbf_extraDamage, false, true);
                }
                break;
            case EVENT_TYPE.ENEMY_DAMAGED:
                if (debuffType == DebuffType.EXTRA_DAMAGE_WHEN_DAMAGED && !isToPlayer)
                {
                    transform.DOShakeScale(.4f, .7f, 16, 90f, true);
                    EffectsAssembly.HpDecline(isToPlayer, dbf_extraDamage, false, true);
                }
                break;
            case EVENT_TYPE.P_DODGE:
                // A dodge only shakes the icon. Update picks up any change to the layer count from
                // pDodgeLayer.
                if(isToPlayer && isBuff && buffType == BuffType.DODGE) {
                    transform.DOShakeScale(.4f, .7f, 16, 90f, true);
                }
                break;
        }
    }
}
