/*
 * Plays each job of the game once through real scenes: the menu, setup, planning and resolving
 * rounds, combo firing and hints, the map, Continue, the tutorial, the settings, sound and a
 * dropdown sample. Most tests enter through StartBattle, which clears saved data and walks the
 * menu and setup screens with the WarSaber style. FullPoints opens test mode to fill the points,
 * PlayRound queues moves by key and waits out a round, and EnemyDown ends a battle. Results are
 * read from UI texts, the battle and points singletons, PlayerPrefs and the host's log of sounds
 * and messages.
 */
using System.Linq;
using Fungus;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test per job of DESIGN.md ("The jobs"; the event bus, job 15, is EventBusTests), each played
/// from its start through the scenes of the build settings, as the host plays them. Without the
/// tutorial the run starts at battle 1, 山贼, whose first round is 1 1 ? 2 1 3 (? rolled).
/// </summary>
public class JobTests
{
    /// <summary>
    /// Build index 0 is the menu, 1 setup, 2 battle and 3 the dropdown sample.
    /// </summary>
    static int Scene => SceneManager.GetActiveScene().buildIndex;
    static BattleManager Battle => BattleManager.Instance;
    static SpManager Sp => SpManager.Instance;
    static string TextOf(string name) => Play.Find<Text>(name).text;

    // Menu → setup (right hand, 重武, accept, tutorial on or off) → battle.
    static void StartBattle(string guide = "Button_GuideOff")
    {
        // Play.Fresh clears saved data, so the hand question always appears here.
        Play.Fresh();
        Play.Click("Button_NewGame");
        Play.Wait(4);
        Play.Click("Button_RightHand");
        Play.Click("Button_WarSaber");
        Play.Click("Button_Accept");
        Play.Click(guide);
        Play.Wait(3);
    }

    // Test mode: twelve presses of the settings button reveal the debug buttons; then 满Sp.
    static void FullPoints()
    {
        for (int i = 0; i < 12; i++)
            Play.Click("Button_Settings");
        Play.Click("Button_CloseSettings");
        Play.Click("Button_forceUp");
    }

    // Queues the moves (1 攻, 2 守, 3 破) with the keys, one move per slot, and plays the round out.
    static void PlayRound(string moves)
    {
        // Worked example: with six slots and "312", three presses of minus leave three slots, so
        // the round starts with no empty slot.
        for (int n = Sp.HitsPerRound; n > moves.Length; n--)
            Play.Click("Button_HitsMinus");
        foreach (var m in moves)
            Play.Key(KeyCode.Alpha0 + (m - '0'));
        Play.Wait(0.1f);
        Play.Click("ButtonGo");
        // Ten seconds of game time covers the round's play-out and the reroll.
        Play.Wait(10);
    }

    static void EnemyDown()
    {
        Play.Click("Button_enemyDown");
        // Eight seconds lets the result popup come up before its buttons are clicked.
        Play.Wait(8);
    }

    [Fact]
    public void Job01_NewGameBladeSoundsJumpsFadesAndOpensTheSetupScreen()
    {
        Play.Fresh();
        Play.Click("Button_NewGame");
        Play.Wait(1.1f);
        // The host logs each sound it plays, so the log shows the blade sound fired.
        Assert.True(Play.Logged("♪ event:/effects/MainMenu/bladeUp"));
        Assert.Equal(1, GameObject.Find("jumpPoint").transform.childCount);
        // Alpha below 1 means the fade is under way but the menu is still loaded.
        Assert.True(Play.Find<CanvasGroup>("MainMenuBG_Mask").alpha < 1);
        Play.Wait(1);
        // A second later the setup scene is active.
        Assert.Equal(1, Scene);
    }

    [Fact]
    public void Job02_MenuShowsTheVersionAndTheTitleOnceAllStylesAreWon()
    {
        Play.Fresh();
        Assert.Equal("当前版本：" + Application.version, TextOf("Text_Version"));
        Assert.NotEqual("刀痴", Play.Find<Character>("Character_BladeMaster").NameText);
        foreach (var style in new[] { "WarSaber", "LongSaber", "SingleSaber" })
            PlayerPrefs.SetInt("WonTime_" + style, 1);
        // The menu is reloaded because it reads the win counts only when it loads.
        EngineHost.LoadSceneNow(0);
        EngineHost.Frame(0.02f);
        Assert.Equal("刀痴", Play.Find<Character>("Character_BladeMaster").NameText);
    }

