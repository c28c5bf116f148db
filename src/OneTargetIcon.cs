using UnityEngine;

/// <summary>
/// One move that a combo must meet (an entry of combo.targetHit) in a combo tips slot.
/// </summary>
public class OneTargetIcon : MonoBehaviour
{
    public Combos combo;
}
