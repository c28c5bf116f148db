/*
 * Forwards calls to BattleManager's singleton, adding to AdvanceValue or setting AdvanceSysOn.
 */
using UnityEngine;

public class AdvanceSystem : MonoBehaviour {
    public void AdvanceSysValuePlus(int value) {
        BattleManager.Instance.AdvanceValue += value;
    }
    public void AdvanceSysSwitch(bool on) {
        BattleManager.Instance.AdvanceSysOn = on;
    }
}
