/*
 * Keeps one persistent instance that turns a combo's buff, debuff or passive effect into a label
 * object under the player's or the enemy's buff panel, and applies the effects that act at once.
 * Awake keeps the first instance across scene loads, and Start finds the two panels by name, so
 * DebufferBasic needs both to have run in a scene that holds those panels. DebufferBasic branches
 * on the combo's effectType and copies the combo's fields onto the new label's Debuffer. For some
 * types it also writes shared state on BattleManager and SpManager, or adds to or removes labels
 * that already exist.
 */
using UnityEngine;
using UnityEngine.UI;
using Fungus;
using UnityEngine.SceneManagement;
using FMODUnity;

public class BuffMother : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake and never cleared here; the property's setter ignores any assigned
    /// value.
    /// </summary>
    static BuffMother instance;
    public static BuffMother Instance
    { get { return instance; } set { } }
    public GameObject pBuffPrefab, eBuffPrefab;

    /// <summary>
    /// Parents for new labels, found by name in Start; GameObject.Find returns only active objects,
    /// so both panels must be active at that point.
    /// </summary>
    Transform pBuffMother, eBuffMother;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            // A later copy removes only this component, leaving its GameObject in place, so the
            // first instance stays the only one.
            DestroyImmediate(this);
            return;
        }
    }

    private void Start()
    {
        pBuffMother = GameObject.Find("Panel_P_Buffer").transform;
        eBuffMother = GameObject.Find("Panel_E_Buffer").transform;
    }

    /// <summary>
    /// 反异化基础版。一般用于产生debufferer
    /// </summary>
    /// <param name="isToPlayer"></param>
    /// <param name="combo"></param>
    public void DebufferBasic(bool isToPlayer, Combos combo)
    {
        if (combo.effectType == EffectType.BUFF)
        {
            // 查找自己这边若存在相同buff，层数++
            int haveTempComboBuff = 0;

            // Existing matching buffs on the panel the new label goes to (the player's for DODGE)
            // gain layers, but a new label is still created below; only DODGE removes the new one
            // when a match exists.
            foreach (Transform item in isToPlayer || combo.buffType == BuffType.DODGE ? BattleManager.Instance.playerBuffersMother.transform : BattleManager.Instance.enemyBuffersMother.transform)
            {
                // Children without a Debuffer are skipped. A match must be an existing buff, not a
                // debuff or passive, of the same buffType, and it gains effectRatio layers; for
                // example, effectRatio 2 on a label at Layer 3 gives 5.
                if (item.GetComponent<Debuffer>() && item.GetComponent<Debuffer>().isBuff && item.GetComponent<Debuffer>().buffType == combo.buffType)
                {
                    item.GetComponent<Debuffer>().Layer += combo.effectRatio;
                    haveTempComboBuff += 1;
                }
            }

            Debuffer thisDebufferer = new Debuffer();

            if (combo.buffType != BuffType.DODGE)
            {
                thisDebufferer = isToPlayer ? Instantiate(pBuffPrefab, pBuffMother, false).GetComponent<Debuffer>() : Instantiate(eBuffPrefab, eBuffMother, false).GetComponent<Debuffer>();
            }
            else // 闪避buff只在玩家身上存在，故多加个控制
            {
                thisDebufferer = Instantiate(pBuffPrefab, pBuffMother, false).GetComponent<Debuffer>();
            }

            // An empty buffName falls back to comboName for the label's name.
            thisDebufferer.debufferName = combo.buffName == "" ? combo.comboName : combo.buffName;
            thisDebufferer.isToPlayer = isToPlayer;
            thisDebufferer.onEveryRound = combo.onEveryRound;
            thisDebufferer.LastRounds = combo.lastRounds;
            thisDebufferer.buffType = combo.buffType;
            thisDebufferer.dbf_Damage = combo.dbf_Damage;
            thisDebufferer.isBuff = true;
            // New buff labels start at Layer 0 whatever effectRatio is; only the matching labels
            // found above gained layers.
            thisDebufferer.Layer = 0;

            switch (combo.buffType)
            {
                case BuffType.TEMP_COMBO:
                    if (!isToPlayer) // 我是敌人时，给敌人自身添加连招
                    {
                        // combo.temp_combo is added with combo.level to the first dictionary if
                        // the key is new there, to the second only if the first already holds it,
                        // and nowhere when both hold it.
                        if (!BattleManager.Instance.pTempCombosDic.ContainsKey(combo.temp_combo))
                        {
                            BattleManager.Instance.pTempCombosDic.Add(combo.temp_combo, combo.level);
                        }
                        else if (!BattleManager.Instance.pTempCombosDic2.ContainsKey(combo.temp_combo))
                        {
                            BattleManager.Instance.pTempCombosDic2.Add(combo.temp_combo, combo.level);
                        }
                    }
                    else // 我是玩家时，给敌人添加debuff
                    {
                        if (!BattleManager.Instance.eTempCombosDic.ContainsKey(combo.temp_combo))
                        {
                            BattleManager.Instance.eTempCombosDic.Add(combo.temp_combo, combo.level);

                        }
                        else if (!BattleManager.Instance.eTempCombosDic2.ContainsKey(combo.temp_combo))
                        {
                            BattleManager.Instance.eTempCombosDic2.Add(combo.temp_combo, combo.level);
                        }
                    }
                    break;

                // pDodgeLayer grows by effectRatio on every DODGE buff, including those whose new
                // label is destroyed below; for example, two applications with effectRatio 10
                // leave it 20 higher.
                case BuffType.DODGE: // 闪避buff一定给自己上
                                     // 闪避加算机制
                    BattleManager.Instance.pDodgeLayer += combo.effectRatio;
                    // The label is the player's even when isToPlayer was false.
                    thisDebufferer.isToPlayer = true;
                    if (haveTempComboBuff > 0) // 同类只叠1buff
                    {
                        // Every existing DODGE buff label on the player's panel gets its duration
                        // reset to lastRounds, and the new label is destroyed, so a repeat dodge
                        // refreshes a label instead of adding one.
                        foreach (Transform item in BattleManager.Instance.playerBuffersMother.transform)
                        {
                            if (item.GetComponent<Debuffer>().isBuff && item.GetComponent<Debuffer>().buffType == BuffType.DODGE)
                            {
                                item.GetComponent<Debuffer>().LastRounds = combo.lastRounds; // 刷新持续时间
                            }
                        }
                        Destroy(thisDebufferer.gameObject);
                    }
                    print(BattleManager.Instance.pDodgeLayer);
                    break;

                default:
                    break;
            }

        }
        else if (combo.effectType == EffectType.DEBUFF) // 如果确定是Debuff
        {
            // Debuff labels go to the panel chosen by isToPlayer alone, unlike DODGE buffs.
            Debuffer thisDebufferer = isToPlayer ? Instantiate(pBuffPrefab, pBuffMother, false).GetComponent<Debuffer>() : Instantiate(eBuffPrefab, eBuffMother, false).GetComponent<Debuffer>();
            // 以下与Buff同理
            thisDebufferer.debufferName = combo.buffName == "" ? combo.comboName : combo.buffName;
            thisDebufferer.isToPlayer = isToPlayer;
            thisDebufferer.onEveryRound = combo.onEveryRound;
            thisDebufferer.LastRounds = combo.lastRounds;

            thisDebufferer.debuffType = combo.debuffType;
            thisDebufferer.dbf_Damage = combo.dbf_Damage;
            thisDebufferer.isRealAttack = combo.isRealAttack;
            thisDebufferer.isBuff = false;
            thisDebufferer.Layer = 0;

            switch (combo.debuffType)
            {
                // 根据debuff类型不同有不同的处理
                case DebuffType.NONE:
                    break;
                case DebuffType.DAMAGE:
                    // The per-round damage and the starting Layer both come from
                    // GetMixedEffectRatio with lvl 0, which the combo's own level replaces when it
                    // is nonzero. The result is dbf_Damage + level * updateDBF_Damage; for
                    // example, 3 + 2 * 1 = 5.
                    thisDebufferer.dbf_Damage = combo.GetMixedEffectRatio(false, 0, false);
                    thisDebufferer.Layer = thisDebufferer.dbf_Damage;
                    break;
                case DebuffType.EXTRA_DAMAGE_WHEN_DAMAGED:
                    // Uses the same formula with dbf_extraDamage and updateDBF_ExtraDamage;
                    // isConstance is cleared for this type only.
                    thisDebufferer.dbf_extraDamage = combo.GetMixedEffectRatio(false, 0, false);
                    thisDebufferer.Layer = thisDebufferer.dbf_extraDamage;
                    thisDebufferer.isConstance = false;
                    break;
                case DebuffType.DOUBLE_DAMAGE:
                    break;
                case DebuffType.HIT_DISABLE:
                    break;
                case DebuffType.SP_FORCE: // 天道
                                          // 清空spmanager的雀魂
                    SpManager.Instance.spForce = combo.dbf_SpForceWhichHit;
                    // The whole effect is the spForce write on SpManager, so no label is kept.
                    Destroy(thisDebufferer.gameObject);
                    break;
                case DebuffType.FULL_HIT_DAMAGE: // “三国”
                                                 // 只允许“三国”存在一个
                    int HaveATongGuo = 0;
                    foreach (Transform thisBuffLabel in isToPlayer ? BattleManager.Instance.playerBuffersMother.transform : BattleManager.Instance.enemyBuffersMother.transform)
                    {
                        if (thisBuffLabel.GetComponent<Debuffer>().debuffType == DebuffType.FULL_HIT_DAMAGE)
                        {
                            // Each found label gains one layer, and its duration is reset to
                            // lastRounds.
                            HaveATongGuo++;
                            // 层数达到目标则引发效果
                            thisBuffLabel.GetComponent<Debuffer>().Layer += 1;
                            thisBuffLabel.GetComponent<Debuffer>().LastRounds = combo.lastRounds;
                            // Only an exact hit on dbf_FullHitTarget fires, for example the third
                            // stack with a target of 3. HpDecline then gets effectRatio + lvl *
                            // updateSolid, with lvl 0 when the player is the target and otherwise
                            // the value BattleManager.pCombosLvl holds for this combo; a nonzero
                            // combo level replaces either. The label is then destroyed.
                            if (thisBuffLabel.GetComponent<Debuffer>().Layer == combo.dbf_FullHitTarget)
                            {
                                //执行效果
                                EffectsAssembly.HpDecline(isToPlayer, combo.GetMixedEffectRatio(false, isToPlayer ? 0 : BattleManager.Instance.pCombosLvl[combo]), combo.isRealAttack);
                                Destroy(thisBuffLabel.gameObject);
                            }
                            // 同时如果发现多于1个，则删除多余的两个
                            if (HaveATongGuo > 1)
                            {
                                if (thisBuffLabel != null)
                                {
                                    Destroy(thisBuffLabel.gameObject);
                                }
                                // From the second match on, that match and the new label are both
                                // destroyed; with one match or none, the new label is kept.
                                Destroy(thisDebufferer.gameObject);
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        else if (combo.effectType == EffectType.PASSIVE)
        {
            // Passives are handled only for the player; a passive aimed at the enemy does nothing
            // here.
            if (isToPlayer)
            {
                bool haveSimilarPassive = false;
                // CNMT屏障直接检查所有buffer看有没有阻碍的
                foreach (Transform item in BattleManager.Instance.playerBuffersMother.transform)
                {
                    // Any existing Damage_Decline passive gains effectRatio layers, whatever
                    // combo.passiveType is. A new label, starting at effectRatio layers, is made
                    // only when none was found.
                    if (item.GetComponent<Debuffer>() && item.GetComponent<Debuffer>().isPassive && item.GetComponent<Debuffer>().passiveType == PassiveType.Damage_Decline)
                    {
                        item.GetComponent<Debuffer>().Layer += combo.effectRatio;
                        haveSimilarPassive = true;
                    }
                }
                if (!haveSimilarPassive)
                {
                    Debuffer thisDebufferer = Instantiate(pBuffPrefab, pBuffMother, false).GetComponent<Debuffer>();
                    thisDebufferer.passiveType = combo.passiveType;
                    thisDebufferer.debufferName = combo.comboName;
                    thisDebufferer.isConstance = true;
                    thisDebufferer.isToPlayer = true;
                    thisDebufferer.isPassive = true;
                    thisDebufferer.Layer = combo.effectRatio;
                }
            }
        }
    }
}
