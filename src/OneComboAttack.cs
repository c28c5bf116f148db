/*
 * Inspector-set data for one attack: its timings, damage, real-damage flag and animation name.
 */
using UnityEngine;

public class OneComboAttack : MonoBehaviour
{
	public float preTime = 0;
	public int damage;
	public bool isRealDamage;
	public float afterTime = 0.01f;


	public string spineAnimationName = "attack1";

}
