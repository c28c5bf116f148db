/*
 * A ScriptableObject asset that holds one combo's definition and its run state: the hit codes in
 * combos, where 1, 2 and 3 map to the three hit characters, the effect parameters, the level and
 * the extra combos. OnEnable, InitCombo and InitBasicCombo reset level, updateTimes and the extra
 * list unless PlayerPrefs ContinueMode is 1. GetMixedEffectRatio turns the effect type and level
 * into one number, which the info text and BuffMother use. The other methods build rich-text
 * strings that show the hit sequence and which of its hits match the hits queued in SpManager.
 */
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

/// <summary>
/// 战R功法类，用于进行功法之类的信息的导入
/// </summary>
[System.Serializable] // 强行让类序列化好恶心啊啊啊啊啊啊啊啊啊啊啊啊啊啊啊啊啊啊啊
[CreateAssetMenu(fileName = "New Combo", menuName = "Blade/Combo")]
public class Combos : ScriptableObject
{
	public Style style = Style.WarSaber;
	public List<SkillEffectType> skillEffectType = new List<SkillEffectType>();
	public List<SkillEffectPoint> skillEffectPoint = new List<SkillEffectPoint>();

	[Header("连招名及攻击帧")]
	public string comboName = "连招名称";
	public string keyWord = "";
	public int maxLevel = 3;

	[Header("连招级别")]
	public bool defaultHasExtra; // 买相关技能仅应用于非extra连招！
	public List<Combos> defaultExtraCombos = new List<Combos>();
	public bool isLegend; // 该作用仅限技能正文
	public bool isTempCpmbo; // 是否为临时连招
	public bool isUniqueCombo; // 是否为专用连招
	public int tempRound;

	[Header("连招信息")]
	[TextArea()]
	public string info = "连招介绍";
	[HideInInspector]
	public string info_tips = "连招Tips";
	public bool isExtra; // 由其他方面判断的extra功法，不会直接在天书中显示

    // 此处的hasExtra持续会变
    public bool hasExtra;
	/// <summary>
	/// Live list of extra combos. The resets copy defaultExtraCombos into it, and
	/// GetMixedEffectRatio reads its first element.
	/// </summary>
	public List<Combos> extraCombo = new List<Combos>();
	public Sprite effectIcon;

	[Header("总体效果 - 动画&视觉")]
	
	public ScreenEffectType screenEffectType;
	
	[Header("总体效果 - 连招内容")]
	public EffectType effectType = EffectType.DAMAGE;
	public RatioType ratioType = RatioType.SOLID;
	public int effectRatio = 1;
	// 普通连招需要的参数
	public int cN_ComboTimes = 1;
	public List<float> cN_DeltaTime = new List<float>();
	public List<int> cN_Damage = new List<int>();
	public List<string> cN_Anim = new List<string>();

	//招架闪避专用
	public BuffType buffType = BuffType.TEMP_COMBO;
	public DebuffType debuffType = DebuffType.NONE;
	public string buffName = "";

	//被动效果专用
	public PassiveType passiveType = PassiveType.Damage_Decline;

	// 连招等级提升
	[Header("连招等级提升以及升级内容")]
	public int id;
	public bool isForceCombo;
	public int level;
	public int updateTimes;
	public int updateSolid;

	public string comboHits = "攻攻攻";
	public bool isRealAttack;

	public int updateCN_Damage;
	
	public List<ComboUpdateBranch> updateBranches = new List<ComboUpdateBranch>();
	// CNMM好复杂啊
	// 1.temp_combo：	用于功法Margin的可变功法
	// 3.updateTimes：	是否执行过变化（用于margin功法，应为margin功法不一定每次都生效）

	// Debuff专属数据结构
	public int dbf_extraDamage;
	public int dbf_Damage;
	public int dbf_SpForceWhichHit;
 	public int dbf_FullHitTarget;

	// CNMD为了让MD1和2提升策略不一样CNM。。。
	public int updateDBF_TempRoundLast;
	public int updateDBF_ExtraDamage;
	public int updateDBF_Damage;

