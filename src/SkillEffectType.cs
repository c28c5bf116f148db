using UnityEngine;
/// <summary>
/// NONE comes after Common, so it is the last value and not zero.
/// </summary>
public enum Style
{
    WarSaber,//重武
    LongSaber,//长武
    SingleSaber,//单刀
    Dagger,//短武
    Common,//通用
    NONE
}
/// <summary>
/// 效果的提升类型
/// </summary>
public enum SpExtraType
{
    ATTACK,
    DEFENSE,
    BREAK,
    ALL
}

/// <summary>
/// 效果类型
/// </summary>
public enum EffectType
{
    /// <summary>
    /// DAMAGE is the first member, so it is the default value of an unset EffectType field.
    /// </summary>
    DAMAGE,
    /// <summary>
    /// 给自己加护盾
    /// </summary>
    SHIELD,
    /// <summary>
    /// 给自己加积蓄
    /// </summary>
    STOCK,
    /// <summary>
    /// 派生组合后下一轮额外获得
    /// </summary>
    COMBO_NORMAL,
    /// <summary>
    /// 加BUFF效果的攻击
    /// </summary>
    CATTACK,
    /// <summary>
    /// 获取/延长 增益
    /// </summary>
    BUFF,
    /// <summary>
    /// 获取/延长 DEBUFF
    /// </summary>
    DEBUFF,
    /// <summary>
    /// 恢复蓄力值
    /// </summary>
    RECOVER_SP,
    /// <summary>
    /// 恢复蓄力值 当进攻不中断时才会获取
    /// </summary>
    RECOVER_SP_A,
    /// <summary>
    /// 恢复蓄力值 当防御不中断时才会获取
    /// </summary>
    RECOVER_SP_D,
    /// <summary>
    /// 恢复蓄力值 当破防不中断时才会获取
    /// </summary>
    RECOVER_SP_B,
    /// <summary>
    /// 崩手气额外+,后消失
    /// </summary>
    STR_TEMP,
    /// <summary>
    /// EF_TEMP and DEX_TEMP follow STR_TEMP in the same order as STR, EF and DEX in RatioType.
    /// </summary>
    EF_TEMP,
    DEX_TEMP,
    /// <summary>
    /// 额外打断(轮)
    /// </summary>
    ROUND_INTERRUPTION,
    /// <summary>
    /// 自己的护盾值转为攻击力(完全抵消z)
    /// </summary>
    SHIELD_ATTACK,
    /// <summary>
    /// 血量变为3层护盾
    /// </summary>
    HP_TO_3_SHIELD,
    /// <summary>
    /// 下一次技能减少生命值
    /// </summary>
    HP_SELF_DECLINE,
    /// <summary>
    /// 战斗开始获得一次护盾
    /// </summary>
    SHIELD_ON_ROUND_START,
    /// <summary>
    /// 战斗开始时获得护盾
    /// </summary>
    SHIELD_ON_FIGHTING_START,
    /// <summary>
    /// 额外伤害
    /// </summary>
    REAL_ATTACK,
    /// <summary>
    /// PASSIVE is the last member, and passive behaviours are listed separately in PassiveType.
    /// </summary>
    PASSIVE
}

/// <summary>
/// 被动效果类型
/// </summary>
public enum PassiveType
{
    /// <summary>
    /// 减少受到的伤害
    /// </summary>
    Damage_Decline,
    RECOVER_SP_PER_ROUND//每回合恢复蓄力值
}
public enum BuffType { TEMP_COMBO, DODGE }//增益类型
public enum DebuffType { NONE, DAMAGE, EXTRA_DAMAGE_WHEN_DAMAGED, DOUBLE_DAMAGE, HIT_DISABLE, SP_FORCE, FULL_HIT_DAMAGE }//减益类型
public enum BackGroundsType { Roof, AnHui, Gem_UnderKindom, Snow_Bamboo }//场景背景
public enum SceneList { Battle_0 = 2 }//Build Settings 场景序号
public enum BASICSKILLS { ATTACK = 1, DEFENSE = 2, BREAK = 3, GUARD = 4, GHOST = 9 }//1攻 2守 3破 4定 9囧
/// <summary>
/// 比值效果类型
/// </summary>
public enum RatioType
{
    /// <summary>
    /// 恒定值
    /// </summary>
    SOLID = 0,

    /// <summary>
    /// 双方的力量
    /// </summary>
    STR,

    /// <summary>
    /// 双方的内功
    /// </summary>
    EF,

    /// <summary>
    /// 双方的绝技
    /// </summary>
    DEX,

    /// <summary>
    /// 技能释放时已经造成的命中次数
    /// </summary>
    HITS,

    /// <summary>
    /// 当前处在第几轮
    /// </summary>
    ROUND
}
/// <summary>
/// 随机事件类型，字符与读取顺序对应（枚举内容必须与ExcelType中事件的顺序对应）
/// </summary>
public enum RandomEventType { inn, forest, update, enemy, store }

/// <summary>
/// UP类型
/// </summary>
public enum UpdateType
{
    /// <summary>
    /// 等级UP
    /// </summary>
    level,
    /// <summary>
    /// 效果UP
    /// </summary>
    effect,
    /// <summary>
    /// 随机公共技能UP
    /// </summary>
    common_random
}

/// <summary>
/// 引导信息出现方式 之 引导信息位置
/// </summary>
public enum GuideInfoSpot
{
    /// <summary>
    /// The position of guide text on screen is chosen independently of its content type in
    /// GuideInfoType.
    /// </summary>
    centre,
    up,
    bottom,
}
/// <summary>
/// 引导信息出现方式 之 引导信息类型
/// </summary>
public enum GuideInfoType
{
    text,
    text_picture,
}

/// <summary>
/// 技能特效出现位置
/// </summary>
public enum SkillEffectPoint
{
    CENTRE,
    PLAYER_DEFAULT,
    ENEMY_DEFAULT
}
/// <summary>
/// 技能特效类型
/// </summary>
public enum SkillEffectType
{
    SPARK,
    SHAKE,
    ANIMATION
}
/// <summary>
/// 屏幕特效类型
/// </summary>
public enum ScreenEffectType
{
    /// <summary>
    /// NONE is zero, so an unset screen effect means no effect.
    /// </summary>
    NONE,
    SHAKE
}
/// <summary>
/// 图标类型
/// </summary>
public enum EffectIconType
{
    /// <summary>
    /// OTHER is zero, so it is the fallback for any icon that is not explicitly classified.
    /// </summary>
    OTHER,
    EFFECT,
    BUFF,
    DEBUFF//减益
}
