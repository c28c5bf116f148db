/*
 * Runs combo hit sequences between the player and enemy Spine skeletons as coroutines on a
 * singleton that persists across scene loads. Callers can start ComboNormal through
 * PlayComboNormal. Alternatively, they fill the per-side queues with SetComboAttack and then call
 * PlayComboAttack, which can add a slowed pre-strike pause before ComboAttack plays the enemy
 * queue and then the player queue. Each hit plays an attack clip on the attacker and hit1 on the
 * defender, then applies damage through EffectsAssembly.HpDecline. Hit durations are added to
 * FightingTimer.Instance.timePerHitTemp when hits are queued or played, and the queues are emptied
 * after each ComboAttack run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CoroutineEffectsAssemble : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake. Any later instance destroys its own component and
    /// leaves this value unchanged.
    /// </summary>
    private static CoroutineEffectsAssemble instance;
    public static CoroutineEffectsAssemble Instance { get => instance;
        set
        {
            return;
        }
    }

    /// <summary>
    /// Written by SetComboAttack and passed to PreUniqueEffect by PlayComboAttack. True means the
    /// enemy is striking the player.
    /// </summary>
    public bool isToPlayer;
    /// <summary>
    /// Read by PlayComboAttack and ComboAttack for the pre-audio check. SetComboAttack does not
    /// assign it, so these methods use whatever combo was last stored in this field.
    /// </summary>
    public Combos combo;
    /// <summary>
    /// Scaled-time pause before the queued hits start. It is 0.2 when the combo has a pre-audio
    /// event and 0 otherwise.
    /// </summary>
    public float preUniqueTime = 0.3f;

    public SettingsUI_TimeScale timeScalePanel;

    #region ComboAttack相关
    public Spine.Unity.SkeletonAnimation pSpine;
    public Spine.Unity.SkeletonAnimation eSpine;

    /// <summary>
    /// Pending hits filled by SetComboAttack and cleared at the end of ComboAttack. pCAttackQueue
    /// holds player strikes; eCAttackQueue holds enemy strikes on the player.
    /// </summary>
    public List<OneComboAttack> pCAttackQueue = new List<OneComboAttack>();
    public List<OneComboAttack> eCAttackQueue = new List<OneComboAttack>();
    #endregion

    private List<int> c_attack_idx = new List<int>{ 1, 2, 3 };
    /// <summary>
    /// Starts at 0, outside the 1–3 range, so the first GetCAttackAnim call can return any of the
    /// three clips.
    /// </summary>
    private int lastCAttackIdx;

    /// <summary>
    /// DontDestroyOnLoad keeps the first instance across scene loads. A duplicate destroys only
    /// this component and leaves its GameObject in place.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            DestroyImmediate(this);
        }
    }
    public void PlayComboNormal(bool isToPlayer, Combos combo)
    {
        StartCoroutine(ComboNormal(isToPlayer, combo));
    }
    /// <summary>
    /// The pre-audio branch lowers Time.timeScale to 70% of the panel's solidTimeScale, and
    /// ComboAttack waits preUniqueTime in that scaled time before restoring it. With solidTimeScale
    /// 1, the 0.2 s wait lasts about 0.29 real seconds. The same 0.2 is added to timePerHitTemp so
    /// the fight timer includes the pause.
    /// </summary>
    public void PlayComboAttack()
    {
        if (combo != null && combo.hasPreAudioEvent)
        {
            FMOD_Instance.Instance.CommonOneShot(combo.preAudioEvent);
            preUniqueTime = 0.2f;
            Time.timeScale = timeScalePanel.solidTimeScale * .7f;
            FightingTimer.Instance.PreUniqueEffect(isToPlayer);
            FightingTimer.Instance.timePerHitTemp += preUniqueTime;
        }
        else
        {
            preUniqueTime = 0f;
        }
        StartCoroutine(ComboAttack());
    }
    /// <summary>
    /// Random.Range with ints excludes the upper bound 4, so idx is 1, 2 or 3. The loop redraws
    /// until the index differs from the previous call; for example, after c_attack2 the result is
    /// c_attack1 or c_attack3.
    /// </summary>
    private string GetCAttackAnim()
    {
        int idx;
        do
        {
            idx = UnityEngine.Random.Range(1, 4);
        } while (idx == lastCAttackIdx);

        lastCAttackIdx = idx;

        return string.Format("c_attack{0}", idx);
    }
    /// <summary>
    /// Plays one hit per cN_DeltaTime entry and does not use the queues. The total of all delays is
    /// added to timePerHitTemp before the first hit. The attacker's controller is bypassed and its
    /// skeleton runs at 1.5 speed until the loop ends. When isToPlayer is true, the enemy attacks
    /// and the player plays hit1.
    /// </summary>
    public IEnumerator ComboNormal(bool isToPlayer, Combos combo)
    {
        float policy_DeltaTime = 0;
        foreach (var item in combo.cN_DeltaTime)
        {
            policy_DeltaTime += item;
        }
        FightingTimer.Instance.timePerHitTemp += policy_DeltaTime;

        if (isToPlayer)
        {
            FightingTimer.Instance.e_SpineController.bypass = true;
            FightingTimer.Instance.e_SpineController.skeletonAnimation.timeScale = 1.5f;
        }
        else {
            FightingTimer.Instance.p_SpineController.bypass = true;
            FightingTimer.Instance.p_SpineController.skeletonAnimation.timeScale = 1.5f;
        }
        for (int i = 0; i < combo.cN_DeltaTime.Count; i++)
        {
            // Once i passes the end of cN_Damage, the last damage entry is reused. For example,
            // cN_Damage [4, 6] with three deltas deals 4, 6, 6. This requires at least one
            // cN_Damage entry whenever cN_DeltaTime is non-empty.
            int damage;
            if (i > combo.cN_Damage.Count - 1)
            {
                damage = combo.cN_Damage[combo.cN_Damage.Count - 1];
            }
            else
            {
                damage = combo.cN_Damage[i];
            }

            if (i >= 0)
            {
                if (isToPlayer)
                {
                    // The attack clip is chosen at random from three. A TrackTime of .3/1.8, about
                    // 0.167 s, starts it partway through the clip.
                    switch (Random.Range(1, 4))
                    {
                        case 1:
                            //挠痒设置
                            FightingTimer.Instance.e_SpineController.skeletonAnimation.state.SetAnimation(0, "attack1", false).TrackTime = .3f / 1.8f;
                            //挠痒设置
                            FightingTimer.Instance.p_SpineController.skeletonAnimation.state.SetAnimation(0, "hit1", false);
                            break;
                        case 2:
                            FightingTimer.Instance.e_SpineController.skeletonAnimation.state.SetAnimation(0, "attack2", false).TrackTime = .3f / 1.8f;
                            //挠痒设置
                            FightingTimer.Instance.p_SpineController.skeletonAnimation.state.SetAnimation(0, "hit1", false);
                            break;
                        case 3:

                            FightingTimer.Instance.e_SpineController.skeletonAnimation.state.SetAnimation(0, "attack3", false).TrackTime = .3f / 1.8f;
                            //挠痒设置
                            FightingTimer.Instance.p_SpineController.skeletonAnimation.state.SetAnimation(0, "hit1", false);
                            break;
                    }
                }
                else
                {
                    switch (Random.Range(1, 4))
                    {
                        case 1:
                            FightingTimer.Instance.p_SpineController.skeletonAnimation.state.SetAnimation(0, "c_attack1", false);
                            //挠痒设置
                            FightingTimer.Instance.e_SpineController.skeletonAnimation.state.SetAnimation(0, "hit1", false);
                            break;
                        case 2:
                            FightingTimer.Instance.p_SpineController.skeletonAnimation.state.SetAnimation(0, "c_attack2", false);
                            //挠痒设置
                            FightingTimer.Instance.e_SpineController.skeletonAnimation.state.SetAnimation(0, "hit1", false);
                            break;
                        case 3:
                            FightingTimer.Instance.p_SpineController.skeletonAnimation.state.SetAnimation(0, "c_attack3", false);
                            //挠痒设置
                            FightingTimer.Instance.e_SpineController.skeletonAnimation.state.SetAnimation(0, "hit1", false);
                            break;
                    }
                }
            }
            EffectsAssembly.HpDecline(isToPlayer, damage, false, false);

            // WaitForSeconds counts scaled time, so the gap between hits stretches while
            // Time.timeScale is lowered.
            yield return new WaitForSeconds(combo.cN_DeltaTime[i]);
        }
        // Returns the attacker's controller to normal control and restores normal playback speed
        // after the last hit.
        if (isToPlayer)
        {
            FightingTimer.Instance.e_SpineController.bypass = false;
            FightingTimer.Instance.e_SpineController.skeletonAnimation.timeScale = 1f;
        }
        else
        {
            FightingTimer.Instance.p_SpineController.bypass = false;
            FightingTimer.Instance.p_SpineController.skeletonAnimation.timeScale = 1f;
        }
    }
    /// <summary>
    /// The pre-strike pause is waited out only when the combo has a pre-audio event; the time scale
    /// is restored before any hit. Each queue's Count is re-checked on every pass, so entries
    /// appended during playback are also played. The enemy queue finishes before the player queue
    /// starts.
    /// </summary>
    public IEnumerator ComboAttack()
    {
        if (combo != null && combo.hasPreAudioEvent)
            yield return new WaitForSeconds(preUniqueTime);

        Time.timeScale = timeScalePanel.solidTimeScale;
        if (eCAttackQueue.Count > 0)
        {
            FightingTimer.Instance.e_SpineController.bypass = true;
            for (int i = 0; i < eCAttackQueue.Count; i++)
            {
                OneComboAttack attack = eCAttackQueue[i];
                // Each hit waits preTime, strikes, then waits afterTime. SetComboAttack has
                // already added both times to timePerHitTemp.
                yield return new WaitForSeconds(attack.preTime);
                ComboAttackOneAttack(true, attack);
                yield return new WaitForSeconds(attack.afterTime);
            }

            FightingTimer.Instance.e_SpineController.bypass = false;
            FightingTimer.Instance.e_SpineController.skeletonAnimation.timeScale = 1f;
        }

        if (pCAttackQueue.Count > 0)
        {
            FightingTimer.Instance.p_SpineController.bypass = true;
            for (int i = 0; i < pCAttackQueue.Count; i++)
            {
                OneComboAttack attack = pCAttackQueue[i];
                yield return new WaitForSeconds(attack.preTime);
                ComboAttackOneAttack(false, attack);
                yield return new WaitForSeconds(attack.afterTime);
            }

            FightingTimer.Instance.p_SpineController.bypass = false;
            FightingTimer.Instance.p_SpineController.skeletonAnimation.timeScale = 1f;
        }

        //Beta
        c_attack_idx = new List<int> { 1, 2, 3 };

        // Clearing here means the entries from SetComboAttack are consumed by the ComboAttack run
        // that plays them.
        eCAttackQueue.Clear();
        pCAttackQueue.Clear();
    }

    /// <summary>
    /// Plays one strike and applies its damage. On the enemy side a random attack1–3 clip is used.
    /// On the player side every case calls GetCAttackAnim, so the same clip never plays twice in a
    /// row. Every strike ends with a spark at BattleManager's centre.
    /// </summary>
    public void ComboAttackOneAttack(bool isToPlayer, OneComboAttack attack)
    {
        if (isToPlayer)
        {
            switch (Random.Range(1, 4))
            {
                case 1:
                    FightingTimer.Instance.e_SpineController.skeletonAnimation.state.SetAnimation(0, "attack1", false).TrackTime = .3f / 1.8f;
                    //挠痒设置
                    FightingTimer.Instance.p_SpineController.skeletonAnimation.state.SetAnimation(0, "hit1", false);
                    break;
                case 2:
                    FightingTimer.Instance.e_SpineController.skeletonAnimation.state.SetAnimation(0, "attack2", false).TrackTime = .3f / 1.8f;
                    //挠痒设置
                    FightingTimer.Instance.p_SpineController.skeletonAnimation.state.SetAnimation(0, "hit1", false);
                    break;
                case 3:
                    FightingTimer.Instance.e_SpineController.skeletonAnimation.state.SetAnimation(0, "attack3", false).TrackTime = .3f / 1.8f;
                    //挠痒设置
                    FightingTimer.Instance.p_SpineController.skeletonAnimation.state.SetAnimation(0, "hit1", false);
                    break;
            }
        }
        else
        {
            switch (Random.Range(1, 4))
            {
                case 1:
                    //BETA
                    FightingTimer.Instance.p_SpineController.skeletonAnimation.state.SetAnimation(0, GetCAttackAnim(), false).TrackTime = .3f / 1.8f;
                    //挠痒设置
                    FightingTimer.Instance.e_SpineController.skeletonAnimation.state.SetAnimation(0, "hit1", false);
                    break;
                case 2:
                    FightingTimer.Instance.p_SpineController.skeletonAnimation.state.SetAnimation(0, GetCAttackAnim(), false).TrackTime = .3f / 1.8f;
                    //挠痒设置
                    FightingTimer.Instance.e_SpineController.skeletonAnimation.state.SetAnimation(0, "hit1", false);
                    break;
                case 3:
                    FightingTimer.Instance.p_SpineController.skeletonAnimation.state.SetAnimation(0, GetCAttackAnim(), false).TrackTime = .3f / 1.8f;
                    //挠痒设置
                    FightingTimer.Instance.e_SpineController.skeletonAnimation.state.SetAnimation(0, "hit1", false);
                    break;
            }
        }
        EffectsAssembly.HpDecline(isToPlayer, attack.damage, attack.isRealDamage, false);
        BattleManager.Instance.Spark(BattleManager.Instance.centre);
    }

    /// <summary>
    /// Turns a COMBO_NORMAL combo into cN_ComboTimes queued hits; other effect types add nothing.
    /// For each hit, delay, damage and animation fall back to the last configured value once i
    /// passes the end of its list. Each hit's preTime plus afterTime is added to timePerHitTemp.
    /// </summary>
    public void SetComboAttack(bool isToPlayer, Combos combo)
    {
        this.isToPlayer = isToPlayer;

        if (combo.effectType == EffectType.COMBO_NORMAL)
        {
            for (int i = 0; i < combo.cN_ComboTimes; i++)
            {
                OneComboAttack attack = new OneComboAttack();
                attack.isRealDamage = combo.isRealAttack;
                if (i > combo.cN_DeltaTime.Count - 1)
                {
                    attack.preTime = combo.cN_DeltaTime[combo.cN_DeltaTime.Count - 1];
                }
                else
                {
                    attack.preTime = combo.cN_DeltaTime[i];
                }
                attack.afterTime = 0.01f;//手动调整afterTime 
                FightingTimer.Instance.timePerHitTemp += attack.preTime + attack.afterTime;

                if (i > combo.cN_Damage.Count-1)
                {
                    // Damage grows linearly with level. For example, cN_Damage [5, 8] at level 2
                    // with updateCN_Damage 3 gives hits of 11, 14, 14 over three combo times.
                    attack.damage = combo.cN_Damage[combo.cN_Damage.Count - 1] + combo.level * combo.updateCN_Damage;
                }
                else
                {
                    attack.damage = combo.cN_Damage[i] + combo.level * combo.updateCN_Damage;
                }


                // An empty cN_Anim list falls back to attack1 instead of indexing an empty list.
                if(combo.cN_Anim.Count == 0){
                    attack.spineAnimationName = "attack1";
                }
                else if (i > combo.cN_Anim.Count-1)
                {
                    attack.spineAnimationName = combo.cN_Anim[combo.cN_Anim.Count-1];
                    //开启Beta 版本，动作使用c_attackX,对之前的cN_Anim配置不变化
                }
                else
                {
                    attack.spineAnimationName = combo.cN_Anim[i];
                }

                // When the player is the target, the hit goes to the enemy queue, because the
                // enemy is the attacker.
                if (isToPlayer)
                {
                    eCAttackQueue.Add(attack);
                }
                else
                {
                    pCAttackQueue.Add(attack);
                }
            }
        }
    }
}
