/*
 * A ScriptableObject asset that keeps a snapshot of a run's player state: health, map step, weapon
 * style, battle index, owned combos with their levels, their extra effects, passive values, and
 * per-round and per-fight effect lists. SaveCurrentState reads a BattleManager and PlayerPrefs
 * into these fields, sets the "Saved" pref and asks GameSaveManager to persist. LoadSavedState
 * writes the fields back, reapplies the effects and loads the enemy for the saved battle last.
 * Combos are stored by reference, with level and updateTimes captured as separate numbers that
 * loading writes back onto the same objects. The dictionary fields are cleared, not created, by
 * both methods, so they must already exist.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;


[CreateAssetMenu(fileName = "New SaveBasicSO", menuName = "Blade/SaveBasic")]
[System.Serializable]
public class SaveBasicSO : SerializedScriptableObject
{
    public EnemysSO playerSaved;
    /// <summary>
    /// Filled from the battle manager's pool only when pCombosPoolEnabled is on; loading copies it
    /// into pcombosPoolForContinueMode either way.
    /// </summary>
    public List<Combos> pCombosPool = new List<Combos>();
    /// <summary>
    /// When off, saving leaves this list untouched and calls CombosFinder.SetStyleForSavePool
    /// instead.
    /// </summary>
    public bool pCombosPoolEnabled;//开启就是从前面存的数据里读取
    [Header("保存了左侧面板贴图")]
    public TextureConfigure textureConfigure;
    /// <summary>
    /// Mirrors MapControllerV10.stepIdx on the battle manager's map controller.
    /// </summary>
    public int mapStep = 0;
    /// <summary>
    /// Raw "style" pref string; loading writes it back verbatim, while style below is only the
    /// parsed enum.
    /// </summary>
    public string stylePP;
    public int currentBattle;
    public int enemyLevel;
    public int hp=80;
    /// <summary>
    /// Taken from the first health slider's maxValue and cast to int on load, so 80.6 becomes 80.
    /// </summary>
    public float hpMax = 80;
    public Style style = Style.WarSaber;
    /// <summary>
    /// Keyed by the combo object itself; the value's combo field repeats the key, and level and
    /// updateTimes hold the numbers at save time.
    /// </summary>
    public Dictionary<Combos, OneCombosSaved> playerCombosDic;
    /// <summary>
    /// Holds entries only for combos whose hasExtra is on and whose extraCombo list is non-empty.
    /// </summary>
    public Dictionary<Combos, List<OneEffectSaved>> playerEffectsDic;
    /// <summary>
    /// Every passive value is saved, but loading puts back only the Damage_Decline entry.
    /// </summary>
    public Dictionary<PassiveType, int> pPassiveValueDic;

    public List<Combos> pEffectsPerFight;             //战斗中的被动列表
    /// <summary>
    /// For each combo, the effects linked to it in the per-fight list.
    /// </summary>
    public Dictionary<Combos, List<Combos>> pEPFight_ComboDic;

    public List<Combos> pEffectsPerRound;             //回合中的被动列表
    /// <summary>
    /// For each combo, the effects linked to it in the per-round list.
    /// </summary>
    public Dictionary<Combos, List<Combos>> pEPRound_ComboDic;
    public List<Combos> eEffectsPerFight = new List<Combos>();

    /// <summary>
    /// 保存现状
    /// </summary>
    /// <param name="noHp">如果从技能展示界面进入，就不保存当时生命值数据，主要是为了保存并读取加血后的状态</param>
    [Button]
    public void SaveCurrentState(BattleManager battleManager,bool noHp = false)
    {
        // With noHp set, the previously saved hp stays, so a health value stored earlier survives
        // this save.
        if (!noHp)
        {
            hp = battleManager.hpTemp;
            
        }
        Debug.Log("A");
        // Max hp comes from the first health slider, not from a battle field; LoadSavedState
        // writes it back to hpMax and sliders 0 and 2.
        hpMax = battleManager.hpSliders[0].maxValue;
        // The map step is read from the MapControllerV10 on the map controller object, the same
        // component LoadSavedState writes back to.
        mapStep = battleManager.mapController.GetComponent<MapControllerV10>().stepIdx;
        var styleString = PlayerPrefs.GetString("style");
        // A string matching none of the four cases leaves style at its previous value, for example
        // an empty or missing pref keeps WarSaber on a fresh asset.
        switch (styleString)
        {
            case "Common":
                style = Style.Common;
                break;
            case "WarSaber":
                style = Style.WarSaber;
                break;
            case "LongSaber":
                style = Style.LongSaber;
                break;
            case "SingleSaber":
                style = Style.SingleSaber;
                break;
        }
        stylePP = PlayerPrefs.GetString("style");
        currentBattle = battleManager.CurrentBattle;
        // PlayerPrefs.GetInt returns 0 when the key is absent, so a missing level saves as 0.
        enemyLevel = PlayerPrefs.GetInt("enemyLevel");
        
        if (pCombosPoolEnabled)
        {
            pCombosPool.Clear();
            for (int i = 0; i < battleManager.playerCombosPool.pCombosPool.Count; i++)
            {   
                pCombosPool.Add(battleManager.playerCombosPool.pCombosPool[i]);
            }
        }
        else if (CombosFinder.Instance != null)
        {
            CombosFinder.Instance.SetStyleForSavePool();
        }
        // If a combo appears twice in currentCombos, the ContainsKey guard keeps only its first
        // entry.
        playerCombosDic.Clear();
        
        for (int i = 0; i < battleManager.currentCombos.Count; i++)
        {
            if (!playerCombosDic.ContainsKey(battleManager.currentCombos[i]))
            {
                // Level and updateTimes are copied as ints so later changes to the combo object do
                // not alter the saved numbers.
                playerCombosDic.Add(battleManager.currentCombos[i], new OneCombosSaved());
                playerCombosDic[battleManager.currentCombos[i]].combo = battleManager.currentCombos[i];
                playerCombosDic[battleManager.currentCombos[i]].level = battleManager.currentCombos[i].level;
                playerCombosDic[battleManager.currentCombos[i]].updateTimes = battleManager.currentCombos[i].updateTimes;
            }
        }
        playerEffectsDic.Clear();
        for (int i = 0; i < battleManager.currentCombos.Count; i++)
        {
            // Combos without extras get no entry, which the second pass in LoadSavedState depends
            // on to leave them alone.
            if (battleManager.currentCombos[i].hasExtra&&battleManager.currentCombos[i].extraCombo.Count > 0)
            {
                if (!playerEffectsDic.ContainsKey(battleManager.currentCombos[i]))
                {
                    playerEffectsDic.Add(battleManager.currentCombos[i],new List<OneEffectSaved>());
                    playerEffectsDic[battleManager.currentCombos[i]].Clear();
                    for (int j = 0; j < battleManager.currentCombos[i].extraCombo.Count; j++)
                    {
                        var one = new OneEffectSaved();
                        one.effect = battleManager.currentCombos[i].extraCombo[j];
                        one.level = battleManager.currentCombos[i].extraCombo[j].level;
                        one.updateTimes = battleManager.currentCombos[i].extraCombo[j].updateTimes;
                        playerEffectsDic[battleManager.currentCombos[i]].Add(one);
                    }
                }
            }
        }
        // Passive values are ints, so the saved dictionary keeps its own copies of the numbers.
        pPassiveValueDic.Clear();
        if (battleManager.pPassiveValueDic.Keys.Count > 0)
        {
            foreach (PassiveType velue in BattleManager.Instance.pPassiveValueDic.Keys)
            {
                pPassiveValueDic.Add(velue, BattleManager.Instance.pPassiveValueDic[velue]);
            }
        }
        // The list holds the same Combos objects as the battle manager's list.
        pEffectsPerRound.Clear();
        if (battleManager.pEffectsPerRound.Count > 0)
        {
            for (int i = 0; i < battleManager.pEffectsPerRound.Count; i++)
            {
                pEffectsPerRound.Add(battleManager.pEffectsPerRound[i]);
            }
        }
        // Each value added here is the battle manager's own list object, so the saved entry and
        // the live entry are one list.
        pEPRound_ComboDic.Clear();
        if (battleManager.pEPRound_ComboDic.Keys.Count > 0)
        {
            foreach (Combos velue in BattleManager.Instance.pEPRound_ComboDic.Keys)
            {
                pEPRound_ComboDic.Add(velue, BattleManager.Instance.pEPRound_ComboDic[velue]);
            }
        }
        pEffectsPerFight.Clear();
        if (battleManager.pEffectsPerFight.Count > 0)
        {
            for (int i = 0; i < battleManager.pEffectsPerFight.Count; i++)
            {
                pEffectsPerFight.Add(battleManager.pEffectsPerFight[i]);
            }
        }

        pEPFight_ComboDic.Clear();
        if (battleManager.pEPFight_ComboDic.Keys.Count > 0)
        {
            foreach (Combos velue in BattleManager.Instance.pEPFight_ComboDic.Keys)
            {
                pEPFight_ComboDic.Add(velue, BattleManager.Instance.pEPFight_ComboDic[velue]);
            }
        }

        // The "Saved" pref is set before GameSaveManager persists, and persisting is skipped when
        // no GameSaveManager instance exists.
        PlayerPrefs.SetInt("Saved", 1);
        if (GameSaveManager.Instance != null)
        {
            GameSaveManager.Instance.SaveGame();
        }
    }



    /// <summary>
    /// Restores health, map position, battle index, prefs and combo pool first, then combos and
    /// their extras, then passives and per-round and per-fight effects, and calls LoadEnemy only
    /// once the player state is in place.
    /// </summary>
    [Button]
    public void LoadSavedState(BattleManager battleManager)
    {
        // Hp is restored before the sliders so their values match the restored health, and after
        // hpMax, which the Hp setter clamps it to.
        battleManager.hpMax = (int)hpMax;
        battleManager.Hp = hp;
        battleManager.hpSliders[0].maxValue = hpMax;
        battleManager.hpSliders[0].value = battleManager.Hp;
        battleManager.hpSliders[2].maxValue = hpMax;
        battleManager.hpSliders[2].value = battleManager.Hp;
        // Puts the map back at the saved step before the enemy for that battle is loaded.
        battleManager.mapController.GetComponent<MapControllerV10>().stepIdx = mapStep;
        battleManager.CurrentBattle = currentBattle;
        PlayerPrefs.SetInt("enemyLevel", enemyLevel);
        PlayerPrefs.SetString("style", stylePP);
        
        // The saved pool goes into the continue-mode pool, not back into playerCombosPool.
        battleManager.pcombosPoolForContinueMode.Clear();
        for (int i = 0; i < pCombosPool.Count; i++)
        {
            battleManager.pcombosPoolForContinueMode.Add(pCombosPool[i]);
        }
        // currentCombos is rebuilt in dictionary enumeration order, and each key gets its saved
        // level and updateTimes written back onto it.
        battleManager.currentCombos.Clear();
        if (playerCombosDic.Keys.Count > 0)
        {
            foreach (var key in playerCombosDic.Keys)
            {
                Debug.Log(string.Format("读取技能:{0}", key));
                battleManager.currentCombos.Add(key);
                key.level = playerCombosDic[key].level;
                key.updateTimes = playerCombosDic[key].updateTimes;
            }
        }
        // The current player's combo list is made to match currentCombos exactly.
        battleManager.currentPlayer.combos.Clear();
        for (int i = 0; i < battleManager.currentCombos.Count; i++)
        {
            battleManager.currentPlayer.combos.Add(battleManager.currentCombos[i]);
        }
        if (battleManager.currentCombos.Count > 0 && playerEffectsDic.Keys.Count > 0)
        {
            foreach (Combos combo in playerEffectsDic.Keys)
            {
                if (battleManager.currentCombos.Contains(combo))
                {
                    // InitBasicCombo runs before the saved extras are merged, and hasExtra is then
                    // forced on.
                    combo.InitBasicCombo();
                    combo.hasExtra = true;
                    for (int i = 0; i < playerEffectsDic[combo].Count; i++)
                    {
                        // An effect already in extraCombo only gets its saved numbers; a missing
                        // one is appended first, so the list never holds it twice.
                        if (combo.extraCombo.Contains(playerEffectsDic[combo][i].effect))
                        {
                            playerEffectsDic[combo][i].effect.level = playerEffectsDic[combo][i].level;
                            playerEffectsDic[combo][i].effect.updateTimes = playerEffectsDic[combo][i].updateTimes;
                        }
                        else
                        {
                            combo.extraCombo.Add(playerEffectsDic[combo][i].effect);
                            playerEffectsDic[combo][i].effect.level = playerEffectsDic[combo][i].level;
                            playerEffectsDic[combo][i].effect.updateTimes = playerEffectsDic[combo][i].updateTimes;
                        }
                        Debug.Log("读取技能效果:" + playerEffectsDic[combo][i].effect.comboName);
                    }
                    
                }

            }
            // Second pass re-applies saved levels to every extra effect, catching values that
            // InitBasicCombo or other code may have reset. A combo with extras but no saved entry
            // (its hasExtra was off at save time) keeps its current levels.
            for (int i = 0; i < battleManager.currentCombos.Count; i++)
            {
                if (battleManager.currentCombos[i].extraCombo.Count > 0 && playerEffectsDic.ContainsKey(battleManager.currentCombos[i]))
                {
                    for (int j = 0; j < battleManager.currentCombos[i].extraCombo.Count; j++)
                    {
                        foreach (OneEffectSaved one in playerEffectsDic[battleManager.currentCombos[i]])
                        {
                            if (one.effect == battleManager.currentCombos[i].extraCombo[j])
                            {
                                battleManager.currentCombos[i].extraCombo[j].level = one.level;
                                battleManager.currentCombos[i].extraCombo[j].updateTimes = one.updateTimes;
                            }
                        }
                    }
                }
            }


        }
        //加载持续性Buff
        BattleManager.Instance.pPassiveValueDic.Clear();
        if (pPassiveValueDic.Keys.Count > 0)
        {
            foreach (PassiveType vel in pPassiveValueDic.Keys)
            {
                // Only Damage_Decline is restored; a throwaway passive Combos carrying that type
                // is passed to BuffMother.DebufferBasic.
                if (vel == PassiveType.Damage_Decline)
                {
                    if (!BattleManager.Instance.pPassiveValueDic.ContainsKey(vel))
                    {
                        BattleManager.Instance.pPassiveValueDic.Add(vel, pPassiveValueDic[vel]);
                    }
                    else
                    {
                        BattleManager.Instance.pPassiveValueDic[vel] += pPassiveValueDic[vel];
                    }
                    Combos c1 = new Combos();
                    c1.effectType = EffectType.PASSIVE;
                    c1.passiveType = PassiveType.Damage_Decline;
                    BuffMother.Instance.DebufferBasic(true, c1);
                }
            }

        }


        // The live per-round list and map are emptied first, so only saved effects remain.
        BattleManager.Instance.pEffectsPerRound.Clear();
        BattleManager.Instance.pEPRound_ComboDic.Clear();
        if (pEffectsPerRound.Count > 0)
        {
            for (int i = 0; i < pEffectsPerRound.Count; i++)
            {
                BattleManager.Instance.pEffectsPerRound.Add(pEffectsPerRound[i]);
            }
            if (pEPRound_ComboDic.Keys.Count > 0)
            {
                foreach (Combos vel in pEPRound_ComboDic.Keys)
                {
                    if (!BattleManager.Instance.pEPRound_ComboDic.ContainsKey(vel))
                    {
                        // Each key maps to a copy of its own saved effects, so no list is shared.
                        BattleManager.Instance.pEPRound_ComboDic.Add(vel, new List<Combos>(pEPRound_ComboDic[vel]));
                    }
                    else
                    {
                        for (int i = 0; i < BattleManager.Instance.pEffectsPerRound.Count; i++)
                        {
                            BattleManager.Instance.pEPRound_ComboDic[vel].Add(pEffectsPerRound[i]);
                        }
                    }
                }
            }
        }
        // Player lists are applied with true and enemy lists with false; the enemy lists are not
        // restored here, so whatever the manager already holds is applied.
        if (BattleManager.Instance.pEffectsPerRound.Count != 0)
        {
            EffectsAssembly.FightRoundHitEffetsBasic(true, BattleManager.Instance.pEffectsPerRound);
        }
        if (BattleManager.Instance.eEffectsPerRound.Count != 0)
        {
            EffectsAssembly.FightRoundHitEffetsBasic(false, BattleManager.Instance.eEffectsPerRound);
        }
        // Per-fight effects follow the same clear, copy, then apply order as the per-round ones.
        BattleManager.Instance.pEffectsPerFight.Clear();
        BattleManager.Instance.pEPFight_ComboDic.Clear();
        if (pEffectsPerFight.Count>0)
        {
            for (int i = 0; i < pEffectsPerFight.Count; i++)
            {
                BattleManager.Instance.pEffectsPerFight.Add(pEffectsPerFight[i]);
            }
            if (pEPFight_ComboDic.Keys.Count > 0)
            {
                foreach (Combos vel in pEPFight_ComboDic.Keys)
                {
                    if (!BattleManager.Instance.pEPFight_ComboDic.ContainsKey(vel))
                    {
                        // As in the per-round case: a copy of this key's own saved effects.
                        BattleManager.Instance.pEPFight_ComboDic.Add(vel, new List<Combos>(pEPFight_ComboDic[vel]));
                    }
                    else
                    {
                        for (int i = 0; i < BattleManager.Instance.pEffectsPerFight.Count; i++)
                        {
                            BattleManager.Instance.pEPFight_ComboDic[vel].Add(pEffectsPerFight[i]);
                        }
                    }
                }
            }
        }
        if (BattleManager.Instance.pEffectsPerFight.Count != 0)
        {
            EffectsAssembly.FightRoundHitEffetsBasic(true, BattleManager.Instance.pEffectsPerFight);
        }
        if (BattleManager.Instance.eEffectsPerFight.Count != 0)
        {
            EffectsAssembly.FightRoundHitEffetsBasic(false, BattleManager.Instance.eEffectsPerFight);
        }
        // Runs last so the enemy is loaded against fully restored player state.
        battleManager.LoadEnemy(currentBattle,true);
    }
    

}
/// <summary>
/// One saved combo: level and updateTimes are held as plain ints beside the combo reference.
/// </summary>
[System.Serializable]
public class OneCombosSaved
{
    public Combos combo;
    public int level;
    public int updateTimes;
}
/// <summary>
/// One saved extra effect, with its level and updateTimes kept apart from the effect object.
/// </summary>
[System.Serializable]
public class OneEffectSaved
{
    public Combos effect;
    public int level;
    public int updateTimes;
}
