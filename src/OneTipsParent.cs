using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One slot of the legacy combo tip lists (BattleManager.enemyComboTipsParents): SpManager.SkBack
/// shows this slot's tips again when the move there is taken back.
/// </summary>
public class OneTipsParent : MonoBehaviour
{
    // view: this slot's tip objects
    public List<GameObject> tips = new List<GameObject>();
}
