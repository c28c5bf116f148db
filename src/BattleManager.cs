/*
 * Runs the duel scene as a persistent singleton that owns both fighters' numbers, their combo
 * lists and the UI that shows them. Start sets up a fight either fresh from the chosen style's
 * default combo or from the save asset, fills the combo panels and subscribes to the event bus.
 * After that each round follows one path: RefreshEnemyHitInThisRound fixes the enemy's six moves,
 * FightInHit resolves one slot per call by matching combos and running the case picked by the two
 * moves, and the ROUND_END event swaps temporary combos, advances Round and draws the next
 * pattern. RoundEnd decides victory or defeat, and LoadBattle with LoadEnemy moves on to the next
 * opponent or retries the current one. The shared instances of SpManager, FightingTimer,
 * EffectsAssembly and EventManager are read and called throughout, and most property setters push
 * their new value into a Text or Slider, so writes should go through the properties rather than
 * the backing fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;
using Sirenix.OdinInspector;
using DG.Tweening;


/// <summary>
/// Implements IListener so that OnEvent receives the bus events Start registers; those events drive
/// round ends and the result popup's fade.
/// </summary>
public class BattleManager : MonoBehaviour, IListener
{
    #region 0-Basic

    /// <summary>
    /// Holds the first BattleManager to wake; Awake keeps it alive across scene loads and the
    /// Instance getter returns it.
    /// </summary>
    private static BattleManager instance;

    //0-1-AWake
    private void Awake() {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            // DestroyImmediate on this removes only the duplicate component, so its GameObject and
            // any other components on it remain in the new scene.
            DestroyImmediate(this);
        }
    }
    
    /// <summary>
    /// The setter's empty body discards any assignment, so only Awake can set the instance.
    /// </summary>
    public static BattleManager Instance {
        get { return instance; }
        set { }
    }
    
    //0-2-1-InBattle
    #endregion
    [TitleGroup("指示文本", alignment: TitleAlignments.Centered)]
    [BoxGroup("指示文本/一般")]
    public int defaultBattle = 0;
    /// <summary>
    /// Backing field for Round: counts rounds within the current fight from 0, and writes through
    /// Round also rewrite roundText.
    /// </summary>
    private int round = 0;
    
    /// <summary>
    /// Index into enemys of the opponent being fought; read and written through CurrentBattle so
    /// the stage label stays in step.
    /// </summary>
    private int currentBattle = 0;       
    public Text roundText;               
    /// <summary>
    /// One marker per slot of a round; HitSpotNow lights index spot here and the same index in
    /// eSpotArray, so eSpotArray must be at least as long as this array.
    /// </summary>
    public Image[] pSpotArray;            
    public Image[] eSpotArray;
    

    /// <summary>
    /// Start refills this from textureConfigure.players; the fresh-start path reads players[0] for
    /// the starting HP and, when there is no CombosFinder, for its combos.
    /// </summary>
    [BoxGroup("角色集合", ShowLabel = false)] 
    public List<EnemysSO> players;//Player出招表集合
    /// <summary>
    /// Start points this at textureConfigure.playerDefault, so clearing or adding to its combos
    /// list changes that asset's list too.
    /// </summary>
    [BoxGroup("角色集合")] 
    public EnemysSO currentPlayer;//玩家出招表

    /// <summary>
    /// The run's opponents in order, rebuilt by Start from the list chosen by the "enemyLevel"
    /// pref; CurrentBattle indexes it and its last index marks the final fight.
    /// </summary>
    [BoxGroup("角色集合")] 
    public List<EnemysSO> enemys;//所有敌人集合
    /// <summary>
    /// A working copy of the current opponent: Start and LoadEnemy copy stats into it, so damage to
    /// its hp leaves the enemys entries untouched. Update falls back to an asset entry while it is
    /// null.
    /// </summary>
    [BoxGroup("角色集合")] 
    public EnemysSO currentEnemy;
    [BoxGroup("角色集合")] 
    public Text enemyNameText;

    #region 护盾相关
    
    /// <summary>
    /// Backing fields for Shield and EnemyShield; LoadBattle zeroes both between fights.
    /// </summary>
    private int shield = 0;
    private int enemyShield = 0;
    [HideInInspector]
    public Text playerShieldText;
    
    #endregion
    
    #region 玩家数值相关

    /// <summary>
    /// hp is written only through Hp, whose setter caps it at hpMax but has no lower bound;
    /// RoundEnd treats 0 or less as defeat.
    /// </summary>
    [TitleGroup("数值面板", alignment: TitleAlignments.Centered)]
    [BoxGroup("数值面板/玩家", ShowLabel = false), LabelText("<color=#2EB1FF>玩家</color>")]
    private int hp = 10;
    /// <summary>
    /// Upper bound applied by the Hp setter and shown after the slash in playerHpText; Start
    /// replaces this starting value.
    /// </summary>
    public int hpMax = 80;

    /// <summary>
    /// HP snapshot for retries: LoadBattle stores it after the between-fight heal and restores Hp
    /// from it when a fight is reloaded, and Start sets it to the starting HP outside continue
    /// mode.
    /// </summary>
    [BoxGroup("数值面板/玩家")]
    public int hpTemp = 10;
    [HideInInspector]
    public Text playerHpText;

    /// <summary>
    /// Base strength; case 19 of FightInHit deals Str plus PStrTemp as plain damage.
    /// </summary>
    private int str = 1;
    [HideInInspector]
    public Text playerStrText;

    private int ef = 1;
    [HideInInspector]
    public Text playerEfText;

    private int dex = 1;
    [HideInInspector]
    public Text playerDexText;
    
    #endregion
    
    #region 敌人数值相关
    
    [BoxGroup("数值面板/敌人", ShowLabel = false), LabelText("<color=#FF8135>对手</color>")]
    public Text enemyHpText;
    public Text enemyShieldText;
    [HideInInspector]
    public Text currentBattleText;
    [HideInInspector]
    public Text enemyCurrentHits;
    /// <summary>
    /// Result popup: RoundEnd shows it on victory or defeat, and the UIBlack_Fade_Next handler
    /// hides it again.
    /// </summary>
    public GameObject popup;

    #endregion
    
    #region 招式相关

    /// <summary>
    /// The enemy's six moves for the current round, one per slot. RefreshEnemyHitInThisRound fills
    /// it and replaces any 0 with a random 1 to 3, and FightInHit and both tip detectors read it by
    /// slot index.
    /// </summary>
    [HideInInspector]
    public int[] enemyHitInThisRound = new int [6];//当回合敌人出招表

    /// <summary>
    /// Grows by one entry per FightInHit call and is cleared in RoundEnd. The combo history check
    /// reads it by slot number, so entry k must be slot k, which holds only while FightInHit is
    /// called for slots 0, 1, 2 and so on in order.
    /// </summary>
    public List<int> playerHitsOrder;//按顺序存储已遍历下落Spot的击中类型
    /// <summary>
    /// The enemy's resolved moves, kept in step with playerHitsOrder under the same order rule.
    /// </summary>
    public List<int> enemyHitsOrder;//按顺序存储已遍历下落Spot的击中类型

    /// <summary>
    /// The player's active combos that FightInHit tests; each non-extra one needs a pCombosLvl key,
    /// because CombosStart reads its level through the dictionary indexer, which throws on a
    /// missing key.
    /// </summary>
    [ BoxGroup("招式信息集合", ShowLabel = false)] 
    public List<Combos> currentCombos = new List<Combos>();
    
    [HideInInspector]
    public Text pOrderText;
    [HideInInspector]
    public Text eOrderText;

    [HideInInspector]
    public List<Combos> playerCombosList;

    /// <summary>
    /// Parents of the combo list entries. Player entries carry ComboMiniInfoBtn and enemy entries
    /// CommboInfoBtn, and the shake, delete and detect loops fetch that component from every child
    /// without a null check.
    /// </summary>
    [HideInInspector] 
    public GameObject playerComboList;
    [HideInInspector]
    public GameObject enemyComboList;
    [HideInInspector]
    public Object comboListElement;
    public Object pComboListEleV10;

    [HideInInspector]
    public List<Object> effectsPrefabs = new List<Object>();//所有特效预制件
    [HideInInspector]
    private GameObject particleFather;                    //特效父物体
    [HideInInspector]
    public Object sparkParticle;
    public Object defenseSpark;
	#endregion
    
    #region 浮动文字随即伤害相关

    [HideInInspector]
    public GameObject playerFTParent;
    [HideInInspector]
    public GameObject enemyFTParent;
    [HideInInspector]
    public Object floatText;
    /// <summary>
    /// Level per player combo: Start fills it from each combo's level field, ROUND_END adds and
    /// removes temporary combos, and CombosStart passes the value to GetMixedEffectRatio. Entries
    /// go in through Dictionary.Add, which throws if the combo is already a key.
    /// </summary>
    [BoxGroup("等级字典")]
    public Dictionary<Combos, int> pCombosLvl = new Dictionary<Combos, int>();
    /// <summary>
    /// Start seeds one null value per starting combo.
    /// </summary>
    [BoxGroup("附魔字典")]
    public Dictionary<Combos, Combos> pCombosExtra = new Dictionary<Combos, Combos>();



    #endregion

    #region 临时力量、内力、敏捷相关

    /// <summary>
    /// Temporary stat bonuses for both sides, written through the PStrTemp-style properties so
    /// their badges update; RoundEnd sets all six back to 0, so a bonus lasts until the end of the
    /// round.
    /// </summary>
    private int pStrTemp = 0;
    private int pEfTemp = 0;
    private int pDexTemp = 0;
    private int eStrTemp = 0;
    private int eEfTemp = 0;
    private int eDexTemp = 0;

    [HideInInspector] 
    public Text pStrTempText;
    [HideInInspector]
    public Text pEfTempText;
    [HideInInspector]
    public Text pDexTempText;
    [HideInInspector]
    public Text eStrTempText;
    [HideInInspector]
    public Text eEfTempText;
    [HideInInspector]
    public Text eDexTempText;
    

    #endregion

    #region 临时连招相关
    /// <summary>
    /// Player combos to join at the next ROUND_END with the stored level. The handler adds every
    /// key to currentCombos but does not clear this map; a key whose combo has isTempCpmbo set is
    /// removed from the map, from currentCombos and from pCombosLvl at the following ROUND_END.
    /// </summary>
    public Dictionary<Combos, int> pTempCombosDic = new Dictionary<Combos, int>();
    /// <summary>
    /// Like pTempCombosDic, but cleared right after its keys are added, so each entry is added
    /// once.
    /// </summary>
    public Dictionary<Combos, int> pTempCombosDic2 = new Dictionary<Combos, int>();
    /// <summary>
    /// Enemy combos to add to currentEnemy.combos at the next ROUND_END. Entries are removed as
    /// they are added and the map is then cleared; no real level is used, since enemy combos always
    /// act at level 0 in CombosStart.
    /// </summary>
    public Dictionary<Combos, int> eTempCombosDic = new Dictionary<Combos, int>();
    public Dictionary<Combos, int> eTempCombosDic2 = new Dictionary<Combos, int>();



    #endregion

    #region 持续效果与存档集合
    public List<Combos> pEffectsPerFight = new List<Combos>();
    public Dictionary<Combos, List<Combos>> pEPFight_ComboDic = new Dictionary<Combos, List<Combos>>();
    public List<Combos> eEffectsPerFight = new List<Combos>();
    /// <summary>
    /// RefreshEnemyHitInThisRound hands this list to EffectsAssembly.FightRoundHitEffetsBasic each
    /// time it draws a pattern, including the draws made by Start and LoadEnemy.
    /// </summary>
    public List<Combos> pEffectsPerRound = new List<Combos>();
    public Dictionary<Combos, List<Combos>> pEPRound_ComboDic = new Dictionary<Combos, List<Combos>>();
    public Dictionary<PassiveType, int> pPassiveValueDic = new Dictionary<PassiveType, int>();
    public List<Combos> eEffectsPerRound = new List<Combos>();
    public List<Combos> pcombosPoolForContinueMode = new List<Combos>();
    public Dictionary<Combos, OneCombosSaved> playerCombosDic = new Dictionary<Combos, OneCombosSaved>();
    public Dictionary<Combos, List<OneEffectSaved>> playerEffectsDic = new Dictionary<Combos, List<OneEffectSaved>>();
    #endregion

    #region 优势伤害系统
    //开关
    [BoxGroup("优势伤害/战斗中生效")]
    [LabelText("<color=#FFD728>优势系统</color>")]
    private bool advanceSysOn = false;
    //优势伤害显示
    [BoxGroup("优势伤害/战斗中生效")] private int advanceValue = 1;
    [BoxGroup("优势伤害/战斗中生效"), HideLabel]
    [HideInInspector]
    public GameObject advanceDetailGO;

    /// <summary>
    /// Writing the flag also shows or hides advanceDetailGO, so that object must be assigned before
    /// the first write.
    /// </summary>
    public bool AdvanceSysOn
    {
        get { return advanceSysOn; }
        set {
            advanceSysOn = value;
            advanceDetailGO.SetActive(value);
        }
    }

    /// <summary>
    /// Negative values are stored as 0 before display: assigning -3 stores 0 and the label shows 0.
    /// </summary>
    public int AdvanceValue
    {
        get { return advanceValue; }
        set
        {
            advanceValue = value;
            if(advanceValue <0)
            {
                advanceValue = 0;
            }
            advanceDetailGO.GetComponent<Text>().text = $"优势伤害：{advanceValue}";
        }
    }
    #endregion
    
    #region 图标数据

    /// <summary>
    /// Numeral tables for GetHanNumber: GeWeiShu holds the units 1 to 9 after an empty entry for 0,
    /// and ShiWeiShu holds the tens from 10 to 100 indexed by value / 10, so together they cover 1
    /// to 109.
    /// </summary>
    private string[] GeWeiShu = new[]{"", "一", "二", "三", "四", "五", "六", "七", "八", "九"};
    private string[] ShiWeiShu = new[] { "", "十", "二十", "三十", "四十", "五十", "六十", "七十", "八十", "九十", "一百" };
    /// <summary>
    /// GetEffectIcon reads indexes 0 to 6, so this list needs at least seven sprites.
    /// </summary>
    public List<Sprite>effectIcons;
    /// <summary>
    /// Picks a sprite in order of precedence: a legend combo gets index 6, a combo with its own
    /// effectIcon gets that icon, and only then does effectType choose from the table. Damage,
    /// normal combo and CATTACK share index 0, shield uses 1 and the four SP recovery types use 2
    /// to 5. The BUFF, DEBUFF and default arms read combo.effectIcon, so they need a combo, and for
    /// a set combo they are reached only when its own icon is null.
    /// </summary>
    public Sprite GetEffectIcon(EffectType effectType = EffectType.DAMAGE, Combos combo = null)
    {
        if (combo != null && combo.isLegend)
        {
            return effectIcons[6];
        }
        else if (combo != null && combo.effectIcon != null)
        {
            return combo.effectIcon;
        }
        switch (effectType)
        {
            case EffectType.DAMAGE:
                return effectIcons[0];
            case EffectType.COMBO_NORMAL:
                return effectIcons[0];
            case EffectType.CATTACK:
                return effectIcons[0];
            case EffectType.SHIELD:
                return effectIcons[1];
            case EffectType.RECOVER_SP:
                return effectIcons[2];
            case EffectType.RECOVER_SP_A:
                return effectIcons[3];
            case EffectType.RECOVER_SP_D:
                return effectIcons[4];
            case EffectType.RECOVER_SP_B:
                return effectIcons[5];
            case EffectType.BUFF:
                return combo.effectIcon;
            case EffectType.DEBUFF:
                return combo.effectIcon;
            default:
                return combo.effectIcon;
        }
    }
    
    /// <summary>
    /// Builds the rich-text number shown under a combo's icon. lvlUp wraps it in a green tag and
    /// isRealAttack adds a blue tag on the damage-like types. Most types show
    /// GetMixedEffectRatio(false, lvl, lvlUp); types with nothing to show return an empty string,
    /// unlisted sub-types return null and an unlisted effect type returns "??".
    /// </summary>
    public string GetEffectValueUnderIcon(Combos combo,int lvl=0,bool lvlUp = false)
    {

        string iconTurnColor;
        string iconTurnColor2;
        if (lvlUp)
        {
            iconTurnColor = "<color=#26E786>";
            iconTurnColor2 = "</color>";
        }
        else
        {
            iconTurnColor = "";
            iconTurnColor2 = "";
        }
        string threeColor;
        string threeColor2;
        if (combo.isRealAttack)
        {
            threeColor = "<color=#41C0FF>";
            threeColor2 = "</color>";
        }
        else
        {
            threeColor = "";
            threeColor2 = "";
        }
        
        switch (combo.effectType)
        {
            case EffectType.DAMAGE:
                return $"{iconTurnColor}{threeColor}{combo.GetMixedEffectRatio(false,lvl,lvlUp)}{threeColor2}{iconTurnColor2}";
            case EffectType.SHIELD:
                return $"{iconTurnColor}{combo.GetMixedEffectRatio(false,lvl,lvlUp)}{iconTurnColor2}";
            case EffectType.STOCK:
                return $"{iconTurnColor}{combo.GetMixedEffectRatio(false,lvl,lvlUp)}{iconTurnColor2}";
            case EffectType.COMBO_NORMAL:
                switch (combo.ratioType)
                {
                    case RatioType.SOLID:
                        // SOLID normal combos show the hit count and the per-hit damage, the
                        // latter computed here rather than through GetMixedEffectRatio: with
                        // cN_ComboTimes 4, effectRatio 3, updateCN_Damage 2 and lvl 1 the label
                        // reads 4×5.
                        return $"{threeColor}{combo.cN_ComboTimes}×{iconTurnColor}{combo.effectRatio+(combo.updateCN_Damage*lvl)}{threeColor2}{iconTurnColor2}";
                    case RatioType.STR:
                        // STR normal combos show only the per-hit value, the same effectRatio plus
                        // updateCN_Damage times lvl.
                        return $"{iconTurnColor}{threeColor}{combo.effectRatio+combo.updateCN_Damage*lvl}{threeColor2}{iconTurnColor2}";
                    default:
                        return null;
                }
            case EffectType.CATTACK:
                return $"{iconTurnColor}{combo.GetMixedEffectRatio(false,lvl,lvlUp)}{iconTurnColor2}";
            case EffectType.BUFF:
                switch (combo.buffType)
                {
                    case BuffType.TEMP_COMBO:
                        return "";
                    case BuffType.DODGE:
                        return $"{iconTurnColor}{combo.GetMixedEffectRatio(false,lvl,lvlUp)}{iconTurnColor2}";
                    default:
                        return null;
                }
            case EffectType.DEBUFF:
                switch (combo.debuffType)
                {
                    case DebuffType.DAMAGE:
                        return $"{iconTurnColor}{threeColor}{combo.GetMixedEffectRatio(false,lvl,lvlUp)}{threeColor2}{iconTurnColor2}";
                    case DebuffType.EXTRA_DAMAGE_WHEN_DAMAGED:
                        return $"{iconTurnColor}{threeColor}{combo.GetMixedEffectRatio(false,lvl,lvlUp)}{threeColor2}{iconTurnColor2}";
                    case DebuffType.SP_FORCE:
                        return "";
                    case DebuffType.FULL_HIT_DAMAGE:
                        // Unlike its siblings, FULL_HIT_DAMAGE passes false as the last
                        // GetMixedEffectRatio argument even when lvlUp is set, while still taking
                        // the green tag.
                        return $"{iconTurnColor}{threeColor}{combo.GetMixedEffectRatio(false,lvl,false)}{threeColor2}{iconTurnColor2}";
                    default:
                        return null;
                }
            case EffectType.RECOVER_SP:
                return $"{iconTurnColor}{combo.GetMixedEffectRatio(false,lvl,lvlUp)}{iconTurnColor2}";
            case EffectType.RECOVER_SP_A:
                return $"{iconTurnColor}{combo.GetMixedEffectRatio(false,lvl,lvlUp)}{iconTurnColor2}";
            case EffectType.RECOVER_SP_D:
                return $"{iconTurnColor}{combo.GetMixedEffectRatio(false,lvl,lvlUp)}{iconTurnColor2}";
            case EffectType.RECOVER_SP_B:
                return $"{iconTurnColor}{combo.GetMixedEffectRatio(false,lvl,lvlUp)}{iconTurnColor2}";
            case EffectType.STR_TEMP:
                return $"{combo.GetMixedEffectRatio(false,lvl,lvlUp)}";
            case EffectType.EF_TEMP:
                return $"{combo.GetMixedEffectRatio(false,lvl,lvlUp)}";
            case EffectType.DEX_TEMP:
                return $"{combo.GetMixedEffectRatio(false,lvl,lvlUp)}";
            case EffectType.SHIELD_ATTACK:
                return "";
            case EffectType.ROUND_INTERRUPTION:
                return "";
            case EffectType.HP_TO_3_SHIELD:
                return $"{iconTurnColor}{combo.GetMixedEffectRatio(false,lvl,lvlUp)}{iconTurnColor2}";
            case EffectType.HP_SELF_DECLINE:
                // Self HP loss is wrapped in a crimson tag outside the lvlUp tag.
                return $"<color=#DC143C>{iconTurnColor}{combo.GetMixedEffectRatio(false,lvl,lvlUp)}{iconTurnColor2}</color>";
            case EffectType.SHIELD_ON_ROUND_START:
                return $"{iconTurnColor}{combo.GetMixedEffectRatio(false,lvl,lvlUp)}{iconTurnColor2}";
            case EffectType.SHIELD_ON_FIGHTING_START:
                return $"{iconTurnColor}{combo.GetMixedEffectRatio(false,lvl,lvlUp)}{iconTurnColor2}";
            case EffectType.REAL_ATTACK:
                return $"{iconTurnColor}{threeColor}{combo.GetMixedEffectRatio(false,lvl,lvlUp)}{threeColor2}{iconTurnColor2}";
            case EffectType.PASSIVE:
                switch (combo.passiveType)
                {
                    case PassiveType.RECOVER_SP_PER_ROUND:
                        return $"{iconTurnColor}{threeColor}{combo.GetMixedEffectRatio(false,lvl,lvlUp)}{threeColor2}{iconTurnColor2}";
                    
                    default:
                        return null;
                }
            
            default:
                return $"??";
        }
    }
    [BoxGroup("招式信息集合")]
    public Sprite[] basicSkillIcons;
    /// <summary>
    /// Maps a move code to its base icon: codes 0 to 4 use the same index, code 9 uses index 5, and
    /// any other code returns null, so basicSkillIcons needs six sprites.
    /// </summary>
    public Sprite GetBasicSkillIcon(int hit)
    {
        switch (hit)
        {
            case 0:
                return basicSkillIcons[0];
            case 1:
                return basicSkillIcons[1];
            case 2:
                return basicSkillIcons[2];
            case 3:
                return basicSkillIcons[3];
            case 4:
                return basicSkillIcons[4];
            case 9:
                return basicSkillIcons[5];
            default:
                return null;
        }
    }
    #endregion

    #region 场景引用

    [HideInInspector]
    public GameObject randomComboPool;
    [HideInInspector]
    public GameObject playerBuffersMother;
    [HideInInspector]
    public GameObject enemyBuffersMother;
    [HideInInspector]
    public Object bufferClone;
    [HideInInspector]
    public Object debufferClone;
    /// <summary>
    /// Where Spark draws the clash sparks in FightInHit; Start finds it by name and the
    /// SCENE_LOADED handler finds it again after a load.
    /// </summary>
    public GameObject centre;
    /// <summary>
    /// Anchor points on the two Spine characters where combo effects spawn; Start reads them from
    /// FightingTimer's controllers, and LoadBattle and FindEnemySpot fill them again only while
    /// they are null.
    /// </summary>
    public GameObject playerSpot;
    public GameObject enemySpot;
    /// <summary>
    /// Indexes 0 and 2 track the player and 1 and 3 the enemy; 0 and 1 show HP at once, while 2 and
    /// 3 lag and drain toward it in Update.
    /// </summary>
    public Slider[] hpSliders;
    [HideInInspector]
    public GameObject battleField;
    public Image[] eHitsImages;
    public Image[] pHitsImages;
    [HideInInspector]
    public TextureConfigure textureConfigure;
    public GameObject mapController;
    public Object guideManager;
    public Object spForceGuide;
    /// <summary>
    /// Dodge charges: each normal-mode enemy combo call and each UniqueCombo call aimed at the
    /// player spends one instead of landing, and LoadBattle resets the count to 0.
    /// </summary>
    public int pDodgeLayer;
    public PlayerCombosPool playerCombosPool;
    /// <summary>
    /// Label of the last resolved situation, overwritten by FightInHit's switch and then by each
    /// combo that CombosStart and UniqueCombo process.
    /// </summary>
    [HideInInspector]
    public string situationTemp;
    [HideInInspector]
    public string programTemp;
    /// <summary>
    /// Set by RefreshComboList and cleared by the VICTORY and DEFEAT cases of OnEvent.
    /// </summary>
    private bool isEComboTipRefreshed;
    private Dictionary<Combos, Dictionary<int, int>> pCombosHasOnInSomeHit;

    #endregion

    #region 方法部分

    /// <summary>
    /// The order of steps matters: enemy lists and the player's combos are set before
    /// RefreshEnemyHitInThisRound and RefreshComboList run, because the tip detection they trigger
    /// reads enemyHitInThisRound and the list entries.
    /// </summary>
    private void Start()
    {
        //播放黑屏
        EventManager.Instance.PostNotification(EVENT_TYPE.UIBlack_Fade_Out, this);
        
        // Found by name in the loaded scene; Start and LoadBattle write the opponent's name into
        // it.
        enemyNameText = GameObject.Find("Text_eName").GetComponent<Text>();

        // With the "GuideMain" pref at 1 the guide is spawned under the Canvas and defaultBattle
        // keeps its inspector value; otherwise defaultBattle becomes 1 and the first fight skips
        // enemy 0. Start sets the pref back to 0 near its end, so the guide appears once each time
        // the pref is raised.
        if (PlayerPrefs.GetInt("GuideMain") == 1)
        {
            var inst = ((GameObject)Instantiate(guideManager, GameObject.Find("Canvas").transform, false)).GetComponent<GuideManager>();
            inst.isMainGuide = true;
        }
        else
        {
            defaultBattle = 1;
        }
        PlayerPrefs.SetFloat("battle_UI_alpha_bottom",0.75f);
        // A provisional cap; the fresh-start path below lowers it to the starting HP.
        hpMax = textureConfigure.playerDefault.hp;
        centre = GameObject.Find("Centre");
        playerSpot = FightingTimer.Instance.p_SpineController.playerSpot;
        enemySpot = FightingTimer.Instance.e_SpineController.playerSpot;
        // The full battle setup runs only in the scene with build index 2; in any other scene only
        // the name label and the save step at the end of Start run.
        if (SceneManager.GetActiveScene().buildIndex == 2)
        {
            #region 读取这一关敌人、玩家信息
            enemys.Clear();
            // "enemyLevel" picks the opponent list: 0 enemys_Kids, 1 enemys_Low, 2 enemys. Any
            // other value leaves enemys empty, and the enemys[defaultBattle] reads below then
            // throw.
            var sY = PlayerPrefs.GetInt("enemyLevel");
            switch (sY)
            {
                case 0:
                    foreach (var o in textureConfigure.enemys_Kids)
                    {
                        enemys.Add(o);
                    }
                    break;
                case 1:
                    foreach (var o in textureConfigure.enemys_Low)
                    {
                        enemys.Add(o);
                    }
                    break;
                case 2:
                    foreach (var o in textureConfigure.enemys)
                    {
                        enemys.Add(o);
                    }
                    break;
            }

            players.Clear();
            foreach (var o in textureConfigure.players)
            {
                players.Add(o);
            }
            currentPlayer = textureConfigure.playerDefault;
            
            #endregion
            
            #region 这堆图标存在的意义就是让它保持在前几
            //这堆图标存在的意义就是让它保持在前几
            
            //玩家
            for (int i = 1; i <= 6; i++)
            {
                // Panels are added in name order 1 to 6, so list index k is the panel for slot k
                // that the tip detectors look up by slot.
                pComboTipsParentsV10.Add(
                    GameObject.Find(string.Format("pnl_pComboTips{0}", i))
                        .GetComponent<PlayerComboTipsMother>());
            }
            //敌人-第一套
            eComboTipsParentsV10.Add(GameObject.Find("pnl_eComboTips1").GetComponent<EnemyComboTipsMother>());
            // Enemy tip panels follow the same slot order; KeepPlayerComboDetect indexes this list
            // by SpManager.hitSpot, so it needs an entry for every slot of a round.
            eComboTipsParentsV10.Add(GameObject.Find("pnl_eComboTips2").GetComponent<EnemyComboTipsMother>());
            eComboTipsParentsV10.Add(GameObject.Find("pnl_eComboTips3").GetComponent<EnemyComboTipsMother>());
            eComboTipsParentsV10.Add(GameObject.Find("pnl_eComboTips4").GetComponent<EnemyComboTipsMother>());
            eComboTipsParentsV10.Add(GameObject.Find("pnl_eComboTips5").GetComponent<EnemyComboTipsMother>());
            eComboTipsParentsV10.Add(GameObject.Find("pnl_eComboTips6").GetComponent<EnemyComboTipsMother>());
            
            #endregion

            
            //如果是前两关，玩家的连招重置->否则读档
            if (CurrentBattle == 0|| CurrentBattle == 1)
            {

                // Fresh start: currentPlayer is the playerDefault asset, so its combo list is
                // cleared and rebuilt with one default combo. With CombosFinder present the
                // "style" pref picks which; an unmatched style adds none, and
                // currentPlayer.combos[0] below needs at least one entry.
                currentPlayer.combos.Clear();
                if (CombosFinder.Instance != null)
                {
                    switch (PlayerPrefs.GetString("style"))
                    {
                        case "WarSaber":
                            currentPlayer.combos.Add(CombosFinder.Instance.warSbDefaultCombo);
                            break;
                        case "LongSaber":
                            currentPlayer.combos.Add(CombosFinder.Instance.longSbDefaultCombo);
                            break;
                        case "SingleSaber":
                            currentPlayer.combos.Add(CombosFinder.Instance.singleSbDefaultCombo);
                            break;
                        case "Common":
                            // Random.Range with int bounds excludes the upper one, so this draws
                            // 1, 2 or 3 with equal chance and the default arm is not reached.
                            switch (Random.Range(1, 4))
                            {
                                case 1:
                                    currentPlayer.combos.Add(CombosFinder.Instance.warSbDefaultCombo);
                                    break;
                                case 2:
                                    currentPlayer.combos.Add(CombosFinder.Instance.longSbDefaultCombo);
                                    break;
                                case 3:
                                    currentPlayer.combos.Add(CombosFinder.Instance.singleSbDefaultCombo);
                                    break;
                                default:
                                    currentPlayer.combos.Add(CombosFinder.Instance.longSbDefaultCombo);
                                    break;
                            }
                            break;
                    }
                    
                }
                else
                {
                    // Without CombosFinder the player starts with every combo of players[0].
                    for (int i = 0; i < players[0].combos.Count; i++)
                    {
                        currentPlayer.combos.Add(players[0].combos[i]);
                    }
                }
                
                Round = 0;
                CurrentBattle = defaultBattle;
                // Hp is set, hpMax is lowered to the clamped value, then Hp is set again, so both
                // end at the smaller of players[0].hp and the cap from playerDefault: with a cap
                // of 80 and players[0].hp 60 both become 60; with players[0].hp 100 the first
                // write clamps to 80 and both stay 80.
                Hp = players[0].hp;
                hpMax = Hp;
                Hp = players[0].hp;
                currentCombos.Clear();
                currentCombos.Add(currentPlayer.combos[0]);
                //敌人
                currentEnemy = new EnemysSO();
                currentEnemy.unitName = enemys[defaultBattle].unitName; 
                currentEnemy.hasUnique = enemys[defaultBattle].hasUnique;
                currentEnemy.unique = enemys[defaultBattle].unique;
                currentEnemy.hp = enemys[defaultBattle].hp;
                currentEnemy.str = enemys[defaultBattle].str;
                currentEnemy.ef = enemys[defaultBattle].ef;
                currentEnemy.dex = enemys[defaultBattle].dex;
                currentEnemy.htisAfterSpForce = enemys[defaultBattle].htisAfterSpForce;
                //sliders
    
                hpSliders[1].maxValue = currentEnemy.hp;
                hpSliders[3].maxValue = currentEnemy.hp;
                currentEnemy.hits = enemys[defaultBattle].hits;
                currentEnemy.combos = new List<Combos>(enemys[defaultBattle].combos);
                
            }
            else
            {
                // Past the first two stages LoadBattle(true) advances to the next opponent,
                // including the between-fight heal.
                LoadBattle(true);
            }
            
            // Continue mode with a save restores state from the save asset; otherwise the player's
            // starting combos are taken out of the save asset's combo pool after CombosFinder has
            // set it up, so they are not offered a second time.
            if (PlayerPrefs.GetInt("Saved") == 1 && PlayerPrefs.GetInt("ContinueMode") == 1)
            {
                textureConfigure.saveBasic.LoadSavedState(this);
            }
            else
            {
                if (CombosFinder.Instance != null)
                {
                    //筛选洗牌池！
                    CombosFinder.Instance.SetStyleForSavePool();
                    for (int j = 0; j < currentCombos.Count; j++)
                    { 
                        
                        if (textureConfigure.saveBasic.pCombosPool.Contains(currentCombos[j]))
                        {
                            textureConfigure.saveBasic.pCombosPool.Remove(currentCombos[j]);
                        }
                    }
                }
            }
            
            // The round pattern must exist before RefreshComboList, whose detection calls read
            // enemyHitInThisRound.
            RefreshEnemyHitInThisRound();
            RefreshComboList();
            particleFather = GameObject.Find("ParticleFather");
            // These registrations route round starts and ends, combo events, random events, the
            // popup's fade and scene loads to OnEvent.
            EventManager.Instance.AddListener(EVENT_TYPE.ROUND_START, this);
            EventManager.Instance.AddListener(EVENT_TYPE.ROUND_END, this);
            EventManager.Instance.AddListener(EVENT_TYPE.COMBO_ON, this);
            EventManager.Instance.AddListener(EVENT_TYPE.COMBO_OFF, this);
            EventManager.Instance.AddListener(EVENT_TYPE.SCENE_LOADED, this);
            EventManager.Instance.AddListener(EVENT_TYPE.RANDOM_EVENT_ON, this);
            EventManager.Instance.AddListener(EVENT_TYPE.UIBlack_Fade_Next, this);
            
            //sliders
            if (PlayerPrefs.GetInt("Saved") != 1 || PlayerPrefs.GetInt("ContinueMode") != 1)
            {
                hpSliders[0].maxValue = Hp;
                hpSliders[0].value = Hp;
                hpSliders[2].maxValue = Hp;
                hpSliders[2].value = Hp;
            }
            hpSliders[1].maxValue = currentEnemy.hp;
            hpSliders[1].value = currentEnemy.hp;
            hpSliders[3].maxValue = currentEnemy.hp;
            hpSliders[3].value = currentEnemy.hp;
            
            // The retry snapshot starts at the starting HP unless the save restored it.
            if (PlayerPrefs.GetInt("Saved") != 1 || PlayerPrefs.GetInt("ContinueMode") != 1)
            {
                hpTemp = Hp;
            }
            
            //等级字典
            //玩家
            for (int i = 0; i < currentCombos.Count; i++)
            {
                pCombosLvl.Add(currentCombos[i], currentCombos[i].level);
                print($"技能等级字典：【{currentCombos[i].comboName}】等级<{pCombosLvl[currentCombos[i]]}>");
            }
            //附魔字典
            //玩家
            for (int i = 0; i < currentCombos.Count; i++)
            {
                // The extra-effect map gets the same keys with null values, under the same
                // no-duplicate rule.
                pCombosExtra.Add(currentCombos[i], null);
                print($"技能额外效果字典：【{currentCombos[i].comboName}】效果：【{pCombosExtra[currentCombos[i]]}】");
            }
            // Test buttons: the first sets enemy hp to 0 and the second Hp to 0, each calling
            // SpManager.BladeGo and writing slot 0 of SpManager.currentHits; the third forwards to
            // SpManager.Button_forceUp.
            GameObject.Find("Button_enemyDown").GetComponent<Button>().onClick.AddListener(()=>
            {
                currentEnemy.hp = 0;
                SpManager.Instance.BladeGo();
                SpManager.Instance.currentHits[0] = 3;
            });
            GameObject.Find("Button_Suiside").GetComponent<Button>().onClick.AddListener(()=>
            {
                Hp = 0;
                SpManager.Instance.BladeGo();
                SpManager.Instance.currentHits[0] = 2;
            });
            GameObject.Find("Button_forceUp").GetComponent<Button>().onClick.AddListener(()=>
            {
                SpManager.Instance.Button_forceUp();
            });
            
            
            // The force-up button is hidden right after wiring; GameObject.Find skips inactive
            // objects, so a later lookup by that name returns null.
            GameObject.Find("Button_forceUp").SetActive(false);
        }
        enemyNameText.text = currentEnemy.unitName;
        PlayerPrefs.SetInt("GuideMain",0);
        // Outside continue mode each Start writes a save point and raises the "Saved" pref, which
        // the next Start reads together with "ContinueMode".
        if (PlayerPrefs.GetInt("ContinueMode") != 1)
        {
            
            textureConfigure.saveBasic.SaveCurrentState(this);
            PlayerPrefs.SetInt("Saved", 1);
        }
        // The setup screen's CombosFinder has been read above: it now fills the combo pool and
        // removes itself at the end of this frame.
        if (CombosFinder.Instance != null)
            CombosFinder.Instance.SetStyle();
    }

    private void Update()
    {
        // Falls back to an asset entry when no enemy is set, from the list Start reads for the
        // level: 0 enemys_Kids, 1 enemys_Low, 2 enemys.
        if (currentEnemy == null)
        {
            if (PlayerPrefs.GetInt("enemyLevel") == 2)
            {
                currentEnemy = textureConfigure.enemys[defaultBattle];
            }
            else if (PlayerPrefs.GetInt("enemyLevel") == 1)
            {
                currentEnemy = textureConfigure.enemys_Low[defaultBattle];
            }
            else
            {
                currentEnemy = textureConfigure.enemys_Kids[defaultBattle];
            }
        }
        enemyHpText.text = String.Format("敌人Hp：{0}", currentEnemy.hp);

        // The enemy's instant slider follows its hp every frame. The lag sliders drop 15 units per
        // second toward current HP and snap to it once they reach it or HP rises above them; at 60
        // frames per second a fall from 30 to 20 takes 40 frames, about two thirds of a second.
        hpSliders[1].value = currentEnemy.hp;
        if (hpSliders[2].value > Hp)
        {
            hpSliders[2].value -= 15 * Time.deltaTime;
        }
        else
        {
            hpSliders[2].value = Hp;
        }
        if (hpSliders[3].value > currentEnemy.hp)
        {
            hpSliders[3].value -= 15 * Time.deltaTime;
        }
        else
        {
            hpSliders[3].value = currentEnemy.hp;
        } 
    }
    #endregion

    #region 技能实现

    /// <summary>
    /// Draws the enemy's moves for the current Round, applies each side's per-round effects,
    /// refreshes the enemy tips and may spawn the SP_FORCE guide. Start, LoadEnemy and the
    /// ROUND_END handler all call it, so per-round effects fire once per call, including on each
    /// new opponent.
    /// </summary>
    public void RefreshEnemyHitInThisRound()
    {
        // Patterns repeat in a cycle: with three patterns in hits, Round 4 uses pattern 4 % 3 = 1,
        // and below the count the round number is used as is.
        var temp = Round >= currentEnemy.hits.Count ? Round%currentEnemy.hits.Count : Round;
        // An SP force state with its own list overrides the cycle. Only as many slots as that list
        // holds are written, so a shorter list leaves later slots with last round's moves; the
        // regular pattern must supply at least six entries.
        if (SpManager.Instance.spForce != 0 && currentEnemy.htisAfterSpForce.ContainsKey(SpManager.Instance.spForce))
        {
            for (int i = 0; i < currentEnemy.htisAfterSpForce[SpManager.Instance.spForce].Count; i++)
            {
                enemyHitInThisRound[i] = currentEnemy.htisAfterSpForce[SpManager.Instance.spForce][i];
            }
        }
        else
        {
            for (int i = 0; i < enemyHitInThisRound.Length; i++)
            {
                enemyHitInThisRound[i] = currentEnemy.hits[temp].hitPerRound[i];
            }
        }
        // A 0 marks an open slot; Random.Range(1, 4) fills it with 1, 2 or 3.
        for (int i = 0; i < enemyHitInThisRound.Length; i++)
        {
            //补全敌人招式
            if (enemyHitInThisRound[i] == 0)
            {
                enemyHitInThisRound[i] = Random.Range(1, 4);
            }
        }
        //图标化
        for (int i = 0; i < eHitsImages.Length; i++)
        {
            // eHitsImages is walked by its own length, so it must not be longer than the six-entry
            // move array.
            eHitsImages[i].sprite = GetBasicSkillIcon(enemyHitInThisRound[i]);
        }

		//-每回合开始享受的效果
        //玩家
        if (pEffectsPerRound.Count!=0)
        {
            EffectsAssembly.FightRoundHitEffetsBasic(true, pEffectsPerRound);
        }
        //敌人
        if (eEffectsPerRound.Count!=0)
        {
            EffectsAssembly.FightRoundHitEffetsBasic(false, eEffectsPerRound);
        }
        
        //敌人杀招单次检测
        KeepEnemyComboDetect();
        //这一段用来检测猎龙spForce:11的出招表，若满足，在后期可以重复使用。
        if (PlayerPrefs.GetInt("spForceGuideSpawned") == 0)
        {
            //首先区分多阶段怪物。需要带spForce: 11
            var spForceVarify = false;
            // Runs only while the "spForceGuideSpawned" pref is 0: the last SP_FORCE debuff among
            // the enemy's combos is taken, and when its moves occur back to back in this round's
            // pattern the guide is spawned and the pref raised, so it appears once.
            Combos spForceCombo = null;
            for (int i = 0; i < currentEnemy.combos.Count; i++)
            {
                if (currentEnemy.combos[i].effectType == EffectType.DEBUFF &&
                    currentEnemy.combos[i].debuffType == DebuffType.SP_FORCE)
                {
                    spForceVarify = true;
                    spForceCombo = currentEnemy.combos[i];
                }
            }

            //查找目标招式是不是在敌人出招招式表内
            if (spForceVarify && spForceCombo != null)
            {
                // Both sides go through ComboToIntOrder and are compared as decimal strings, so
                // Contains holds when the combo's moves appear consecutively in the pattern.
                if (ComboToIntOrder(enemyHitInThisRound.ToList()).ToString().Contains(ComboToIntOrder(spForceCombo.combos).ToString()))
                {
                    PlayerPrefs.SetInt("spForceGuideSpawned",1);
                    var inst = ((GameObject)Instantiate(spForceGuide, GameObject.Find("Canvas").transform, false)).GetComponent<GuideManager>();
                }
            }
        }


    }
    /// <summary>
    /// Resolves one slot: appends both sides' moves, finds each side's combos that end at this
    /// slot, fires the force combos, updates the repeat counters, runs the case chosen by the two
    /// moves and posts HIT_OVER. hit is the slot index into SpManager.currentHits and
    /// enemyHitInThisRound.
    /// </summary>
    public void FightInHit(int hit)
    {
        /*
             SpManager会根据玩家招式表和敌人招式表来向BattleManager发送Hit等级：
             -----1 Strike，格挡 
             -----2 拼刀
             -----3 直击
             -----4 敌方杀招
             -----0 招式未补全
             -----9 敌方防御判断失误修正：拿来应付一些’判断在击中敌人防御时才会发动的连招‘
         */
        //第一段
        playerHitsOrder.Add(SpManager.Instance.currentHits[hit]);
        // Both histories grow together, so after this line each holds hit + 1 entries when slots
        // arrive in order.
        enemyHitsOrder.Add(enemyHitInThisRound[hit]);
        //敌我两方当前出招的顺序,以十进制数字存储
        var pOrder = ComboToIntOrder(playerHitsOrder);
        var eOrder = ComboToIntOrder(enemyHitsOrder);
        //将出招顺序展示给玩家
        pOrderText.text = pOrder.ToString();
        eOrderText.text = eOrder.ToString();
        //顺序：玩家->敌人
        
        //生效的基础连招
        List<Combos> pCombosWorking = new List<Combos>();
        //生效的敌方连招
        List<Combos> eCombosWorking = new List<Combos>();

        // A player combo works when four tests pass. The history loop compares moves backward from
        // this slot with the combo's moves from its end and skips steps before slot 0: for combo
        // 1, 3 at slot 2 after moves 2, 1, 3 it checks slot 2 against 3 and slot 1 against 1. Then
        // the whole combo must occur in pOrder, the move just played must be its last, and
        // targetHit must hold the enemy's move here.
        for (int i = 0; i < currentCombos.Count; i++)
        {
            //在敌人当前hit招式上，我方一方有一个连招生效，造成影响
            var comboHistoryVarify = true;
            if (currentCombos[i] != null)
            {
                for (int j = 0; j < currentCombos[i].combos.Count; j++)
                {
                    if (hit - j >= 0)
                    {
                        if (playerHitsOrder[hit - j] != currentCombos[i].combos[currentCombos[i].combos.Count -1 - j])
                        {
                            comboHistoryVarify = false;
                        }
                    }
                }
            }
            //条件一：当前序列必须包含这个技能
            //条件二：这次打出的招式是该技能中的最后一击
            //条件三：敌方出招符合自己技能的打击条件
            //条件四：之前连招的过程没有问题
            if (pOrder.ToString().Contains(currentCombos[i].ComboToIntOrder().ToString())
                && SpManager.Instance.currentHits[hit] == currentCombos[i].combos.Last()
                && currentCombos[i].targetHit.Contains(enemyHitInThisRound[hit])
                && comboHistoryVarify)
            {
                pCombosWorking.Add(currentCombos[i]);
            }
        }

        // Enemy combos pass the same four tests with the roles swapped: enemy history, the enemy
        // move as the last step and the player's move as the target.
        for (int i = 0; i < currentEnemy.combos.Count; i++)
        {   
            var comboHistoryVarify = true;
            for (int j = 0; j < currentEnemy.combos[i].combos.Count; j++)
            {
                if (hit - j >= 0)
                {
                    if (enemyHitsOrder[hit - j] !=
                        currentEnemy.combos[i].combos[currentEnemy.combos[i].combos.Count -1 - j])
                    {
                        comboHistoryVarify = false;
                    }
                }
            }
            
            if (eOrder.ToString().Contains(currentEnemy.combos[i].ComboToIntOrder().ToString())
                && enemyHitInThisRound[hit] == currentEnemy.combos[i].combos.Last()
                && currentEnemy.combos[i].targetHit.Contains(SpManager.Instance.currentHits[hit])
                && comboHistoryVarify)
            {
                eCombosWorking.Add(currentEnemy.combos[i]);
            }
        }

        // The force combos start here, with forceMode true: both sides' when the player has a
        // working combo, otherwise the enemy's alone.
        if (pCombosWorking.Count > 0)
        {
            //有连招，正常显示双方技能
            CombosStart(false, true, pCombosWorking);
            // With an empty player list the player's call would do nothing, so the else arm has
            // the same effect as this one would. A combo with isForceCombo set fires only in these
            // calls, the others only in the switch below, which passes forceMode false.
            CombosStart(true, true, eCombosWorking);
        }
        else
        {
            //没有连招，只显示敌方技能
            CombosStart(true, true, eCombosWorking);
        }

        #region 武士风格的硬直
        //修改状态
        if (SpManager.Instance.currentHits[hit] == 1)
        {
            // Consecutive move-1 slots count 1, 2 and then wrap to 0, and any other move resets
            // the count: moves 1, 1, 1, 1 give 1, 2, 0, 1. The enemy counter and both move-3
            // counters below follow the same rule.
            if (FightingTimer.Instance.pAtCombo < 2)
            {
                FightingTimer.Instance.pAtCombo += 1;
            }
            else
            {
                FightingTimer.Instance.pAtCombo = 0;
            }
        }
        else
        {
            FightingTimer.Instance.pAtCombo = 0;
        }
        if (enemyHitInThisRound[hit] == 1)
        {
            if (FightingTimer.Instance.eAtCombo < 2)
            {
                FightingTimer.Instance.eAtCombo += 1;
            }
            else
            {
                FightingTimer.Instance.eAtCombo = 0;
            }
        }
        else
        {
            FightingTimer.Instance.eAtCombo = 0;
        }
        if (SpManager.Instance.currentHits[hit] == 3)
        {
            if (FightingTimer.Instance.pBrCombo < 2)
            {
                FightingTimer.Instance.pBrCombo += 1;
            }
            else
            {
                FightingTimer.Instance.pBrCombo = 0;
            }
        }
        else
        {
            FightingTimer.Instance.pBrCombo = 0;
        }
        if (enemyHitInThisRound[hit] == 3)
        {
            if (FightingTimer.Instance.eBrCombo < 2)
            {
                FightingTimer.Instance.eBrCombo += 1;
            }
            else
            {
                FightingTimer.Instance.eBrCombo = 0;
            }
        }
        else
        {
            FightingTimer.Instance.eBrCombo = 0;
        }

        #endregion

        // Round and slot are shown 1-based: Round 0 at spot 2 reads as round 1, move 3.
        programTemp = $"【<color=#FFFFFF>{Round + 1}</color>回<color=#FFFFFF>{FightingTimer.Instance.currentSpot + 1}</color>招】";
        print($"<color=#00FFFF>{programTemp}我方生效{pCombosWorking.Count}个连招,敌人{eCombosWorking.Count}个连招</color>");

        //实现结果
        switch (SpManager.Instance.currentHits[hit] * 10 + enemyHitInThisRound[hit])
        {
            // The case key is the player's move times 10 plus the enemy's, so player 2 against
            // enemy 3 runs case 23. Pairs with no case, such as those with a 0 move, run nothing
            // here but still post HIT_OVER.
            case 11:
                situationTemp = "【11拼刀】";
                FMOD_Instance.Instance.ScratchFmod();
                FMOD_Instance.Instance.BladeFmod();
                FightingTimer.Instance.playerUpper = false;
                EventManager.Instance.PostNotification(EVENT_TYPE.BLADE, this);
                Spark(centre, true);
                Spark(centre, false);
                if (pCombosWorking != null)
                {
                    CombosStart(false,false,pCombosWorking);
                }
                
                if (eCombosWorking != null)
                {
                    CombosStart(true, false, eCombosWorking);
                }
                break;
            //1-被格挡
            case 12:
                situationTemp = "【12被格挡】";
                FMOD_Instance.Instance.BladeFmod();
                FightingTimer.Instance.playerUpper = true;
                EventManager.Instance.PostNotification(EVENT_TYPE.BLOCKED, this);
                EventManager.Instance.PostNotification(EVENT_TYPE.E_DEFENSE, this);
                EffectsAssembly.DefenseBasic(true);
                // CombosStart is called once per working combo whose targetHit contains the enemy
                // move, with that combo alone.
                foreach (var var in pCombosWorking)
                {
                    // The filter repeats the target test that built pCombosWorking, so every
                    // working combo passes; one call per combo behaves like one call for the list,
                    // since player combos never spend dodge charges.
                    if (var.targetHit.Contains(enemyHitInThisRound[hit]))
                    {
                        CombosStart(false, false, new List<Combos> { var });
                    }
                }
                CombosStart(true, false, eCombosWorking);
                break;
            case 13:
                situationTemp = "【13直击】";
                FightingTimer.Instance.playerUpper = true;
                EventManager.Instance.PostNotification(EVENT_TYPE.DAMAGE, this);
                EventManager.Instance.PostNotification(EVENT_TYPE.E_DEFENSE, this);

                // The filter repeats the test that built eCombosWorking, so every working enemy
                // combo passes. Because each gets its own call, a dodge ends only that call and
                // the next combo still fires, whereas a whole-list call stops at the first dodge.
                foreach (var var in eCombosWorking)
                {
                    if (var.targetHit.Contains(SpManager.Instance.currentHits[hit]))
                    {
                        CombosStart(true, false, new List<Combos> { var });
                    }
                }
                CombosStart(false, false, pCombosWorking);
                break;
            case 14:     
                situationTemp = "【14敌方杀招】";
                FMOD_Instance.Instance.ScratchFmod(false,7);
                // A 4 from the enemy goes to UniqueCombo with the enemy's unique list instead of
                // its combos, whatever the player played.
                UniqueCombo(true, currentEnemy.unique,hit);
                break;
            
            case 19:
                situationTemp = "【19直击】";
                EventManager.Instance.PostNotification(EVENT_TYPE.DAMAGE, this);
                // Plain stat damage is dealt only in three cases: here the player's Str plus
                // PStrTemp, and in cases 41 and 91 the enemy's str plus EStrTemp.
                EffectsAssembly.BasicEffect(false, EffectType.DAMAGE,Str+PStrTemp);

                foreach (var var in eCombosWorking)
                {
                    if (var.targetHit.Contains(SpManager.Instance.currentHits[hit]))
                    {
                        CombosStart(true, false, new List<Combos> { var });
                    }
                }
                CombosStart(false, false, pCombosWorking);
                break;
            //2-敌方格挡
            case 21:
                situationTemp = "【21格挡】";
                FMOD_Instance.Instance.BladeFmod();
                FightingTimer.Instance.playerUpper = false;
                EventManager.Instance.PostNotification(EVENT_TYPE.BLOCK, this);
                EventManager.Instance.PostNotification(EVENT_TYPE.P_DEFENSE, this);
                EffectsAssembly.DefenseBasic(false);
                foreach (var var in eCombosWorking)
                {
                    if (var.targetHit.Contains(SpManager.Instance.currentHits[hit]))
                    {
                        CombosStart(true, false, new List<Combos> { var });
                    }
                }
                CombosStart(false, false, pCombosWorking);
                break;
            case 22:
                situationTemp = "【22拼刀】";
                FMOD_Instance.Instance.ScratchFmod();
                FMOD_Instance.Instance.BladeFmod();
                Spark(centre, true);
                Spark(centre, false);
                FightingTimer.Instance.playerUpper = false;
                EventManager.Instance.PostNotification(EVENT_TYPE.BLADE, this);
                CombosStart(false, false, pCombosWorking);
                CombosStart(true, false, eCombosWorking);
                break;
            case 23:
                situationTemp = "【23被破解】";
                FMOD_Instance.Instance.ScratchFmod(false,7);
                FightingTimer.Instance.playerUpper = false;
                EventManager.Instance.PostNotification(EVENT_TYPE.CRASHED, this);
                EventManager.Instance.PostNotification(EVENT_TYPE.P_DEFENSE, this);
                EffectsAssembly.CrashBasic(true);
                foreach (var var in pCombosWorking)
                {
                    if (var.targetHit.Contains(enemyHitInThisRound[hit]))
                    {
                        CombosStart(false, false, new List<Combos> { var });
                    }
                }
                CombosStart(true, false, eCombosWorking);
                break;
            case 24:    //敌方杀招
                situationTemp = "【24敌方杀招】";
                FMOD_Instance.Instance.ScratchFmod(false,7);
                UniqueCombo(true, currentEnemy.unique,hit);
                break;
            case 29:
                // Cases 29, 49, 92 and 99 only set the label, and case 39 only calls
                // CrashBasic(false).
                situationTemp = "【29-】";
                break;
            case 31:
                situationTemp = "【31被直击】";
                FightingTimer.Instance.playerUpper = false;
                EventManager.Instance.PostNotification(EVENT_TYPE.DAMAGED, this);
                EventManager.Instance.PostNotification(EVENT_TYPE.P_DEFENSE, this);
                foreach (var var in pCombosWorking)
                {
                    if (var.targetHit.Contains(enemyHitInThisRound[hit]))
                    {
                        CombosStart(false, false, new List<Combos> { var });
                    }
                }
                CombosStart(true, false, eCombosWorking);
                break;
            case 32:
                situationTemp = "【32破解】";
                FMOD_Instance.Instance.ScratchFmod(false,7);
                FightingTimer.Instance.playerUpper = true;
                EventManager.Instance.PostNotification(EVENT_TYPE.CRASHED, this);
                EventManager.Instance.PostNotification(EVENT_TYPE.E_DEFENSE, this);
                EffectsAssembly.CrashBasic(false);
                foreach (var var in eCombosWorking)
                {
                    if (var.targetHit.Contains(SpManager.Instance.currentHits[hit]))
                    {
                        CombosStart(true, false, new List<Combos> { var });
                    }
                }
                CombosStart(false, false, pCombosWorking);
                break;
            case 33:
                situationTemp = "【33拼刀】";
                FMOD_Instance.Instance.ScratchFmod();
                FMOD_Instance.Instance.BladeFmod();
                Spark(centre, true);
                Spark(centre, false);
                FightingTimer.Instance.playerUpper = false;
                EventManager.Instance.PostNotification(EVENT_TYPE.BLADE, this);
                CombosStart(false, false, pCombosWorking);
                CombosStart(true, false, eCombosWorking);
                break;
            case 34:
                situationTemp = "【34敌方杀招】";
                FMOD_Instance.Instance.ScratchFmod(false,7);
                UniqueCombo(true, currentEnemy.unique,hit);
                break;
            case 39:
                situationTemp = "【39-】";
                EffectsAssembly.CrashBasic(false);
                break;
            case 41:
                situationTemp = "【41被直击】";
                EventManager.Instance.PostNotification(EVENT_TYPE.DAMAGED, this);
                EffectsAssembly.BasicEffect(true, EffectType.DAMAGE,currentEnemy.str+EStrTemp);
                CombosStart(false, false, pCombosWorking);
                CombosStart(true, false, eCombosWorking);
                break;
            case 42:
                situationTemp = "【42-】";
                CombosStart(false, false, pCombosWorking);
                CombosStart(true, false, eCombosWorking);
                break;
            case 43:
                situationTemp = "【43-】";
                CombosStart(false, false, pCombosWorking);
                CombosStart(true, false, eCombosWorking);
                break;
            case 44:
                situationTemp = "【44-】";
                CombosStart(false, false, pCombosWorking);
                CombosStart(true, false, eCombosWorking);
                break;
            case 49:
                situationTemp = "【49-】";
                break;
            case 91:
                situationTemp = "【91被直击】";
                EventManager.Instance.PostNotification(EVENT_TYPE.DAMAGED, this);
                EffectsAssembly.BasicEffect(true, EffectType.DAMAGE, currentEnemy.str + EStrTemp);
                //-这里不需要加判定条件，因为敌人出招-玩家格挡-敌人出解除招，在格挡的判定上已经输出完毕，这里只需要按照连招算就行了
                CombosStart(true, false, eCombosWorking);
                break;
            case 92:
                situationTemp = "【92-】";
                
                break;
            case 93:
                situationTemp = "【93-】";
                CombosStart(true, false, eCombosWorking);
                break;
            case 94:
                situationTemp = "【94-】";
                CombosStart(true, false, eCombosWorking);
                break;
            case 99:
                situationTemp = "【99-】";
                break;
        }

        // Posted after every slot, including unmatched pairs.
        EventManager.Instance.PostNotification(EVENT_TYPE.HIT_OVER, this);
    }

    /// <summary>
    /// Shows the markers of slot spot in both rows and hides the rest; a spot outside the array
    /// hides them all.
    /// </summary>
    public void HitSpotNow(int spot)
    {
        for (int i = 0; i < pSpotArray.Length; i++)
        {
            if (spot == i)
            {
               pSpotArray[i].GetComponent<Image>().enabled = true;
               eSpotArray[i].GetComponent<Image>().enabled = true;
            }
            else
            {
                pSpotArray[i].GetComponent<Image>().enabled = false;
                eSpotArray[i].GetComponent<Image>().enabled = false;
            }
        }
    }
    
    /// <summary>
    /// Defeat is checked before victory, so when both sides reach 0 in the same round it counts as
    /// lost, and the "dead" pref counts defeats. Round-scoped state (move histories, the six
    /// temporary stats and the interrupt flag) is cleared in every outcome, and the enemy tips are
    /// recomputed.
    /// </summary>
    public void RoundEnd()
    {
        
        if (Hp <= 0)
        {
            PlayerPrefs.SetInt("dead", PlayerPrefs.GetInt("dead") + 1);
            SpManager.Instance.ResetAllSpTemp();
            popup.SetActive(true);
            EventManager.Instance.PostNotification(EVENT_TYPE.DEFEAT, this);
            EventManager.Instance.PostNotification(EVENT_TYPE.P_DEAD, this);
        }
        else if (currentEnemy.hp <= 0)
        {
            SpManager.Instance.ResetAllSpTemp();
            popup.SetActive(true);
            EventManager.Instance.PostNotification(EVENT_TYPE.VICTORY, this);
            EventManager.Instance.PostNotification(EVENT_TYPE.E_DEAD, this);
        }
        else
        {
            //敌方的杀招检测
            KeepEnemyComboDetect();

        }
        //清空对战列顺序表
        playerHitsOrder.Clear();
        enemyHitsOrder.Clear();
        //重置数值

        PStrTemp = 0;
        PEfTemp = 0;
        PDexTemp = 0;
        EStrTemp = 0;
        EEfTemp = 0;
        EDexTemp = 0;
        FightingTimer.Instance.roundInterrupt = false;
        
        //连招百科
        KeepEnemyComboDetect();
    }
    
    /// <summary>
    /// Dispatches the bus events registered in Start; sender is used only by UIBlack_Fade_Next, and
    /// param is not read.
    /// </summary>
    public void OnEvent(EVENT_TYPE eventType, Component sender, Object param = null)
    {
        switch (eventType)
        {
            case EVENT_TYPE.ROUND_START:
                // A round start only re-posts HIT_OVER.
                EventManager.Instance.PostNotification(EVENT_TYPE.HIT_OVER, this);
                break;
            
            //回合结束
            case EVENT_TYPE.ROUND_END:
                KeepPlayerComboDetect();
                // Temporary player combos lose their list entry, their level and their pending
                // entry; i-- keeps the loop on the element that slid into index i after RemoveAt,
                // which would otherwise be skipped.
                for (int i = 0; i < currentCombos.Count; i++)
                {
                    if (currentCombos[i].isTempCpmbo)
                    {
                        if (pCombosLvl.ContainsKey(currentCombos[i]))
                        {
                            pCombosLvl.Remove(currentCombos[i]);
                        }
                        if (pTempCombosDic.ContainsKey(currentCombos[i]))
                        {
                            pTempCombosDic.Remove(currentCombos[i]);
                        }
                        DeleteComboInList(true ,currentCombos[i]);
                        currentCombos.RemoveAt(i);
                        i--;
                    }
                }
                // Temporary enemy combos are dropped the same way, with the same index step back.
                for (int i = 0; i < currentEnemy.combos.Count; i++)
                {
                    if (currentEnemy.combos[i].isTempCpmbo)
                    {
                        if (eTempCombosDic.ContainsKey(currentEnemy.combos[i]))
                        {
                            eTempCombosDic.Remove(currentEnemy.combos[i]);
                        }
                        DeleteComboInList(false ,currentEnemy.combos[i]);
                        currentEnemy.combos.RemoveAt(i);
                        i--;
                    }
                }

                // Pending player combos join with their stored level; pCombosLvl.Add throws if the
                // combo already has a level, and pTempCombosDic keeps its entries after this loop.
                foreach (var var in pTempCombosDic.Keys)
                {
                    currentCombos.Add(var);
                    pCombosLvl.Add(var,pTempCombosDic[var]);
                    SetComboInList(true,var);	
                    KeepEnemyComboDetect();
                }
                // Keys.ToList iterates a copy, which lets the loop remove each key from the map it
                // came from.
                foreach (var var in eTempCombosDic.Keys.ToList())
                {
                    print(var);
                    currentEnemy.combos.Add(var);
                    eTempCombosDic.Remove(var);
                    SetComboInList(false,var);
                    KeepEnemyComboDetect();
                }
                eTempCombosDic.Clear();
                foreach (var var in pTempCombosDic2.Keys)
                {
                    currentCombos.Add(var);
                    pCombosLvl.Add(var,pTempCombosDic2[var]);
                    SetComboInList(true,var);
                    KeepEnemyComboDetect();
                }
                pTempCombosDic2.Clear();
                foreach (var var in eTempCombosDic2.Keys.ToList())
                {
                    print(var);
                    currentEnemy.combos.Add(var);
                    eTempCombosDic2.Remove(var);
                    SetComboInList(false, var);
                    KeepEnemyComboDetect();
                }
                eTempCombosDic2.Clear();
                // The new round starts at slot 0; Round is advanced before
                // RefreshEnemyHitInThisRound so the next pattern is drawn for the new round
                // number.
                FightingTimer.Instance.currentSpot = 0;
                EventManager.Instance.PostNotification(EVENT_TYPE.HIT_OVER, this);

                Round += 1;
                
                RefreshEnemyHitInThisRound();
                break;
            
            case EVENT_TYPE.VICTORY:
                // Clearing the flag lets the next RefreshComboList set it again.
                isEComboTipRefreshed = false;
                break;
            case EVENT_TYPE.DEFEAT:
                isEComboTipRefreshed = false;
                break;


            case EVENT_TYPE.RANDOM_EVENT_ON:
                // A random event opens the map controller.
                mapController.SetActive(true);
                break;
            // The result popup's buttons: on to the map, or after the last enemy back to the main
            // menu the way the defeat button goes (TotalPopup.EndRun).
            case EVENT_TYPE.UIBlack_Fade_Next:
                popup.SetActive(false);
                // CurrentBattle at the last index of enemys means the run is over; sender is then
                // cast to TotalPopup, so in that state this event has to come from one.
                if (CurrentBattle == enemys.Count - 1)
                {
                    ((TotalPopup)sender).EndRun();
                }
                else
                {
                    mapController.SetActive(true);
                }
                break;
            case EVENT_TYPE.SCENE_LOADED:
                // The centre anchor is looked up again because the loaded scene holds a new
                // object.
                centre = GameObject.Find("Centre");
                break;
        }
    }
    
    /// <summary>
    /// Prepares the next fight when isNext is true, or a retry of the current one when it is false.
    /// </summary>
    public void LoadBattle(bool isNext)
    {
        pDodgeLayer = 0;
        // Player buffer icons are removed unless they carry a Debuffer with isConstance set; every
        // enemy buffer icon is removed. Destroy takes effect at the end of the frame.
        foreach (Transform o in playerBuffersMother.transform)
        {
            if (!o.GetComponent<Debuffer>() || !o.GetComponent<Debuffer>().isConstance)
            {
                Destroy(o.gameObject);
            }
        }
        foreach (var o in enemyBuffersMother.transform)
        {
            Destroy(((Transform)o).gameObject);
        }
        // Shields and the round counter start from zero in every fight, next or retry.
        Shield = 0;
        EnemyShield = 0;
        Round = 0;
        // isNext with CurrentBattle already at the last index loads no opponent, so only the
        // resets around this branch happen.
        if (isNext && CurrentBattle < enemys.Count-1)
        {
            // Between fights the player heals 7 when below 80, and the Hp setter then caps the
            // result at hpMax: 76 becomes 83, then 80 with hpMax 80. The healed value becomes the
            // new retry snapshot.
            if(Hp<80) Hp += 7;
            hpTemp = Hp;
            CurrentBattle += 1;
            LoadEnemy(CurrentBattle,false);
            FightingTimer.Instance.currentSpot = 0;
        }
        else if(!isNext)
        {
            // A retry reloads the same opponent and restores the HP held at the start of this
            // fight; LoadEnemy writes its save point before Hp is restored.
            LoadEnemy(currentBattle);
            FightingTimer.Instance.currentSpot = 0;
            Hp = hpTemp;
        }
        // Both combo lists are rebuilt for the new opponent.
        RefreshComboList();
        EventManager.Instance.PostNotification(EVENT_TYPE.P_IDLE, this);
        EventManager.Instance.PostNotification(EVENT_TYPE.E_IDLE, this);
        enemyNameText.text = currentEnemy.unitName;
        // Anchors are fetched again only while they are null.
        if (playerSpot == null)
        {
            if (FightingTimer.Instance.p_SpineController.playerSpot != null)
            {
                playerSpot = FightingTimer.Instance.p_SpineController.playerSpot;
            }
        }
        if (enemySpot == null)
        {
            if (FightingTimer.Instance.e_SpineController.playerSpot != null)
            {
                enemySpot = FightingTimer.Instance.e_SpineController.playerSpot;
            }
        }
    }
    /// <summary>
    /// Swaps the enemy Spine instance and copies the stats for index battle into currentEnemy. The
    /// hits list is shared by reference; the combos list is copied, so the temporary combos added
    /// and removed at round end stay off the source asset's list. Finally it refreshes the moves
    /// and the sliders and writes a save point.
    /// </summary>
    public void LoadEnemy(int battle,bool noHp =false)
    {
        // The new Spine instance is placed under battleField, marked as the non-player side and
        // installed as FightingTimer's enemy controller, and the old controller's object is
        // destroyed.
        var inst = (GameObject)Instantiate(enemys[battle].prefab,battleField.transform,false);
        inst.GetComponent<SpineController>().isPlayer = false;
        Destroy(FightingTimer.Instance.e_SpineController.gameObject);
        FightingTimer.Instance.e_SpineController = inst.GetComponent<SpineController>();
        currentEnemy.unitName = enemys[battle].unitName;
        currentEnemy.htisAfterSpForce = enemys[battle].htisAfterSpForce;
        currentEnemy.hasUnique = enemys[battle].hasUnique;
        currentEnemy.unique = enemys[battle].unique;
        currentEnemy.hp = enemys[battle].hp;
        currentEnemy.str = enemys[battle].str;
        currentEnemy.ef = enemys[battle].ef;
        currentEnemy.dex = enemys[battle].dex;
        currentEnemy.hits = enemys[battle].hits;
        currentEnemy.combos = new List<Combos>(enemys[battle].combos);

        //再次刷新出敌方招式
        RefreshEnemyHitInThisRound();
        
        //刷新动画部分
        hpSliders[1].maxValue = currentEnemy.hp;
        // Slider 1's value follows currentEnemy.hp in Update, so only the lag slider is filled
        // here, which keeps it from draining from the last opponent's value.
        hpSliders[3].maxValue = currentEnemy.hp;
        hpSliders[3].value = currentEnemy.hp;
        KeepEnemyComboDetect();
        
        
        //刷新读取点
        if(textureConfigure.saveBasic!=null)
            textureConfigure.saveBasic.SaveCurrentState(this,noHp);
        
    }



    /// <summary>
    /// Packs a move list into an int with element i as the digit for 10^i, so the decimal text
    /// reads the list back to front: 3, 1, 2 gives 3 + 10 + 200 = 213. Each code must be a single
    /// digit, a final 0 adds nothing (1, 0 and 1 both give 1), and nine entries always fit in an
    /// int. Mathf.Pow returns a float that is cast back to int.
    /// </summary>
    public int ComboToIntOrder(List<int> combos)
    {
        int result = 0;
        for (int i = 0; i < combos.Count; i++)
        {
            result += combos[i]*(int) Mathf.Pow(10,i);
        }
        return result;
    }

    /// <summary>
    /// 连招开启
    /// </summary>
    /// <param name="isToPlayer"></param>
    /// <param name="forceMode">重点判定先</param>
    /// <param name="combosList"></param>
    /// <param name="fatherCombo"></param>
    public void CombosStart(bool isToPlayer, bool forceMode, List<Combos> combosList,Combos fatherCombo = null)
    {
        //如果是父级Combo=null，等级Int = combosList[i].level
        if (combosList != null)
        {
            // Each combo spawns its effect objects, plays its one-shot sounds and sets
            // situationTemp before the mode test, so these happen even when the mode filters it
            // out. isToPlayer true means the combo is aimed at the player: effects land on
            // playerSpot, dodges apply and the level is 0.
            for (int i = 0; i < combosList.Count; i++)
            {
                //特效部分
                if (combosList[i].hasEffect)
                {
                    for (int j = 0; j < combosList[i].effectObjects.Count; j++)
                    {
                        if (combosList[i].effectObjects[j] != null)
                        {
                            // toSelfEffect flips the anchor, so an effect marked for self plays on
                            // the acting side.
                            if (combosList[i].toSelfEffect)
                            {
                                Spark2(combosList[i].effectObjects[j],
            
                                    isToPlayer ? enemySpot : playerSpot);
                            }
                            else
                            {
                                Spark2(combosList[i].effectObjects[j],
                                    isToPlayer ? playerSpot : enemySpot);
                            }
                        }
                    }
                }

                //音效
                if (combosList[i].hasAudioEvent)
                {
                    // Null and empty event names are skipped.
                    foreach (var var in combosList[i].audioEvent)
                    {
                        if(var !=null && var!="")
                        {
                            FMOD_Instance.Instance.CommonOneShot(var);
                        }
                    }
                }
                
                situationTemp = $"【<color=#00FFFF>{combosList[i].comboName}</color>】";
                //先检测现在是不是处于force状态
                if (forceMode)
                {
                    // Force mode handles only combos flagged isForceCombo and the normal mode only
                    // the others, so each combo fires in just one of FightInHit's two passes.
                    if (combosList[i].isForceCombo)
                    {
                        print($"{(isToPlayer ? "<color=#DC143C>敌人</color>" : "<color=#00FF7F>我方</color>")}发动连招：<color=#BA6DEB>{combosList[i].comboName}</color>！");
                        if (!combosList[i].isExtra)
                        {
                            if (combosList[i].effectType!=EffectType.PASSIVE)
                            {
                                // The list entry with the same comboName is shaken for 0.4
                                // seconds; enemy entries are read through CommboInfoBtn and player
                                // entries through ComboMiniInfoBtn.
                                foreach (Transform var in isToPlayer ? enemyComboList.transform : playerComboList.transform)
                                {
                                    if (isToPlayer && !combosList[i].isExtra)
                                    {
                                        if (var.GetComponent<CommboInfoBtn>().combo.comboName == combosList[i].comboName)
                                        {
                                            var.DOShakeScale(0.4f, 0.6f, 14, 90f);
                                        }
                                    }
                                    if (!isToPlayer && !combosList[i].isExtra)
                                    {
                                        if (var.GetComponent<ComboMiniInfoBtn>().Combo.comboName == combosList[i].comboName)
                                        {
                                            var.DOShakeScale(0.4f, 0.6f, 14, 90f);
                                        }
                                    }
                                }
                            }

                            
                        }
                        
                        // Enemy combos act at level 0; a player combo uses its own level field
                        // when it is an extra and its pCombosLvl entry otherwise. In force mode
                        // both arms make the same call, so fatherCombo does not change the level.
                        if (fatherCombo == null)
                        {
                            if (combosList[i].isExtra)
                            {
                                EffectsAssembly.BasicEffect(isToPlayer, combosList[i].effectType,combosList[i].GetMixedEffectRatio(false,isToPlayer?0:combosList[i].level,false),combosList[i]);
                            }
                            else
                            {
                                EffectsAssembly.BasicEffect(isToPlayer, combosList[i].effectType,combosList[i].GetMixedEffectRatio(false,isToPlayer?0:pCombosLvl[combosList[i]],false),combosList[i]);
                            }
                        }
                        else
                        {
                            if (combosList[i].isExtra)
                            {
                                EffectsAssembly.BasicEffect(isToPlayer, combosList[i].effectType,combosList[i].GetMixedEffectRatio(false,isToPlayer?0:combosList[i].level,false),combosList[i]);
                            }
                            else
                            {
                                EffectsAssembly.BasicEffect(isToPlayer, combosList[i].effectType,combosList[i].GetMixedEffectRatio(false,isToPlayer?0:pCombosLvl[combosList[i]],false),combosList[i]);
                            }
                        }
                        
                    }
                    // In force mode the extras are walked even when the parent is not a force
                    // combo, and each extra is then filtered by its own flag; in the normal pass
                    // below, extras follow only a parent that passed the filter.
                    if (combosList[i].hasExtra)
                    {
                        CombosStart(isToPlayer, forceMode, combosList[i].extraCombo,combosList[i]);
                    }
                }
                else
                {
                    if (!combosList[i].isForceCombo)
                    {
                        
                        print($"{(isToPlayer?"<color=#DC143C>敌人</color>":"<color=#00FF7F>我方</color>")}发动连招：<color=#BA6DEB>{combosList[i].comboName}</color>！");
                        if (!combosList[i].isExtra)
                        {
                            if (combosList[i].effectType!=EffectType.PASSIVE)
                            {
                                foreach (Transform var in isToPlayer ? enemyComboList.transform : playerComboList.transform)
                                {
                                    if (isToPlayer && !combosList[i].isExtra)
                                    {
                                        if (var.GetComponent<CommboInfoBtn>().combo.comboName == combosList[i].comboName)
                                        {
                                            var.DOShakeScale(0.4f, 0.6f, 14, 90f);
                                        }
                                    }
                                    if (!isToPlayer && !combosList[i].isExtra)
                                    {
                                        if (var.GetComponent<ComboMiniInfoBtn>().Combo.comboName == combosList[i].comboName)
                                        {
                                            var.DOShakeScale(0.4f, 0.6f, 14, 90f);
                                        }
                                    }
                                }
                            }
                            
                        }

                        if (fatherCombo == null)
                        {
                            if (isToPlayer)
                            {
                                // A dodge charge cancels this enemy combo, and the return also
                                // skips the rest of the list and any extras, so one charge stops
                                // every combo passed in the same call.
                                if (pDodgeLayer > 0)
                                {
                                    EventManager.Instance.PostNotification(EVENT_TYPE.P_DODGE, this);
                                    pDodgeLayer -= 1;
                                    return;
                                }
                            }
                            if (combosList[i].isExtra)
                            {
                                EffectsAssembly.BasicEffect(isToPlayer, combosList[i].effectType,combosList[i].GetMixedEffectRatio(false,isToPlayer?0:combosList[i].level,false), combosList[i]);
                            }
                            else
                            {
                                EffectsAssembly.BasicEffect(isToPlayer, combosList[i].effectType,combosList[i].GetMixedEffectRatio(false,isToPlayer?0:pCombosLvl[combosList[i]],false),combosList[i]);
                            }
                            
                        }
                        else
                        {
                            if (isToPlayer)
                            {
                                if (pDodgeLayer > 0)
                                {
                                    EventManager.Instance.PostNotification(EVENT_TYPE.P_DODGE, this);
                                    pDodgeLayer -= 1;
                                    return;
                                }
                            }
                            if (combosList[i].isExtra)
                            {
                                EffectsAssembly.BasicEffect(isToPlayer, combosList[i].effectType,combosList[i].GetMixedEffectRatio(false,isToPlayer?0:combosList[i].level,false),combosList[i]);
                            }
                            else
                            {
                                // A non-extra child of a player combo takes its father's level, so
                                // its strength follows the parent's upgrades.
                                EffectsAssembly.BasicEffect(isToPlayer, combosList[i].effectType,combosList[i].GetMixedEffectRatio(false,isToPlayer?0:pCombosLvl[fatherCombo],false),combosList[i]);
                            }
                            
                        }
                        if (combosList[i].hasExtra)
                        {
                            CombosStart(isToPlayer, forceMode, combosList[i].extraCombo,combosList[i]);
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// 杀招
    /// </summary>
    /// <param name="isToPlayer"></param>
    /// <param name="combosList"></param>
    /// <param name="hit"></param>
    public void UniqueCombo(bool isToPlayer, List<Combos> combosList,int hit)
    {
        //我方格挡！
        if (isToPlayer)
        {
            // Every call, including the recursive ones for extras, first spends a dodge charge if
            // one is left, and that cancels the whole call.
            if (pDodgeLayer > 0)
            {
                EventManager.Instance.PostNotification(EVENT_TYPE.P_DODGE, this);
                pDodgeLayer -= 1;
                return;
            }
        }
        // Only the direction aimed at the player does anything; with isToPlayer false the method
        // ends without effect. Unique combos act at level 0, and every combo whose targetHit holds
        // the player's move at this slot fires, not only the first.
        if (isToPlayer)
        {
            FMOD_Instance.Instance.UniqueFmod(false);
            if (currentEnemy.hasUnique)
            {
                if (combosList.Count > 0)
                {
                    for (int i = 0; i < combosList.Count; i++)
                    {
                        // Each combo tests its own target list, in the recursion on extraCombo
                        // too.
                        if (combosList[i].targetHit.Contains(SpManager.Instance.currentHits[hit]))
                        {
                            situationTemp = $"【<color=#00FFFF>"+combosList[i].comboName + "</color>】";
                            print($"<color=#DC143C>敌人</color>发动<color=#BA6DEB>杀招</color>：<color=#BA6DEB>"+combosList[i].comboName+"</color>！");
                            EffectsAssembly.BasicEffect(isToPlayer, combosList[i].effectType,combosList[i].GetMixedEffectRatio(false,0,false), combosList[i]);
                            if (combosList[i].hasExtra)
                            {
                                UniqueCombo(isToPlayer, combosList[i].extraCombo, hit);
                            }
                        }
                    }
                }
            }
        }
        
    }
    public void SetComboInList(bool isPlayer,Combos combo)
    {
        //排除附魔连招
        if (!combo.isExtra)
        {
            // Extra combos get no list entry. Enemy entries use comboListElement, whose
            // CommboInfoBtn, description text, effect icon and value label are filled here; player
            // entries use pComboListEleV10 and only receive the combo. The enclosing if fixes each
            // ternary, so each entry goes under its own side's list.
            if (!isPlayer)
            {
                var inst = (GameObject)Instantiate(comboListElement, isPlayer ? playerComboList.transform : enemyComboList.transform,false);
                inst.GetComponent<CommboInfoBtn>().combo = combo;
                inst.GetComponent<CommboInfoBtn>().isPlayer = isPlayer;
                inst.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = combo.GetJuMianInfo(true);
                inst.transform.GetChild(1).GetComponent<Image>().sprite = GetEffectIcon(combo.effectType, combo);
                inst.transform.GetChild(1).GetChild(0).GetComponentInChildren<Text>().text = GetEffectValueUnderIcon(combo);
            }
            if (isPlayer)
            {
                var instV10 = (GameObject)Instantiate(pComboListEleV10, isPlayer ? playerComboList.transform : enemyComboList.transform, false);
                instV10.GetComponent<ComboMiniInfoBtn>().Combo = combo;
            }
        }
    }
    /// <summary>
    /// Matches entries by reference, so every entry holding that combo is removed, at the end of
    /// the frame.
    /// </summary>
    public void DeleteComboInList(bool isPlayer,Combos combo)
    {
        if (isPlayer)
        {
            foreach (Transform var in playerComboList.transform)
            {
                if (var.GetComponent<ComboMiniInfoBtn>().Combo == combo)
                {
                    Destroy(var.gameObject);
                }
            }
        }
        else
        {
            foreach (Transform var in enemyComboList.transform)
            {
                if (var.GetComponent<CommboInfoBtn>().combo == combo)
                {
                    Destroy(var.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Clears both lists and rebuilds them: in continue mode the player side comes from
    /// currentCombos, otherwise from currentPlayer.combos, and the enemy's unique combos are listed
    /// after its regular ones. Destroy runs at the end of the frame, so the detection calls made
    /// here still see the old entries next to the new ones.
    /// </summary>
    public void RefreshComboList()
    {
        foreach (Transform o in playerComboList.transform)
        {
            Destroy(o.gameObject);
        }
        foreach (Transform o in enemyComboList.transform)
        {
            Destroy(o.gameObject);
        }

        KeepEnemyComboDetect();
        if (PlayerPrefs.GetInt("ContinueMode") == 0)
        {
            for (int i = 0; i < currentPlayer.combos.Count; i++)
            {
                SetComboInList(true, currentPlayer.combos[i]);
                KeepEnemyComboDetect();
            }
        }
        else
        {
            for (int i = 0; i < currentCombos.Count; i++)
            {
                SetComboInList(true, currentCombos[i]);
                KeepEnemyComboDetect();
            }
        }

        for (int i = 0; i < currentEnemy.combos.Count; i++)
        {
            SetComboInList(false, currentEnemy.combos[i]);
            KeepEnemyComboDetect();
        }

        for (int i = 0; i < currentEnemy.unique.Count; i++)
        {
            SetComboInList(false, currentEnemy.unique[i]);
            KeepEnemyComboDetect();
        }

        if (!isEComboTipRefreshed)
        {
            KeepEnemyComboDetect();
            isEComboTipRefreshed = true;
        }

        KeepEnemyComboDetect();
    }

    /// <summary>
    /// 生成特效
    /// </summary>
    /// <param name="point"></param>
    public void Spark(GameObject point = null, bool shine = false)
    {
        // shine picks effectsPrefabs[0], otherwise sparkParticle; with no point the spark goes
        // under particleFather, which Start looks up only in the battle scene.
        if (point == null)
        {
            Instantiate(shine ? (Object)effectsPrefabs[0] : sparkParticle, particleFather.transform, false);
        }
        else
        {
            Instantiate(shine ? (Object)effectsPrefabs[0] : sparkParticle, point.transform, false);
        }
    }

    public void Spark2(Object effect, GameObject point)
    {
        // Does nothing when the anchor is missing.
        if (point != null)
        {
            Instantiate(effect, point.transform, false);
        }
    }

    /// <summary>
    /// 飘字
    /// </summary>
    /// <param name="text"></param>
    public void SetFloatText(bool isToPlayer, string text, bool isCombo = true)
    {
        // Combo texts go under enemyFTParent when isToPlayer is true and under playerFTParent
        // otherwise; other texts go under the HP label of the side named by isToPlayer, at font
        // size 50.
        if (isCombo)
        {
            var inst = (GameObject)Instantiate(floatText, isToPlayer? enemyFTParent.transform:playerFTParent.transform,false);
            inst.GetComponent<Text>().text = text;
        }
        else
        {
            var inst = (GameObject)Instantiate(floatText, isToPlayer?playerHpText.transform: enemyHpText.transform,false);
            inst.GetComponent<Text>().fontSize = 50;
            inst.GetComponent<Text>().text = text;
        }
    }

    /// <summary>
    /// 连招百科功能实现
    /// </summary>
    public List<GameObject> enemyComboTipsParents;

    #region 视频内连招百科优化1.0
    public List<EnemyComboTipsMother> eComboTipsParentsV10;
    public List<pnl_TargetsMother> eTargetsMotherV10;

    #endregion
    public void KeepEnemyComboDetect()
    {

        // Clears every tip holder first, then marks each enemy list entry whose combo occurs in
        // this round's pattern (child 2 of the entry) and adds its icon to the panel of each slot
        // where an occurrence ends. Nothing is marked once SpManager.hitSpot reaches 6.
        for (int i = 0; i < enemyComboTipsParents.Count; i++)
        {
            foreach (Transform o in enemyComboTipsParents[i].transform)
            {
                Destroy(o.gameObject);
            }
        }
        //以上是视频0-2版本的检测方法

        //以下是视频2.0及以后版本的检测方法
        foreach (var var in eComboTipsParentsV10)
        {
            var.ResetAllComboIcons();
        }

        foreach (var var in eTargetsMotherV10)
        {
            var.ResetAllTargets();
        }
        
        foreach (Transform o in enemyComboList.transform)
        {
            if (o.GetComponent<CommboInfoBtn>().combo != null)
            {
                //这个Hit是当前轮判定的编号~~~
                if (SpManager.Instance.hitSpot < 6)
                {
                    var combo = o.GetComponent<CommboInfoBtn>().combo;
                    //检测敌人
                    //索引Hit
                    if (ComboToIntOrder(enemyHitInThisRound.ToList()).ToString().
                        Contains(ComboToIntOrder(combo.combos).ToString()))
                    {

                        o.transform.GetChild(2).gameObject.SetActive(true);
                        //为了让其目标Hit可以对应动画落点
                        List<int> adjustHitList = new List<int>();
                        bool isTrue = true;
                        // Each start slot i is tested against the combo's moves, skipping steps
                        // that would pass slot 5. With pattern 2, 1, 3, 1, 3, 2 and combo 1, 3 the
                        // string test passes (231312 contains 31) and starts 1 and 3 match, so
                        // icons go to slots 2 and 4. A combo cut off by the end can also match,
                        // giving an end index of 6 or more.
                        for (int i = 0; i < enemyHitInThisRound.Length; i++)
                        {

                            for (int j = 0; j < combo.combos.Count; j++)
                            {
                                if (i + j < enemyHitInThisRound.Length)
                                {
                                    if (combo.combos[j] != enemyHitInThisRound[i + j])
                                    {
                                        if (isTrue)
                                        {
                                            isTrue = false;
                                        }
                                    }
                                }
                            }

                            if (isTrue)
                            {
                                adjustHitList.Add(i + combo.combos.Count - 1);
                            }

                            isTrue = true;
                        }
                        //视频模式-加载阴影
                        foreach (var var in adjustHitList)
                        {
                            // End slots are kept only below enemyComboTipsParents.Count, the bound
                            // checked before indexing eComboTipsParentsV10.
                            if (var < enemyComboTipsParents.Count)
                            {
                                eComboTipsParentsV10[var].AddOneComboIcons(combo);
                            }
                        }
                    }
                    else
                    {
                        o.transform.GetChild(2).gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    public List<GameObject> playerComboTipsParents;
    #region 视频内玩家连招百科优化1.0
    public List<PlayerComboTipsMother> pComboTipsParentsV10;
    #endregion
    /// <summary>
    /// The player-side version: the same window search runs over SpManager.currentHits, the entry's
    /// checkBG marks a match, and an icon goes to a slot only when the combo's targetHit holds the
    /// enemy's move at that slot.
    /// </summary>
    public void KeepPlayerComboDetect()
    {
        //以下是视频0-2版本的检测方法
        for (int i = 0; i < playerComboTipsParents.Count; i++)
        {
            foreach (Transform o in playerComboTipsParents[i].transform)
            {
                Destroy(o.gameObject);
            }
        }
        
        
        //以上是视频0-2版本的检测方法

        //以下是视频2.0及以后版本的检测方法
        foreach (var var in pComboTipsParentsV10)
        {
            var.ResetAllComboIcons();
        }

        Combos comboToShow = null;

        foreach (Transform o in playerComboList.transform)
        {
            // Entries without a combo are skipped.
            if (o.GetComponent<ComboMiniInfoBtn>().Combo != null)
            {
                //这个Hit是当前轮判定的编号~~~
                if (SpManager.Instance.hitSpot < 6)
                {
                    var combo = o.GetComponent<ComboMiniInfoBtn>().Combo;
                    comboToShow = combo;
                    //索引Hit
                    var targetIndexList=new List<int>();
                    // Open slots hold 0, which adds only zero digits, so a partly filled queue 1,
                    // 3, 0, 0, 0, 0 encodes as 31 and a queued combo 1, 3 already matches.
                    if (ComboToIntOrder(SpManager.Instance.currentHits.ToList()).ToString().
                        Contains(ComboToIntOrder(combo.combos).ToString()))
                    {
                        o.GetComponent<ComboMiniInfoBtn>().checkBG.gameObject.SetActive(true);
                        targetIndexList=new List<int>();
                        bool isTrue = true;
                        for (int i = 0; i < SpManager.Instance.currentHits.Count; i++)
                        {
                            for (int j = 0; j < combo.combos.Count; j++)
                            {
                                if (i + j < SpManager.Instance.currentHits.Count)
                                {
                                    if (combo.combos[j] != SpManager.Instance.currentHits[i + j])
                                    {
                                        if (isTrue)
                                        {
                                            isTrue = false;
                                        }
                                    }
                                }
                            }

                            if (isTrue)
                            {
                                targetIndexList.Add(i + combo.combos.Count - 1);
                            }

                            isTrue = true;
                        }
                        //视频模式-加载阴影
                        foreach (var var in targetIndexList)
                        {
                            //这里加入了检测机制
                            if (var < playerComboTipsParents.Count && combo.targetHit.Contains(enemyHitInThisRound[var]))
                            {
                                pComboTipsParentsV10[var].AddOneComboIcons(combo);
                            }
                        }

                    }
                    else
                    {
                        o.GetComponent<ComboMiniInfoBtn>().checkBG.gameObject.SetActive(false);
                    }
                }
            }
        }
        

        // comboToShow ends as the last non-null player combo in the list. It only gates whether
        // this filtering runs, which stops once the queue is full (hitSpot reaches HitsPerRound).
        if (SpManager.Instance.hitSpot < SpManager.Instance.HitsPerRound)
        {
            if (comboToShow != null)
            {
                // In the enemy panel of the slot being filled, children 0 and 1 hold the icons;
                // each icon stays visible when its combo's targetHit holds the player's queued
                // move there, or while that move is still 0, and is hidden otherwise.
                var defenceParent = eComboTipsParentsV10[SpManager.Instance.hitSpot].transform.GetChild(0);
                var directParent = eComboTipsParentsV10[SpManager.Instance.hitSpot].transform.GetChild(1);
                var tarHit = SpManager.Instance.currentHits[SpManager.Instance.hitSpot];




                foreach (Transform o in defenceParent)
                {
                    if (o.GetComponent<OneComboIcon>())
                    {
                        if (o.GetComponent<OneComboIcon>().combo.targetHit.Contains(tarHit)||tarHit==0)
                        {
                            o.gameObject.SetActive(true);
                        }
                        else
                        {
                            o.gameObject.SetActive(false);
                        }
                    }else if (o.GetComponent<OneTargetIcon>())
                    {
                        if (o.GetComponent<OneTargetIcon>().combo.targetHit.Contains(tarHit)||
                            tarHit==0)
                        {
                            o.gameObject.SetActive(true);
                        }
                        else
                        {
                            o.gameObject.SetActive(false);
                        }
                    }
                }
                foreach (Transform o in directParent)
                {
                    if (o.GetComponent<OneComboIcon>())
                    {
                        if (o.GetComponent<OneComboIcon>().combo.targetHit.
                            Contains(SpManager.Instance.currentHits[SpManager.Instance.hitSpot])||
                            SpManager.Instance.currentHits[SpManager.Instance.hitSpot]==0)
                        {
                            o.gameObject.SetActive(true);
                        }
                        else
                        {
                            o.gameObject.SetActive(false);
                        }
                    }
                    // Effect icons are tested separately from combo icons, and target icons only
                    // on children without a OneEffectIcon.
                    if (o.GetComponent<OneEffectIcon>())
                    {
                        if (o.GetComponent<OneEffectIcon>().combo.targetHit.Contains(
                                SpManager.Instance.currentHits[SpManager.Instance.hitSpot])||
                            SpManager.Instance.currentHits[SpManager.Instance.hitSpot]==0)
                        {
                            o.gameObject.SetActive(true);
                        }
                        else
                        {
                            o.gameObject.SetActive(false);
                        }
                    }else if (o.GetComponent<OneTargetIcon>())
                    {
                        if (o.GetComponent<OneTargetIcon>().combo.targetHit.Contains(
                                SpManager.Instance.currentHits[SpManager.Instance.hitSpot])||
                            SpManager.Instance.currentHits[SpManager.Instance.hitSpot]==0)
                        {
                            o.gameObject.SetActive(true);
                        }
                        else
                        {
                            o.gameObject.SetActive(false);
                        }
                    }
                }

            }      
            
            

        }
        
    }

    /// <summary>
    /// Fills enemySpot from the enemy Spine controller only while it is null.
    /// </summary>
    public void FindEnemySpot()
    {
        if (enemySpot == null)
        {
            if (FightingTimer.Instance.e_SpineController.playerSpot != null)
            {
                enemySpot = FightingTimer.Instance.e_SpineController.playerSpot;
            }
        }
    }
    #endregion

    #region 通用数值

    /// <summary>
    /// 回合数
    /// </summary>
    public int Round
    {
        get { return round; }
        set
        {
            round = value;
            // Shown 1-based: Round 0 reads as GetHanNumber(1).
            roundText.text = "第" + GetHanNumber(round + 1) + "回合";
        }
    }

    /// <summary>
    /// 当前关卡
    /// </summary>
    public int CurrentBattle
    {
        get { return currentBattle; }
        set
        {
            currentBattle = value;
            // Battle 0 has its own label; any other index is shown as the number itself, so index
            // 3 reads as GetHanNumber(3).
            if (currentBattle == 0)
            {
                currentBattleText.text = "教学关";
            }
            else
            {
                currentBattleText.text = "关卡" + GetHanNumber(currentBattle);
            }
        }
    }

    /// <summary>
    /// 数字转汉字
    /// </summary>
    public string GetHanNumber(int value, bool shiwuershi = false)
    {
        // Builds numerals for 1 to 109: 15 gives ShiWeiShu[1] plus GeWeiShu[5], and 40 gives
        // ShiWeiShu[4] plus the empty units entry. 0 gives a word chosen by shiwuershi and
        // negatives give "?"; ShiWeiShu ends at index 10, which sets the upper end of the range.
        if (value > 0)
        {
            if (value < 10)
            {
                return GeWeiShu[value];
            }
            return ShiWeiShu[value / 10] + GeWeiShu[value % 10];
        }
        if (value == 0)
        {
            return shiwuershi ? "没有" : "零";
        }
        return "?";
    }

    /// <summary>
    /// 生命值
    /// </summary>
    /// <returns></returns>
    public int Hp
    {
        get { return hp; }
        set
        {
            // Only the upper bound is enforced, so damage can leave hp at 0 or below; the text and
            // the instant slider update here, and the lag slider follows in Update.
            hp = value;
            if (hp > hpMax)
            {
                hp = hpMax;
            }
            playerHpText.text = string.Format("{0}/{1}",hp,hpMax);
            hpSliders[0].value = hp;
        }
    }

    /// <summary>
    /// Like Ef and Dex below, the setter only stores the value and rewrites its stat label.
    /// </summary>
    public int Str
    {
        get { return str; }
        set
        {
            str = value;
            playerStrText.text = string.Format("<color=#DC143C>力量</color>：{0}", str);
        }
    }

    public int Ef
    {
        get { return ef; }
        set
        {
            ef = value;
            playerEfText.text = String.Format("<color=#00FFFF>内力</color>：{0}", ef);
        }
    }

    public int Dex
    {
        get { return dex; }
        set
        {
            dex = value;
            playerDexText.text = String.Format("<color=#00FF7F>敏捷</color>：{0}", dex);
        }
    }

    public int Shield
    {
        get { return shield; }
        set
        {
            // The number is hidden while the shield is 0 or less.
            shield = value;
            playerShieldText.text = string.Format("{0}", value);
            if (shield > 0)
            {
                playerShieldText.gameObject.SetActive(true);
            }
            else
            {
                playerShieldText.gameObject.SetActive(false);
            }
        }
    }
    public int EnemyShield
    {
        get { return enemyShield; }
        set 
        {
            enemyShield = value;
            enemyShieldText.text = string.Format("{0}", value);
            if (enemyShield > 0)
            {
                enemyShieldText.gameObject.SetActive(true);
            }
            else
            {
                enemyShieldText.gameObject.SetActive(false);
            }
        }
    }
    public int PStrTemp
    {
        get { return pStrTemp; }
        set
        {
            // Each temporary stat property stores its value and hands its badge to TempTextHide.
            pStrTemp = value;
            TempTextHide(pStrTempText,value);
        }
    }
    public int PEfTemp
    {
        get { return pEfTemp; }
        set
        {
            pEfTemp = value;
            TempTextHide(pEfTempText, value);
        }
    }
    public int PDexTemp
    {
        get { return pDexTemp; }
        set
        {
            pDexTemp = value;
            TempTextHide(pDexTempText, value);
        }
    }
    public int EStrTemp
    {
        get { return eStrTemp; }
        set
        {
            eStrTemp = value;
            TempTextHide(eStrTempText, value);
        }
    }
    public int EEfTemp
    {
        get { return eEfTemp; }
        set
        {
            eEfTemp = value;
            TempTextHide(eEfTempText, value);
        }
    }
    public int EDexTemp
    {
        get { return eDexTemp; }
        set
        {
            eDexTemp = value;
            TempTextHide(eDexTempText, value);
        }
    }
    /// <summary>
    /// The badge text is written as "+" followed by the value and is shown only for non-zero
    /// values, so -2 reads +-2.
    /// </summary>
    void TempTextHide(Text text , int value)
    {
        if (value == 0)
        {
            text.text = $"+{value}";
            text.gameObject.SetActive(false);
        }
        else
        {
            text.text = $"+{value}";
            text.gameObject.SetActive(true);
        }
    }
    #endregion
}
