using UnityEngine;

/// <summary>
/// A panel of target icons (BattleManager.eTargetsMotherV10); KeepEnemyComboDetect clears it.
/// </summary>
public class pnl_TargetsMother : MonoBehaviour
{
    public void ResetAllTargets()
    {
        foreach (Transform item in transform)
        {
            Destroy(item.gameObject);
        }
    }
}
