using UnityEngine;

/// <summary>
/// An enemy combo's effect icon in the direct panel of its tips slot; KeepPlayerComboDetect filters
/// it by combo.targetHit.
/// </summary>
public class OneEffectIcon : MonoBehaviour
{
    public Combos combo;
}