    [Fact]
    public void Job03_SetupChoosesHandAndStyleThenOpensTheBattle()
    {
        Play.Fresh(1);
        Play.Click("Button_RightHand");
        Play.Click("Button_LongSaber");
        Play.Click("Button_Accept");
        Play.Click("Button_GuideOff");
        Play.Wait(1);
        Assert.Equal(2, Scene);
        // The right hand is stored as 2; Job04 shows the swap to 1.
        Assert.Equal(2, PlayerPrefs.GetInt("LR_HAND"));
        // Choosing no tutorial stores 0.
        Assert.Equal(0, PlayerPrefs.GetInt("GuideMain"));
        Assert.Equal(Style.LongSaber, PlayerCombosPool.Instance.style);
        // The long saber style begins with a single default combo.
        Assert.Equal("直刺", Assert.Single(Battle.currentCombos).comboName);
    }

    [Fact]
    public void Job04_PlanningSpendsBacksAndSetsTheRound()
    {
        StartBattle();
        int a = Sp.CurrentSpsA, b = Sp.CurrentSpsB;
        Play.Key(KeyCode.Alpha1);
        Play.Click("btn_Break_Spend");
        // Key 1 fills slot 0 with 攻 (1) and the break button fills slot 1 with 破 (3).
        Assert.Equal(new[] { 1, 3, 0, 0, 0, 0 }, Sp.currentHits.ToArray());
        // Each move spends one point of its own kind: 攻 spends A and 破 spends B.
        Assert.Equal((a - 1, b - 1), (Sp.CurrentSpsA, Sp.CurrentSpsB));
        // R takes back the last queued move and returns its point.
        Play.Key(KeyCode.R);
        Assert.Equal(new[] { 1, 0, 0, 0, 0, 0 }, Sp.currentHits.ToArray());
        Assert.Equal(b, Sp.CurrentSpsB);
        Play.Click("Button_HitsMinus");
        // One slot fewer: the label and the hits list both show 5.
        Assert.Equal(("每回合5招", 5), (TextOf("Text_HitsPerRound"), Sp.currentHits.Count));
        Play.Click("Button_LRHand");
        Assert.Equal(1, PlayerPrefs.GetInt("LR_HAND"));
        // After the hand swap the move panel is anchored to the left edge.
        Assert.Equal(0, GameObject.Find("BasicSkills_Panel").GetComponent<RectTransform>().anchorMin.x);
        FullPoints();
        Assert.Equal((6, 6, 6), (Sp.CurrentSpsA, Sp.CurrentSpsD, Sp.CurrentSpsB));
        Play.Click("Button_SpLimitPlusAttack");
        // The limit button raises the attack cap from 6 to 7.
        Assert.Equal("Sp上限：7", TextOf("Text_SpLimitAttack"));
    }

    [Fact]
    public void Job05_ARoundMeetsTheMovesSpotBySpotThenRerolls()
    {
        StartBattle();
        PlayRound("312");
        Assert.Equal("213", TextOf("Text_pOrder"));
        Assert.Equal(12, Battle.currentEnemy.hp); // 开山 (攻 on 攻) at the second spot
        Assert.True(Play.Logged("♪ event:/effects/dam"));
        Assert.Equal("第二回合", TextOf("Text_Round"));
        // The spot index returns to 0 for the new round.
        Assert.Equal(0, Sp.hitSpot);
        // The points are refilled for the new round, at least 6 in total.
        Assert.True(Sp.CurrentSpsA + Sp.CurrentSpsD + Sp.CurrentSpsB >= 6);
        Assert.Equal(new[] { 2, 1, 3 }, Battle.enemyHitInThisRound.Take(3));
    }

    [Fact]
    public void Job06_CombosFireWithDamageMultiStrikeAndABuff()
    {
        StartBattle();
        FullPoints();
        // Full points allow any six moves; this order sets off several enemy and player combos in
        // one round.
        PlayRound("123332");
        Assert.Equal(12, Battle.currentEnemy.hp); // 开山 at the first spot
        // 乱劈 (攻攻 on 守) strikes twice at the second spot.
        Assert.Equal(2, EngineHost.Logged.Count(l => l.Contains("乱劈</color>】【<color=#FFFFFF>1</color>回<color=#FFFFFF>2</color>招】<color=#00FF7F>玩家</color>受到<color=#DC143C>2</color>")));
        var buff = Assert.Single(GameObject.Find("Panel_Battle").GetComponentsInChildren<Debuffer>()); // 卖破绽
        Assert.Equal(("破绽百出", BuffType.TEMP_COMBO, 0), (buff.debufferName, buff.buffType, buff.LastRounds));
        // The buff gives the enemy an extra combo for the rounds it lasts.
        Assert.Contains(Battle.currentEnemy.combos, c => c.comboName == "乘虚而入");
    }

