/*
 * Result popup for battles: it listens for VICTORY and DEFEAT, shows itself and sets the message
 * and visible buttons. A win in the last battle updates per-style win counts in PlayerPrefs, sends
 * "victory" to the Fungus flowchart and shows the survey and review buttons. A defeat sends
 * "defeat" and offers only the defeat button, which calls EndRun. Both outcomes reset the "Saved"
 * pref to 0.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Fungus;

//胜利面板挂载
public class TotalPopup : MonoBehaviour, IListener
{
    private Text info;

    public GameObject victoryBtn;
    public GameObject defeatBtn;
    public GameObject surveyBtn;
    public GameObject reviewBtn;

    public PlayerCombosPool playerCombosPool;

    public Flowchart flowchart;

    void Awake()
    {
        EventManager.Instance.AddListener(EVENT_TYPE.VICTORY, this);
        EventManager.Instance.AddListener(EVENT_TYPE.DEFEAT, this);
        // info holds the first active Text on this object or its children, and carries the message
        // body.
        info = gameObject.GetComponentInChildren<Text>();
    }
    // Start is called before the first frame update
    void Start()
    {
        flowchart = GameObject.Find("Flowchart").GetComponent<Flowchart>();

        victoryBtn.GetComponentInChildren<Text>().text = "好的";
        defeatBtn.GetComponentInChildren<Text>().text = "好吧";
        // The victory, survey and review buttons all post UIBlack_Fade_Next; the survey and review
        // buttons first open an external page.
        victoryBtn.GetComponent<Button>().onClick.AddListener(() => {
            EventManager.Instance.PostNotification(EVENT_TYPE.UIBlack_Fade_Next, this);
        });
        defeatBtn.GetComponent<Button>().onClick.AddListener(EndRun);
        surveyBtn.GetComponent<Button>().onClick.AddListener(() => {
            Application.OpenURL("https://survey.example/form");
            EventManager.Instance.PostNotification(EVENT_TYPE.UIBlack_Fade_Next, this);
        });
        reviewBtn.GetComponent<Button>().onClick.AddListener(() => {
            Application.OpenURL("https://reviews.example/app/review");
            EventManager.Instance.PostNotification(EVENT_TYPE.UIBlack_Fade_Next, this);
        });
    }

    /// <summary>
    /// Ends the run: the defeat button, and BattleManager after the last enemy's win.
    /// </summary>
    public void EndRun()
    {
        // Destroys the battle singletons and the combo pool, then posts a fade-in carrying 0. Only
        // CombosFinder is null-checked; the others must exist.
        Destroy(BattleManager.Instance.gameObject);
        Destroy( SpManager.Instance.gameObject);
        if (CombosFinder.Instance != null)
            Destroy( CombosFinder.Instance.gameObject);
        Destroy( FightingTimer.Instance.gameObject);
        Destroy(CoroutineEffectsAssemble.Instance.gameObject);
        Destroy(playerCombosPool.gameObject);
        EventManager.Instance.PostNotification(EVENT_TYPE.UIBlack_Fade_In, this, new PassInt(0));
    }

    public void OnEvent(EVENT_TYPE eventType, Component sender, UnityEngine.Object param = null)
    {
        switch (eventType)
        {
            case EVENT_TYPE.VICTORY:
                gameObject.SetActive(true);                
                // The last battle is the one whose index equals enemys.Count - 1; with three
                // enemies that is battle index 2.
                if (BattleManager.Instance.CurrentBattle == BattleManager.Instance.enemys.Count - 1)
                {
                    switch (PlayerPrefs.GetString("style"))
                    {
                        case "WarSaber":
                            // WinnerStep rises only on the first win with each style. For example,
                            // a first LongSaber win raises WinnerStep and sets that count to 1,
                            // while a second win only raises the count to 2. Any other style
                            // string changes no counters.
                            if (PlayerPrefs.GetInt("WonTime_WarSaber") == 0)
                            {
                                PlayerPrefs.SetInt("WinnerStep", PlayerPrefs.GetInt("WinnerStep") + 1);
                            }
                            PlayerPrefs.SetInt("WonTime_WarSaber", PlayerPrefs.GetInt("WonTime_WarSaber") + 1);
                            break;
                        case "LongSaber":
                            if (PlayerPrefs.GetInt("WonTime_LongSaber") == 0)
                            {
                                PlayerPrefs.SetInt("WinnerStep", PlayerPrefs.GetInt("WinnerStep") + 1);
                            }
                            PlayerPrefs.SetInt("WonTime_LongSaber", PlayerPrefs.GetInt("WonTime_LongSaber") + 1);
                            break;
                        case "SingleSaber":
                            if (PlayerPrefs.GetInt("WonTime_SingleSaber") == 0)
                            {
                                PlayerPrefs.SetInt("WinnerStep", PlayerPrefs.GetInt("WinnerStep") + 1);
                            }
                            PlayerPrefs.SetInt("WonTime_SingleSaber", PlayerPrefs.GetInt("WonTime_SingleSaber") + 1);
                            break;
                        case "Common":
                            // The key for the Common style is spelled WonTime_Commen, and reads
                            // and writes must both use that spelling.
                            if (PlayerPrefs.GetInt("WonTime_Commen") == 0)
                            {
                                PlayerPrefs.SetInt("WinnerStep", PlayerPrefs.GetInt("WinnerStep") + 1);
                            }
                            PlayerPrefs.SetInt("WonTime_Commen", PlayerPrefs.GetInt("WonTime_Commen") + 1);
                            break;
                    }

                    flowchart.SendFungusMessage("victory");
                    PlayerPrefs.SetInt("Saved", 0);

                    surveyBtn.SetActive(true);
                    reviewBtn.SetActive(true);

                    victoryBtn.GetComponentInChildren<Text>().text = "返回主页";
                    info.text = "感谢游玩！\n请填写与我们的调查问卷吧！\n另外请在Taptap上给我们评价吧！\n\n" +
                        "还希望您能预约《拔刀吧诸君》！\n（点击主菜单“预约游戏”按钮进入）";
                }
                else
                {
                    info.text = "你胜利了！";
                    // On an earlier win the review button is hidden, while the survey button keeps
                    // whatever visibility it already had.
                    reviewBtn.SetActive(false);
                }
                victoryBtn.SetActive(true);
                defeatBtn.SetActive(false);

                break;
            case EVENT_TYPE.DEFEAT:
                flowchart.SendFungusMessage("defeat");
                gameObject.SetActive(true);
                info.text = "你倒下了！";

                PlayerPrefs.SetInt("Saved", 0);

                // Defeat hides every button except the defeat button.
                victoryBtn.SetActive(false);
                defeatBtn.SetActive(true);
                surveyBtn.SetActive(false);
                reviewBtn.SetActive(false);
                break;
        }
    }
}