	public Sprite buffIcon;

	/// <summary>
	/// Used by TEMP_COMBO buffs: it is the key BuffMother registers, and its own
	/// GetMixedEffectRatio supplies this combo's value.
	/// </summary>
	public Combos temp_combo;
	public bool onEveryRound;
	public int lastRounds;
	
	// 13.14更新（TEMP）后门：我是眼睛
	public List<int> combos = new List<int>();

	[HideInInspector]
	public List<bool> selectedPerHit = new List<bool>();

	/// <summary>
	/// Codes compared against the sequence's last hit in GetJuMianInfo; code 9 is shown with its
	/// own character.
	/// </summary>
	public List<int> targetHit = new List<int>();

	public int tempInt;

    // 13.20：我不想加新字段了，为了Passive暂时通过一个combos和effectType的组合操作了

	[Header("特殊音效及资源源")]
	public bool hasPreAudioEvent;
	[EventRef]
	public string preAudioEvent = "event:/effects/special/preUnique";
	public bool hasAudioEvent;
	[EventRef]
	public List<string> audioEvent = new List<string>();
	// 通过ID寻找
	// eg:1回合前t1：功法ID
	public bool hasEffect;
	public bool toSelfEffect;
	public List<Object> effectObjects = new List<Object>();

    private void OnEnable()
    {
		// Outside continue mode, each enable restores level 0, zero updates and the default extra
		// list, so progress stored on the asset is reset.
		if (PlayerPrefs.GetInt("ContinueMode") != 1)
        {
            level = 0;
            updateTimes = 0;
            hasExtra = defaultHasExtra;
            extraCombo.Clear();
            if (defaultExtraCombos.Count != 0)
            {
                for (int i = 0; i < defaultExtraCombos.Count; i++)
                {
                    extraCombo.Add(defaultExtraCombos[i]);
                }
            }
        }
		
	}

	/// <summary>
	/// Packs the codes in base 10 with index i weighted 10^i, so the sequence 1,2,3 gives 1 + 20 +
	/// 300 = 321.
	/// </summary>
	public int ComboToIntOrder()
	{
		int final = 0;
		for (int i = 0; i < combos.Count; i++)
		{
			final += combos[i] * (int)Mathf.Pow(10, i);
		}
		return final;
	}

	/// <summary>
	/// Applies the same packing to the first spot codes only; for example, spot 2 on 1,2,3 gives
	/// 21. A spot outside 1 to combos.Count logs an error and returns 100.
	/// </summary>
	public int ComboToIntOrder(int spot)
	{
		int final = 0;
		if (spot > 0 && spot <= combos.Count)
		{
			for (int i = 0; i < spot; i++)
			{
				final += combos[i] * (int)Mathf.Pow(10, i);
			}
			return final;
		}
		else
		{
			Debug.LogError("草拟吗bug了！");
			return 100;
		}
	}

	/// <summary>
	/// Makes selectedPerHit one false entry per hit, which GetComboListWhenChoosing then marks.
	/// </summary>
	public void SetupSelectedPerHit()
	{
		selectedPerHit.Clear();
		for (int i = 0; i < combos.Count; i++)
		{
			selectedPerHit.Add(false);
		}
	}