    [Fact]
    public void Job07_CombosAreListedHintedPerSlotAndExplained()
    {
        StartBattle();
        // The enemy's hint row for slot 2 lists 乱劈 before any move is made.
        Assert.Contains(GameObject.Find("pnl_eComboTips2").GetComponentsInChildren<OneEffectIcon>(), i => i.combo.comboName == "乱劈");
        Play.Key(KeyCode.Alpha1);
        // Queuing a move ticks the combo it can start in the player's list.
        Assert.True(GameObject.Find("PComboElement(Clone)").GetComponent<ComboMiniInfoBtn>().checkBG.gameObject.activeSelf);
        Assert.Equal("开山", GameObject.Find("pnl_pComboTips1").GetComponentInChildren<OneComboIcon>().combo.comboName);
        // Clicking an enemy combo opens its title and description.
        Play.Click("EComboElement(Clone)");
        Assert.Equal("乱劈", TextOf("Text_Title"));
        Assert.StartsWith("连劈两刀，追加两段各2点伤害", TextOf("Text_Detail"));
    }

    [Fact]
    public void Job08_VictoriesLeadOnThroughTheMapAndTheLastBackToTheMenu()
    {
        StartBattle();
        // Battles 1 and 2 are won and each leads on through the map to the next.
        for (int battle = 2; battle <= 3; battle++)
        {
            EnemyDown();
            Assert.Equal("你胜利了！", TextOf("Text_Info"));
            Play.Click("Button_Victory");
            Play.Click("Button_NextEnemy");
            Assert.Equal(battle, Battle.CurrentBattle);
        }
        EnemyDown();
        // The third win is the run's last, so the style's win count and WinnerStep are both
        // recorded.
        Assert.Equal((1, 1), (PlayerPrefs.GetInt("WonTime_WarSaber"), PlayerPrefs.GetInt("WinnerStep")));
        Assert.Equal("返回主页", TextOf("Button_Victory/Text"));
        Play.Click("Button_Victory");
        Play.Wait(1);
        Assert.Equal(0, Scene);
    }

    [Fact]
    public void Job09_ContinueRestoresTheSavedRun()
    {
        StartBattle();
        EnemyDown();
        Play.Click("Button_Victory");
        Play.Click("Button_NextEnemy");
        // The restart clears the session, so Continue must restore from the save made at the next
        // enemy.
        Play.Restart();
        Play.Click("Button_Continue");
        Play.Wait(4);
        Assert.Equal(2, Scene);
        Assert.Equal(2, Battle.CurrentBattle);
        Assert.Equal("刀客·影", TextOf("Text_eName"));
        // One map choice has been made, so the step is 1.
        Assert.Equal(1, Battle.mapController.GetComponent<MapControllerV10>().stepIdx);
    }

    [Fact]
    public void Job10_TutorialShowsItsStepsAndSkipGoesToTheFirstFight()
    {
        StartBattle(guide: "Button_GuideOn");
        Assert.Equal("木人桩", TextOf("Text_eName"));
        Assert.Contains("欢迎来到教学关", EngineHost.Screen());
        Play.Click("GuideMaskButton(Clone)");
        Assert.Contains("你的流派已备好六招，点击它出第一招", EngineHost.Screen());
        // The first tutorial step fills attack points to 6.
        Assert.Equal(6, Sp.CurrentSpsA);
        // Skipping leaves the training dummy and loads the first real fight.
        Play.Click("GuideSkip(Clone)");
        Play.Wait(0.1f);
        Assert.Equal("山贼", TextOf("Text_eName"));
    }

    [Fact]
    public void Job11_MapChoicesOpenTheForestAndTheInn()
    {
        StartBattle();
        EnemyDown();
        Play.Click("Button_Victory");
        var map = Battle.mapController;
        Assert.True(map.activeSelf);
        Play.Click("Button_Forest");
        Assert.False(map.activeSelf);
        int hp = Battle.Hp;
        Play.Click("以血祭碑，强健体魄（Hp-5，Hp上限+10）");
        // The blood option costs 5 hp and raises the max from 60 to 70.
        Assert.Equal((hp - 5, 70), (Battle.Hp, Battle.hpMax));
        Assert.True(map.activeSelf);
        Play.Click("Button_Inn");
        Assert.NotNull(GameObject.Find("Panel_Inn(Clone)"));
        // Forest then inn gives map step 2.
        Assert.Equal(2, map.GetComponent<MapControllerV10>().stepIdx);
    }

