/*
 * Serializable holder for one round's list of ints, stored in EnemysSO.hits.
 */
using System.Collections.Generic;

//每回合的出招
[System.Serializable]
public class HitsPerRound
{
    public List<int> hitPerRound;
}