	/// <summary>
	/// 总体思路：获得list，仿照convertIntToList方法，
	/// 先从倒数第二个元素开始戳，若能在当前剩余list里找到相应的目标，则把一个satisfied变量加到该元素数量
	/// 比如匹配到了10 则退回匹配一个“攻击”，就可以直接+1
	/// </summary>
	/// <returns></returns>
	public string GetComboListWhenChoosing()
	{
		SetupSelectedPerHit();

		for (int i = 0; i < SpManager.Instance.currentHits.Count; i++)
		{
			for (int j = 0; j < combos.Count; j++) // 总长度为n 现在是第i个, 现在应该check + 1到 + n - 1 - i位置
			{
				// The combo's first j + 1 hits count only where they sit at i and end the queued
				// hits, so that the combo can go on from there.
				if (i + j + 1 == SpManager.Instance.hitSpot)
				{
					// When the queued range from i to hitSpot - 1 packs equal to the combo's first
					// j + 1 hits, those hits are marked. For example, with queued hits 3,1,2,
					// hitSpot 3 and a combo 1,2,3, the range at i 1, j 1 is 1,2, which matches the
					// first two hits, so both are marked. Marks from several matches add up.
					if (BattleManager.Instance.ComboToIntOrder(SpManager.Instance.currentHits.GetRange(i, j + 1)) == ComboToIntOrder(j + 1))
					{
						for (int k = 0; k < j + 1; k++)
						{
							selectedPerHit[k] = true;
						}
					}
				}
			}
		}
		
		string finalReturn = "";
		// Builds one rich-text character per hit, larger and bold where the hit is marked.
		for (int i = 0; i < selectedPerHit.Count; i++)
		{
			finalReturn += GetSingleHitTranslation(combos[i], selectedPerHit[i]);
		}
		return finalReturn;
	}

    /// <summary>
    /// Maps codes 1 to 3 to sized, colored characters; any other code logs an error and returns a
    /// placeholder character.
    /// </summary>
    private string GetSingleHitTranslation(int hit, bool bold)
    {
        switch (hit)
        {
            case 1:
                if (!bold)
					return "<color=#E0536F><size=32>攻</size></color>";
                else
					return "<b><size=40><color=#E0536F>攻</color></size></b>";
            case 2:
                if (!bold)
					return "<color=#41C0FF><size=32>守</size></color>";
				else
					return "<b><size=40><color=#41C0FF>守</color></size></b>";
            case 3:
                if (!bold)
					return "<color=#FFD700><size=32>破</size></color>";
				else
					return "<b><size=40><color=#FFD700>破</color></size></b>";
            default:
				Debug.LogError("FUCK U !");
				return "啊";
        }
    }

    // 功法匹配信息
    public void MakeComboHitsColorful()
	{
		// Rebuilds comboHits from combos on each call; codes other than 1 to 3 add nothing.
		comboHits = "";
		for (int i = 0; i < combos.Count; i++)
		{
			switch (combos[i])
			{
				case 1:
					comboHits += "<color=#E0536F>攻</color>";
					break;
				case 2:
					comboHits += "<color=#41C0FF>守</color>";
					break;
				case 3:
					comboHits += "<color=#FFD700>破</color>";
					break;
				default:
					break;
			}
		}
	}

	/// <summary>
	/// Builds "&lt;X vs targets&gt;", with the targets separated by "/" and X the last hit's
	/// character. A target equal to the last hit replaces all text built so far with "&lt;拼刀", and
	/// later targets are appended after it. For example, a last hit of 1 with targets 2,1,3 gives
	/// "&lt;拼刀/破&gt;".
	/// </summary>
	public string GetJuMianInfo()
	{
		
		string final = "<";
		int thisOne = combos[combos.Count - 1];
		switch (thisOne)
		{
			case 1:
				final += "攻vs";
				break;
			case 2:
				final += "守vs";
				break;
			case 3:
				final += "破vs";
				break;
			default:
				break;
		}
		for (int i = 0; i < targetHit.Count; i++)
		{
			thisOne = targetHit[i];
			switch (thisOne)
			{
				case 1:
					if (targetHit[i] == combos[combos.Count-1])
                    {
						final = "<拼刀";
					}
					else
						final += "攻";
					break;
				case 2:
					if (targetHit[i] == combos[combos.Count-1])
					{
						final = "<拼刀";
					}
					else
						final += "守";
					break;
				case 3:
					if (targetHit[i] == combos[combos.Count-1])
					{
						final = "<拼刀";
					}
					else
						final += "破";
					break;
				case 9:
					final += "囧";
					break;
				default:
					break;
			}
			if (i != targetHit.Count - 1)
				final += "/";
		}
		final += ">";
		return final;
	}