    [Fact]
    public void Job12_SettingsSwapTheArena()
    {
        StartBattle();
        Play.Click("Button_Settings");
        Play.Click("Button_Snow");
        Play.Wait(0.1f);
        var arenas = BackGroundsManager.Instance.transform;
        // Swapping replaces the arena, so exactly one background child remains.
        Assert.Equal("BG_Snow_Bamboo(Clone)", Assert.Single(arenas.Cast<Transform>()).name);
    }

    [Fact]
    public void Job13_SettingsSetTheTimeScaleAndTheAdvanceDamage()
    {
        StartBattle();
        Play.Click("Button_Settings");
        // Setting the slider value fires its change listener, as a drag would.
        Play.Find<Slider>("Slider_TimeScale").value = 2;
        // The label shows the scale with two decimals.
        Assert.Equal((2f, "时间缩放：2.00"), (Time.timeScale, TextOf("Text_TimeScale")));
        Play.Click("Button_ResetTimeScale");
        Assert.Equal(1f, Time.timeScale);
        Play.Click("Button_AdvanceOn");
        Play.Click("Button_AdvancePlus");
        Assert.Equal("优势伤害：2", TextOf("Text_Advance"));
        FullPoints();
        PlayRound("2123");
        Assert.Equal(10, Battle.currentEnemy.hp); // 开山 6, then 破 breaks 守: advance 2
    }

    [Fact]
    public void Job14_MusicPlaysAndEffectsSoundUnlessMuted()
    {
        StartBattle();
        Assert.True(Play.Logged("♪ music starts: event:/music/mainMenu"));
        PlayRound("312");
        Assert.True(Play.Logged("♪ event:/effects/step"));
        FMOD_Instance.Instance.effMuted = true;
        // The log is cleared so that only sounds from the second round count.
        EngineHost.Logged.Clear();
        PlayRound("312");
        // The round still plays to its end with the sounds muted.
        Assert.Equal("第三回合", TextOf("Text_Round"));
        Assert.False(Play.Logged("♪ event:/effects/"));
    }

    [Fact]
    public void Job14_EffectInstancesAreReleasedAndARollThatSkipsMakesNone()
    {
        Play.Fresh();
        var sound = FMOD_Instance.Instance;
        // The count is taken first so that only instances made by these calls are measured.
        int held = FMODUnity.RuntimeManager.UnreleasedInstances;
        sound.CommonOneShot("event:/effects/MainMenu/bladeUp");
        sound.CommonOneShot("event:/effects/MainMenu/bladeUp", false, 0);
        // The effect instances made are released again, and the call passing 0 makes none.
        Assert.Equal(held, FMODUnity.RuntimeManager.UnreleasedInstances);
        sound.BladeFmod();
        sound.StepFmod(false, 0);
        Assert.Equal(held, FMODUnity.RuntimeManager.UnreleasedInstances);
    }

    [Fact]
    public void Job14_StopHaltsTheEffectStartedEarlier()
    {
        Play.Fresh();
        var sound = FMOD_Instance.Instance;
        sound.CommonOneShot("event:/effects/MainMenu/bladeUp");
        // playerState holds the most recently started instance, so each one is taken right after
        // it starts.
        var common = sound.playerState;
        sound.BladeFmod();
        var blade = sound.playerState;
        // Passing true stops the instance that the earlier call started.
        sound.CommonOneShot("event:/effects/MainMenu/bladeUp", true);
        sound.BladeFmod(true);
        common.getPlaybackState(out var c);
        blade.getPlaybackState(out var b);
        Assert.Equal((FMOD.Studio.PLAYBACK_STATE.STOPPED, FMOD.Studio.PLAYBACK_STATE.STOPPED), (c, b));
    }

    [Fact]
    public void Job16_DropdownSampleReadsTheChoice()
    {
        Play.Fresh(3);
        Play.Click("Button_Submit");
        // With nothing chosen, submit reports an error.
        Assert.Equal("Error: Please make a selection", Play.Find<TextMeshProUGUI>("Text_Result").text);
        Play.Find<TMP_Dropdown>("Dropdown_Placeholder").value = 2;
        Play.Click("Button_Submit");
        // After option 2 is chosen, the result lists the selection.
        Assert.Equal("Selected values:\n0 - 2", Play.Find<TextMeshProUGUI>("Text_Result").text);
    }
}
