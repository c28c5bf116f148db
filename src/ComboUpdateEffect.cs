/*
 * Serializable data holders: a combo paired with an UpdateType, and an empty branch type.
 */
using System;
using UnityEngine;

[Serializable]
public class ComboUpdateEffect
{
    public Combos effect;
    public UpdateType updateType = UpdateType.level;
}

[Serializable]
public class ComboUpdateBranch
{
}
