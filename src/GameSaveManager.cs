/*
 * Mirrors the save asset, textureConfigure.saveBasic, into PlayerPrefs and reads it back. SaveGame
 * writes the scalar fields, then stores each list or dictionary as a count key followed by indexed
 * keys, keeping combos and effects by their asset names. LoadGame reads the same keys in the same
 * shape and turns the names back into assets through FindCombo. Only the first instance ever
 * loads, and only when the "Saved" flag is 1.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Persistent singleton that writes the save to disk; SaveBasicSO.SaveCurrentState calls it after
/// every save point. The first one reads a written save back into the save asset when the game
/// starts, so that continuing after a restart resumes the saved run.
/// </summary>
public class GameSaveManager : MonoBehaviour
{
    static GameSaveManager instance;
    /// <summary>
    /// The setter throws away any value, so only Awake assigns the instance.
    /// </summary>
    public static GameSaveManager Instance
    {
        get { return instance; }
        set { }
    }
    /// <summary>
    /// Its saveBasic is the save asset; its combo lists resolve the saved combo names.
    /// </summary>
    public TextureConfigure textureConfigure;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            // This instance is kept across scene loads. Copies made by later scenes take the else
            // branch, so LoadGame runs at most once per process.
            DontDestroyOnLoad(gameObject);
            if (PlayerPrefs.GetInt("Saved") == 1)
            {
                LoadGame();
            }
        }
        else
        {
            // Only the duplicate component is destroyed; its GameObject stays in its scene.
            DestroyImmediate(this);
        }
    }

    //存档写盘
    public void SaveGame()
    {
        var save = textureConfigure.saveBasic;
        PlayerPrefs.SetInt("Save_hp", save.hp);
        PlayerPrefs.SetFloat("Save_hpMax", save.hpMax);
        PlayerPrefs.SetInt("Save_mapStep", save.mapStep);
        PlayerPrefs.SetInt("Save_currentBattle", save.currentBattle);
        PlayerPrefs.SetInt("Save_enemyLevel", save.enemyLevel);
        PlayerPrefs.SetString("Save_stylePP", save.stylePP);
        PlayerPrefs.SetInt("Save_style", (int)save.style);
        // The count shares the entries' key prefix, and each entry adds its index:
        // Save_pCombosPool0, Save_pCombosPool1, and so on.
        PlayerPrefs.SetInt("Save_pCombosPool", save.pCombosPool.Count);
        for (int i = 0; i < save.pCombosPool.Count; i++)
        {
            PlayerPrefs.SetString("Save_pCombosPool" + i, save.pCombosPool[i].name);
        }
        int n = 0;
        // The indices follow the dictionary's enumeration order. LoadGame reads them back by the
        // same indices, so that order only has to be consistent within one save.
        foreach (var combo in save.playerCombosDic.Keys)
        {
            var key = "Save_combo" + n++;
            PlayerPrefs.SetString(key, combo.name);
            PlayerPrefs.SetInt(key + "_level", save.playerCombosDic[combo].level);
            PlayerPrefs.SetInt(key + "_updateTimes", save.playerCombosDic[combo].updateTimes);
            // Only combos with extra effects have an entry in playerEffectsDic.
            List<OneEffectSaved> effects;
            if (!save.playerEffectsDic.TryGetValue(combo, out effects))
            {
                effects = new List<OneEffectSaved>();
            }
            // A zero count is still written, so a combo that had effects in an earlier save reads
            // back with none instead of the old entries.
            PlayerPrefs.SetInt(key + "_effects", effects.Count);
            for (int j = 0; j < effects.Count; j++)
            {
                PlayerPrefs.SetString(key + "_effect" + j, effects[j].effect.name);
                PlayerPrefs.SetInt(key + "_effect" + j + "_level", effects[j].level);
                PlayerPrefs.SetInt(key + "_effect" + j + "_updateTimes", effects[j].updateTimes);
            }
        }
        // Keys past n left over from a longer earlier save stay in PlayerPrefs, but LoadGame reads
        // only up to this count.
        PlayerPrefs.SetInt("Save_combos", n);
        PlayerPrefs.Save();
    }

    //读档：把写盘的存档读回存档资源，继续征程时由LoadSavedState恢复
    void LoadGame()
    {
        var save = textureConfigure.saveBasic;
        // Each read mirrors a write in SaveGame. A key that was never written comes back as 0 or
        // an empty string.
        save.hp = PlayerPrefs.GetInt("Save_hp");
        save.hpMax = PlayerPrefs.GetFloat("Save_hpMax");
        save.mapStep = PlayerPrefs.GetInt("Save_mapStep");
        save.currentBattle = PlayerPrefs.GetInt("Save_currentBattle");
        save.enemyLevel = PlayerPrefs.GetInt("Save_enemyLevel");
        save.stylePP = PlayerPrefs.GetString("Save_stylePP");
        save.style = (Style)PlayerPrefs.GetInt("Save_style");
        save.pCombosPool.Clear();
        for (int i = 0; i < PlayerPrefs.GetInt("Save_pCombosPool"); i++)
        {
            // A name found in none of the lists adds null to the pool.
            save.pCombosPool.Add(FindCombo(PlayerPrefs.GetString("Save_pCombosPool" + i)));
        }
        save.playerCombosDic.Clear();
        save.playerEffectsDic.Clear();
        for (int i = 0; i < PlayerPrefs.GetInt("Save_combos"); i++)
        {
            var key = "Save_combo" + i;
            // An unresolved name gives a null key, which Dictionary.Add rejects with an exception.
            // Two saved names that resolve to the same asset also throw.
            var combo = FindCombo(PlayerPrefs.GetString(key));
            save.playerCombosDic.Add(combo, new OneCombosSaved { combo = combo,
                level = PlayerPrefs.GetInt(key + "_level"), updateTimes = PlayerPrefs.GetInt(key + "_updateTimes") });
            int effects = PlayerPrefs.GetInt(key + "_effects");
            // The list is created only for a positive count, so playerEffectsDic holds only combos
            // with effects, which matches SaveGame's TryGetValue. With a zero count the loop below
            // does nothing.
            if (effects > 0)
            {
                save.playerEffectsDic.Add(combo, new List<OneEffectSaved>());
            }
            for (int j = 0; j < effects; j++)
            {
                save.playerEffectsDic[combo].Add(new OneEffectSaved { effect = FindCombo(PlayerPrefs.GetString(key + "_effect" + j)),
                    level = PlayerPrefs.GetInt(key + "_effect" + j + "_level"), updateTimes = PlayerPrefs.GetInt(key + "_effect" + j + "_updateTimes") });
            }
        }
        // SaveCurrentState copies these from the battle, where play never fills them: the saved run had none.
        save.pPassiveValueDic.Clear();
        save.pEffectsPerRound.Clear();
        save.pEPRound_ComboDic.Clear();
        save.pEffectsPerFight.Clear();
        save.pEPFight_ComboDic.Clear();
    }

    /// <summary>
    /// Searches the five lists in this order and returns the first asset whose name matches, so an
    /// earlier list wins when two lists share a name. Returns null when nothing matches.
    /// </summary>
    Combos FindCombo(string comboAssetName)
    {
        foreach (var list in new[] { textureConfigure.warSaberCombos, textureConfigure.longSaberCombos,
            textureConfigure.singleSaberCombos, textureConfigure.commonCombos, textureConfigure.updateExtraCombos })
        {
            var combo = list.Find(c => c.name == comboAssetName);
            if (combo != null)
            {
                return combo;
            }
        }
        return null;
    }
}
