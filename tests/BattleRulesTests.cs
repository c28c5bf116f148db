/*
 * xUnit facts that drive the battle scene's managers directly and check Hp, shields, points, event
 * order, log lines and buff labels after each step. Each fact starts from Play.Fresh(2), then
 * either calls effect and fight methods outright or runs them through InFrame, which puts one call
 * inside a single engine frame after the coroutines so that animation-driven effects apply.
 * Recorder hears events through EventManager, while Exchange, EndRound and Learn set the shared
 * state (queued hits, enemy hits, learned combos) that BattleManager and SpManager read. Moves are
 * numbered 1 攻, 2 守, 3 破, and the traced numbers start from the player's 60 Hp and the enemy's 18.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The battle rules that the jobs rest on, played in the battle scene loaded through the build
/// settings (battle 1, 山贼: 乱劈 攻攻 vs 守破, 蛮力 破 vs 守 for 4, 卖破绽 守攻 vs 破; the player holds
/// 开山 攻 vs 攻 for 6; Hp 60 against 18).
/// </summary>
public class BattleRulesTests
{
    /// <summary>
    /// Captures every event it is registered for, in arrival order, so tests can assert both
    /// sequences and counts; it is a component because listeners are components.
    /// </summary>
    class Recorder : MonoBehaviour, IListener
    {
        public readonly List<EVENT_TYPE> got = new List<EVENT_TYPE>();
        public void OnEvent(EVENT_TYPE eventType, Component sender, Object param = null) => got.Add(eventType);
        /// <summary>
        /// Counts how often one type appears in the captured list.
        /// </summary>
        public int Count(EVENT_TYPE type) => got.Count(e => e == type);
    }

    /// <summary>
    /// Shorthands for the singletons; they are read at each use, so they follow whatever Play.Fresh
    /// has just loaded.
    /// </summary>
    static BattleManager Bm => BattleManager.Instance;
    static SpManager Sp => SpManager.Instance;
    /// <summary>
    /// The configured asset data whose combo lists the facts pick from by index.
    /// </summary>
    static TextureConfigure Data => GameData.Config;

    /// <summary>
    /// Makes a new recorder and registers it for each given type; it stays registered for the rest
    /// of the fact, so tests clear got instead of making another.
    /// </summary>
    static Recorder Listen(params EVENT_TYPE[] types)
    {
        var recorder = new GameObject("Recorder").AddComponent<Recorder>();
        foreach (var type in types)
            EventManager.Instance.AddListener(type, recorder);
        return recorder;
    }

    // Runs the call inside a frame, where the fighters' animation events apply effects: after the
    // coroutines, before the end-of-frame destroys.
    static void InFrame(System.Action call)
    {
        // The handler is declared first so the lambda can refer to itself and unsubscribe before
        // calling, which keeps the call to exactly one frame even when later frames run.
        System.Action<float> once = null;
        once = _ => { EngineHost.AfterCoroutines -= once; call(); };
        EngineHost.AfterCoroutines += once;
        EngineHost.Frame(0.02f);
    }

    /// <summary>
    /// Posts ROUND_END with the timer as sender inside a frame, so every round-end listener runs as
    /// it would at a real round end.
    /// </summary>
    static void EndRound() => InFrame(() => EventManager.Instance.PostNotification(EVENT_TYPE.ROUND_END, FightingTimer.Instance));

    // One exchange at spot hit: the player's queued move against the enemy's.
    static void Exchange(int hit, int player, int enemy)
    {
        // Writes both sides' moves at the spot, then resolves only that spot.
        Sp.currentHits[hit] = player;
        Bm.enemyHitInThisRound[hit] = enemy;
        InFrame(() => Bm.FightInHit(hit));
    }

    // The player learns a combo the way the forest's insight adds it.
    static Combos Learn(Combos combo)
    {
        // The combo list, the level table at level 0 and the on-screen list are filled together;
        // pCombosLvl.Add throws on a duplicate key, so each fact learns a given combo once.
        Bm.currentCombos.Add(combo);
        Bm.pCombosLvl.Add(combo, 0);
        Bm.SetComboInList(true, combo);
        return combo;
    }

    // The passive that a continued save restores (SaveBasicSO.LoadSavedState).
    static Combos Passive()
    {
        // A runtime instance, so each call gives a new object with only the effect type and
        // passive type set.
        var combo = ScriptableObject.CreateInstance<Combos>();
        combo.effectType = EffectType.PASSIVE;
        combo.passiveType = PassiveType.Damage_Decline;
        return combo;
    }

    /// <summary>
    /// The panel's Debuffer labels in hierarchy order, which is the order the layer lists below
    /// compare.
    /// </summary>
    static List<Debuffer> Labels(GameObject panel) => panel.GetComponentsInChildren<Debuffer>().ToList();

    /// <summary>
    /// The newest log line containing the tag; Last throws when no line has it, which fails the
    /// fact.
    /// </summary>
    static string LineOf(string situation) => EngineHost.Logged.Last(l => l.Contains(situation));

    /// <summary>
    /// Points in the order 攻, 守, 破 (A, D, B), the order that every tuple assert uses.
    /// </summary>
    static (int, int, int) Points() => (Sp.CurrentSpsA, Sp.CurrentSpsD, Sp.CurrentSpsB);

    [Fact]
    public void HpDecline_ShieldAbsorbsFirstTheOverflowReachesHpAndRealDamageSkipsTheShield()
    {
        Play.Fresh(2);
        // A shield of 4 takes all of 3 and keeps 1; the next 1 empties it without touching Hp.
        Bm.Shield = 4;
        EffectsAssembly.HpDecline(true, 3);
        Assert.Equal((60, 1), (Bm.Hp, Bm.Shield));
        EffectsAssembly.HpDecline(true, 1);
        Assert.Equal((60, 0), (Bm.Hp, Bm.Shield));
        // A shield of 2 soaks 2 of the 10, and the overflow of 8 reaches Hp: 60 → 52.
        Bm.Shield = 2;
        EffectsAssembly.HpDecline(true, 10);
        Assert.Equal((52, 0), (Bm.Hp, Bm.Shield));
        Bm.Shield = 5;
        // The third argument marks real damage: 4 goes straight to Hp (52 → 48) and leaves the
        // shield of 5 as it was.
        EffectsAssembly.HpDecline(true, 4, true);
        Assert.Equal((48, 5), (Bm.Hp, Bm.Shield));

        // The enemy follows the same rules from 18 Hp: 3 into a shield of 4, then 10 with 1
        // shielded and 9 taken, then a real 4 from 9 down to 5.
        Bm.EnemyShield = 4;
        EffectsAssembly.HpDecline(false, 3);
        Assert.Equal((18, 1), (Bm.currentEnemy.hp, Bm.EnemyShield));
        EffectsAssembly.HpDecline(false, 10);
        Assert.Equal((9, 0), (Bm.currentEnemy.hp, Bm.EnemyShield));
        Bm.EnemyShield = 5;
        EffectsAssembly.HpDecline(false, 4, true);
        Assert.Equal((5, 5), (Bm.currentEnemy.hp, Bm.EnemyShield));
    }

    [Fact]
    public void HpDecline_DamageDeclineCutsOnlyThePlayersHitsAndZeroDamageDoesNothing()
    {
        Play.Fresh(2);
        var heard = Listen(EVENT_TYPE.P_HIT, EVENT_TYPE.PLAYER_DAMAGED);
        // Zero damage posts neither a hit event nor a damaged event.
        EffectsAssembly.HpDecline(true, 0);
        Assert.Empty(heard.got);

        // A cut of 2 turns 5 into 3: 60 → 57.
        Bm.pPassiveValueDic[PassiveType.Damage_Decline] = 2;
        EffectsAssembly.HpDecline(true, 5);
        Assert.Equal(57, Bm.Hp);
        Bm.Shield = 3;
        EffectsAssembly.HpDecline(true, 4);         // 2 after the cut, taken by the shield
        Assert.Equal((57, 1), (Bm.Hp, Bm.Shield));
        // A real 2 less the cut of 2 leaves nothing, and the player's log line names the full
        // block.
        EffectsAssembly.HpDecline(true, 2, true);   // cut away entirely, real damage too
        Assert.Equal((57, 1), (Bm.Hp, Bm.Shield));
        Assert.Contains("完全抵挡", EngineHost.Logged.Last(l => l.Contains("玩家")));
        // Three P_HIT events: each of the three non-zero calls posts one, the fully blocked call
        // included.
        Assert.Equal(3, heard.Count(EVENT_TYPE.P_HIT));

        // 18 − 5 = 13.
        EffectsAssembly.HpDecline(false, 5);        // the enemy gets no cut
        Assert.Equal(13, Bm.currentEnemy.hp);
    }

    [Fact]
    public void HpDecline_ExtraDamagePostsNoDamagedSoAWoundDebuffAddsOnceWithoutAChain()
    {
        Play.Fresh(2);
        var heard = Listen(EVENT_TYPE.P_HIT, EVENT_TYPE.PLAYER_DAMAGED, EVENT_TYPE.E_HIT, EVENT_TYPE.ENEMY_DAMAGED);
        // The fourth argument marks extra damage: each side loses 2 (60 → 58, 18 → 16), and only
        // the two hit events are heard.
        EffectsAssembly.HpDecline(true, 2, false, true);
        EffectsAssembly.HpDecline(false, 2, false, true);
        Assert.Equal((58, 16), (Bm.Hp, Bm.currentEnemy.hp));
        Assert.Equal(new[] { EVENT_TYPE.P_HIT, EVENT_TYPE.E_HIT }, heard.got);

        var wound = Data.commonCombos[2];           // 点穴: the enemy takes 1 more each time it is hurt
        // The debuff is applied inside a frame; the following frame lets its end-of-frame work
        // finish before damage is dealt.
        InFrame(() => EffectsAssembly.BasicEffect(false, EffectType.DEBUFF, 0, wound));
        EngineHost.Frame(0.02f);
        heard.got.Clear();
        // 3 damage posts E_HIT and ENEMY_DAMAGED; the wound then adds 1 as extra damage, which
        // posts a second E_HIT but no ENEMY_DAMAGED, so it cannot set itself off again: 16 − 3 − 1
        // = 12.
        InFrame(() => EffectsAssembly.HpDecline(false, 3));
        Assert.Equal(12, Bm.currentEnemy.hp);
        Assert.Equal(new[] { EVENT_TYPE.E_HIT, EVENT_TYPE.ENEMY_DAMAGED, EVENT_TYPE.E_HIT }, heard.got);
        Assert.Equal(58, Bm.Hp);
    }

    [Fact]
    public void BasicEffect_HurtsTheTargetWhileShieldTempsAndSelfCostsGoToTheActor()
    {
        Play.Fresh(2);
        var enemy = Bm.currentEnemy;
        var brute = enemy.combos[1];                              // 蛮力, plain damage
        var release = Data.singleSaberCombos[3].extraCombo[0];    // 借力·反, the shield let loose

        // The enemy acts.
        EffectsAssembly.BasicEffect(true, EffectType.DAMAGE, 5, brute);
        // With true as the first argument the enemy acts: the damage hit the player (60 → 55), and
        // the shield and the temp strength went to the enemy.
        EffectsAssembly.BasicEffect(true, EffectType.SHIELD, 4);
        EffectsAssembly.BasicEffect(true, EffectType.STR_TEMP, 2);
        EffectsAssembly.BasicEffect(true, EffectType.HP_TO_3_SHIELD, 2);
        EffectsAssembly.BasicEffect(true, EffectType.HP_SELF_DECLINE, 3);
        // HP_TO_3_SHIELD adds three times its value to the actor's shield (enemy 4 + 6 = 10),
        // while the Hp loss of 3 (18 → 15) matches HP_SELF_DECLINE's 3.
        Assert.Equal((55, 0, 15, 10), (Bm.Hp, Bm.Shield, enemy.hp, Bm.EnemyShield));
        Assert.Equal((2, 0), (Bm.EStrTemp, Bm.PStrTemp));
        // The shield release and the 2 of real damage take 12 from the player together (55 → 43)
        // and empty the enemy's shield of 10.
        EffectsAssembly.BasicEffect(true, EffectType.SHIELD_ATTACK, 0, release);
        EffectsAssembly.BasicEffect(true, EffectType.REAL_ATTACK, 2);
        Assert.Equal((43, 0, 15), (Bm.Hp, Bm.EnemyShield, enemy.hp));

        // The player acts.
        EffectsAssembly.BasicEffect(false, EffectType.DAMAGE, 5, brute);
        // The same set mirrored onto the player: shield 4 + 3 = 7, and the self cost takes 43 →
        // 40.
        EffectsAssembly.BasicEffect(false, EffectType.SHIELD, 4);
        EffectsAssembly.BasicEffect(false, EffectType.STR_TEMP, 1);
        EffectsAssembly.BasicEffect(false, EffectType.HP_TO_3_SHIELD, 1);
        EffectsAssembly.BasicEffect(false, EffectType.HP_SELF_DECLINE, 3);
        Assert.Equal((40, 7, 10, 0), (Bm.Hp, Bm.Shield, enemy.hp, Bm.EnemyShield));
        Assert.Equal((2, 1), (Bm.EStrTemp, Bm.PStrTemp));
        // This time the enemy loses 8, from 10 to 2, and the player's shield of 7 drops to 0.
        EffectsAssembly.BasicEffect(false, EffectType.SHIELD_ATTACK, 0, release);
        EffectsAssembly.BasicEffect(false, EffectType.REAL_ATTACK, 1);
        Assert.Equal((40, 0, 2), (Bm.Hp, Bm.Shield, enemy.hp));

        // This effect only sets the timer's interrupt flag.
        EffectsAssembly.BasicEffect(true, EffectType.ROUND_INTERRUPTION, 0);
        Assert.True(FightingTimer.Instance.roundInterrupt);
    }

    [Fact]
    public void GetMixedEffectRatio_GrowsWithTheLevelTakesExtrasAndFallsBack()
    {
        Play.Fresh(2);
        var cleave = Data.warSaberCombos[0];                      // 开山: 6, +1 a level
        // Level 2 passed in with no stored level: 6 + 2 = 8.
        Assert.Equal(8, cleave.GetMixedEffectRatio(false, 2));
        cleave.level = 1;                                         // a stored level wins...
        Assert.Equal(7, cleave.GetMixedEffectRatio(false, 2));
        Assert.Equal(8, cleave.GetMixedEffectRatio(false, 2, true)); // ...except in the upgrade preview
        Assert.Equal(5, Data.warSaberCombos[1].GetMixedEffectRatio(false, 2)); // 千钧 strikes: 3 + 2

        var burn = Data.commonCombos[1];                          // 燃血: 2 Hp, three times as shield
        // Six is the 2 Hp multiplied by 3.
        Assert.Equal(6, burn.GetMixedEffectRatio());
        Assert.Equal(9, burn.GetMixedEffectRatio(false, 1));
        Assert.Equal(3, burn.GetMixedEffectRatio(true));          // value2: its extra's Hp cost
        Assert.Equal(11, Data.longSaberCombos[2].GetMixedEffectRatio(false, 1)); // 枪林 full hit: 10 + 1
        Assert.Equal(2, Bm.currentEnemy.combos[2].GetMixedEffectRatio()); // 卖破绽: its temp combo's 2
        Assert.Equal(1, Data.enemys_Kids[3].combos[0].GetMixedEffectRatio()); // 天道: the forced move

        // A hand-built combo whose extra is the shield release rather than an Hp-cost combo, used
        // to reach the fallback results.
        var odd = ScriptableObject.CreateInstance<Combos>();
        odd.effectType = EffectType.HP_TO_3_SHIELD;
        odd.effectRatio = 2;
        odd.extraCombo.Add(Data.singleSaberCombos[3].extraCombo[0]);
        Assert.Equal(6, odd.GetMixedEffectRatio());               // no Hp-cost extra: a factor of 3
        // The fallback to a factor of 3 also writes a log line.
        Assert.True(Play.Logged("数值错误"));
        // With STR_TEMP the same combo yields 77 and logs a different message.
        odd.effectType = EffectType.STR_TEMP;
        Assert.Equal(77, odd.GetMixedEffectRatio());
        Assert.True(Play.Logged("CNMD数值溢出"));
    }

    [Fact]
    public void ComboToIntOrder_PacksTheFirstHitLowestAndGuardsTheSpot()
    {
        Play.Fresh(2);
        var borrow = Data.singleSaberCombos[3];                   // 借力: 破守
        // 借力 is 守 then 破 (2, 3), and the first hit is packed into the units: 3 + 2·10 = 23.
        Assert.Equal(23, borrow.ComboToIntOrder());
        // Argument 1 keeps one move and 2 keeps both; 3 lies past this two-move combo and 0 is no
        // spot, so both give 100 and a log line.
        Assert.Equal(3, borrow.ComboToIntOrder(1));
        Assert.Equal(23, borrow.ComboToIntOrder(2));
        Assert.Equal(100, borrow.ComboToIntOrder(3));
        Assert.Equal(100, borrow.ComboToIntOrder(0));
        Assert.True(Play.Logged("草拟吗bug了"));

        Sp.Button_forceUp();
        foreach (var move in new[] { 1, 2, 3 })
            Sp.SpSpend(move);
        // The queue 1, 2, 3 packs as 3·100 + 2·10 + 1 = 321; the unfilled zero spots add nothing.
        Assert.Equal(321, Bm.ComboToIntOrder(Sp.currentHits));
    }

    [Fact]
    public void FightInHit_EachPairBlocksCrashesOrClashesTheRightSide()
    {
        Play.Fresh(2);
        var heard = Listen(EVENT_TYPE.BLADE, EVENT_TYPE.BLOCKED, EVENT_TYPE.BLOCK, EVENT_TYPE.CRASHED,
            EVENT_TYPE.DAMAGE, EVENT_TYPE.DAMAGED);
        // Gathers events across pairs; each pair's capture is moved here and then cleared, so the
        // order of the pairs is kept.
        var events = new List<EVENT_TYPE>();
        void Pair(int hit, int player, int enemy)
        {
            Exchange(hit, player, enemy);
            events.AddRange(heard.got);
            heard.got.Clear();
        }

        // The player plays 攻 against 攻, 守 and 破, then 守 against the same three.
        int[] p = { 1, 1, 1, 2, 2, 2 }, e = { 1, 2, 3, 1, 2, 3 };
        for (int i = 0; i < 6; i++)
            Pair(i, p[i], e[i]);
        Assert.Equal(new[] { EVENT_TYPE.BLADE, EVENT_TYPE.BLOCKED, EVENT_TYPE.DAMAGE, EVENT_TYPE.BLOCK,
            EVENT_TYPE.BLADE, EVENT_TYPE.CRASHED }, events);
        Assert.Contains("玩家</color>被<color=#FFD700>格挡", LineOf("【12被格挡】"));
        Assert.Contains("敌人</color>被<color=#FFD700>格挡", LineOf("【21格挡】"));
        Assert.Contains("玩家</color>被<color=#FFD700>破解", LineOf("【23被破解】"));
        // The enemy loses 6 to 开山 (18 → 12), and the player loses 4 to 蛮力 (60 → 56).
        Assert.Equal((56, 12), (Bm.Hp, Bm.currentEnemy.hp));      // 开山 on the clash, 蛮力 on the crash

        // Ends the round between the batches, so the 破 batch starts on a new round.
        InFrame(Bm.RoundEnd);
        events.Clear();
        Pair(0, 3, 1);
        Pair(1, 3, 2);
        Pair(2, 3, 3);
        // The three 破 exchanges leave both Hp values where they were.
        Assert.Equal(new[] { EVENT_TYPE.DAMAGED, EVENT_TYPE.CRASHED, EVENT_TYPE.BLADE }, events);
        Assert.Contains("敌人</color>被<color=#FFD700>破解", LineOf("【32破解】"));
        Assert.Equal((56, 12), (Bm.Hp, Bm.currentEnemy.hp));

        // With the advance system on, being broken costs the broken side the advance value.
        Bm.AdvanceSysOn = true;
        // Each break now costs 2.
        Bm.AdvanceValue = 2;
        Pair(3, 2, 3);
        // The player's 守 is broken by 破: 56 − 2 for the break − 4 for 蛮力 = 50.
        Assert.Equal((50, 12), (Bm.Hp, Bm.currentEnemy.hp));      // 2 for the crash, 4 for 蛮力
        Pair(4, 3, 2);
        // The enemy's 守 is broken by the player's 破: 12 − 2 = 10.
        Assert.Equal((50, 10), (Bm.Hp, Bm.currentEnemy.hp));
        Pair(5, 2, 1);
        Assert.Equal((50, 10), (Bm.Hp, Bm.currentEnemy.hp));      // a block costs nothing
    }

    [Fact]
    public void FightInHit_AQueuedSequenceFiresItsComboOnlyOnATargetAndAnUnbrokenHistory()
    {
        Play.Fresh(2);
        var turn = Learn(Data.longSaberCombos[1]);                // 回马枪: 守攻 vs 攻/破, 4 real damage
        Sp.Button_forceUp();
        // The player queues 守攻守攻攻攻 against the enemy's 攻破破守破破.
        foreach (var move in new[] { 2, 1, 2, 1, 1, 1 })
            Sp.SpSpend(move);
        int[] enemy = { 1, 3, 3, 2, 3, 3 };
        for (int i = 0; i < 6; i++)
            Bm.enemyHitInThisRound[i] = enemy[i];
        // A shield of 3 that real damage must leave in place.
        Bm.EnemyShield = 3;
        EngineHost.Frame(0.02f);
        Play.Click("ButtonGo");
        Play.Wait(6);

        Assert.Equal(1, Bm.Round);
        // Spot 2 fires it; spot 4 misses the target (守); spots 5 and 6 follow 攻, not 守.
        Assert.Single(EngineHost.Logged, l => l.Contains("发动连招：<color=#BA6DEB>" + turn.comboName));
        // 18 − 4 = 14, and the shield stays at 3 because the combo's damage is real.
        Assert.Equal((14, 3), (Bm.currentEnemy.hp, Bm.EnemyShield));
        Assert.Equal(56, Bm.Hp);                                  // the enemy's 蛮力 on spot 3 (守 vs 破)
    }

    [Fact]
    public void FightInHit_TwoCombosEndingOnTheSameMoveFireOnceEach()
    {
        Play.Fresh(2);
        var clear = Learn(Data.longSaberCombos[3]);               // 拨云: 守 vs 破, 2 more 攻 next round
        var burn = Learn(Data.commonCombos[1]);                   // 燃血: 攻守 vs any, Hp into shield
        // 攻 against 守, then 守 against 破; the second spot completes both learned combos.
        Exchange(0, 1, 2);
        Exchange(1, 2, 3);
        foreach (var combo in new[] { clear, burn })
            Assert.Single(EngineHost.Logged, l => l.Contains("发动连招：<color=#BA6DEB>" + combo.comboName + "<"));
        // 拨云 adds 2 temp 攻; 燃血 gives 18 shield, which 蛮力's 4 on the same 守 against 破 brings down
        // to 14.
        Assert.Equal((2, 14), (Sp.SpTempA, Bm.Shield));                 // 燃血's 18, less 蛮力's 4
    }

    [Fact]
    public void FightInHit_AnEnemyForceComboFiresWithOrWithoutAPlayerCombo()
    {
        Play.Fresh(2);
        Bm.currentEnemy.combos[1].isForceCombo = true;            // 蛮力 as a force combo
        // The force combo fires on its own here (60 → 56).
        Exchange(0, 2, 3);
        Learn(Data.longSaberCombos[3]);                           // 拨云 (守 vs 破) works beside it
        Exchange(1, 2, 3);
        Assert.Equal(2, EngineHost.Logged.Count(l => l.Contains("发动连招：<color=#BA6DEB>蛮力")));
        // 蛮力's 4 twice: 60 − 8 = 52.
        Assert.Equal(52, Bm.Hp);
    }

    [Fact]
    public void FightInHit_AnEnemyUniquesExtraFiresOnItsOwnTargets()
    {
        Play.Fresh(2);
        var uniques = Data.enemys_Kids[2].unique;                 // 影·三连杀 vs 攻/守, 影·断魂 vs 破 for 5
        uniques[1].hasExtra = true;
        uniques[1].extraCombo.Add(Data.enemys_Kids[3].combos[2]); // 天罚 vs 破 for 5
        Bm.currentEnemy.hasUnique = true;
        Bm.currentEnemy.unique = uniques;
        // The player's 破 against enemy move 4; the unique and its extra deal 5 each: 60 − 10 = 50.
        Exchange(0, 3, 4);
        Assert.Equal(50, Bm.Hp);
    }

    [Fact]
    public void GetHanNumber_WritesChineseNumerals()
    {
        Play.Fresh(2);
        Assert.Equal("零", Bm.GetHanNumber(0));
        // The flag replaces zero's numeral with a word.
        Assert.Equal("没有", Bm.GetHanNumber(0, true));
        Assert.Equal("七", Bm.GetHanNumber(7));
        Assert.Equal("十", Bm.GetHanNumber(10));
        Assert.Equal("十五", Bm.GetHanNumber(15));
        Assert.Equal("二十", Bm.GetHanNumber(20));
        Assert.Equal("九十九", Bm.GetHanNumber(99));
        Assert.Equal("一百", Bm.GetHanNumber(100));
        // A negative number gives "?".
        Assert.Equal("?", Bm.GetHanNumber(-1));
    }

    [Fact]
    public void RoundEnd_RerollsPointsWithTheForcedMoveExtraDiceTempsAndAFloorOfOne()
    {
        Play.Fresh(2);
        Sp.Button_forceUp();
        Sp.SpSpend(1);
        Sp.SpSpend(3);
        Sp.spForce = 2;
        Sp.RandomTemp = 3;
        Sp.SpTempA = 2;
        Sp.SpTempB = 1;
        EndRound();
        var (a, d, b) = Points();
        // 6 forced, 3 extra dice, and temps of 2 + 1.
        Assert.Equal(12, a + d + b);                              // 6 forced + 3 dice + 3 temps
        // The forced 守 sets at least 6 in D, and the temps set floors of 2 on A and 1 on B.
        Assert.True(d >= 6 && a >= 2 && b >= 1, $"{a} {d} {b}");
        // Each pool modifier is spent, and the queue is emptied back to spot 0.
        Assert.Equal((0, 0, 0, 0, 0), (Sp.spForce, Sp.RandomTemp, Sp.SpTempA, Sp.SpTempD, Sp.SpTempB));
        Assert.Equal(0, Sp.hitSpot);
        Assert.All(Sp.currentHits, h => Assert.Equal(0, h));

        Sp.spForce = 1;
        EndRound();
        // spForce 1 forces six 攻, and the empty 守 and 破 pools are raised to 1 each: 8 points in
        // all.
        Assert.Equal((6, 1, 1), Points());                        // the empty pools are lifted to 1
        EndRound();                                               // the force is spent: six dice
        (a, d, b) = Points();
        // The six dice can land anywhere, and each empty pool is raised to 1, so the total runs
        // from 6 to 8 (all six in one pool gives 6 + 1 + 1).
        Assert.InRange(a + d + b, 6, 8);
        Assert.True(a >= 1 && d >= 1 && b >= 1, $"{a} {d} {b}");

        Sp.spForce = 7;
        EndRound();
        // A force of 7 leaves only the floors of 1 each, plus a log line.
        Assert.Equal((1, 1, 1), Points());
        Assert.True(Play.Logged("操你妈数值溢出了"));
    }

    [Fact]
    public void SpSpendAndSkBack_StayInsideTheQueueAndReturnTheRightPoint()
    {
        Play.Fresh(2);
        var heard = Listen(EVENT_TYPE.P_PRE, EVENT_TYPE.P_IDLE);
        Sp.Button_forceUp();
        Play.Key(KeyCode.R);                                      // nothing to undo, still idle
        Assert.Equal((0, (6, 6, 6)), (Sp.hitSpot, Points()));
        // The idle event is posted even when there is nothing to undo.
        Assert.Equal(new[] { EVENT_TYPE.P_IDLE }, heard.got);

        for (int i = 0; i < 3; i++)
            Play.Click("Button_HitsMinus");
        // The minus button can still be found at 3 hits, but a further decrease keeps 3, the
        // floor.
        Assert.NotNull(EngineHost.Click("Button_HitsMinus"));
        Sp.HitsPerRoundChange(false);
        Assert.Equal((3, 3), (Sp.HitsPerRound, Sp.currentHits.Count));

        foreach (var key in new[] { KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Alpha1 })
            Play.Key(key);
        Assert.Equal(new List<int> { 1, 2, 3 }, Sp.currentHits);  // the fourth pick is ignored
        // Each pick spends one point of its kind, 6 → 5.
        Assert.Equal((3, (5, 5, 5)), (Sp.hitSpot, Points()));
        // Only the first pick into an empty queue posts P_PRE.
        Assert.Equal(1, heard.Count(EVENT_TYPE.P_PRE));

        Play.Click("Button_Backspace");
        // Backspace clears the last filled spot and returns its 破 point.
        Assert.Equal(new List<int> { 1, 2, 0 }, Sp.currentHits);
        Assert.Equal((2, (5, 5, 6)), (Sp.hitSpot, Points()));
        Play.Key(KeyCode.R);
        Play.Key(KeyCode.R);
        Assert.Equal((0, (6, 6, 6)), (Sp.hitSpot, Points()));
        // One more idle event is heard when the queue empties again.
        Assert.Equal(2, heard.Count(EVENT_TYPE.P_IDLE));

        for (int i = 0; i < 4; i++)
            Sp.HitsPerRoundChange(true);
        // Four raises from 3 stop at 6.
        Assert.Equal((6, 6), (Sp.HitsPerRound, Sp.currentHits.Count));
    }

    [Fact]
    public void HitsPerRoundChange_WithMovesQueuedEmptiesTheQueueAndReturnsThePoints()
    {
        Play.Fresh(2);
        Sp.Button_forceUp();
        foreach (var key in new[] { KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3 })
            Play.Key(key);
        Play.Click("Button_HitsMinus");
        // The queue is reset to the new length of 5, and every spent point comes back.
        Assert.Equal(new List<int> { 0, 0, 0, 0, 0 }, Sp.currentHits);
        Assert.Equal((0, (6, 6, 6)), (Sp.hitSpot, Points()));
    }

    [Fact]
    public void BuffMother_TempComboIsHeldTwiceAtMostAndDodgeStacksOnOneIcon()
    {
        Play.Fresh(2);
        var bait = Bm.currentEnemy.combos[2];                     // 卖破绽: next round 乘虚而入
        var chance = bait.temp_combo;
        for (int i = 0; i < 3; i++)
            InFrame(() => EffectsAssembly.BasicEffect(true, EffectType.BUFF, 0, bait));
        // Three casts still leave one key in each dictionary.
        Assert.Equal(new[] { chance }, Bm.eTempCombosDic.Keys);
        Assert.Equal(new[] { chance }, Bm.eTempCombosDic2.Keys);
        EndRound();
        // After the round end the fighter's list holds the combo twice and the first dictionary is
        // empty; a second round end removes it.
        Assert.Equal(2, Bm.currentEnemy.combos.Count(c => c == chance));
        Assert.DoesNotContain(chance, Data.enemys_Kids[1].combos);  // the fighter's own list, not the asset's
        Assert.Empty(Bm.eTempCombosDic);
        EndRound();
        Assert.DoesNotContain(chance, Bm.currentEnemy.combos);

        var cat = Data.singleSaberCombos[1];                      // 猫闪: a dodge layer for 2 rounds
        InFrame(() => EffectsAssembly.BasicEffect(false, EffectType.BUFF, 1, cat));
        EngineHost.Frame(0.02f);
        EndRound();
        InFrame(() => EffectsAssembly.BasicEffect(false, EffectType.BUFF, 1, cat));
        EngineHost.Frame(0.02f);
        // Two casts across a round end show as a single icon.
        var dodge = Assert.Single(Labels(Bm.playerBuffersMother), l => l.isBuff && l.buffType == BuffType.DODGE);
        // The layer stacks to 2, and the duration is set back to 2.
        Assert.Equal((2, 2, 2), (Bm.pDodgeLayer, dodge.Layer, dodge.LastRounds));

        var heard = Listen(EVENT_TYPE.P_DODGE);
        Exchange(0, 2, 3);                                        // 蛮力 lands on the crash...
        EngineHost.Frame(0.02f);
        Assert.Equal(60, Bm.Hp);                                  // ...and is dodged
        // The dodge used up exactly one layer.
        Assert.Equal((1, 1, 1), (heard.Count(EVENT_TYPE.P_DODGE), Bm.pDodgeLayer, dodge.Layer));
    }

    [Fact]
    public void BuffMother_AnEnemySideBuffStacksOnTheEnemysPanelOnly()
    {
        Play.Fresh(2);
        var bait = Bm.currentEnemy.combos[2];                     // 卖破绽: a temp-combo buff
        InFrame(() => EffectsAssembly.BasicEffect(true, EffectType.BUFF, 0, bait));
        InFrame(() => EffectsAssembly.BasicEffect(false, EffectType.BUFF, 0, bait));
        InFrame(() => EffectsAssembly.BasicEffect(false, EffectType.BUFF, 0, bait));
        // The one enemy-acting cast leaves a layer-0 label on the player's panel; the two
        // player-acting casts leave two labels on the enemy's panel, with layers 1 and 0.
        Assert.Equal(0, Assert.Single(Labels(Bm.playerBuffersMother)).Layer);
        Assert.Equal(new[] { 1, 0 }, Labels(Bm.enemyBuffersMother).Select(l => l.Layer));
    }

    [Fact]
    public void BuffMother_DebuffsLabelTheTargetStackToAFullHitAndForceThePointsAndPassivesStayOne()
    {
        Play.Fresh(2);
        var bleed = Data.singleSaberCombos[2];                    // 血刃: 2 a round
        InFrame(() => EffectsAssembly.BasicEffect(false, EffectType.DEBUFF, 0, bleed));
        var label = Assert.Single(Labels(Bm.enemyBuffersMother));
        Assert.Equal(("流血", false, DebuffType.DAMAGE), (label.debufferName, label.isToPlayer, label.debuffType));
        // Damage 2, layer 2 and 2 rounds left.
        Assert.Equal((2, 2, 2), (label.dbf_Damage, label.Layer, label.LastRounds));

        var spear = Learn(Data.longSaberCombos[2]);               // 枪林: 3 layers of 僵硬 deal 10
        var seen = new List<(string, int)>();
        for (int i = 0; i < 3; i++)
        {
            InFrame(() => EffectsAssembly.BasicEffect(false, EffectType.DEBUFF, 0, spear));
            var layers = Labels(Bm.enemyBuffersMother).Where(l => l.debuffType == DebuffType.FULL_HIT_DAMAGE);
            seen.Add((string.Join(",", layers.Select(l => l.Layer)), Bm.currentEnemy.hp));
        }
        // Layers 1 then 2; the third cast removes the label and deals 10: 18 → 8.
        Assert.Equal(new[] { ("1", 18), ("2", 18), ("", 8) }, seen);

        var heaven = Data.enemys_Kids[3].combos[0];               // 天道: six 攻 next round
        InFrame(() => EffectsAssembly.BasicEffect(true, EffectType.DEBUFF, 0, heaven));
        // The forced move is set for the next round, and no label appears on the player's panel.
        Assert.Equal(1, Sp.spForce);
        Assert.Empty(Labels(Bm.playerBuffersMother));

        Bm.pPassiveValueDic[PassiveType.Damage_Decline] = 1;
        InFrame(() => BuffMother.Instance.DebufferBasic(false, Passive()));  // only the player holds passives
        // Given to the enemy, the passive adds no label anywhere; the enemy's panel keeps only the
        // bleed label.
        Assert.Empty(Labels(Bm.playerBuffersMother));
        Assert.Single(Labels(Bm.enemyBuffersMother));
        InFrame(() => BuffMother.Instance.DebufferBasic(true, Passive()));
        InFrame(() => BuffMother.Instance.DebufferBasic(true, Passive()));
        // Two passive casts make one label, marked passive and constant.
        var passive = Assert.Single(Labels(Bm.playerBuffersMother));
        Assert.True(passive.isPassive && passive.isConstance);
        Bm.pPassiveValueDic[PassiveType.Damage_Decline] = 3;
        EngineHost.Frame(0.02f);
        // After a frame the label's layer shows the dictionary's value.
        Assert.Equal(3, passive.Layer);                           // it shows the held value
    }

    [Fact]
    public void Debuffer_CountsItsRoundsDownActsOnThemAndKeepsConstantsForever()
    {
        Play.Fresh(2);
        var bleed = Data.singleSaberCombos[2];                    // 2 a round, lastRounds 2
        InFrame(() => EffectsAssembly.BasicEffect(false, EffectType.DEBUFF, 0, bleed));
        // This changes the asset's flag before the second cast, so the two wounds differ only in
        // when they deal damage.
        bleed.onEveryRound = false;                               // the same wound, once on its last round
        InFrame(() => EffectsAssembly.BasicEffect(false, EffectType.DEBUFF, 0, bleed));
        InFrame(() => EffectsAssembly.BasicEffect(false, EffectType.BUFF, 1, Data.singleSaberCombos[1]));
        Bm.pPassiveValueDic[PassiveType.Damage_Decline] = 1;
        InFrame(() => BuffMother.Instance.DebufferBasic(true, Passive()));
        EngineHost.Frame(0.02f);

        var seen = new List<(int, string, int)>();
        for (int round = 0; round < 3; round++)
        {
            EndRound();
            var rounds = Labels(Bm.enemyBuffersMother).Select(l => l.LastRounds);
            seen.Add((Bm.currentEnemy.hp, string.Join(",", rounds), Bm.pDodgeLayer));
        }
        // Round 1: the every-round wound deals 2 (18 → 16); round 2: another 2 (16 → 14); round 3:
        // both act, 2 + 2 (14 → 10), and both labels go. The dodge layer lasts two rounds and is
        // gone in the third.
        Assert.Equal(new[] { (16, "1,1", 1), (14, "0,0", 1), (10, "", 0) }, seen);
        var kept = Assert.Single(Labels(Bm.playerBuffersMother));  // the dodge icon ran out, the passive stays
        Assert.True(kept.isPassive);
    }
}
