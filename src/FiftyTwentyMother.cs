/*
 * Plays a drinking-hand guessing game against a random opponent and ends by posting
 * RANDOM_EVENT_ON and destroying itself. The player toggles each hand between 0 and 5, then calls
 * a guess of 0 to 20. RandomEnemySpeak picks the opponent's hands and call, sometimes by reading
 * the player's hands. The Go1520 coroutine animates the round and scores it: only a side whose
 * call equals the sum of all four hands, while the other side's does not, makes the opponent lose
 * one drunk point. The int properties are the only intended way to change state, because each
 * setter also updates its slider, sprite or label. The first side to reach 0 drunk points ends the
 * game through Victory or Defeat.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FiftyTwentyMother : MonoBehaviour
{
    /// <summary>
    /// Each side starts at 3, so three lost rounds end the game.
    /// </summary>
    int playerDrunk = 3;
    int enemyDrunk = 3;
    public int PlayerDrunk { get => playerDrunk;
        set { 
            playerDrunk = value;
            pDrunkSlider.value = playerDrunk;
        }
    }//后面用来方便监控change，赋值绑定
    public int EnemyDrunk { get => enemyDrunk;
        set { enemyDrunk = value;
            eDrunkSlider.value = enemyDrunk;
        } }
    /// <summary>
    /// Hand values, each meant to be 0 or 5; PTotal and ETotal are their per-side sums.
    /// </summary>
    int pL;
    int pR;
    int eL;
    int eR;
    int pSpeak;
    int eSpeak;
    int pTotal;
    int eTotal;
    public int hPRecover=15;
    /// <summary>
    /// RandomEnemySpeak cheats when a roll in [0,100) exceeds this value, so with 75 the chance is
    /// about 25%.
    /// </summary>
    public float cheatRatio=75f;//暂定75%
    public Slider pDrunkSlider;
    public Slider eDrunkSlider;
    public Text pSpeakText;
    public Text eSpeakText;
    public Text pSay;
    public Text eSay;
    public Text pTotalText;
    public Text eTotalText;
    public Button pLHandBtn;
    public Button pRHandBtn;
    public Image eLHandImg;
    public Image eRHandImg;
    public Sprite zeroHand;
    public Sprite fiveHand;
    /// <summary>
    /// btns[i] calls the value 5*i; PTotal's setter enables or disables them by index.
    /// </summary>
    public List<Button> btns;//0，5，10，15，20
    public Button startBtn;
    public Object updatePrefab;
    /// <summary>
    /// Whether the matching hand currently shows 5; each click flips it and sends the other value.
    /// </summary>
    bool pL_On;
    bool pR_On;
    public Object guidePrefab;
    #region 属性绑定
    /// <summary>
    /// Setting a hand updates its sprite, then sets PTotal, which writes the bare number and
    /// refreshes the call buttons. The setter then rewrites the total label with its prefix, so the
    /// prefixed text is the one that remains.
    /// </summary>
    public int PL {
        get => pL;
        set { 
            pL = value;
            pLHandBtn.GetComponent<Image>().sprite = GetHandImg(pL);
            PTotal = pL + PR;
            pTotalText.text = "总数：" + BattleManager.Instance.GetHanNumber(pL + PR);
        }
        }
    public int PR {
        get => pR;
        set { 
            pR = value;
            pRHandBtn.GetComponent<Image>().sprite = GetHandImg(pR);
            PTotal = PL + pR;
            pTotalText.text = "总数：" + BattleManager.Instance.GetHanNumber(PL + pR);
        }
    }
    public int EL {
        get => eL;
        set {
            eL = value;
            eLHandImg.GetComponent<Image>().sprite = GetHandImg(eL);
            ETotal = eL + ER;
            eTotalText.text = "总数：" + BattleManager.Instance.GetHanNumber(eL + ER);
        }
    }
    public int ER {
        get => eR;
        set { 
            eR = value;
            eRHandImg.GetComponent<Image>().sprite = GetHandImg(eR);
            ETotal = EL + eR;
            eTotalText.text = "总数：" + BattleManager.Instance.GetHanNumber(EL + eR);
        }
    }
    /// <summary>
    /// Enables only calls the final sum can reach, because the opponent adds 0, 5 or 10. For a
    /// player total of 0, calls 15 and 20 are disabled. For 5, calls 0 and 20 are disabled. For 10,
    /// calls 0 and 5 are disabled.
    /// </summary>
    public int PTotal {
        get => pTotal; 
        set { 
            pTotal = value;
            pTotalText.text = BattleManager.Instance.GetHanNumber(pTotal);
            bool[] canClicks = new bool[] { true, true, true, true, true };
            switch (pTotal)
            {
                case 0:
                    // 当 x = 0 时，interactable = false 在第四项和第五项
                    canClicks = new bool[] { true, true, true, false, false };
                    break;
                case 5:
                    // 当 x = 5 时，interactable = false 在第一项和第五项
                    canClicks = new bool[] { false, true, true, true, false };
                    break;
                case 10:
                    // 当 x = 10 时，interactable = false 在第一项和第二项
                    canClicks = new bool[] { false, false, true, true, true };
                    break;
                // Any other total enables all five, the same as the initial array.
                default:
                    for (int i = 0; i < btns.Count; i++)
                    {
                        btns[i].interactable = true;
                    }
                    break;
            }
            // 循环遍历按钮并更新 interactable 属性
            for(int i=0;i<btns.Count;i++)
            {
                btns[i].interactable = canClicks[i];
            }
        }
    }
    public int ETotal {
        get => eTotal; 
        set { 
            eTotal = value;
            eTotalText.text = BattleManager.Instance.GetHanNumber(eTotal);
        }
    }
    public int PSpeak {
        get => pSpeak;
        set { 
            pSpeak = value;
            pSpeakText.text = BattleManager.Instance.GetHanNumber(pSpeak);
        }
    }
    public int ESpeak {
        get => eSpeak;
        set { 
            eSpeak = value;
            eSpeakText.text = BattleManager.Instance.GetHanNumber(eSpeak);
        }
    }
    #endregion
    /// <summary>
    /// The Help button can open the guide at any time; the PlayerPrefs check below also opens it
    /// once automatically.
    /// </summary>
    void Start()
    {
        GameObject.Find("Button_Help").GetComponent<Button>().onClick.AddListener(()=> Instantiate(guidePrefab, GameObject.Find("Canvas").transform,false));
        PlayerDrunk = 3;
        EnemyDrunk = 3;
        PL = 0;
        PR = 0;
        EL = 0;
        ER = 0;
        PSpeak = 0;
        ESpeak = 0;
        // The first click on a hand sends 5 and later clicks alternate, so the player's hands
        // persist between rounds.
        pLHandBtn.onClick.AddListener(() =>
        {
            PLSetHand(pL_On?0:5);
            pL_On = !pL_On;
        });
        pRHandBtn.onClick.AddListener(() =>
        {
            PRSetHand(pR_On?0:5);
            pR_On = !pR_On;
        });
        // This runs after the PL/PR assignments above, which enabled some buttons through PTotal.
        // It disables all calls again, so nothing can be called until a hand is toggled.
        for(int i = 0; i < btns.Count; i++)
        {
            btns[i].interactable = false;
        }
        // Each call button stores the value and then starts a round.
        btns[0].onClick.AddListener(()=> { SelectBtn(0); StartCoroutine(Go1520()); });
        btns[1].onClick.AddListener(()=> { SelectBtn(5); StartCoroutine(Go1520()); });
        btns[2].onClick.AddListener(()=> { SelectBtn(10); StartCoroutine(Go1520()); });
        btns[3].onClick.AddListener(()=> { SelectBtn(15); StartCoroutine(Go1520()); });
        btns[4].onClick.AddListener(()=> { SelectBtn(20); StartCoroutine(Go1520()); });
        // GetInt returns 0 when the key is absent, so the guide shows on the first run only and
        // the key is then set to 1.
        if (PlayerPrefs.GetInt("1520Guide") == 0)//0表示未看过引导
        {
            PlayerPrefs.SetInt("1520Guide", PlayerPrefs.GetInt("1520Guide")+1);
            Instantiate(guidePrefab, GameObject.Find("Canvas").transform, false);
        }
    }

    /// <summary>
    /// Maps 0 or 5 to its hand sprite; any other value logs an error and returns null.
    /// </summary>
    Sprite GetHandImg(int value)
    {
        switch (value)
        {
            case 0:
                return zeroHand;
            case 5:
                return fiveHand;
            default:
                Debug.LogError("草拟吗会不会玩！");
                return null;
        }
    }
    //1 实时绑定切换玩家手势
    void PLSetHand(int value)
    {
        switch (value)
        {
            case 0:
                PL = value;
                break;
            case 5:
                PL = value;
                break;
            default:
                Debug.LogError("草拟吗会不会玩！");
                break;
        }
    }
    void PRSetHand(int value)
    {
        switch (value)
        {
            case 0:
                PR = value;
                break;
            case 5:
                PR = value;
                break;
            default:
                Debug.LogError("草拟吗会不会玩！");
                break;
        }
    }
    #region 玩家操作
    public void HandBtn(int value)
    {
    }

    /// <summary>
    /// Stores the call, which Go1520 compares with the real total; a value that is not a multiple
    /// of 5 is only logged.
    /// </summary>
    public void SelectBtn(int value)
    {
        PSpeak = value;
        if (PSpeak % 5 != 0)
        {
            Debug.LogError("草拟吗会不会玩！");
        }
    }
    #endregion

    /// <summary>
    /// 随机敌方说字数
    /// </summary>
    public void RandomEnemySpeak()
    {
        // 生成一个介于 0 到 100之间的随机数
        float randomNumber = UnityEngine.Random.Range(0f, 100f);

        // 如果随机数大于作弊系数（可调控系数），根据对方当前手势作弊
        if (randomNumber > cheatRatio)
        {
            // The cheat reads the player's current hands, which are already fixed because this
            // runs after the player has called.
            print($"####CHEATING!####:{randomNumber}");

            // With the player at 10, cases 0 and 1 both pick a call that matches the opponent's
            // own hands: 10+5=15 and 10+10=20. Random.Range with ints excludes the max, so case 2
            // (skip) occurs one time in three.
            if (PTotal == 10)
            {
                // 如果对方现在手势是 10，生成 0 到 3 之间的随机数
                float randomCase = UnityEngine.Random.Range(0, 3);

                if (randomCase == 0)
                {
                    EL = 5;
                    ER = 0;
                    // 将 ESpeak 设置为预设的数字 15
                    ESpeak = 15;
                }
                else if (randomCase == 1)
                {
                    EL = 5;
                    ER = 5;
                    // 将 ESpeak 设置为预设的数字 20
                    ESpeak = 20;
                }

                // 如果随机数等于 2，什么都不做（选择跳过）
            }
            else if (PTotal == 5)
            {
                // 如果对方现在手势是 5，生成 0 到 2 之间的随机数
                float randomCase = UnityEngine.Random.Range(0, 2);

                // With the player at 5, case 0 gives 5+5=10, a correct call; case 1 does nothing.
                if (randomCase == 0)
                {
                    EL = 0;
                    ER = 5;
                    // 将 ESpeak 设置为预设的数字 10
                    ESpeak = 10;
                }
            }
            else
            {
                // 如果对方现在手势是 0，生成 0 到 1 之间的随机数
                float randomCase = UnityEngine.Random.Range(0, 2);

                // Also used for any PTotal other than 5 or 10. If a skip happens in any cheat
                // branch, EL and ER stay at the 0 set by the previous round's reset, and ESpeak
                // keeps the previous round's value.
                if (randomCase == 0)
                {
                    // 如果随机数等于 0，将 EL 和 ER 设为 0
                    EL = 0;
                    ER = 0;
                    // 将 ESpeak 设置为预设的数字 0
                    ESpeak = 0;
                }
            }
        }
        else
        {
            // 如果随机数小于等于作弊系数，根据随机逻辑生成手势和数字
            EL = UnityEngine.Random.Range(0, 2) * 5;
            ER = UnityEngine.Random.Range(0, 2) * 5;

            // The non-cheating call always lies in the range the sum can reach given the
            // opponent's own hands. Both 0 gives 0, 5 or 10, both 5 gives 10, 15 or 20, and mixed
            // hands give 5, 10 or 15.
            if(EL == 0 && ER == 0)
            {
                ESpeak = UnityEngine.Random.Range(0, 3) * 5;
            }else if (EL == 5 && ER == 5)
            {
                ESpeak = UnityEngine.Random.Range(2, 5) * 5;
            }
            else
            {
                ESpeak = UnityEngine.Random.Range(1, 4) * 5;
            }
        }
    }

    /// <summary>
    /// Runs one round after a call. It blocks input through the CanvasGroup, then counts down and
    /// reveals both calls. It scores the round, checks whether the game is over, and resets the
    /// opponent's hands before unblocking.
    /// </summary>
    IEnumerator Go1520()
    {
        GetComponent<CanvasGroup>().interactable = false;
        pSay.text = "十五...";
        eSay.text = "十五...";
        yield return new WaitForSeconds(0.3f);
        pSay.text = "二十...";
        eSay.text = "二十...";
        yield return new WaitForSeconds(0.3f);
        // The opponent chooses only now, after the player's call and hands are set.
        RandomEnemySpeak();
        pSay.text = @"<size=60><b><color=#DC143C>" + BattleManager.Instance.GetHanNumber(PSpeak,true) + "!!...</color></b></size>";
        eSay.text = @"<size=60><b>" + BattleManager.Instance.GetHanNumber(ESpeak,true) + "!!...</b></size>";
        yield return new WaitForSeconds(1);
        // Example: player hands 5 and 0, opponent hands 5 and 5, so the sum is 15. A player call
        // of 15 against an opponent call of 20 makes the opponent lose a drunk point.
        int chengShu = PL + PR + EL + ER;
        // If both calls are right or both are wrong, nobody drinks and the round just restarts.
        if(PSpeak == chengShu&&ESpeak!=chengShu)
        {
            EnemyDrunk -= 1;
            pSay.text = @"<color=#DC143C>我赢了！</color>";
            eSay.text = "...";
            yield return new WaitForSeconds(0.5f);
            eSay.text = "吨...";
            yield return new WaitForSeconds(0.2f);
            eSay.text += "吨...";
            yield return new WaitForSeconds(0.2f);
            eSay.text += "吨...";
            yield return new WaitForSeconds(0.5f);
        }
        else if(ESpeak == chengShu && PSpeak!=chengShu)
        {
            PlayerDrunk -= 1;
            eSay.text = @"哈！<color=#DC143C>你输了！</color>喝！";
            // Losing a round still gives the player hPRecover HP.
            BattleManager.Instance.Hp += hPRecover;
            pSay.text = "...";
            yield return new WaitForSeconds(0.5f);
            pSay.text = "吨...";
            yield return new WaitForSeconds(0.2f);
            pSay.text += "吨...";
            yield return new WaitForSeconds(0.2f);
            pSay.text += "吨...";
            yield return new WaitForSeconds(0.3f);
            pSay.text = $@"我恢复了<color=#DC143C>{hPRecover}</color>点<color=#DC143C>HP</color>！";
            yield return new WaitForSeconds(0.5f);
        }
        // The opponent's count is checked first, although only one side can drop in a round.
        if (EnemyDrunk <= 0)
        {
            eSay.text = $@"zzzZ...";
            yield return new WaitForSeconds(0.2f);
            eSay.text = $@"zzzZZ...";
            yield return new WaitForSeconds(0.2f);
            eSay.text = $@"zzzZZZ...";
            yield return new WaitForSeconds(0.2f);
            pSay.text = $@"<color=#DC143C>你酒量不行啊！</color>";
            yield return new WaitForSeconds(1);
            pSay.text = $@"<color=#DC143C>我获得了一次升级技能的机会！</color>";
            yield return new WaitForSeconds(1.5f);
            Victory();
        }
        else if (PlayerDrunk <= 0)
        {
            pSay.text = $@"<color=#DC143C>zzzZ...</color>";
            yield return new WaitForSeconds(0.2f);
            pSay.text = $@"<color=#DC143C>zzzZZ...</color>";
            yield return new WaitForSeconds(0.2f);
            pSay.text = $@"<color=#DC143C>zzzZZZ...</color>";
            yield return new WaitForSeconds(0.2f);
            eSay.text = $@"辣鸡，这么快就喝趴下了！";
            yield return new WaitForSeconds(1);
            eSay.text = $@"（醉醺醺的你在睡梦中恢复了<color=#DC143C>{hPRecover}</color>点<color=#DC143C>HP</color>！）";
            yield return new WaitForSeconds(1.5f);
            Defeat();
        }
        else
        {
            eSay.text = $@"再来！";
            yield return new WaitForSeconds(0.1f);
            pSay.text = $@"来啊！";
            yield return new WaitForSeconds(0.1f);
        }
        // Only the opponent's hands are cleared; the player's toggles remain for the next round.
        EL = 0;
        ER = 0;
        GetComponent<CanvasGroup>().interactable = true;
    }
    /// <summary>
    /// 获胜
    /// 所有UI的关闭动画销毁
    /// PlayerCombo LVL+1 + UI
    /// </summary>
    public void Victory()
    {
        // Spawns the update prefab on the Canvas, posts RANDOM_EVENT_ON and removes this game.
        Instantiate(updatePrefab, GameObject.Find("Canvas").transform, false);
        EventManager.Instance.PostNotification(EVENT_TYPE.RANDOM_EVENT_ON, this, null);
        Destroy(gameObject);
        this.gameObject.SetActive(false);
    }
    /// <summary>
    /// 失败
    /// 所有UI的关闭动画销毁
    /// 给HP
    /// </summary>
    public void Defeat()
    {
        // Losing the game gives hPRecover HP once more, on top of the HP given for the losing
        // round.
        BattleManager.Instance.Hp += hPRecover;
        EventManager.Instance.PostNotification(EVENT_TYPE.RANDOM_EVENT_ON, this, null);
        Destroy(gameObject);
    }

}
