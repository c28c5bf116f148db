/*
 * Shows two running damage totals as floating text, one for hits on the player and one for hits on
 * the enemy. AddDam adds to a side's total, restarts that side's fade timer and shakes its text.
 * Update then drains each timer, drives the text's alpha from it and zeroes the total when the
 * timer runs out. The PDam and EDam setters only show text while the matching timer is positive,
 * so AddDam sets the timer before it adds.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

//复用伤害数字的面板组件
public class BattleFloatTextV10 : MonoBehaviour
{
    /// <summary>
    /// The first instance becomes the singleton and survives scene loads; any later copy destroys
    /// itself in Awake.
    /// </summary>
    private static BattleFloatTextV10 instance;

    public int pAim;//#前方目标
    public int eAim;//#前方目标

    public float timerSpeed = 0.5f;
    private float pTimer;
    private float eTimer;

    /// <summary>
    /// This is the full fade length in timer units. The timer falls by timerSpeed per second, so at
    /// 0.5 a hit stays visible for 0.75 / 0.5 = 1.5 seconds.
    /// </summary>
    private float topTime = 0.75f;

    private int pDam;
    private int eDam;

    public TMP_Text pDamTmp;
    public TMP_Text eDamTmp;


    public static BattleFloatTextV10 Instance
    {
        get
        {
            return instance;
        }
        set
        {
        }
    }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            DestroyImmediate(this.gameObject);
            return;
        }
    }

    public int PDam
    {
        get
        {
            return pDam;
        }
        set
        {
            pDam = value;
            // Text appears only while the fade runs. When the timer is zero the label is blanked,
            // which is how Start and the reset in Update hide it.
            if (pTimer >0)
                pDamTmp.text = string.Format("-{0}", pDam);
            else
                pDamTmp.text = "";
        }
    }
    public int EDam
    {
        get
        {
            return eDam;
        }
        set
        {
            eDam = value;
            if (eTimer >0)
                eDamTmp.text = string.Format("-{0}", eDam);
            else
                eDamTmp.text = "";
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        PDam = 0;
        EDam = 0;
    }

    // Update is called once per frame
    void Update()
    {
        //调整
        pDamTmp.fontSize = 50 + PDam * 1;
        // Font size grows by one point per point of damage: a total of 30 gives size 80.
        eDamTmp.fontSize = 50 + EDam * 1;

        //透明消失
        if (pTimer >0)
        {
            pTimer -= timerSpeed * Time.deltaTime;
            // Alpha falls linearly from 1 to 0 as the timer drains.
            pDamTmp.alpha = pTimer /topTime;
            if (pTimer <= 0)
            {
                pTimer = 0;
                PDam = 0;
            }
        }
        if (eTimer > 0)
        {
            eTimer -= timerSpeed * Time.deltaTime;
            eDamTmp.alpha = eTimer / topTime;
            if (eTimer <= 0)
            {
                eTimer = 0;
                EDam = 0;
            }
        }
    }
    //伤害
    public void AddDam(bool isToPlayer, int dam)
    {
        if (isToPlayer)
        {
            // The timer is set before the total changes so that the setter sees a positive timer
            // and shows the new number.
            pTimer = topTime;
            PDam += dam;
            pDamTmp.transform.DOShakeScale(0.15f, 0.4f, 10,90f,true);
        }
        else
        {
            eTimer = topTime;
            EDam += dam;
            eDamTmp.transform.DOShakeScale(0.15f, 0.4f, 10, 90f, true);
        }
    }
}
