/*
 * Plays the between-battle and meta rules through real scenes: the result popup's win records, the
 * run save and Continue, the forest's stele and blood options, the inn's hand game and the
 * tutorial's point-filling steps. Small helpers drive the menu and setup screens, win battles with
 * the battle's end button and wait on frames until a UI state appears. Tests share engine and
 * PlayerPrefs state through the host, so each one starts with Play.Fresh or a new run. Where a
 * random roll picks a branch, Random.InitState is called just before the click that rolls, so the
 * branch and the numbers asserted after it are fixed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The rules that the between-battle and meta jobs rest on: the result popup's win records, the
/// save and its continue, the forest's option tokens, the inn's 15-20 and the guide's 0/9 steps.
/// Each is reached through the scenes of the build settings; a roll that decides a branch is
/// seeded just before the click that makes it.
/// </summary>
public class FlowRulesTests
{
    /// <summary>
    /// These shorthands read the live singletons, so they become null once their scene is unloaded
    /// (the defeat test relies on this).
    /// </summary>
    static BattleManager B => BattleManager.Instance;
    static SpManager Sp => SpManager.Instance;
    static string TextOf(string name) => Play.Find<Text>(name).text;
    static bool Shown(string name) => GameObject.Find(name) != null;

    /// <summary>
    /// Steps the engine in 0.02 s frames until the condition holds, giving up after 1000 frames (20
    /// s of game time). The final assert then reports the timeout as a failure instead of letting
    /// the test hang.
    /// </summary>
    static void Until(System.Func<bool> done)
    {
        for (int i = 0; i < 1000 && !done(); i++)
            EngineHost.Frame(0.02f);
        Assert.True(done());
    }

    // From the main menu through the setup screen (the hand asked only on the first run) to the battle.
    static void Setup(string style, string guide = "Button_GuideOff")
    {
        Play.Click("Button_NewGame");
        Play.Wait(4);
        // The hand question appears only until a hand has been chosen once. A second Setup in the
        // same session, as in the popup test, skips it.
        if (Shown("Button_RightHand"))
            Play.Click("Button_RightHand");
        Play.Click(style);
        Play.Click("Button_Accept");
        Play.Click(guide);
        Play.Wait(3);
    }

    static void NewRun(string style = "Button_WarSaber", string guide = "Button_GuideOff")
    {
        // Clears saved data and reloads the main menu, so earlier tests' PlayerPrefs and
        // singletons don't leak in.
        Play.Fresh();
        Setup(style, guide);
    }

    // The debug button ends the battle; the popup's buttons show when the result is in.
    static void WinBattle()
    {
        Play.Click("Button_enemyDown");
        // The popup's buttons appear only after the result is in, so clicking right after the end
        // button could miss them.
        Until(() => Shown("Button_Victory"));
    }

    static void WinToMap()
    {
        WinBattle();
        Play.Click("Button_Victory");
    }

    static void WinRun()
    {
        // Two wins with the map step between them bring the run to battle 3, and WinBattle then
        // leaves the final popup open.
        for (int i = 0; i < 2; i++)
        {
            WinToMap();
            Play.Click("Button_NextEnemy");
        }
        WinBattle();
    }

    // ---------- TotalPopup ----------

    [Fact]
    public void PopupRecordsAStylesFinalWinOnceAndOnlyTheFinalWin()
    {
        NewRun("Button_SingleSaber");
        // The SingleSaber run starts with WarSaber already won once and WinnerStep at 1, so the
        // later counts show which values this run changes.
        PlayerPrefs.SetInt("WonTime_WarSaber", 1); // an earlier run won with the war saber
        PlayerPrefs.SetInt("WinnerStep", 1);

        WinBattle();
        Assert.Equal("你胜利了！", TextOf("Text_Info"));
        Assert.Equal("好的", TextOf("Button_Victory/Text"));
        Assert.False(Shown("Button_Review") || Shown("Button_Survey") || Shown("Button_Defeat"));
        // After battle 1 nothing is recorded. The style's win count stays 0, WinnerStep stays at
        // the 1 set above, and the save flag is still on.
        Assert.Equal((0, 1, 1), (PlayerPrefs.GetInt("WonTime_SingleSaber"), PlayerPrefs.GetInt("WinnerStep"), PlayerPrefs.GetInt("Saved")));
        Play.Click("Button_Victory");
        Play.Click("Button_NextEnemy");
        WinToMap();
        Play.Click("Button_NextEnemy");
        WinBattle();
        // The third battle is the run's last, so the popup switches to the thanks text and the
        // return-to-menu button.
        Assert.StartsWith("感谢游玩！", TextOf("Text_Info"));
        Assert.Equal("返回主页", TextOf("Button_Victory/Text"));
        Assert.True(Shown("Button_Survey") && Shown("Button_Review"));
        // Only the final win records. SingleSaber goes 0 → 1, WinnerStep 1 → 2 because this style
        // had no earlier win, WarSaber is untouched and the save flag drops to 0 with the run
        // over.
        Assert.Equal((1, 2, 1, 0), (PlayerPrefs.GetInt("WonTime_SingleSaber"), PlayerPrefs.GetInt("WinnerStep"),
            PlayerPrefs.GetInt("WonTime_WarSaber"), PlayerPrefs.GetInt("Saved")));

        // A second run of the same style counts the win but raises no step.
        Play.Click("Button_Victory");
        Play.Wait(2);
        // Build index 0 is the main menu.
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Setup("Button_SingleSaber");
        // Setup of the new run saves again, so the flag is back to 1 before any battle.
        Assert.Equal(1, PlayerPrefs.GetInt("Saved"));
        WinRun();
        // The style's count goes 1 → 2, but WinnerStep stays 2 because this style was already won;
        // the save flag is cleared again.
        Assert.Equal((2, 2, 0), (PlayerPrefs.GetInt("WonTime_SingleSaber"), PlayerPrefs.GetInt("WinnerStep"), PlayerPrefs.GetInt("Saved")));

        // A style won twice still counts for the title once the other two are won.
        PlayerPrefs.SetInt("WonTime_LongSaber", 1);
        Play.Click("Button_Victory");
        Play.Wait(2);
        // The title shows once every style has a nonzero win count: WarSaber 1, SingleSaber 2,
        // LongSaber 1. The menu reads these when it loads.
        Assert.Equal("刀痴", Play.Find<Fungus.Character>("Character_BladeMaster").NameText);
    }

    [Fact]
    public void PopupOnDefeatDropsTheSaveOffersOnlyItsButtonAndEndsTheRun()
    {
        NewRun();
        Assert.Equal(1, PlayerPrefs.GetInt("Saved"));
        // Pressing G makes the battle a defeat, as the popup it brings up shows.
        Play.Key(KeyCode.G);
        Until(() => Shown("Button_Defeat"));
        Assert.Equal(("你倒下了！", "好吧"), (TextOf("Text_Info"), TextOf("Button_Defeat/Text")));
        Assert.False(Shown("Button_Victory") || Shown("Button_Survey") || Shown("Button_Review"));
        // A defeat clears the save flag and records no step.
        Assert.Equal((0, 0), (PlayerPrefs.GetInt("Saved"), PlayerPrefs.GetInt("WinnerStep")));
        Play.Click("Button_Defeat");
        Play.Wait(2);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        // The battle, points and combo-pool singletons are all gone after the return to the menu,
        // so a later run starts from fresh instances.
        Assert.True(B == null && Sp == null && PlayerCombosPool.Instance == null);
    }

    // ---------- CombosFinder ----------

    [Fact]
    public void AllCombosGivesOneDefaultAndPoolsEveryOtherComboOnce()
    {
        // Starts directly in the setup scene (build index 1); Play.Fresh takes the build index to
        // open.
        Play.Fresh(1);
        var data = GameData.Config;
        Play.Click("Button_RightHand");
        Play.Click("Button_AllCombos");
        // Right after the button, before the battle loads, the config's player default holds
        // exactly one combo.
        Assert.Single(data.playerDefault.combos);
        Play.Wait(1);
        var owned = Assert.Single(B.currentCombos);
        Assert.Equal("开山", owned.comboName); // the battle's roll: not the long-saber default
        // The expected pool is every non-extra combo of the three style lists and the common list,
        // in list order, minus the one the player owns. Assert.Equal on sequences also checks that
        // order and that none repeats.
        var others = data.warSaberCombos.Concat(data.longSaberCombos).Concat(data.singleSaberCombos)
            .Concat(data.commonCombos).Where(c => !c.isExtra && c != owned);
        Assert.Equal(others, PlayerCombosPool.Instance.pCombosPool);
        // The same pool is written to the save asset, which is what Continue restores from.
        Assert.Equal(others, data.saveBasic.pCombosPool);
    }

    // ---------- SaveBasicSO ----------

    [Fact]
    public void SaveAtTheNextEnemyThenContinueRestoresHpMaxHpCombosAndPool()
    {
        NewRun();
        WinToMap();
        Play.Click("Button_Forest");
        Random.InitState(17); // the stele roll misses the madness and teaches 燃血
        Play.Click("参悟碑上刀痕（走火入魔几率50%）");
        Play.Click("带着【燃血】离开");
        Play.Click("Button_Forest");
        Play.Click("以血祭碑，强健体魄（Hp-5，Hp上限+10）"); // 55/70
        Play.Click("Button_NextEnemy"); // heals 7 and saves the new battle's start
        Assert.Equal(2, B.playerComboList.GetComponentsInChildren<ComboMiniInfoBtn>().Length); // the learned combo stays listed
        // Worked numbers: 60 − 5 = 55 at the stele, then 55 + 7 = 62 at the next enemy. The max of
        // 70 is 60 + 10.
        Assert.Equal((62, 70), (B.Hp, B.hpMax));
        // The names are taken before the restart so the restored pool can be compared in order.
        var pool = PlayerCombosPool.Instance.pCombosPool.Select(c => c.comboName).ToArray();

        // Restarts the game so Continue has only the persisted save to work from.
        Play.Restart();
        Play.Click("Button_Continue");
        Play.Wait(4);
        // The slider's maxValue is checked as well as hpMax, so the hp bar must be rebuilt from
        // the restored max, not left at 60.
        Assert.Equal((62, 70, 70f), (B.Hp, B.hpMax, B.hpSliders[0].maxValue));
        Assert.Equal("62/70", TextOf("Text_pHp"));
        // Each map choice moves the step on by one: forest, forest and next enemy give 3, while
        // the battle count is 2.
        Assert.Equal((2, 3), (B.CurrentBattle, B.mapController.GetComponent<MapControllerV10>().stepIdx));
        Assert.Equal(new[] { "开山", "燃血" }, B.currentCombos.Select(c => c.comboName));
        // The learned combo comes back with its one extra attached, not just its name.
        Assert.Equal("燃血·耗", Assert.Single(B.currentCombos[1].extraCombo).comboName);
        Assert.Equal(2, B.playerComboList.GetComponentsInChildren<ComboMiniInfoBtn>().Length);
        // The restored combo needs an entry in the level table; code that reads pCombosLvl for it
        // would otherwise throw a KeyNotFoundException.
        Assert.True(B.pCombosLvl.ContainsKey(B.currentCombos[1]));
        Assert.Equal(pool, PlayerCombosPool.Instance.pCombosPool.Select(c => c.comboName));
        // The style is restored both on the pool singleton and in PlayerPrefs.
        Assert.Equal((Style.WarSaber, "WarSaber"), (PlayerCombosPool.Instance.style, PlayerPrefs.GetString("style")));
    }

    [Fact]
    public void ContinueFromTheLastSessionsSaveRestoresStylePassiveAndLastingEffects()
    {
        Play.Fresh();
        PlayerPrefs.SetInt("Saved", 1); // the save asset as the last session left it
        Play.Click("Button_Continue");
        Play.Wait(4);
        // Continue loads the battle scene (build index 2) directly, skipping setup.
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
        // The save asset as shipped is a WarSaber run at battle 1 with 60 hp.
        Assert.Equal(("WarSaber", 1, 60), (PlayerPrefs.GetString("style"), B.CurrentBattle, B.Hp));
        Assert.Equal("开山", Assert.Single(B.currentCombos).comboName);
        // The saved passive is rebuilt twice: as a value in the passive table and as one buff icon
        // that is passive, constant and at layer 1.
        Assert.Equal(1, B.pPassiveValueDic[PassiveType.Damage_Decline]);
        // Assert.Single also proves the passive is added once, not once per restore step.
        var passive = Assert.Single(B.playerBuffersMother.GetComponentsInChildren<Debuffer>());
        Assert.Equal((true, true, 1), (passive.isPassive, passive.isConstance, passive.Layer));
        Assert.Equal("金钟罩", Assert.Single(B.pEffectsPerRound).comboName);
        Assert.Equal("护身", Assert.Single(B.pEffectsPerFight).comboName);
        Assert.True(B.Shield >= 3); // at least the fight-start 2 and the round-start 1
        // The pool is compared item by item against the asset, so order matters here too.
        Assert.Equal(GameData.Config.saveBasic.pCombosPool, PlayerCombosPool.Instance.pCombosPool);
    }

    [Fact]
    public void ContinueWithExtrasOfAComboThatHasNoSavedEntryRestoresTheWholeRun()
    {
        Play.Fresh();
        var s = GameData.Config.saveBasic;
        var lend = GameData.Config.singleSaberCombos[3]; // its extra is saved
        var blood = GameData.Config.commonCombos[1]; // has an extra too, but its hasExtra was off at save time
        // Both combos get saved entries, but only the first gets saved effects. Restoring must
        // cope with a combo that has extras and no effect list.
        s.playerCombosDic[lend] = new OneCombosSaved { combo = lend };
        s.playerCombosDic[blood] = new OneCombosSaved { combo = blood };
        s.playerEffectsDic[lend] = new List<OneEffectSaved> { new OneEffectSaved { effect = lend.extraCombo[0], level = 2 } };
        PlayerPrefs.SetInt("Saved", 1);
        Play.Click("Button_Continue");
        Play.Wait(4);
        // The run keeps the default plus both added combos in this order, including the one with
        // no effect entries.
        Assert.Equal(new[] { "开山", "借力", "燃血" }, B.currentCombos.Select(c => c.comboName));
        // The saved level is written back onto the extra combo object itself.
        Assert.Equal(2, lend.extraCombo[0].level);
        Assert.Equal("金钟罩", Assert.Single(B.pEffectsPerRound).comboName);
        // The first enemy's name shows that loading went on past the combo restore.
        Assert.Equal("山贼", TextOf("Text_eName"));
    }

    [Fact]
    public void ContinueTiesEachCombosLastingEffectsToItsOwnSavedEntries()
    {
        Play.Fresh();
        var s = GameData.Config.saveBasic;
        // The first saved effect of each list is reused for the second combo, so each list then
        // holds the same effect twice, once per owner.
        var round = s.pEffectsPerRound[0];
        var fight = s.pEffectsPerFight[0];
        var hit = GameData.Config.warSaberCombos[0]; // a second combo, each of its lists holding one more effect
        s.pEffectsPerRound.Add(round);
        s.pEPRound_ComboDic[hit] = new List<Combos> { round };
        s.pEffectsPerFight.Add(fight);
        s.pEPFight_ComboDic[hit] = new List<Combos> { fight };
        PlayerPrefs.SetInt("Saved", 1);
        Play.Click("Button_Continue");
        Play.Wait(4);
        // Both copies are restored, one per owning combo.
        Assert.Equal(2, B.pEffectsPerRound.Count);
        // Each combo key must map to a list holding only its own effect, not both copies merged
        // under one key.
        Assert.Equal(new[] { round }, B.pEPRound_ComboDic[round]);
        Assert.Equal(new[] { round }, B.pEPRound_ComboDic[hit]);
        Assert.Equal(2, B.pEffectsPerFight.Count);
        Assert.Equal(new[] { fight }, B.pEPFight_ComboDic[fight]);
        Assert.Equal(new[] { fight }, B.pEPFight_ComboDic[hit]);
    }

    // ---------- AdventureForest ----------

    static string[] Options() => GameObject.Find("Panel_Options").transform.Cast<Transform>().Select(t => t.GetComponentInChildren<Text>().text).ToArray();

    [Fact]
    public void ForestSteleRollGoesToMadnessOrTeachesAComboUntilSixAreHeld()
    {
        NewRun();
        WinToMap();
        Play.Click("Button_Forest");
        Assert.EndsWith("恢复5点Hp。", TextOf("Text_Chat")); // {hp} in the chat
        Assert.Equal("参悟碑上刀痕（走火入魔几率50%）", TextOf("Btn_OptionRed(Clone)/Text")); // {r} {r1} {rd}
        Random.InitState(1); // 24.9 < 45: madness
        Play.Click("Btn_OptionRed(Clone)");
        Assert.Equal("碑上刀意反噬，你走火入魔了！", TextOf("Text_Chat"));
        Assert.Equal(new[] { "强行压制（Hp-5）", "狼狈离开" }, Options());
        Play.Click("强行压制（Hp-5）"); // {-hp} then {0}
        // 60 − 5 = 55.
        Assert.Equal(55, B.Hp);
        // One try lowers the shown madness chance from 50% to 45%.
        Assert.Equal("参悟碑上刀痕（走火入魔几率45%）", TextOf("Btn_OptionRed(Clone)/Text"));
        Random.InitState(17); // 61 ≥ 40 (each try lowers the odds by 5): a new combo
        Play.Click("Btn_OptionRed(Clone)");
        Assert.Equal("你从刀痕中领悟了新功法【燃血】！", TextOf("Text_Chat"));
        Assert.Equal(new[] { "开山", "燃血" }, B.currentCombos.Select(c => c.comboName));
        // A combo learned at the stele starts at level 0 and gets an entry in the level table.
        Assert.Equal(0, B.pCombosLvl[B.currentCombos[1]]);
        Assert.Equal(2, B.playerComboList.GetComponentsInChildren<ComboMiniInfoBtn>().Length);
        Play.Click("带着【燃血】离开"); // {cb} {x}
        // A short wait lets the forest panel close and the map come back.
        Play.Wait(0.1f);
        Assert.True(B.mapController.activeSelf);
        Assert.False(Shown("Panel_Forest(Clone)"));

        // Four more lessons, each a combo not yet held; then the sixth is refused.
        foreach (int seed in new[] { 2, 4, 6, 8 })
        {
            Play.Click("Button_Forest");
            Random.InitState(seed);
            Play.Click("Btn_OptionRed(Clone)");
            Play.Click("Btn_Option(Clone)");
        }
        // Distinct equals 6, so the stele never taught a combo already held.
        Assert.Equal(6, B.currentCombos.Distinct().Count());
        Play.Click("Button_Forest");
        Random.InitState(10);
        Play.Click("Btn_OptionRed(Clone)");
        Assert.Equal("你已身负六门功法，再也领悟不了更多了。", TextOf("Text_Chat"));
        // Refusal adds nothing, so the count stays at the cap of 6.
        Assert.Equal(6, B.currentCombos.Count);
        Play.Click("返回石碑前");
        // Going back returns to the forest's opening text, not to the map.
        Assert.StartsWith("你误入一片古林", TextOf("Text_Chat"));
    }

    [Fact]
    public void ForestHealsAndRefusesTheBloodOptionWhenHpIsTooLow()
    {
        NewRun();
        WinToMap();
        B.Hp = 5; // as a hard fight left it
        Play.Click("Button_Forest");
        // The second option is the blood one; it is read before any click because its text carries
        // the current hp.
        var blood = GameObject.Find("Panel_Options").transform.GetChild(1);
        Assert.Equal("挖不了，Hp不够了...（当前Hp：<color=#DC143C>5</color>）", blood.GetComponentInChildren<Text>().text);
        // With 5 hp the option is shown but disabled.
        Assert.False(blood.GetComponent<Button>().interactable);
        // Clicking it is refused; the host returns a non-null value, as for the locked hands in
        // Call below.
        Assert.NotNull(EngineHost.Click("挖不了，Hp不够了...（当前Hp：<color=#DC143C>5</color>）"));
        Play.Click("饮泉小憩（Hp+5）"); // {hp} then {x}
        Play.Wait(0.1f);
        // 5 + 5 = 10 and the max is unchanged at 60; after healing the panel closes back to the
        // map.
        Assert.Equal((10, 60), (B.Hp, B.hpMax));
        Assert.True(B.mapController.activeSelf);
        Play.Click("Button_Forest");
        // At 10 hp the blood option is offered again in its usual wording.
        Assert.Equal("以血祭碑，强健体魄（Hp-5，Hp上限+10）", Options()[1]);
    }

    // ---------- FiftyTwentyMother ----------

    static CanvasGroup OpenInn(bool closeHelp = true)
    {
        WinToMap();
        Play.Click("Button_Inn");
        // The rules panel opens by itself on the first visit, so it must be closed before the inn
        // can be played.
        if (closeHelp)
            Play.Click("Button_Close");
        // The inn's canvas group is returned so Call can wait on its interactable flag.
        return Play.Find<CanvasGroup>("Panel_Inn(Clone)");
    }

    /// <summary>
    /// One flag per call button, for totals 0, 5, 10, 15 and 20 in that order.
    /// </summary>
    static bool[] Calls() => new[] { 0, 5, 10, 15, 20 }.Select(n => Play.Find<Button>("Button_Call" + n).interactable).ToArray();

    // Seeded so that the enemy's hands and call are known; waits until the round is scored.
    static void Call(CanvasGroup inn, int seed, int call)
    {
        Random.InitState(seed);
        Play.Click("Button_Call" + call);
        Assert.NotNull(EngineHost.Click("Button_pLeftHand")); // hands are locked until the round ends
        // Unity's == treats a destroyed object as null, so the wait also ends when the inn panel
        // closes mid-game.
        Until(() => inn == null || inn.interactable);
    }

    static (float, float) Drunk() => (Play.Find<Slider>("Slider_pDrunk").value, Play.Find<Slider>("Slider_eDrunk").value);

    [Fact]
    public void InnCallsAreLimitedByTheOwnHandsWhichOutlastTheRound()
    {
        NewRun();
        var inn = OpenInn();
        // With no hand raised, no call is allowed.
        Assert.Equal(new[] { false, false, false, false, false }, Calls());
        Play.Click("Button_pLeftHand");
        Assert.Equal("总数：五", TextOf("Text_pTotal"));
        // The player's own 5 plus the enemy's 0, 5 or 10 can only make 5, 10 or 15, so 0 and 20
        // are off.
        Assert.Equal(new[] { false, true, true, true, false }, Calls());
        Play.Click("Button_pRightHand");
        Assert.Equal("总数：十", TextOf("Text_pTotal"));
        // Own 10 gives 10 to 20.
        Assert.Equal(new[] { false, false, true, true, true }, Calls());
        Play.Click("Button_pLeftHand");
        Play.Click("Button_pRightHand");
        Assert.Equal("总数：零", TextOf("Text_pTotal"));
        // Lowering both hands gives own 0, so only 0 to 10 remain.
        Assert.Equal(new[] { true, true, true, false, false }, Calls());
        Play.Click("Button_pLeftHand");
        Call(inn, 21, 15); // the enemy shows 5 + 0 and calls 5; the hands make 10, neither is right
        // When neither side calls right, both drunk bars stay at 3.
        Assert.Equal((3f, 3f), Drunk());
        // The raised left hand stays up after the round, so the player's total still reads 5.
        Assert.Equal(("总数：五", "总数：零", "五"), (TextOf("Text_pTotal"), TextOf("Text_eTotal"), TextOf("Text_eSpeak")));
        // The limits are the same as before the round because the hand stayed raised.
        Assert.Equal(new[] { false, true, true, true, false }, Calls());
    }

    [Fact]
    public void InnPlayerScoresOnlyWhenAloneRightAndWinsTheUpgrade()
    {
        NewRun();
        // The hp is taken before the inn so the end can check that winning costs or gives nothing.
        int hp = B.Hp;
        var inn = OpenInn();
        Play.Click("Button_pLeftHand");
        Call(inn, 5, 5); // both call 5 on 5 + 0 + 0: replayed
        Assert.Equal((3f, 3f), Drunk());
        Assert.Equal(("来啊！", "再来！"), (TextOf("Text_pSay"), TextOf("Text_eSay")));
        Call(inn, 3, 5); // the enemy shows 10 and calls 10: 15, nobody is right
        Assert.Equal((3f, 3f), Drunk());
        Call(inn, 1, 5); // the enemy shows 0 and calls 10: the player alone is right
        // A lone right call by the player lowers the enemy's bar from 3 to 2.
        Assert.Equal((3f, 2f), Drunk());
        // Two more seeded rounds follow; the upgrade panel checked below is the result.
        Call(inn, 11, 5);
        Call(inn, 15, 5);
        // Winning the inn leaves the player's hp unchanged.
        Assert.Equal(hp, B.Hp);
        Assert.True(Shown("Panel_InnUpdate(Clone)"));
        // The inn panel gives way to the upgrade panel, with the map already back behind it.
        Assert.False(Shown("Panel_Inn(Clone)"));
        Assert.True(B.mapController.activeSelf);
        Play.Click("Button_Close");
        Play.Click("Button_Inn"); // the rules open by themselves on the first visit only
        Assert.False(Shown("Panel_InnHelp(Clone)"));
        // The help button reopens the rules on later visits.
        Play.Click("Button_Help");
        Assert.True(Shown("Panel_InnHelp(Clone)"));
    }

    [Fact]
    public void InnEnemyAloneRightMakesThePlayerDrinkAndHealTillHePassesOut()
    {
        NewRun();
        var inn = OpenInn();
        B.Hp = 0; // room for the four heals
        Play.Click("Button_pLeftHand");
        Call(inn, 5, 10); // the enemy calls 5 on 5 + 0 + 0
        // The enemy alone is right, so the player's bar drops from 3 to 2 and he heals 15, from 0
        // to 15.
        Assert.Equal(((2f, 3f), 15), (Drunk(), B.Hp));
        Call(inn, 9, 10);
        // The third round is clicked by hand so the state can be read before the inn closes.
        Random.InitState(18);
        Play.Click("Button_Call10");
        Play.Wait(2);
        // Three lost rounds make the bar 0 and the hp 3 × 15 = 45.
        Assert.Equal(((0f, 3f), 45), (Drunk(), B.Hp));
        Until(() => inn == null);
        Assert.Equal(60, B.Hp); // one more heal when he wakes
        Assert.True(B.mapController.activeSelf);
        // Passing out gives no upgrade panel.
        Assert.False(Shown("Panel_InnUpdate(Clone)"));
    }

    // ---------- GuideManager ----------

    [Fact]
    public void GuideStepOf9GivesTheStylesMovesAnd0LeavesASlot()
    {
        NewRun("Button_SingleSaber", "Button_GuideOn");
        Play.Click("GuideMaskButton(Clone)");
        Assert.Equal("你的流派已备好六招，点击它出第一招", TextOf("GuideInfoText(Clone)"));
        // The 9 step empties attack and defence points and fills the break points to 6.
        Assert.Equal((0, 0, 6), (Sp.CurrentSpsA, Sp.CurrentSpsD, Sp.CurrentSpsB));
        // The enemy's round is set to six 守 moves (2), and every icon is redrawn to match.
        Assert.Equal(new[] { 2, 2, 2, 2, 2, 2 }, B.enemyHitInThisRound);
        Assert.All(B.eHitsImages, i => Assert.Equal("skill_守", i.sprite.name));
        Assert.False(Shown("GuideMaskButton(Clone)")); // only the highlighted 破 goes on
        Play.Click("btn_Break_Spend");
        Assert.StartsWith("出满六招后点击", TextOf("GuideInfoText(Clone)"));

        // This step waits for the round's end: a tap only clears the mask.
        Play.Click("GuideMaskButton(Clone)");
        Play.Wait(0.1f);
        // A short wait lets the mask and text go, so nothing blocks the slot buttons.
        Assert.False(Shown("GuideInfoText(Clone)") || Shown("GuideMask(Clone)"));
        for (int i = 0; i < 5; i++)
            Play.Click("btn_Break_Spend");
        Play.Click("ButtonGo");
        // The next guide picture appears only after the round has played out.
        Until(() => Shown("GuideInfoPic(Clone)"));
        Assert.Equal("第二回合", TextOf("Text_Round"));
        // The points and the enemy's round are taken before the next tap so that only what it
        // changes is checked.
        int a = Sp.CurrentSpsA, b = Sp.CurrentSpsB;
        var hits = B.enemyHitInThisRound.ToArray();
        Play.Click("GuideMaskButton(Clone)");
        // This step fills only defence to 6, keeping attack and break as they were.
        Assert.Equal((a, 6, b), (Sp.CurrentSpsA, Sp.CurrentSpsD, Sp.CurrentSpsB));
        // Only the first two enemy moves become 攻 (1); the rest of the rolled round is kept.
        Assert.Equal(new[] { 1, 1 }.Concat(hits.Skip(2)), B.enemyHitInThisRound);
        Assert.Equal("skill_攻", B.eHitsImages[1].sprite.name);
        // The fifth step is aimed at the defence button.
        Assert.Equal("btn_Defense_Spend", GameObject.Find("GuideManager(Clone)").GetComponent<GuideManager>().guideList[4].parent.name);
    }

    [Fact]
    public void GuideStepOf9WithoutAStyleChangesNothing()
    {
        Play.Fresh();
        // The tutorial flag is set and the battle scene loaded directly, so no style was chosen in
        // setup.
        PlayerPrefs.SetInt("GuideMain", 1);
        EngineHost.LoadSceneNow(2);
        EngineHost.Frame(0.02f);
        var points = (Sp.CurrentSpsA, Sp.CurrentSpsD, Sp.CurrentSpsB);
        var hits = B.enemyHitInThisRound.ToArray();
        Play.Click("GuideMaskButton(Clone)");
        Assert.Equal("你的流派已备好六招，点击它出第一招", TextOf("GuideInfoText(Clone)"));
        // Without a style the 9 step leaves the points and the enemy's round exactly as they were.
        Assert.Equal(points, (Sp.CurrentSpsA, Sp.CurrentSpsD, Sp.CurrentSpsB));
        Assert.Equal(hits, B.enemyHitInThisRound);
        var step = GameObject.Find("GuideManager(Clone)").GetComponent<GuideManager>().guideList[1];
        // The second step keeps forceSkill 0 and its parent stays on the break button.
        Assert.Equal((0, "btn_Break_Spend"), (step.forceSkill, step.parent.name));
    }

    [Fact]
    public void GuideStepWithForceSkill0KeepsTheParentSetInTheInspector()
    {
        Play.Fresh();
        PlayerPrefs.SetInt("GuideMain", 1);
        EngineHost.LoadSceneNow(2);
        EngineHost.Frame(0.02f);
        var step = GameObject.Find("GuideManager(Clone)").GetComponent<GuideManager>().guideList[1];
        step.parent = GameObject.Find("ButtonGo").transform; // as wired in the inspector
        Play.Click("GuideMaskButton(Clone)");
        // A step with forceSkill 0 is not retargeted, so the parent set in the inspector stays.
        Assert.Equal("ButtonGo", step.parent.name);
    }

    [Fact]
    public void GuideWhoseLastStepWaitsForTheRoundEndEndsWithTheRound()
    {
        Play.Fresh();
        // The config's guide list is cut before setup, so the tutorial's last step is the one that
        // waits for the round's end.
        GameData.MainGuide.GetComponent<GuideManager>().guideList.RemoveRange(3, 3); // ends on the 出招 step
        Setup("Button_SingleSaber", "Button_GuideOn");
        Play.Click("GuideMaskButton(Clone)");
        Play.Click("btn_Break_Spend");
        Play.Click("GuideMaskButton(Clone)");
        for (int i = 0; i < 5; i++)
            Play.Click("btn_Break_Spend");
        Play.Click("ButtonGo");
        // The guide manager must destroy itself once that round ends.
        Until(() => !Shown("GuideManager(Clone)"));
        // Ending on a waiting step must not throw, for example by reading a step past the
        // shortened list.
        Assert.False(Play.Logged("Exception"));
    }
}
