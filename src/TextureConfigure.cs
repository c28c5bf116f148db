/*
 * Project asset of shared data: icon sprites keyed by effect, buff, debuff, passive type, number
 * or name, along with enemy and player lists and per-style combo lists. Deriving from Odin's
 * SerializedScriptableObject lets the dictionary fields be saved with the asset, which Unity's own
 * serializer does not do. CombosFinder reads its combo lists and writes player0, left and
 * saveBasic.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using Spine.Unity;
[CreateAssetMenu(fileName = "New TextureConfigure", menuName = "Blade/TextureConfigure")]
public class TextureConfigure : SerializedScriptableObject
{
    public Dictionary<EffectType, Sprite> effectTypeConfigure = new Dictionary<EffectType, Sprite>();
    public Dictionary<BuffType, Sprite> buffTypeConfigure = new Dictionary<BuffType, Sprite>();
    public Dictionary<DebuffType, Sprite> debuffTypeConfigure = new Dictionary<DebuffType, Sprite>();
    public Dictionary<int,Sprite> spForceConfigure = new Dictionary<int, Sprite>();
    public Dictionary<PassiveType, Sprite> passiveConfigure = new Dictionary<PassiveType, Sprite>();
    public Dictionary<string,Sprite> commonSprite = new Dictionary<string, Sprite>();
    public Dictionary<string,Sprite> commonComboSprite = new Dictionary<string, Sprite>();
    public List<EnemysSO> enemys;
    public List<EnemysSO> enemys_Low;
    public List<EnemysSO> enemys_Kids;
    public List<EnemysSO> players;
    public EnemysSO playerDefault;
    /// <summary>
    /// Receives the random default combo from CombosFinder's all-combos button.
    /// </summary>
    public EnemysSO player0;
    public Combos theUpdateEffect;
    public List<Combos> updateEffectsPool = new List<Combos>();
    public List<Combos> warSaberCombos = new List<Combos>();
    public List<Combos> longSaberCombos = new List<Combos>();
    public List<Combos> singleSaberCombos = new List<Combos>();
    public List<Combos> commonCombos = new List<Combos>();
    /// <summary>
    /// CombosFinder resets level and updateTimes of each entry to 0 when selection starts.
    /// </summary>
    public List<Combos> updateExtraCombos = new List<Combos>();
    public List<Sprite> basicSkillMiniIcon = new List<Sprite>();
    public List<Sprite> toWhichSkillIcon = new List<Sprite>();
    public SkeletonDataAsset pSkeletonDataAsset;
    /// <summary>
    /// Receives the combo pool and style built by CombosFinder.SetStyleForSavePool.
    /// </summary>
    public SaveBasicSO saveBasic;
    /// <summary>
    /// Set by the hand buttons of the selection screen, true for left and false for right.
    /// </summary>
    public bool left = true;
}