	/// <summary>
	/// 通用版天书信息匹配
	/// </summary>
	/// <param name="single"></param>
	/// <returns></returns>
	public string GetJuMianInfo(bool single = false)
    {
		// With single false, the call goes to the parameterless overload; with true, it shows only
		// the first target through SpManager.HitTransform.
		if(single == false)
        {
			return GetJuMianInfo();
		}
        else
        {
			return "<" + SpManager.Instance.HitTransform(targetHit[0]) + ">";
		}
    }

	/// <summary>
	/// Null until RefreshValueInInfo runs; neither OnEnable nor the init methods reset it.
	/// </summary>
	string infoTemplate;

	public void RefreshValueInInfo()
    {
		// The text with {value} is kept from the first call, so every call fills in the current
		// value.
		if (infoTemplate == null) infoTemplate = info;
		info = infoTemplate.Replace("{value}", $"{GetMixedEffectRatio()}");
	}
    /// <summary>
    /// Computes the effect number for the current effectType. Most cases are base + lvl * step; for
    /// example, effectRatio 4 and updateSolid 2 at lvl 3 give 10. A nonzero level replaces lvl
    /// unless forUpdate is set, so a passed lvl counts only at level 0 or during updates. Cases
    /// with no matching sub-type fall through to an error log and return 77.
    /// </summary>
    public int GetMixedEffectRatio(bool value2 = false, int lvl = 0, bool forUpdate = false)
	{
		// 如果level不为0则可以单独取目标battle的连招等级
		if (level != 0 && !forUpdate)
			lvl = level;
		
		if (value2 == true && hasExtra)
		{
			// The extra combo gets this combo's lvl, though its own nonzero level replaces that
			// again.
			return extraCombo[0].GetMixedEffectRatio(false, lvl);
		}
        else
        {
			switch (effectType)
			{
				case EffectType.DAMAGE:
					switch (ratioType)
					{
						case RatioType.SOLID:
							return effectRatio + lvl * updateSolid;
						default:
							break;
					}
					break;
				case EffectType.SHIELD:
					switch (ratioType)
					{
						case RatioType.SOLID:
							return effectRatio + lvl * updateSolid;
						default:
							break;
					}
					break;
				case EffectType.COMBO_NORMAL:
					switch (ratioType)
					{
						case RatioType.SOLID:
							// COMBO_NORMAL steps by updateCN_Damage for both SOLID and STR.
							return effectRatio + lvl * updateCN_Damage;
						case RatioType.STR:
							return effectRatio + lvl * updateCN_Damage;
						default:
							break;
					}
					break;
				case EffectType.BUFF:
					switch (buffType)
					{
						case BuffType.TEMP_COMBO:
							// Calls temp_combo with lvl 0, so only temp_combo's own level counts.
							return temp_combo.GetMixedEffectRatio();
						case BuffType.DODGE:
							return effectRatio + lvl * updateSolid;
						default:
							break;
					}
					break;
				case EffectType.DEBUFF:
					switch (debuffType)
					{
						case DebuffType.DAMAGE:
							return dbf_Damage + lvl * updateDBF_Damage;
						case DebuffType.EXTRA_DAMAGE_WHEN_DAMAGED:
							return dbf_extraDamage + lvl * updateDBF_ExtraDamage;
						case DebuffType.SP_FORCE:
							// SP_FORCE returns dbf_SpForceWhichHit without any level scaling.
							return dbf_SpForceWhichHit;
						case DebuffType.FULL_HIT_DAMAGE:
							return effectRatio + lvl * updateSolid;
						default:
							break;
					}
					break;
				case EffectType.RECOVER_SP:
					switch (ratioType)
					{
						case RatioType.SOLID:
							return effectRatio + lvl * updateSolid;
						default:
							break;
					}
					break;
				case EffectType.RECOVER_SP_A:
					switch (ratioType)
					{
						case RatioType.SOLID:
							return effectRatio + lvl * updateSolid;
						default:
							break;
					}
					break;
				case EffectType.RECOVER_SP_D:
					switch (ratioType)
					{
						case RatioType.SOLID:
							return effectRatio + lvl * updateSolid;
						default:
							break;
					}
					break;
				case EffectType.RECOVER_SP_B:
					switch (ratioType)
					{
						case RatioType.SOLID:
							return effectRatio + lvl * updateSolid;
						default:
							break;
					}
					break;
				case EffectType.DEX_TEMP:
					// These two types return a fixed 999 whatever the level.
					return 999;
				case EffectType.ROUND_INTERRUPTION:
					return 999;
				case EffectType.HP_TO_3_SHIELD:
					// The multiplier is the first extra combo's effectRatio when that combo is an
					// HP_SELF_DECLINE effect; otherwise an error is logged and 3 is used. For
					// example, a base of 2 with multiplier 3 gives 6.
					if (extraCombo[0].effectType == EffectType.HP_SELF_DECLINE)
						return (effectRatio + lvl * updateSolid) * extraCombo[0].effectRatio;
					else
						Debug.LogError("数值错误");
					return (effectRatio + lvl * updateSolid) * 3;
				case EffectType.HP_SELF_DECLINE:
					switch (ratioType)
                    {
						case RatioType.SOLID:
							return effectRatio + lvl * updateSolid;
						default:
							break;
                    }
					break;
				case EffectType.SHIELD_ON_ROUND_START:
					switch (ratioType)
					{
						case RatioType.SOLID:
							return effectRatio + lvl * updateSolid;
						default:
							break;
					}
					break;
				case EffectType.SHIELD_ON_FIGHTING_START:
					switch (ratioType)
					{
						case RatioType.SOLID:
							return effectRatio + lvl * updateSolid;
						default:
							break;
					}
					break;
				case EffectType.REAL_ATTACK:
					switch (ratioType)
					{
						case RatioType.SOLID:
							return effectRatio + lvl * updateSolid;
						default:
							break;
					}
					break;
				case EffectType.SHIELD_ATTACK:
					return 0;
				case EffectType.PASSIVE:
					// Only Damage_Decline scales; every other passive type gives 0.
					switch (passiveType)
					{
						case PassiveType.Damage_Decline:
							return effectRatio + lvl * updateSolid;
						default:
							return 0;
					}
			default:
					break;
			}
		}
		Debug.LogError("CNMD数值溢出！！");
		return 77;
	}


