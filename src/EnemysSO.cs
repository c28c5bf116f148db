/*
 * Asset holding one enemy's data, created from the Blade/Enemy menu: name, base hp, the str, ef
 * and dex stats that EffectValue multiplies, Spine skeleton and prefab, per-round hit lists,
 * htisAfterSpForce, combos and unique combos.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

//敌人数据库
[CreateAssetMenu(fileName = "New Enemy", menuName = "Blade/Enemy")]
public class EnemysSO : SerializedScriptableObject
{
    public string unitName;

    public int hp;

    public int str;

    public int ef;

    public int dex;

    public SkeletonDataAsset SkeletonDataAsset;
    public Object prefab;

    public List<HitsPerRound> hits;

    public Dictionary<int, List<int>> htisAfterSpForce = new Dictionary<int, List<int>>();

    public List<Combos> combos;

    public List<Combos> unique = new List<Combos>();

    public bool hasUnique;

   


}
