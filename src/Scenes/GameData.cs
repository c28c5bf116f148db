/*
 * Builds all game data lazily. The first read of Config calls Make, which runs MakePrefabs and
 * then creates the combo lists for the three styles and for common moves, the enemy units, and the
 * TextureConfigure that holds them with its icon maps and its SaveBasicSO. C, Strikes, Extra and
 * Lasting each create or decorate a Combos and return it, so list entries can be written inline;
 * moves and target slots are digit strings that Digits turns into lists. Sprites come from S,
 * which caches one blank sprite per name. Drop clears config and that cache, so the next read of
 * Config rebuilds everything.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

/// <summary>
/// The game's assets: combos, enemies, TextureConfigure with its save asset, guide steps, forest
/// dialogue, sprites, skeleton data and prefabs. They are made once, on first use, and every scene
/// shares them as Unity shares loaded assets. Moves are written as digits: 1 攻, 2 守, 3 破, 4 杀招.
/// </summary>
public static partial class GameData
{
    /// <summary>
    /// Stays null until Make reaches its assignment, which comes after the combos and enemies are
    /// built.
    /// </summary>
    static TextureConfigure config;
    static readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

    public static TextureConfigure Config
    {
        get
        {
            // The getter only checks and returns, because Make assigns config itself. If Make
            // throws before that assignment, config stays null and the next read runs Make again.
            if (config == null)
                Make();
            return config;
        }
    }

    /// <summary>
    /// Forgets the assets, so the next scene makes them again (a fresh engine after a reset).
    /// </summary>
    public static void Drop()
    {
        // Only config and the sprite cache are cleared. The prefab and skeleton fields keep their
        // objects until the next Make reassigns them.
        config = null;
        sprites.Clear();
    }

    /// <summary>
    /// A blank placeholder sprite, one per name.
    /// </summary>
    public static Sprite S(string name)
    {
        // An entry that compares equal to null, as a destroyed Unity object does, is replaced as
        // well as a missing one.
        if (!sprites.TryGetValue(name, out var s) || s == null)
            sprites[name] = s = new Sprite(name);
        return s;
    }

    /// <summary>
    /// Each character becomes its digit by subtracting '0', so "131" gives [1, 3, 1]. An empty
    /// string gives an empty list. There is no check, so a non-digit character yields some other
    /// integer.
    /// </summary>
    static List<int> Digits(string s)
    {
        var list = new List<int>();
        foreach (var c in s)
            list.Add(c - '0');
        return list;
    }

    // Effect types whose icon comes from BattleManager.effectIcons; the others carry their own.
    static readonly EffectType[] listedIcons = { EffectType.DAMAGE, EffectType.COMBO_NORMAL, EffectType.SHIELD,
        EffectType.RECOVER_SP, EffectType.RECOVER_SP_A, EffectType.RECOVER_SP_D, EffectType.RECOVER_SP_B };

    /// <summary>
    /// Builds one Combos asset. Its name also serves as comboName, and Digits turns moves into
    /// combos and targets into targetHit; for example, moves "31" with targets "23" give [3, 1] and
    /// [2, 3]. The upgrade fields start at 1, and MakeComboHitsColorful runs last, after the moves
    /// are set.
    /// </summary>
    static Combos C(Style style, string name, string moves, string targets, EffectType type, int ratio, string info)
    {
        var c = ScriptableObject.CreateInstance<Combos>();
        c.name = name;
        c.style = style;
        c.comboName = name;
        c.combos = Digits(moves);
        c.targetHit = Digits(targets);
        c.effectType = type;
        c.effectRatio = ratio;
        c.updateSolid = 1;
        c.updateCN_Damage = 1;
        c.info = info;
        c.info_tips = "<color=#26E786>升级后数值提升</color>";
        // IndexOf returns -1 when the type is absent, so only types missing from listedIcons get
        // their own effect_ sprite here.
        if (System.Array.IndexOf(listedIcons, type) < 0)
            c.effectIcon = S("effect_" + type);
        c.MakeComboHitsColorful();
        return c;
    }

    /// <summary>
    /// Sets the hit count and adds one 0.15-second interval and one damage value. The two lists
    /// gain a single entry whatever times is.
    /// </summary>
    static Combos Strikes(Combos c, int times, int damage)
    {
        c.cN_ComboTimes = times;
        c.cN_DeltaTime.Add(0.15f);
        c.cN_Damage.Add(damage);
        return c;
    }

    /// <summary>
    /// Flags extra as an extra combo and lists it in both defaultExtraCombos and extraCombo of c.
    /// Make later reads extraCombo[0] of these combos for updateExtraCombos.
    /// </summary>
    static Combos Extra(Combos c, Combos extra)
    {
        extra.isExtra = true;
        c.hasExtra = c.defaultHasExtra = true;
        c.defaultExtraCombos.Add(extra);
        c.extraCombo.Add(extra);
        return c;
    }

    /// <summary>
    /// The buff icon sprite is named buff_ plus buffName, so two combos with the same buff name
    /// share one sprite through S.
    /// </summary>
    static Combos Lasting(Combos c, string buffName, int rounds)
    {
        c.buffName = buffName;
        c.lastRounds = rounds;
        c.buffIcon = S("buff_" + buffName);
        return c;
    }

    /// <summary>
    /// Each hits string becomes one HitsPerRound, so the number of strings is the number of round
    /// patterns. str, ef and dex all start at 1, and combos is copied into a new list.
    /// </summary>
    static EnemysSO Unit(string name, int hp, SkeletonDataAsset skeleton, Object prefab, string[] hits, params Combos[] combos)
    {
        var e = ScriptableObject.CreateInstance<EnemysSO>();
        e.name = name;
        e.unitName = name;
        e.hp = hp;
        e.str = e.ef = e.dex = 1;
        e.SkeletonDataAsset = skeleton;
        e.prefab = prefab;
        e.hits = new List<HitsPerRound>();
        foreach (var h in hits)
            e.hits.Add(new HitsPerRound { hitPerRound = Digits(h) });
        e.combos = new List<Combos>(combos);
        return e;
    }

    /// <summary>
    /// MakePrefabs comes first, because the units and combos below read EnemyFighter,
    /// PlayerFighter, Shine and both skeletons.
    /// </summary>
    static void Make()
    {
        MakePrefabs();
        var W = Style.WarSaber; var L = Style.LongSaber; var Si = Style.SingleSaber; var Co = Style.Common;

        // The three styles: each list starts with the style's default combo.
        var war = new List<Combos>
        {
            C(W, "开山", "1", "1", EffectType.DAMAGE, 6, "拼刀时以攻压制，造成{value}点伤害"),
            Strikes(C(W, "千钧", "111", "23", EffectType.COMBO_NORMAL, 3, "连出三攻，追加三段各{value}点伤害"), 3, 3),
            C(W, "霸体", "22", "1", EffectType.SHIELD, 6, "连守两招，立即获得{value}点护盾"),
            C(W, "震地", "31", "23", EffectType.ROUND_INTERRUPTION, 0, "一破一攻，立即终止当前回合"),
        };
        // These tweaks address combos by index: war[1] is the three-hit combo and war[2] the
        // shield combo. Reordering the list changes which combo each line touches.
        war[1].hasAudioEvent = true;
        war[1].audioEvent.Add("event:/effects/special/qianJun");
        war[2].isForceCombo = true;
        var longs = new List<Combos>
        {
            C(L, "直刺", "1", "3", EffectType.DAMAGE, 5, "以攻破其破招，造成{value}点伤害"),
            C(L, "回马枪", "21", "13", EffectType.REAL_ATTACK, 4, "先守后攻，造成{value}点真实伤害"),
            Lasting(C(L, "枪林", "131", "23", EffectType.DEBUFF, 10, "每中一次叠一层【僵硬】，叠满3层造成{value}点伤害"), "僵硬", 2),
            C(L, "拨云", "2", "3", EffectType.RECOVER_SP_A, 2, "被破解时，下回合额外获得{value}个攻"),
        };
        // This REAL_ATTACK combo also sets isRealAttack, as soulCut does below.
        longs[1].isRealAttack = true;
        // longs[2] has a full-hit target of 3, the layer count its info text names.
        longs[2].debuffType = DebuffType.FULL_HIT_DAMAGE;
        longs[2].dbf_FullHitTarget = 3;
        var single = new List<Combos>
        {
            C(Si, "斩铁", "3", "2", EffectType.DAMAGE, 5, "以破破守，造成{value}点伤害"),
            Lasting(C(Si, "猫闪", "22", "13", EffectType.BUFF, 1, "获得{value}层闪避，躲过对手的技能"), "猫闪", 2),
            Lasting(C(Si, "血刃", "13", "23", EffectType.DEBUFF, 0, "使对手流血，每回合受到{value}点伤害"), "流血", 2),
            Extra(C(Si, "借力", "32", "1", EffectType.SHIELD, 5, "获得{value}点护盾，随即倾泻护盾造成同等伤害"),
                C(Si, "借力·反", "2", "1", EffectType.SHIELD_ATTACK, 0, "消耗护盾造成同等伤害")),
        };
        // single[1] gets the dodge buff. single[2] deals 2 damage each round because onEveryRound
        // is set.
        single[1].buffType = BuffType.DODGE;
        single[2].debuffType = DebuffType.DAMAGE;
        single[2].dbf_Damage = 2;
        single[2].onEveryRound = true;
        var common = new List<Combos>
        {
            C(Co, "调息", "222", "123", EffectType.RECOVER_SP, 2, "下回合额外获得{value}个随机招"),
            Extra(C(Co, "燃血", "12", "123", EffectType.HP_TO_3_SHIELD, 2, "消耗{value2}点Hp，获得三倍于此的护盾"),
                C(Co, "燃血·耗", "12", "123", EffectType.HP_SELF_DECLINE, 3, "消耗{value}点Hp")),
            Lasting(C(Co, "点穴", "33", "23", EffectType.DEBUFF, 0, "对手每次受伤额外受到{value}点伤害"), "破绽", 2),
        };
        // common[2] adds 1 damage each time its target is damaged.
        common[2].debuffType = DebuffType.EXTRA_DAMAGE_WHEN_DAMAGED;
        common[2].dbf_extraDamage = 1;

        // The enemies' combos and unique moves.
        var chance = C(Co, "乘虚而入", "1", "2", EffectType.DAMAGE, 2, "诱敌得手，本回合临时可用：造成{value}点伤害");
        chance.isTempCpmbo = true;
        var bait = Lasting(C(Co, "卖破绽", "21", "3", EffectType.BUFF, 1, "故意露出破绽，下回合临时获得【乘虚而入】"), "破绽百出", 1);
        bait.temp_combo = chance;
        var poison = Lasting(C(Co, "毒镖", "23", "1", EffectType.DEBUFF, 0, "使你中毒，每回合受到{value}点伤害"), "中毒", 1);
        poison.debuffType = DebuffType.DAMAGE;
        poison.dbf_Damage = 2;
        poison.onEveryRound = true;
        // Both unique moves use move digit 4. The loop below flags them, and they become the
        // unique list of kids[2].
        var shadowKill = Strikes(C(Co, "影·三连杀", "4", "12", EffectType.COMBO_NORMAL, 3, "杀招：连斩三刀，每刀{value}点伤害"), 3, 3);
        shadowKill.hasPreAudioEvent = true;
        var soulCut = C(Co, "影·断魂", "4", "3", EffectType.REAL_ATTACK, 5, "杀招：造成{value}点真实伤害");
        soulCut.isRealAttack = true;
        // heaven uses SP_FORCE with dbf_SpForceWhichHit 1 and carries the Shine prefab as its
        // effect object.
        var heaven = C(Co, "天道", "22", "123", EffectType.DEBUFF, 0, "下回合你只能得到六个攻");
        heaven.debuffType = DebuffType.SP_FORCE;
        heaven.dbf_SpForceWhichHit = 1;
        heaven.hasEffect = true;
        heaven.effectObjects.Add(Shine);
        foreach (var u in new[] { shadowKill, soulCut })
            u.isUniqueCombo = true;

        // All four units share EnemySkeleton and EnemyFighter and differ in hp, hit patterns and
        // combos. Every pattern string has six digits.
        var kids = new List<EnemysSO>
        {
            Unit("木人桩", 40, EnemySkeleton, EnemyFighter, new[] { "123123", "321321" },
                C(Co, "木桩反震", "2", "1", EffectType.DAMAGE, 2, "守住你的攻，反震{value}点伤害")),
            Unit("山贼", 18, EnemySkeleton, EnemyFighter, new[] { "110213", "213011", "321120" },
                Strikes(C(Co, "乱劈", "11", "23", EffectType.COMBO_NORMAL, 2, "连劈两刀，追加两段各{value}点伤害"), 2, 2),
                C(Co, "蛮力", "3", "2", EffectType.DAMAGE, 4, "以破破守，造成{value}点伤害"), bait),
            Unit("刀客·影", 22, EnemySkeleton, EnemyFighter, new[] { "142314", "214321", "431204" }, poison),
            Unit("天道宗师", 26, EnemySkeleton, EnemyFighter, new[] { "221301", "132221", "022130" }, heaven,
                C(Co, "护体", "2", "1", EffectType.SHIELD, 4, "守住你的攻，获得{value}点护盾"),
                C(Co, "天罚", "1", "3", EffectType.DAMAGE, 5, "以攻破破，造成{value}点伤害")),
        };
        // kids[2] is the third unit, the only one whose hit patterns contain digit 4.
        kids[2].hasUnique = true;
        kids[2].unique = new List<Combos> { shadowKill, soulCut };
        // Key 1 is the same value heaven sets in dbf_SpForceWhichHit, and kids[3] is the unit that
        // carries heaven.
        kids[3].htisAfterSpForce[1] = Digits("223223");

        // config is assigned here, before its fields are filled. A Config read made during the
        // rest of Make would see it half built.
        var c = config = ScriptableObject.CreateInstance<TextureConfigure>();
        c.name = "TextureConfigure";
        c.warSaberCombos = war;
        c.longSaberCombos = longs;
        c.singleSaberCombos = single;
        c.commonCombos = common;
        // single[3] and common[1] are the two combos built with Extra, so these are exactly the
        // two extras.
        c.updateExtraCombos = new List<Combos> { single[3].extraCombo[0], common[1].extraCombo[0] };
        c.enemys_Kids = kids;
        // enemys_Kids, enemys_Low and enemys are three separate lists holding the same four
        // EnemysSO instances. Editing a unit shows in all three, but adding to one list does not.
        c.enemys_Low = new List<EnemysSO>(kids);
        c.enemys = new List<EnemysSO>(kids);
        // hero carries war[0], the war style's default combo. playerDefault and player0 carry no
        // combos.
        var hero = Unit("少侠", 60, PlayerSkeleton, PlayerFighter, new[] { "000000" }, war[0]);
        c.players = new List<EnemysSO> { hero };
        c.playerDefault = Unit("玩家", 60, PlayerSkeleton, PlayerFighter, new[] { "000000" });
        c.player0 = Unit("玩家零", 60, PlayerSkeleton, PlayerFighter, new[] { "000000" });
        c.pSkeletonDataAsset = PlayerSkeleton;
        // Each of the four type maps gets one sprite per enum value, named by a prefix plus the
        // value's name.
        foreach (EffectType t in System.Enum.GetValues(typeof(EffectType)))
            c.effectTypeConfigure[t] = S("effect_" + t);
        foreach (BuffType t in System.Enum.GetValues(typeof(BuffType)))
            c.buffTypeConfigure[t] = S("buff_" + t);
        foreach (DebuffType t in System.Enum.GetValues(typeof(DebuffType)))
            c.debuffTypeConfigure[t] = S("debuff_" + t);
        foreach (PassiveType t in System.Enum.GetValues(typeof(PassiveType)))
            c.passiveConfigure[t] = S("passive_" + t);
        // spForceConfigure gets icons for keys 1, 2 and 3.
        for (int i = 1; i <= 3; i++)
            c.spForceConfigure[i] = S("spForce_" + i);
        // Both lists follow the order 攻, 守, 破, which is the order of move digits 1 to 3.
        foreach (var n in new[] { "攻", "守", "破" })
        {
            c.basicSkillMiniIcon.Add(S("mini_" + n));
            c.toWhichSkillIcon.Add(S("to_" + n));
        }
        // Built last, because it references c, hero and the finished combo lists.
        c.saveBasic = Save(c, hero, war, common);
    }

    /// <summary>
    /// The save asset as the last session left it: a war-saber run at the second battle, with a
    /// damage-decline passive and per-round and per-fight shields.
    /// </summary>
    static SaveBasicSO Save(TextureConfigure c, EnemysSO hero, List<Combos> war, List<Combos> common)
    {
        var s = ScriptableObject.CreateInstance<SaveBasicSO>();
        s.name = "SaveBasic";
        s.textureConfigure = c;
        s.playerSaved = hero;
        s.currentBattle = 1;
        s.hp = 60;
        s.hpMax = 60;
        s.stylePP = "WarSaber";
        s.style = Style.WarSaber;
        // GetRange(1, 3) takes war[1] to war[3], everything after the default. With common's three
        // combos added, the pool holds six.
        s.pCombosPool = new List<Combos>(war.GetRange(1, 3));
        s.pCombosPool.AddRange(common);
        // Only war[0] is in playerCombosDic, wrapped in a new OneCombosSaved.
        s.playerCombosDic = new Dictionary<Combos, OneCombosSaved> { { war[0], new OneCombosSaved { combo = war[0] } } };
        s.playerEffectsDic = new Dictionary<Combos, List<OneEffectSaved>>();
        s.pPassiveValueDic = new Dictionary<PassiveType, int> { { PassiveType.Damage_Decline, 1 } };
        // These two combos exist only in this save, not in any list on config. Each maps to a
        // one-item list holding itself.
        var roundShield = C(Style.Common, "金钟罩", "2", "1", EffectType.SHIELD_ON_ROUND_START, 1, "每回合开始获得{value}点护盾");
        var fightShield = C(Style.Common, "护身", "2", "1", EffectType.SHIELD_ON_FIGHTING_START, 2, "战斗开始获得{value}点护盾");
        s.pEffectsPerRound = new List<Combos> { roundShield };
        s.pEPRound_ComboDic = new Dictionary<Combos, List<Combos>> { { roundShield, new List<Combos> { roundShield } } };
        s.pEffectsPerFight = new List<Combos> { fightShield };
        s.pEPFight_ComboDic = new Dictionary<Combos, List<Combos>> { { fightShield, new List<Combos> { fightShield } } };
        return s;
    }

    /// <summary>
    /// A fighter's animations with the events SpineController names; hitAt is when attack_on and
    /// break_on fall, so two fighters with different hitAt never resolve an exchange in the same frame.
    /// </summary>
    static SkeletonDataAsset Skeleton(string name, float hitAt)
    {
        var d = ScriptableObject.CreateInstance<SkeletonDataAsset>();
        d.name = name;
        d.AddAnimation("idle", 1f);
        d.AddAnimation("pre", 1f);
        d.AddAnimation("ready", 0.5f);
        d.AddAnimation("dead1", 1f);
        // Events are (name, time) pairs inside the animation's length; charge1, for example, lasts
        // 0.5 seconds with charge_on at 0.05 and off at 0.3.
        d.AddAnimation("charge1", 0.5f, ("charge_on", 0.05f), ("off", 0.3f));
        for (int i = 1; i <= 3; i++)
        {
            // With hitAt 0.15 and 0.12, the enemy's attack_on fires 0.03 seconds before the
            // player's. The c_attack animations carry only off.
            d.AddAnimation("attack" + i, 0.6f, ("attack_on", hitAt), ("off", 0.4f));
            d.AddAnimation("c_attack" + i, 0.4f, ("off", 0.3f));
        }
        d.AddAnimation("break1", 0.6f, ("break_on", hitAt), ("off", 0.4f));
        // The four reaction animations share a length of 0.45 seconds and an off event at 0.3.
        foreach (var a in new[] { "defense1", "blade1", "hit1", "dodge1" })
            d.AddAnimation(a, 0.45f, ("off", 0.3f));
        return d;
    }

    /// <summary>
    /// The tutorial's steps (battle 0): 9 gives the style's own moves, 0 leaves a slot as it is.
    /// </summary>
    static List<OneGuideInfo> MainGuideSteps() => new List<OneGuideInfo>
    {
        new OneGuideInfo { tempParent = true, tempParentName = "Canvas",
            info = "欢迎来到教学关！\n{攻}克{破}，{破}克{守}，{守}克{攻}。（点击任意处继续）" },
        new OneGuideInfo { battleSwitch = true, pSp = new[] { 9, 0, 0 }, eHits = new[] { 9, 9, 9, 9, 9, 9 },
            isClickInside = true, infoSpot = GuideInfoSpot.up, info = "你的流派已备好六招，点击它出第一招" },
        new OneGuideInfo { tempParent = true, tempParentName = "ButtonGo", waitingForRoundEnd = true, infoSpot = GuideInfoSpot.bottom,
            info = "出满六招后点击#c/wb出招/c#，看看这一回合的交锋" },
        new OneGuideInfo { tempParent = true, tempParentName = "Panel_eCombos", infoType = GuideInfoType.text_picture,
            picture = S("guide_eCombos"), info = "这里是对手的连招，它们将在哪一招生效会标在招式格上" },
        new OneGuideInfo { battleSwitch = true, forceSkill = 2, pSp = new[] { 0, 6, 0 }, eHits = new[] { 1, 1, 0, 0, 0, 0 },
            info = "这回合给你六个{守}，对手先出两{攻}，试试格挡" },
        new OneGuideInfo { tempParent = true, tempParentName = "Canvas", info = "教学结束！点击后进入正式对决" },
    };

    /// <summary>
    /// A single step shown over Panel_eCombos. MakePrefabs builds it into SpForceGuide.
    /// </summary>
    static List<OneGuideInfo> SpForceGuideSteps() => new List<OneGuideInfo>
    {
        new OneGuideInfo { tempParent = true, tempParentName = "Panel_eCombos",
            info = "注意！对手的#c/r天道/c#一旦生效，你下回合只会得到六个{攻}" },
    };

    /// <summary>
    /// The forest's nodes and options with every token AdventureForest reads: {n} goes to node n,
    /// {r} red button, {r1} the stele roll, {rd} its odds, {hp}/{-hp} heal/cost, {cb} the combo,
    /// {maxHp+} raise max Hp, {x} leave.
    /// </summary>
    static void ForestText(AdventureForest f)
    {
        // Node 0 is the start, and 11, 12 and 13 follow from it. The options at nodes 11 and 13
        // contain {0}, which leads back to node 0.
        f.chatDic = new Dictionary<int, string>
        {
            { 0, "你误入一片古林，林中立着一块刻满刀痕的石碑。林间清泉可让你恢复{hp}点Hp。" },
            { 11, "碑上刀意反噬，你走火入魔了！" },
            { 12, "你从刀痕中领悟了新功法【{cb}】！" },
            { 13, "你已身负六门功法，再也领悟不了更多了。" },
        };
        f.optionsDic = new Dictionary<int, List<string>>
        {
            { 0, new List<string> { "{r}{r1}参悟碑上刀痕（走火入魔几率{rd}）", "以血祭碑，强健体魄（Hp-{-hp}，Hp上限+10）{maxHp+}{x}", "饮泉小憩（Hp+{hp}）{x}" } },
            { 11, new List<string> { "强行压制（Hp-{-hp}）{0}", "{x}狼狈离开" } },
            { 12, new List<string> { "{x}带着【{cb}】离开" } },
            { 13, new List<string> { "{0}返回石碑前" } },
        };
        // imagesDic has no entry for node 13.
        f.imagesDic = new Dictionary<int, Sprite> { { 0, S("forest_stele") }, { 11, S("forest_madness") }, { 12, S("forest_insight") } };
    }
}