	// 初始化
	public void InitCombo()
	{
		// Works like OnEnable's reset, but for a non-extra combo it also zeroes level and
		// updateTimes on the current extras when hasExtra is set, before restoring the default
		// list. hasExtra itself is left unchanged, and an extra combo resets only its own level
		// and updateTimes.
		if (PlayerPrefs.GetInt("ContinueMode") != 1)
		{
			level = 0;
			updateTimes = 0;
			if (isExtra == false)
			{
				if (hasExtra)
				{
					for (int i = 0; i < extraCombo.Count; i++)
					{
						extraCombo[i].level = 0;
						extraCombo[i].updateTimes = 0;
					}
				}

				extraCombo.Clear();
				for (int i = 0; i < defaultExtraCombos.Count; i++)
				{
					extraCombo.Add(defaultExtraCombos[i]);
				}
			}
		}
	}

    /// <summary>
    /// Performs the same reset as OnEnable, but on demand.
    /// </summary>
    public void InitBasicCombo()
    {
        if (PlayerPrefs.GetInt("ContinueMode") != 1)
		{
            level = 0;
			updateTimes = 0;
			hasExtra = defaultHasExtra;
			extraCombo.Clear();
			if (defaultExtraCombos.Count != 0)
			{
				for (int i = 0; i < defaultExtraCombos.Count; i++)
				{
					extraCombo.Add(defaultExtraCombos[i]);
				}
			}
		}
	}
}
