using UnityEngine;

/// <summary>
/// A combo's effect icon in a combo tips slot; KeepPlayerComboDetect filters it by combo.targetHit.
/// </summary>
public class OneComboIcon : MonoBehaviour
{
    public Combos combo;
}
