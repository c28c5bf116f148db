using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The battle scene's pool of combos the player can still learn ("InstanceMother/PlayerCombosPool").
/// CombosFinder.SetStyle fills it from the chosen style; in continue mode it is the pool that
/// SaveBasicSO.LoadSavedState restores into BattleManager.pcombosPoolForContinueMode.
/// </summary>
public class PlayerCombosPool : MonoBehaviour
{
    static PlayerCombosPool instance;
    public static PlayerCombosPool Instance
    {
        get { return instance; }
        set { }
    }

    public List<Combos> pCombosPool = new List<Combos>();
    public Style style = Style.NONE;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            DestroyImmediate(this);
        }
    }

    void Start()
    {
        // 继续游戏：功法池就是读档得到的那一份（同一个List，LoadSavedState先后填充都能看到）
        if (PlayerPrefs.GetInt("ContinueMode") == 1)
        {
            pCombosPool = BattleManager.Instance.pcombosPoolForContinueMode;
            style = BattleManager.Instance.textureConfigure.saveBasic.style;
        }
    }

    /// <summary>
    /// 森林奇遇：从池中随机一个功法（不移出池子，调用者自己排除已拥有的）
    /// </summary>
    public Combos AdventureRandomCombo()
    {
        return pCombosPool[Random.Range(0, pCombosPool.Count)];
    }
}
