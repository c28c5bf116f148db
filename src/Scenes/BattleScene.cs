/*
 * Builds the battle scene in code. It adds the shared singletons with the battle music, then the
 * camera and arena, then the managers, then one canvas of panels, and assigns each object it
 * creates to the manager fields that use it. BattleManager gets most references: texts, sliders,
 * icon sprites, prefabs, hit slots and combo tip slots. SpManager gets the round-planning buttons
 * and the debug rows. The settings, map and result panels each carry their own component. The
 * player's combo pool is filled here from the config and shared by BattleManager and the result
 * popup.
 */
using System.Collections.Generic;
using Fungus;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene 2, the battle. The managers come first and in the order their Start calls need:
/// FightingTimer spawns the player before BattleManager reads it, and BattleManager registers for
/// ROUND_END before SpManager, so it reads SpManager.spForce before SpManager clears it.
/// </summary>
public static class BattleScene
{
    /// <summary>
    /// The two arrays are index-aligned: 0 is Attack/攻, 1 is Defense/守, 2 is Break/破. Together they
    /// give the object names and button labels of the three SP rows and the three debug rows.
    /// </summary>
    static readonly string[] kinds = { "Attack", "Defense", "Break" }, moves = { "攻", "守", "破" };

    /// <summary>
    /// BuildSettings.Register hands this in as scene 2's builder, and the whole scene is made in
    /// this one call.
    /// </summary>
    public static void Build()
    {
        // Read from GameData.Config, the same source that Singletons gives GameSaveManager; it
        // becomes BattleManager's textureConfigure below.
        var data = GameData.Config;
        BuildSettings.Singletons("event:/music/battle");
        var cam = Ui.Add<Camera>(null, "Main Camera");
        var backgrounds = Ui.Add<BackGroundsManager>(null, "BackGroundsManager");
        // The entries are copied into a new dictionary, so adding or removing entries in the
        // manager's map does not change GameData.Backgrounds.
        backgrounds.backGroundsObject = new Dictionary<BackGroundsType, Object>(GameData.Backgrounds);
        var arena = GameData.Arena(Ui.Go(backgrounds.transform, "BG_Roof"));
        // Both arena canvases render through this scene's camera.
        arena.backCanvas.worldCamera = arena.ForeCanvas.worldCamera = cam;

        var timer = Ui.Add<FightingTimer>(null, "FightingTimer");
        // The timer is given prefabs for the player fighter and the pre-unique effect, not objects
        // already in the scene.
        timer.pSpineObject = GameData.PlayerFighter;
        timer.preUniqueEffectsPrefab = GameData.PreUniqueEffect;
        timer.timeRandomUp = 0.15f;
        timer.timeRandomBottom = 0.1f;
        // BuffMother starts first: BattleManager.Start may give it a restored passive (LoadSavedState).
        var buffs = Ui.Add<BuffMother>(null, "BattleManager");
        // BattleManager shares the GameObject named BattleManager with BuffMother and is added
        // after it.
        var bm = buffs.gameObject.AddComponent<BattleManager>();
        // One prefab serves for both the player's and the enemy's buff icons.
        buffs.pBuffPrefab = buffs.eBuffPrefab = GameData.BuffIcon;
        var sp = Ui.Add<SpManager>(null, "SpManager");
        var effects = Ui.Add<CoroutineEffectsAssemble>(null, "CoroutineEffectsAssemble");
        var damage = Ui.Add<BattleFloatTextV10>(null, "BattleFloatText");
        damage.pDamTmp = Ui.Add<TextMeshProUGUI>(damage.transform, "Tmp_pDam");
        damage.eDamTmp = Ui.Add<TextMeshProUGUI>(damage.transform, "Tmp_eDam");
        var pool = Ui.Add<PlayerCombosPool>(Ui.Go(null, "InstanceMother").transform, "PlayerCombosPool");
        // Each style list gives up its first entry: GetRange(1, Count - 1) on a list of five adds
        // entries 1 to 4. An empty style list makes the count -1 and throws
        // ArgumentOutOfRangeException.
        foreach (var style in new[] { data.warSaberCombos, data.longSaberCombos, data.singleSaberCombos })
            pool.pCombosPool.AddRange(style.GetRange(1, style.Count - 1));
        // The common combos are added in full, after the three styles.
        pool.pCombosPool.AddRange(data.commonCombos);
        Ui.Add<Flowchart>(null, "Flowchart");

        var field = Ui.Go(null, "BattleField").transform;
        // The player and enemy markers mirror each other about Centre at x 0: the starts sit at -4
        // and 4, the middles at -1 and 1.
        foreach (var (marker, x) in new[] { ("P_Start", -4f), ("P_Middle", -1f), ("E_Start", 4f), ("E_Middle", 1f), ("Centre", 0f) })
            Ui.Go(field, marker).transform.localPosition = new Vector3(x, 0, 0);
        // Only the enemy's fighter is built into the scene.
        timer.e_SpineController = GameData.Fighter(Ui.Go(field, "SpineEnemy"), false, GameData.EnemySkeleton);
        Ui.Go(null, "ParticleFather");

        var canvasGo = Ui.Go(null, "Canvas");
        canvasGo.AddComponent<Canvas>();
        canvasGo.AddComponent<CanvasGroup>();
        var canvas = canvasGo.transform;
        var panel = Ui.Go(canvas, "Panel_Battle").transform;

        // BattleManager's texts, sliders, slots, lists and prefabs.
        bm.textureConfigure = data;
        // All four lists start empty here.
        bm.players = new List<EnemysSO>();
        bm.enemys = new List<EnemysSO>();
        bm.playerHitsOrder = new List<int>();
        bm.enemyHitsOrder = new List<int>();
        bm.battleField = field.gameObject;
        bm.playerCombosPool = pool;
        bm.guideManager = GameData.MainGuide;
        bm.spForceGuide = GameData.SpForceGuide;
        bm.roundText = Ui.Text(panel, "Text_Round");
        bm.currentBattleText = Ui.Text(panel, "Text_Battle");
        Ui.Text(panel, "Text_eName");
        // Index order is player HP, enemy HP, player trail, enemy trail. Each trail is made with
        // the same arguments as its bar.
        bm.hpSliders = new[] { Ui.Slider(panel, "Slider_pHp", 60, 60), Ui.Slider(panel, "Slider_eHp", 12, 12),
            Ui.Slider(panel, "Slider_pHpTrail", 60, 60), Ui.Slider(panel, "Slider_eHpTrail", 12, 12) };
        bm.playerHpText = Ui.Text(panel, "Text_pHp");
        bm.enemyHpText = Ui.Text(panel, "Text_eHp");
        bm.playerShieldText = Ui.Text(panel, "Text_pShield", "", false);
        bm.enemyShieldText = Ui.Text(panel, "Text_eShield", "", false);
        // Makes the six empty temporary-stat texts, three for each side.
        Text Temp(string name) => Ui.Text(panel, name, "", false);
        bm.pStrTempText = Temp("Text_pStrTemp");
        bm.pEfTempText = Temp("Text_pEfTemp");
        bm.pDexTempText = Temp("Text_pDexTemp");
        bm.eStrTempText = Temp("Text_eStrTemp");
        bm.eEfTempText = Temp("Text_eEfTemp");
        bm.eDexTempText = Temp("Text_eDexTemp");
        bm.pOrderText = Ui.Text(panel, "Text_pOrder");
        bm.eOrderText = Ui.Text(panel, "Text_eOrder");
        // This field keeps the text's GameObject, not the Text component.
        bm.advanceDetailGO = Ui.Text(panel, "Text_Advance", "", false).gameObject;
        bm.effectIcons = new List<Sprite>();
        // Order matters here: a list index is the array position, from damage at 0 to legend at 6.
        foreach (var icon in new[] { "damage", "shield", "sp", "spA", "spD", "spB", "legend" })
            bm.effectIcons.Add(GameData.S("icon_" + icon));
        // Six sprites indexed 0 to 5, with "empty" at 0 before the five move sprites.
        bm.basicSkillIcons = System.Array.ConvertAll(new[] { "empty", "攻", "守", "破", "定", "囧" }, n => GameData.S("skill_" + n));
        bm.comboListElement = GameData.EnemyComboElement;
        bm.pComboListEleV10 = GameData.PlayerComboElement;
        bm.effectsPrefabs = new List<Object> { GameData.Shine };
        bm.sparkParticle = GameData.Spark;
        bm.defenseSpark = GameData.DefenseSpark;
        bm.playerBuffersMother = Ui.Go(panel, "Panel_P_Buffer");
        bm.enemyBuffersMother = Ui.Go(panel, "Panel_E_Buffer");
        bm.playerComboList = Ui.Go(panel, "Panel_pCombosInfo");
        bm.enemyComboList = Ui.Go(panel, "Panel_eCombos");
        var pHits = Ui.Go(panel, "Panel_pHits").transform;
        var eHits = Ui.Go(panel, "Panel_eHits").transform;
        // A side's hit images and spots sit under the same hits panel.
        bm.pHitsImages = Ui.Six(i => Ui.Image(pHits, "Image_pHit" + i));
        bm.eHitsImages = Ui.Six(i => Ui.Image(eHits, "Image_eHit" + i));
        bm.pSpotArray = Ui.Six(i => Ui.Image(pHits, "Image_pSpot" + i));
        bm.eSpotArray = Ui.Six(i => Ui.Image(eHits, "Image_eSpot" + i));
        // A one-element list holding the targets panel under the enemy's hits panel.
        bm.eTargetsMotherV10 = new List<pnl_TargetsMother> { Ui.Add<pnl_TargetsMother>(eHits, "pnl_Targets") };
        Ui.Add<GuideListener>(panel, "Guide_Hits").guideID = 0;

        // The combo hints per slot (BattleManager finds pnl_pComboTips1..6 / pnl_eComboTips1..6) and the legacy tip lists.
        var tips = Ui.Go(panel, "Panel_ComboTips").transform;
        bm.pComboTipsParentsV10 = new List<PlayerComboTipsMother>();
        bm.eComboTipsParentsV10 = new List<EnemyComboTipsMother>();
        Ui.Six(i =>
        {
            var p = Ui.Add<PlayerComboTipsMother>(tips, "pnl_pComboTips" + i);
            p.comboIconPrefab = GameData.ComboTipIcon;
            p.targetIconPrefab = GameData.TargetTipIcon;
            // Both kinds of slot share the combo and target icon prefabs; only the enemy slot also
            // takes the effect icon prefab.
            var e = Ui.Add<EnemyComboTipsMother>(tips, "pnl_eComboTips" + i);
            e.comboIconPrefab = GameData.ComboTipIcon;
            e.effectIconPrefab = GameData.EffectTipIcon;
            e.targetIconPrefab = GameData.TargetTipIcon;
            // Child order matters: EnemyComboTipsMother.AddOneComboIcons puts combos ending on
            // DEFENSE under GetChild(0) and all others under GetChild(1), so pnl_Defence must be
            // created first.
            Ui.Go(e.transform, "pnl_Defence");
            Ui.Go(e.transform, "pnl_Direct");
            return e;
        });
        bm.playerComboTipsParents = new List<GameObject>(Ui.Six(i => Ui.Go(tips, "pnl_pTips" + i)));
        // Only the enemy's legacy slots carry OneTipsParent; the player's are bare objects.
        bm.enemyComboTipsParents = new List<GameObject>(Ui.Six(i => Ui.Add<OneTipsParent>(tips, "pnl_eTips" + i).gameObject));

        // The combo info popup that the enemy's combo elements fill (CommboInfoBtn).
        var info = Ui.Image(panel, "ComboInfo", null, false).gameObject;
        var infoUi = info.AddComponent<ComboInfoUI>();
        infoUi.infoPopupTitle = Ui.Text(info.transform, "Text_Title");
        infoUi.infoPopupDetail = Ui.Text(info.transform, "Text_Detail");
        // The close button only deactivates the popup, so it can be shown again later.
        Ui.Button(info.transform, "Button_CloseInfo", "关闭", () => info.SetActive(false));
        Ui.Text(Ui.Go(panel, "Panel_pAnim").transform, "Text_pAnimName");
        Ui.Text(Ui.Go(panel, "Panel_eAnim").transform, "Text_eAnimName");

        // Planning a round: the spend buttons with their points, go, back, refresh, moves per round, hands.
        var skills = Ui.Go(canvas, "BasicSkills_Panel").transform;
        sp.spSpendBtns = new Button[3];
        sp.currentSpsTexts = new Text[3];
        sp.spTempsText = new List<Text>();
        for (int i = 0; i < 3; i++)
        {
            // Copy i into a fresh local on each pass: a lambda that captured the for variable
            // itself would see its final value, 3, in every button. Here SpSpend gets 1 to 3.
            int which = i + 1;
            var clickable = Ui.Go(skills, kinds[i] + "_Clickable").transform;
            sp.spSpendBtns[i] = Ui.Button(clickable, "btn_" + kinds[i] + "_Spend", moves[i], () => sp.SpSpend(which));
            sp.currentSpsTexts[i] = Ui.Text(clickable, "Text_Sp" + kinds[i]);
            sp.spTempsText.Add(Ui.Text(clickable, "Text_SpTemp" + kinds[i], "", false));
        }
        sp.extraRandomText = Ui.Text(canvas, "Text_ExtraRandom", "", false);
        sp.GoBtn = Ui.Button(canvas, "ButtonGo", "出招", sp.BladeGo);
        // This persistent listener sits beside BladeGo, so one click runs both.
        sp.GoBtn.onClick.AddPersistentListener(sp.BtnsVibration);
        sp.backBtn = Ui.Button(canvas, "Button_Backspace", "撤回", sp.SkBack);
        Ui.Button(canvas, "Button_Refresh", "刷新", sp.RefreshBtn);
        sp.hitsPerRoundText = Ui.Text(canvas, "Text_HitsPerRound");
        // The plus button comes first in the array and the minus button second.
        sp.hitsPerRoundBtns = new[] { Ui.Button(canvas, "Button_HitsPlus", "多出一招", () => sp.HitsPerRoundChange(true)),
            Ui.Button(canvas, "Button_HitsMinus", "少出一招", () => sp.HitsPerRoundChange(false)) };
        // No action is given here.
        Ui.Button(canvas, "Button_LRHand", "左右手");
        sp.LR_HandSprite = new[] { GameData.S("hand_left"), GameData.S("hand_right") };

        // Debug: BattleManager wires these three and hides the last; test mode shows it and the SP panel.
        Ui.Button(canvas, "Button_enemyDown", "敌人倒下");
        Ui.Button(canvas, "Button_Suiside", "自尽");
        // Only the GameObject is kept, for the ButtonSwitcher below.
        var forceUp = Ui.Button(canvas, "Button_forceUp", "满Sp").gameObject;
        var debug = Ui.Image(canvas, "Panel_Debug", null, false).transform;
        sp.spLimitsTexts = new Text[3];
        sp.spRecoversTexts = new Text[3];
        for (int i = 0; i < 3; i++)
        {
            // k copies i for the same capture reason; these debug handlers take 0 to 2.
            int k = i;
            sp.spLimitsTexts[i] = Ui.Text(debug, "Text_SpLimit" + kinds[i], "Sp上限：6");
            Ui.Button(debug, "Button_SpLimitPlus" + kinds[i], moves[i] + "上限+1", () => sp.SpLimitPlus(k));
            Ui.Button(debug, "Button_SpLimitMinus" + kinds[i], moves[i] + "上限-1", () => sp.SpLimitMinus(k));
            sp.spRecoversTexts[i] = Ui.Text(debug, "Text_SpRecover" + kinds[i], "Sp恢复：0");
            Ui.Button(debug, "Button_SpRecoverPlus" + kinds[i], moves[i] + "恢复+1", () => sp.SpRecoverPlus(k));
            Ui.Button(debug, "Button_SpRecoverMinus" + kinds[i], moves[i] + "恢复-1", () => sp.SpRecoverMinus(k));
        }
        var testOn = Ui.Button(canvas, "Button_TestOn", "测试模式", null, false).gameObject;
        // ButtonSwitcher gets the full-SP button and the debug panel, and SpManager keeps the
        // switch button in testOnBtn.
        testOn.AddComponent<ButtonSwitcher>().gameObjects = new List<GameObject> { forceUp, debug.gameObject };
        sp.testOnBtn = testOn;

        // Settings: time scale, advance damage, arenas.
        var settings = Ui.Image(canvas, "Panel_Settings", null, false).gameObject;
        var s = settings.transform;
        // SpManager keeps the settings button's GameObject; clicking it activates the settings
        // panel.
        sp.settingsBtn = Ui.Button(canvas, "Button_Settings", "设置", () => settings.SetActive(true)).gameObject;
        var slider = Ui.Slider(s, "Slider_TimeScale", 3, 1);
        // The slider's minimum is lowered to 0.25 after it is made.
        slider.minValue = 0.25f;
        Ui.Text(slider.transform, "Text_TimeScale", "时间缩放：1.00");
        Ui.Button(slider.transform, "Button_ResetTimeScale", "复原");
        // The time-scale component lives on the slider and is handed to CoroutineEffectsAssemble.
        effects.timeScalePanel = slider.gameObject.AddComponent<SettingsUI_TimeScale>();
        var advance = settings.AddComponent<AdvanceSystem>();
        // The on/off pair calls AdvanceSysSwitch; the plus/minus pair calls AdvanceSysValuePlus
        // with 1 and -1.
        Ui.Button(s, "Button_AdvanceOn", "优势伤害：开", () => advance.AdvanceSysSwitch(true));
        Ui.Button(s, "Button_AdvanceOff", "优势伤害：关", () => advance.AdvanceSysSwitch(false));
        Ui.Button(s, "Button_AdvancePlus", "优势伤害+1", () => advance.AdvanceSysValuePlus(1));
        Ui.Button(s, "Button_AdvanceMinus", "优势伤害-1", () => advance.AdvanceSysValuePlus(-1));
        // The arenas' manager is kept across loads, so these call the one that lives.
        Ui.Button(s, "Button_Roof", "屋顶", () => BackGroundsManager.Instance.SetRoof());
        Ui.Button(s, "Button_AnHui", "徽州", () => BackGroundsManager.Instance.SetAnHui());
        Ui.Button(s, "Button_Gem", "地下宝窟", () => BackGroundsManager.Instance.SetGemUnderKindom());
        Ui.Button(s, "Button_Snow", "雪竹林", () => BackGroundsManager.Instance.SetSnowBamboo());
        Ui.Button(s, "Button_RandomBG", "随机场景", () => BackGroundsManager.Instance.SetRandomBackGround());
        Ui.Button(s, "Button_CloseSettings", "关闭", () => settings.SetActive(false));

        // The map between battles: the next enemy, the forest, the inn.
        var map = Ui.Image(canvas, "Panel_Map", null, false).gameObject;
        var mapController = map.AddComponent<MapControllerV10>();
        mapController.forestPrefab = GameData.ForestPanel;
        mapController.innPrefab = GameData.InnPanel;
        Ui.Text(map.transform, "Text_Map", "江湖路远，下一步去往何处？");
        Ui.Button(map.transform, "Button_NextEnemy", "挑战下一位对手", mapController.NextEnemy);
        Ui.Button(map.transform, "Button_Forest", "林中奇遇", mapController.Forest);
        Ui.Button(map.transform, "Button_Inn", "客栈·十五二十", mapController.Inn);
        // BattleManager keeps the map panel's GameObject, not the MapControllerV10 on it.
        bm.mapController = map;

        // The result popup: its text is empty and its buttons hidden until a battle ends.
        var result = Ui.Image(canvas, "Panel_Result").gameObject;
        var popup = result.AddComponent<TotalPopup>();
        Ui.Text(result.transform, "Text_Info");
        popup.victoryBtn = Ui.Button(result.transform, "Button_Victory", "好的", null, false).gameObject;
        popup.defeatBtn = Ui.Button(result.transform, "Button_Defeat", "好吧", null, false).gameObject;
        popup.surveyBtn = Ui.Button(result.transform, "Button_Survey", "填写问卷", null, false).gameObject;
        popup.reviewBtn = Ui.Button(result.transform, "Button_Review", "去评价", null, false).gameObject;
        // The popup and BattleManager share the one pool filled above.
        popup.playerCombosPool = pool;
        bm.popup = result;
    }
}
