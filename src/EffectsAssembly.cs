/*
 * Applies combat effects to the shared battle state held by BattleManager.Instance and
 * SpManager.Instance, and builds the text that describes each effect. BasicEffect routes an effect
 * type to helpers: HpDecline handles damage (passive reduction, shield absorption, hit and damaged
 * events, floating numbers), while other helpers change shields, temporary stats, Sp offsets
 * through SpUp, or the round-interrupt flag. In BasicEffect, isToPlayer true sends damage to the
 * player, while the acting side's own effects (shield, temporary stats, HpToShield, HpSelfDecline,
 * the shield spent by ShieldAttack) go to the enemy; false swaps both. EffectValue turns a combo's
 * ratio into a number from a stat block, GetOneEffectInfo formats effect descriptions, and
 * FightRoundHitEffetsBasic grants shields from shield-on-start combos. Log lines are prefixed with
 * BattleProgress.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class EffectsAssembly
{
    //========================================基础效果系统========================================
    public static void BasicEffect(bool isToPlayer, EffectType effectType, int value, Combos combo = null)
    {
        // isToPlayer true means the effect lands on the player, so damage hits the player while
        // self-side effects such as SHIELD, the *_TEMP stats, HP_TO_3_SHIELD and HP_SELF_DECLINE
        // change the enemy; the false branch mirrors this. Effect types with no case here, such as
        // PASSIVE or the shield-on-start types, do nothing.
        switch (isToPlayer)
        {

            case true:
                switch (effectType)
                {
                    // DAMAGE and SHIELD_ATTACK read combo.isRealAttack, so they need a combo even
                    // though the parameter defaults to null; value is applied as given, with no
                    // EffectValue scaling here.
                    case EffectType.DAMAGE:
                        HpDecline(isToPlayer, value, combo.isRealAttack);
                        break;

                    case EffectType.SHIELD:
                        BattleManager.Instance.EnemyShield += value;
                        break;

                    // The shared combo field on CoroutineEffectsAssemble is overwritten by every
                    // COMBO_NORMAL effect, so only the latest combo stays there.
                    case EffectType.COMBO_NORMAL:
                        CoroutineEffectsAssemble.Instance.combo = combo;
                        CoroutineEffectsAssemble.Instance.SetComboAttack(isToPlayer, combo);
                        break;
                    // BUFF and DEBUFF both go to the same DebufferBasic call with the same
                    // arguments.
                    case EffectType.BUFF:
                        BuffMother.Instance.DebufferBasic(isToPlayer, combo);
                        break;
                    case EffectType.DEBUFF:
                        BuffMother.Instance.DebufferBasic(isToPlayer, combo);
                        break;
                    // The Sp cases call SpUp with no side argument in both branches, so they
                    // change the same SpManager offsets whichever side is targeted.
                    case EffectType.RECOVER_SP:
                        SpUp(SpExtraType.ALL, value);
                        break;
                    // With isToPlayer true the enemy's E*Temp values rise; EffectValue(false, ...)
                    // adds these to the enemy's base stats.
                    case EffectType.STR_TEMP:
                        BattleManager.Instance.EStrTemp += value;
                        break;
                    case EffectType.EF_TEMP:
                        BattleManager.Instance.EEfTemp += value;
                        break;
                    case EffectType.DEX_TEMP:
                        BattleManager.Instance.EDexTemp += value;
                        break;
                    case EffectType.RECOVER_SP_A:
                        SpUp(SpExtraType.ATTACK, value);
                        break;
                    case EffectType.RECOVER_SP_D:
                        SpUp(SpExtraType.DEFENSE, value);
                        break;
                    case EffectType.RECOVER_SP_B:
                        SpUp(SpExtraType.BREAK, value);
                        break;
                    case EffectType.ROUND_INTERRUPTION:
                        RoundInterrupt();
                        break;
                    case EffectType.SHIELD_ATTACK:
                        ShieldAttack(isToPlayer, combo.isRealAttack);
                        break;
                    case EffectType.HP_TO_3_SHIELD:
                        HpToShield(isToPlayer, value);
                        break;
                    case EffectType.HP_SELF_DECLINE:
                        HpSelfDecline(isToPlayer, value);
                        break;
                    // REAL_ATTACK always passes true, so shields are skipped whatever
                    // combo.isRealAttack holds.
                    case EffectType.REAL_ATTACK:
                        HpDecline(isToPlayer, value, true);
                        break;
                }

                break;

            case false:
                switch (effectType)
                {
                    case EffectType.DAMAGE:
                        HpDecline(isToPlayer, value, combo.isRealAttack);
                        break;

                    case EffectType.SHIELD:
                        BattleManager.Instance.Shield += value;
                        break;

                    case EffectType.COMBO_NORMAL:
                        CoroutineEffectsAssemble.Instance.combo = combo;
                        CoroutineEffectsAssemble.Instance.SetComboAttack(isToPlayer, combo);
                        break;
                    case EffectType.BUFF:
                        BuffMother.Instance.DebufferBasic(isToPlayer, combo);
                        break;
                    case EffectType.DEBUFF:
                        BuffMother.Instance.DebufferBasic(isToPlayer, combo);
                        break;
                    case EffectType.RECOVER_SP:
                        SpUp(SpExtraType.ALL, value);
                        break;
                    case EffectType.STR_TEMP:
                        // Mirror of the enemy case: here the player's P*Temp values rise, which
                        // EffectValue(true, ...) adds.
                        BattleManager.Instance.PStrTemp += value;
                        break;
                    case EffectType.EF_TEMP:
                        BattleManager.Instance.PEfTemp += value;
                        break;
                    case EffectType.DEX_TEMP:
                        BattleManager.Instance.PDexTemp += value;
                        break;
                    case EffectType.RECOVER_SP_A:
                        SpUp(SpExtraType.ATTACK, value);
                        break;
                    case EffectType.RECOVER_SP_D:
                        SpUp(SpExtraType.DEFENSE, value);
                        break;
                    case EffectType.RECOVER_SP_B:
                        SpUp(SpExtraType.BREAK, value);
                        break;
                    case EffectType.ROUND_INTERRUPTION:
                        RoundInterrupt();
                        break;
                    case EffectType.SHIELD_ATTACK:
                        ShieldAttack(isToPlayer, combo.isRealAttack);
                        break;
                    case EffectType.HP_TO_3_SHIELD:
                        HpToShield(isToPlayer, value);
                        break;
                    case EffectType.HP_SELF_DECLINE:
                        HpSelfDecline(isToPlayer, value);
                        break;
                    case EffectType.REAL_ATTACK:
                        HpDecline(isToPlayer, value, true);
                        break;
                }
                break;
        }
    }

    // ========================================Hp 扣除========================================

    public static void HpDecline(bool isToPlayer, int value, bool isReal = false,
    bool isExtraDamage = false)
    {

        // The Damage_Decline passive is read from the player's dictionary for either side, but
        // only the player branch below subtracts it, and passiveText appears only in the player's
        // log lines.
        int passive = 0;
        string passiveText = "";
        if (BattleManager.Instance.pPassiveValueDic.ContainsKey(PassiveType.Damage_Decline))
        {
            passive = BattleManager.Instance.pPassiveValueDic[PassiveType.Damage_Decline];
            passiveText = String.Format("，减伤：<color=#00FFFF>{0}</color>点", passive);
        }
        else
        {
            passiveText = "";
        }



        // A zero value skips everything: no events, no state change and no floating text.
        if (value != 0)
        {
            if (isToPlayer)
            {
                // P_HIT is posted before the passive reduction, so it fires even when the passive
                // later absorbs all the damage.
                EventManager.Instance.PostNotification(EVENT_TYPE.P_HIT,
                 BattleManager.Instance);

                //被减伤了溢出了
                if (passive >= value)
                {
                    passiveText = "，但被<color=#00FFFF>减伤</color>效果完全抵挡";
                    Debug.Log(string.Format("{0}<color=#00FF7F>玩家</color>受到<color=#DC143C>{1}</color>伤害{2}",
                    BattleProgress(), value - passive, passiveText));
                    // Full absorption sets value to 0, so the steps below still run with zero:
                    // nothing is removed, PLAYER_DAMAGED is still posted unless isExtraDamage, and
                    // 0 is sent to the floating text.
                    value = 0;
                }
                else
                {
                    Debug.Log(string.Format("{0}<color=#00FF7F>玩家</color>受到<color=#DC143C>{1}</color>伤害{2}",
                    BattleProgress(), value - passive, passiveText));

                    // Example: value 7 with passive 2 leaves 5 to apply.
                    value -= passive;
                }

                // True damage goes straight to Hp and leaves Shield untouched.
                if (isReal == true)
                {
                    BattleManager.Instance.Hp -= value;
                }
                else
                {

                    // Shield absorbs first and only the excess reaches Hp: with Shield 3 and value
                    // 5, Hp drops by 2 and Shield becomes 0; with Shield 6, Shield becomes 1 and
                    // Hp is unchanged.
                    if (BattleManager.Instance.Shield >= value)
                    {
                        BattleManager.Instance.Shield -= value;
                    }
                    else
                    {
                        BattleManager.Instance.Hp -= (value - BattleManager.Instance.Shield);
                        BattleManager.Instance.Shield = 0;
                    }


                }
                // isExtraDamage suppresses only the damaged event; the hit event above has already
                // been posted.
                if (!isExtraDamage)
                {
                    EventManager.Instance.PostNotification(EVENT_TYPE.PLAYER_DAMAGED,
                    BattleManager.Instance);
                }

            }
            else
            {
                // The enemy side has no passive reduction and logs the raw value.
                EventManager.Instance.PostNotification(EVENT_TYPE.E_HIT,
                 BattleManager.Instance);

                Debug.Log(string.Format("{0}<color=#DC143C>敌人</color>受到<color=#DC143C>{1}</color>伤害",
                BattleProgress(), value));

                if (isReal == true)
                {
                    BattleManager.Instance.currentEnemy.hp -= value;
                }
                else
                {

                    // Same absorption rule as the player side, applied to EnemyShield and
                    // currentEnemy.hp.
                    if (BattleManager.Instance.EnemyShield >= value)
                    {
                        BattleManager.Instance.EnemyShield -= value;
                    }
                    else
                    {
                        BattleManager.Instance.currentEnemy.hp -=
                        (value - BattleManager.Instance.EnemyShield);
                        BattleManager.Instance.EnemyShield = 0;
                    }


                }

                if (!isExtraDamage)
                {
                    EventManager.Instance.PostNotification(EVENT_TYPE.ENEMY_DAMAGED,
                    BattleManager.Instance);

                }

            }


            // The floating number is value after the passive reduction, including 0 after full
            // absorption, not just the part that got past the shield.
            BattleFloatTextV10.Instance.AddDam(isToPlayer, value);
            
        }




    }

    // ========================================获得护盾========================================
    public static void AddShield(bool isToPlayer, int value)
    {
        // Unlike BasicEffect, true here grows the player's own shield; FightRoundHitEffetsBasic
        // passes its side flag straight through to this.
        switch (isToPlayer)
        {
            case true:
                BattleManager.Instance.Shield += value;
                break;

            case false:
                BattleManager.Instance.EnemyShield += value;
                break;
        }
    }

    // ========================================被破解========================================
    //未破解状态下的基础破解
    public static void CrashBasic(bool isToPlayer)
    {
        // With the advance system on, the crashed side takes AdvanceValue as ordinary damage
        // through HpDecline, so shields and the player's passive reduction apply and events are
        // posted.
        if (BattleManager.Instance.AdvanceSysOn)
        {
            HpDecline(isToPlayer, BattleManager.Instance.AdvanceValue);
        }

        switch (isToPlayer)
        {
            case true:
                Debug.Log(string.Format("{0}<color=#00FF7F>玩家</color>被<color=#FFD700>破解</color>",
                 BattleProgress()));
                break;

            case false:
                Debug.Log(string.Format("{0}<color=#DC143C>敌人</color>被<color=#FFD700>破解</color>",
                 BattleProgress()));
                break;

        }

    }

    // ========================================格挡效果========================================

    public static void DefenseBasic(bool isToPlayer)
    {

        // Only logs the block, with the same green colour tag for both sides; no battle state
        // changes.
        Debug.Log(BattleProgress() + "<color=#00FF7F>" + (isToPlayer ? "玩家" : "敌人") +
        "</color>被<color=#FFD700>格挡</color>");
    }

    // ========================================回合中断========================================

    public static void RoundInterrupt()
    {
        // Only raises a flag on FightingTimer; nothing here stops the round directly.
        FightingTimer.Instance.roundInterrupt = true;
    }

    // ========================================Sp恢复========================================

    // ========================================Sp恢复-带有type和所在键位选择========================================

    public static void SpRecover(bool isToPlayer, int whichSk)
    {
        // Both branches are identical, so the side flag has no effect; whichSk 1, 2 or 3 adds one
        // Sp of that kind, and any other value is still logged but adds nothing.
        switch (isToPlayer)
        {
            case true:
                Debug.Log(string.Format("{0}<color=#00FF7F>玩家</color>恢复1点{1}<color=#0080FF>Sp</color>",
                BattleProgress(), SpManager.Instance.HitTransform(whichSk)));

                switch (whichSk)
                {
                    case 1:
                        SpManager.Instance.SpIncrease(whichSk);
                        break;

                    case 2:
                        SpManager.Instance.SpIncrease(whichSk);
                        break;

                    case 3:
                        SpManager.Instance.SpIncrease(whichSk);
                        break;
                }

                break;

            case false:

                Debug.Log(string.Format("{0}<color=#00FF7F>玩家</color>恢复1点{1}<color=#0080FF>Sp</color>",
                BattleProgress(), SpManager.Instance.HitTransform(whichSk)));

                switch (whichSk)
                {
                    case 1:
                        SpManager.Instance.SpIncrease(whichSk);
                        break;

                    case 2:
                        SpManager.Instance.SpIncrease(whichSk);
                        break;

                    case 3:
                        SpManager.Instance.SpIncrease(whichSk);
                        break;
                }


                break;
        }
    }

    // ========================================Sp恢复-带有type========================================
    public static void SpRecover(bool isToPlayer)
    {
        // Adds one to each Sp kind still below its limit and skips kinds already at it; both
        // branches do the same. Example: with A full and D and B below their limits, only kinds 2
        // and 3 rise, though the log still reports one point.
        switch (isToPlayer)
        {
            case true:
                Debug.Log(string.Format("{0}<color=#00FF7F>玩家</color>恢复1点<color=#0080FF>Sp</color>",
                BattleProgress()));

                if (SpManager.Instance.SpLimitsA > SpManager.Instance.CurrentSpsA)
                {
                    SpManager.Instance.SpIncrease(1);
                }
                if (SpManager.Instance.SpLimitsD > SpManager.Instance.CurrentSpsD)
                {
                    SpManager.Instance.SpIncrease(2);
                }
                if (SpManager.Instance.SpLimitsB > SpManager.Instance.CurrentSpsB)
                {
                    SpManager.Instance.SpIncrease(3);
                }
                break;

            case false:
                Debug.Log(string.Format("{0}<color=#00FF7F>玩家</color>恢复1点<color=#0080FF>Sp</color>",
                BattleProgress()));

                if (SpManager.Instance.SpLimitsA > SpManager.Instance.CurrentSpsA)
                {
                    SpManager.Instance.SpIncrease(1);
                }
                if (SpManager.Instance.SpLimitsD > SpManager.Instance.CurrentSpsD)
                {
                    SpManager.Instance.SpIncrease(2);
                }
                if (SpManager.Instance.SpLimitsB > SpManager.Instance.CurrentSpsB)
                {
                    SpManager.Instance.SpIncrease(3);
                }
                break;
        }
    }

    public static void SpRecover(int whichSk, int value)
    {
        // Unlike the other overloads this passes an amount to SpIncrease; a whichSk outside 1 to 3
        // is logged but ignored.
        Debug.Log(string.Format("{0}<color=#00FF7F>玩家</color>恢复{1}点{2}<color=#0080FF>Sp</color>",
        BattleProgress(), value, SpManager.Instance.HitTransform(whichSk)));

        switch (whichSk)//法力填充，1攻2守3破
        {
            case 1:
                SpManager.Instance.SpIncrease(whichSk, value);
                break;

            case 2:
                SpManager.Instance.SpIncrease(whichSk, value);
                break;

            case 3:
                SpManager.Instance.SpIncrease(whichSk, value);
                break;
        }
    }

    // ========================================Sp偏移========================================
    public static void SpUp(SpExtraType spExtraType, int value = 1)
    {
        // Changes only SpManager's temporary offsets, not current Sp; ALL adds to RandomTemp
        // rather than to each of the three kinds.
        switch (spExtraType)
        {
            case SpExtraType.ATTACK:
                SpManager.Instance.SpTempA += value;
                break;

            case SpExtraType.DEFENSE:
                SpManager.Instance.SpTempD += value;
                break;

            case SpExtraType.BREAK:
                SpManager.Instance.SpTempB += value;
                break;

            case SpExtraType.ALL:
                SpManager.Instance.RandomTemp += value;
                break;
        }
    }

    // ========================================护盾攻击========================================
    public static void ShieldAttack(bool isToPlayer, bool isRealAttack = false)
    {
        // The attacker's own shield becomes the damage: with isToPlayer true the enemy's shield
        // hits the player, then the enemy's shield is emptied. Example: EnemyShield 8 against a
        // player Shield of 3, not real and with no passive, costs the player 3 shield and 5 Hp.
        // The shield must be read before it is zeroed.
        if (isToPlayer)
        {
            HpDecline(isToPlayer, BattleManager.Instance.EnemyShield, isRealAttack);
            BattleManager.Instance.EnemyShield = 0;
            return;
        }
        HpDecline(isToPlayer, BattleManager.Instance.Shield, isRealAttack);
        BattleManager.Instance.Shield = 0;
    }

    // ========================================生命转三倍护盾========================================
    public static void HpToShield(bool isToPlayer, int value, int ratio = 3)
    {
        // isToPlayer false grows the player's shield and true the enemy's, by value times ratio:
        // value 4 with the default ratio 3 gives 12. No Hp is taken here.
        if (!isToPlayer)
        {
            BattleManager.Instance.Shield += value * ratio;
            return;
        }
        BattleManager.Instance.EnemyShield += value * ratio;
    }

    // ========================================自身Hp减免========================================
    public static void HpSelfDecline(bool isToPlayer, int value)
    {
        // Subtracts straight from the acting side's Hp (the player when isToPlayer is false),
        // bypassing shields, the passive reduction, events and floating text.
        if (!isToPlayer)
        {

            BattleManager.Instance.Hp -= value;
            return;
        }

        BattleManager.Instance.currentEnemy.hp -= value;
    }

    public static string BattleProgress()
    {
        // Prefix for log lines, joined from two BattleManager strings.
        return BattleManager.Instance.situationTemp + BattleManager.Instance.programTemp;
    }

    //========================================通过类型和比值快速获得数值========================================

    //不直接乘上比值的原因是因为需要拿去计算伤害显示
    //和伤害公式本身不一样，数值和伤害相同者，可以直接调用，否则额外调用名称，注意进行分流
    public static int EffectValue(Combos combo, EnemysSO body = null)
    {
        // STR, EF and DEX multiply the body's stat by effectRatio, so body must be set for them:
        // str 5 with ratio 2 gives 10. SOLID returns the ratio itself and needs no body. HITS,
        // ROUND and any other type log an error and return 0.
        switch (combo.ratioType)
        {
            case RatioType.STR:
                return body.str * combo.effectRatio;
            case RatioType.EF:
                return body.ef * combo.effectRatio;

            case RatioType.DEX:
                return body.dex * combo.effectRatio;

            case RatioType.SOLID:
                return combo.effectRatio;

            case RatioType.HITS:
                Debug.LogError("Ratio Type Error!");
                return 0;

            case RatioType.ROUND:
                Debug.LogError("Ratio Type Error!");
                return 0;
            
            default:
                Debug.LogError("Ratio Type Error!");
                return 0;
        }

    }

    //带有bool的为效果对效果，数值只算一方的，另一方可无视

    public static int EffectValue(bool isPlayer, Combos combo, EnemysSO body = null)
    {
        // Adds the side's temporary stat before multiplying: isPlayer true uses the P*Temp values,
        // false the E*Temp values. Example: str 5, PStrTemp 2 and ratio 3 give 21. SOLID and the
        // error cases behave as in the overload above.
        switch (combo.ratioType)
        {
            case RatioType.STR:
                if (isPlayer)
                {
                    return (body.str + BattleManager.Instance.PStrTemp) * combo.effectRatio;
                }
                else
                {
                    return (body.str + BattleManager.Instance.EStrTemp) * combo.effectRatio;
                }

            case RatioType.EF:
                if (isPlayer)
                {
                    return (body.ef + BattleManager.Instance.PEfTemp) * combo.effectRatio;

                }
                else
                {
                    return (body.ef + BattleManager.Instance.EEfTemp) * combo.effectRatio;

                }


            case RatioType.DEX:
                if (isPlayer)
                {
                    return (body.dex + BattleManager.Instance.PDexTemp) * combo.effectRatio;
                }
                else
                {
                    return (body.dex + BattleManager.Instance.EDexTemp) * combo.effectRatio;
                }



            case RatioType.SOLID:
                return combo.effectRatio;

            case RatioType.HITS:
                Debug.LogError("Ratio Type Error!");
                return 0;

            case RatioType.ROUND:
                Debug.LogError("Ratio Type Error!");
                return 0;
                
            default:
                Debug.LogError("Ratio Type Error!");
                return 0;
        }

    }

    //文本内附加数值范本
    public static string GetOneEffectInfo(Combos combo, int lvl = 0, bool forUpdate = false)
    {
        string opBefore;
        string opAfter;
        // Any level above 0 wraps the number in a green colour tag; level 0 or below leaves it
        // plain.
        if (lvl > 0)
        {
            opBefore = "<color=#26E786>";
            opAfter = "</color>";
        }
        else
        {
            opBefore = "";
            opAfter = "";
        }

        string realText = "";
        // realText stays empty unless the combo is a real attack, and only the damage-style cases
        // append it.
        if (combo.isRealAttack)
        {
            realText = "<color=#41C0FF>真实</color>";
        }

        // Most cases return text only for one ratioType, usually STR; any other combination breaks
        // out and reaches the error at the end.
        switch (combo.effectType)
        {

            case EffectType.DAMAGE:
                switch (combo.ratioType)
                {
                    case RatioType.STR:
                        return string.Format("造成{0}{1}{2}{3}伤害", opBefore, combo.GetMixedEffectRatio(false, lvl, forUpdate), opAfter, realText);
                }
                break;

            case EffectType.SHIELD:
                switch (combo.ratioType)
                {
                    case RatioType.STR:
                        return string.Format("获得{0}{1}{2}护盾", opBefore, combo.GetMixedEffectRatio(false, lvl, forUpdate), opAfter);
                }
                break;

            case EffectType.COMBO_NORMAL:
                switch (combo.ratioType)
                {
                    // These numbers come from BattleManager.GetEffectValueUnderIcon rather than
                    // GetMixedEffectRatio; cN_ComboTimes of 1 gets single-hit wording, any other
                    // count is shown with that count and a per-hit value.
                    case RatioType.SOLID:
                        return "造成" + opBefore + BattleManager.Instance.GetEffectValueUnderIcon(combo, lvl) + opAfter + realText + "伤害";

                    case RatioType.STR:
                        if (combo.cN_ComboTimes == 1)
                        {
                            return "附加一击，造成" + opBefore + BattleManager.Instance.GetEffectValueUnderIcon(combo, lvl) + opAfter + realText + "伤害";
                        }
                        else
                        {
                            return string.Format("附加{0}次多段攻击，每击造成{1}{2}{3}{4}伤害",
                             combo.cN_ComboTimes, opBefore, BattleManager.Instance.GetEffectValueUnderIcon(combo, lvl), opAfter, realText);

                        }

                }
                break;

            case EffectType.BUFF:
                switch (combo.buffType)
                {
                    case BuffType.TEMP_COMBO:
                        return "下回临时获得技能【" + combo.temp_combo.comboName + "】";

                    case BuffType.DODGE:
                        return string.Format("【猫闪】闪避敌接下来{0}{1}{2}次技能，持续{3}回合", opBefore,
                         combo.GetMixedEffectRatio(false, lvl, forUpdate), opAfter, combo.lastRounds);
                }
                break;

            case EffectType.DEBUFF:
                switch (combo.debuffType)
                {

                    // Debuff durations show lastRounds + 1, so lastRounds 2 reads as 3 rounds,
                    // while the dodge buff above shows lastRounds unchanged.
                    case DebuffType.DAMAGE:
                        return string.Format("每回造成{0}{1}{2}伤害，持续{3}回", opBefore,
                         combo.GetMixedEffectRatio(false, lvl, forUpdate), opAfter, combo.lastRounds + 1);

                    case DebuffType.EXTRA_DAMAGE_WHEN_DAMAGED:
                        return string.Format("使敌受伤时额外遭{0}{1}{2}{3}伤害，持续{4}回", opBefore,
                         combo.GetMixedEffectRatio(false, lvl, forUpdate), opAfter, realText, combo.lastRounds + 1);

                    // Names the Sp kind from dbf_SpForceWhichHit through HitTransform; the count
                    // in the text is fixed.
                    case DebuffType.SP_FORCE:
                        return "下回攻守破不再随机得，而是得6个" + SpManager.Instance.HitTransform(combo.dbf_SpForceWhichHit);

                    case DebuffType.FULL_HIT_DAMAGE:
                        return string.Format("【僵硬】叠满{0}层造成{1}{2}{3}{4}伤害，持续{5}回", combo.dbf_FullHitTarget,
                         opBefore, combo.GetMixedEffectRatio(false, lvl, forUpdate), opAfter, realText, combo.lastRounds + 1);
                }
                break;

            case EffectType.RECOVER_SP:
                switch (combo.ratioType)
                {
                    case RatioType.STR:
                        return string.Format("下回额外得{0}{1}{2}个随机招", opBefore,
                          combo.GetMixedEffectRatio(false, lvl, forUpdate), opAfter);
                }
                break;

            case EffectType.RECOVER_SP_A:
                switch (combo.ratioType)
                {
                    case RatioType.STR:
                        return string.Format("下回额外得{0}{1}{2}<color=#DC143C>攻</color>", opBefore,
                         combo.GetMixedEffectRatio(false, lvl, forUpdate), opAfter);
                }
                break;

            case EffectType.RECOVER_SP_D:
                switch (combo.ratioType)
                {
                    case RatioType.STR:
                        return string.Format("下回额外得{0}{1}{2}<color=#41C0FF>守</color>", opBefore,
                         combo.GetMixedEffectRatio(false, lvl, forUpdate), opAfter);
                }
                break;

            case EffectType.RECOVER_SP_B:
                switch (combo.ratioType)
                {
                    case RatioType.STR:
                        return string.Format("下回额外得{0}{1}{2}<color=#FFD700>破</color>", opBefore,
                         combo.GetMixedEffectRatio(false, lvl, forUpdate), opAfter);
                }
                break;

            // Returns its text whatever the ratioType.
            case EffectType.ROUND_INTERRUPTION:
                return "立即终止当前回合";

            // This case and the later shield-on-start, REAL_ATTACK and PASSIVE cases pass false
            // instead of forUpdate to GetMixedEffectRatio.
            case EffectType.HP_TO_3_SHIELD:
                switch (combo.ratioType)
                {
                    case RatioType.STR:
                        return string.Format("获得{0}{1}{2}护盾", opBefore,
                         combo.GetMixedEffectRatio(false, lvl, false), opAfter);
                }
                break;

            case EffectType.HP_SELF_DECLINE:
                switch (combo.ratioType)
                {
                    case RatioType.STR:
                        return string.Format("释放本技需消耗<color=#DC143C>{0}{1}{2}</color>Hp", opBefore
                         , combo.GetMixedEffectRatio(false, lvl, forUpdate), opAfter);

                }
                break;

            case EffectType.SHIELD_ATTACK:
                switch (combo.ratioType)
                {
                    case RatioType.STR:
                        return "消耗当前护盾，造成同等" + realText +"伤害";
                }
                break;

            case EffectType.SHIELD_ON_FIGHTING_START:
                switch (combo.ratioType)
                {
                    case RatioType.STR:
                        return string.Format("每场战斗开始得{0}{1}{2}点护盾", opBefore
                         , combo.GetMixedEffectRatio(false, lvl, false), opAfter);

                }
                break;

            case EffectType.SHIELD_ON_ROUND_START:
                switch (combo.ratioType)
                {
                    case RatioType.STR:
                        return string.Format("每回合开始得{0}{1}{2}点护盾", opBefore
                         , combo.GetMixedEffectRatio(false, lvl, false), opAfter);

                }
                break;

            case EffectType.REAL_ATTACK:
                switch (combo.ratioType)
                {
                    case RatioType.STR:
                        return string.Format("造成{0}{1}{2}点真实伤害", opBefore
                         , combo.GetMixedEffectRatio(false, lvl, false), opAfter);

                }
                break;

            case EffectType.PASSIVE:
                switch (combo.passiveType)
                {

                    case PassiveType.Damage_Decline:
                        return string.Format("每次受伤都会减免{0}{1}{2}点伤害", opBefore
                         , combo.GetMixedEffectRatio(false, lvl, false), opAfter);

                }
                break;

        }

        // Reached when no case produced text; logs an error and returns a fixed string instead of
        // throwing.
        Debug.LogError("CNMD数值溢出！！");
        return "77";
    }

    //战斗回合
    //========================================FightRoundHitEffetsBasic========================================
    //====================监听回合开始，并将其特殊buff获得的护盾 在回合hit之前获得====================
    public static void FightRoundHitEffetsBasic(bool isToPlayer, List<Combos> comboList)
{
    for (int i = 0; i < comboList.Count; i++)
    {
        // Only the two shield-on-start types act; both call AddShield with the same side flag and
        // the level-0 value from GetMixedEffectRatio, so the if/else gives the same result as a
        // direct call. Other effect types are skipped.
        switch (comboList[i].effectType)
        {
            case EffectType.SHIELD_ON_ROUND_START:
                if (isToPlayer)
                {
                    AddShield(true, comboList[i].GetMixedEffectRatio(false, 0));

                }
                else
                {
                    AddShield(false, comboList[i].GetMixedEffectRatio(false, 0));
                }
                
                break;

            case EffectType.SHIELD_ON_FIGHTING_START:
                // Nothing here checks whether the fight has just begun, so this type grants its
                // shield on every call, the same as the round-start type.
                AddShield(isToPlayer, comboList[i].GetMixedEffectRatio(false, 0));
                break;

        }
    }
    
}




}
